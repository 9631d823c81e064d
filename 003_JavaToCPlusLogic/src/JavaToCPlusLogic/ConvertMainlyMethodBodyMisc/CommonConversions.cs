namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

using LorriVik;

/// <summary>
/// Rewrites shared by several of the HardCodedSolutions conversions. startIndex and endIndex
/// bracket the variable or argument whose member access is being rewritten; endIndex is the
/// position right after it.
/// </summary>
internal static class CommonConversions
{
    private const string NotFound = "std::wstring::npos";

    /// <summary>
    /// True for the Java format conversions that print a number: d, o, x, X, e, E, f, g, G, a, A.
    /// </summary>
    public static bool IsNumericConversion(char conversion)
    {
        return "doxXeEfgGaA".IndexOf(conversion) > -1;
    }

    /// <summary>
    /// The StringHelper toString template streams its argument, so it is used only for one
    /// argument whose type is a primitive or a string.
    /// </summary>
    public static bool CanUseToStringHelper(string expression)
    {
        expression = expression.Trim();
        if (expression.Length == 0 || expression == "null" || expression == "nullptr")
            return false;

        PrimitiveType type = TypeLookup.GetExpressionPrimitiveType(expression);
        return type != PrimitiveType.None && type != PrimitiveType.Object;
    }

    /// <summary>
    /// s.length() == 0 becomes s.empty(), as the array form "length == 0" does.
    /// </summary>
    public static void ConvertStringLength(ref string line, string variableName, ref int startIndex, ref int endIndex)
    {
        if (endIndex >= line.Length)
            return;

        const string lengthCall = ".length()";
        if (string.CompareOrdinal(line, endIndex, lengthCall, 0, lengthCall.Length) != 0)
            return;

        int after = endIndex + lengthCall.Length;
        string rest = line.Substring(after).TrimStart();
        if (rest.StartsWith("== 0", StringComparison.Ordinal) && (rest.Length == 4 || !char.IsDigit(rest[4])))
        {
            int zeroEnd = line.IndexOf("== 0", after, StringComparison.Ordinal) + 4;
            line = line.Substring(0, endIndex) + ".empty()" + line.Substring(zeroEnd);
        }
    }

    /// <summary>
    /// find and rfind report a miss as npos, not -1, so the comparison after the call is rewritten:
    /// "== -1" and "&lt; 0" become "== npos", "!= -1", "&gt; -1" and "&gt;= 0" become "!= npos".
    /// endIndex is moved past the call's argument list.
    /// </summary>
    public static void ConvertFindResultComparison(ref string line, ref int startIndex, ref int endIndex)
    {
        int openParen = line.IndexOf('(', endIndex);
        if (openParen == -1)
            return;

        int closeParen = FindClosingParenthesis(line, openParen);
        if (closeParen == -1)
            return;

        endIndex = closeParen + 1;
        int operatorStart = endIndex;
        while (operatorStart < line.Length && line[operatorStart] == ' ')
            operatorStart++;

        string rest = line.Substring(operatorStart);
        foreach ((string comparison, string replacement) in new[] { ("== -1", "== "), ("!= -1", "!= "), ("> -1", "!= "), (">= 0", "!= "), ("< 0", "== ") })
        {
            if (rest.StartsWith(comparison, StringComparison.Ordinal) && (rest.Length == comparison.Length || !char.IsDigit(rest[comparison.Length])))
            {
                line = line.Substring(0, operatorStart) + replacement + NotFound + line.Substring(operatorStart + comparison.Length);
                return;
            }
        }
    }

    /// <summary>
    /// x.isEmpty() becomes x.empty() (or the given method name). Returns true when it was rewritten.
    /// </summary>
    public static bool ConvertIsEmpty(ref string line, ref int startIndex, ref int endIndex, string methodName)
    {
        if (endIndex >= line.Length)
            return false;

        foreach (string access in new[] { ".", "->" })
        {
            string call = access + "isEmpty()";
            if (string.CompareOrdinal(line, endIndex, call, 0, call.Length) == 0)
            {
                line = line.Substring(0, endIndex) + access + methodName + "()" + line.Substring(endIndex + call.Length);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With std::any for Object, a cast "(T)x" of the argument becomes std::any_cast&lt;T&gt;(x).
    /// argsStart and argsEnd are moved to the argument inside the new call.
    /// </summary>
    public static bool ConvertObjectCast(ref string line, ref int argsStart, ref int argsEnd)
    {
        int closeParen = argsStart - 1;
        while (closeParen > -1 && line[closeParen] == ' ')
            closeParen--;

        if (closeParen < 1 || line[closeParen] != ')')
            return false;

        int openParen = line.LastIndexOf('(', closeParen - 1);
        if (openParen == -1)
            return false;

        string castType = line.Substring(openParen + 1, closeParen - openParen - 1).Trim();
        if (castType.Length == 0 || !IsTypeText(castType))
            return false;

        string argument = line.Substring(argsStart, argsEnd - argsStart);
        string prefix = "std::any_cast<" + castType + ">(";
        line = line.Substring(0, openParen) + prefix + argument + ")" + line.Substring(argsEnd);
        argsStart = openParen + prefix.Length;
        argsEnd = argsStart + argument.Length;
        return true;
    }

    private static bool IsTypeText(string text)
    {
        if (!char.IsLetter(text[0]) && text[0] != '_')
            return false;

        foreach (char c in text)
        {
            if (!char.IsLetterOrDigit(c) && "_:.<>,* ".IndexOf(c) == -1)
                return false;
        }

        return true;
    }

    private static int FindClosingParenthesis(string line, int openParen) => BracketHelper.FindClosingBracket(line, openParen);

    public static string ToParameterType(string type) => JavaToCPlusTranslator.JavaConversion.ParameterTypeName(type);

    public static string GetPointerSuffix(string type, bool isOutParameter) => JavaToCPlusTranslator.JavaConversion.PointerSuffix(type, isOutParameter);
}
