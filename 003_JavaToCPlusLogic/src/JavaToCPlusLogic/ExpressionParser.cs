namespace JavaToCPlusLogic;

/// <summary>
/// Expression splitting for IdentifierType and MethodCallContext.
/// </summary>
internal static class ExpressionParser
{
    // Binary operators by rising precedence; an expression splits at its loosest top-level one.
    private static readonly string[][] BinaryOperators =
    {
        new[] { "||" },
        new[] { "&&" },
        new[] { "|" },
        new[] { "^" },
        new[] { "&" },
        new[] { "==", "!=" },
        new[] { "<=", ">=", "<", ">" },
        new[] { ">>>", "<<", ">>" },
        new[] { "+", "-" },
        new[] { "*", "/", "%" }
    };

    /// <summary>
    /// Splits "left op right" at its loosest top-level binary operator (the last one of that level,
    /// as the operators associate to the left). startIndex is where leftOperand starts and
    /// rightStart where rightOperand starts, both in expression. An assignment, a conditional
    /// expression or a text with no binary operator gives false.
    /// </summary>
    public static bool TrySplitBinary(string expression, out int startIndex, out string leftOperand, out int rightStart, out string rightOperand)
    {
        startIndex = -1;
        leftOperand = "";
        rightStart = -1;
        rightOperand = "";

        bool[] topLevel = new bool[expression.Length];
        int depth = 0;
        char quote = '\0';
        for (int i = 0; i < expression.Length; i++)
        {
            char c = expression[i];
            if (quote != '\0')
            {
                if (c == '\\')
                    i++;
                else if (c == quote)
                    quote = '\0';
                continue;
            }

            if (c == '"' || c == '\'')
                quote = c;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
            else if (depth == 0)
            {
                topLevel[i] = true;
                if (c == '?')
                    return false;
            }
        }

        foreach (string[] level in BinaryOperators)
        {
            for (int i = expression.Length - 1; i > 0; i--)
            {
                if (!topLevel[i])
                    continue;

                foreach (string op in level)
                {
                    if (string.CompareOrdinal(expression, i, op, 0, op.Length) != 0 || !IsBinaryOperatorAt(expression, i, op))
                        continue;

                    string left = expression.Substring(0, i);
                    string right = expression.Substring(i + op.Length);
                    if (left.Trim().Length == 0 || right.Trim().Length == 0)
                        continue;

                    startIndex = left.Length - left.TrimStart().Length;
                    leftOperand = left.Trim();
                    rightStart = i + op.Length + (right.Length - right.TrimStart().Length);
                    rightOperand = right.Trim();
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The index of the '(' that opens the argument list following qualifier at index ("this(",
    /// "base(", "Foo&lt;T&gt;("), with any type arguments and white space in between; actualClassToken is
    /// the qualifier as written, type arguments included. -1 when no argument list follows.
    /// </summary>
    public static int FindMemberAccessDot(string line, int index, string qualifier, out string actualClassToken)
    {
        actualClassToken = "";
        int position = index + qualifier.Length;
        if (position > line.Length)
            return -1;

        while (position < line.Length && line[position] == ' ')
            position++;

        if (position < line.Length && line[position] == '<')
        {
            int close = BracketHelper.FindClosingBracket(line, position);
            if (close == -1)
                return -1;

            position = close + 1;
            while (position < line.Length && line[position] == ' ')
                position++;
        }

        if (position >= line.Length || line[position] != '(')
            return -1;

        actualClassToken = line.Substring(index, position - index).Trim();
        return position;
    }

    private static bool IsBinaryOperatorAt(string expression, int index, string op)
    {
        int end = index + op.Length;
        // Part of a longer operator: "<<=" "==" "->" "++" and the like.
        const string operatorChars = "=!<>&|^+-*/%";
        if (end < expression.Length && operatorChars.IndexOf(expression[end]) > -1)
            return false;
        if (operatorChars.IndexOf(expression[index - 1]) > -1)
            return false;

        if (op == "-" && end < expression.Length && expression[end] == '>')
            return false;

        // A sign or a prefix operator follows another operator or an opening bracket.
        int before = index - 1;
        while (before > -1 && expression[before] == ' ')
            before--;
        if (before < 0 || "([{,?:".IndexOf(expression[before]) > -1)
            return false;

        // '<' and '>' of a type argument list, as in "new Foo<Bar>()", are not comparisons.
        if ((op == "<" || op == ">") && expression.IndexOf("new ", System.StringComparison.Ordinal) > -1)
            return false;

        return true;
    }

    public static bool IsSimple(string expression) => !ExpressionHelper.IsComplexExpression(expression);

    public static bool NeedsParentheses(string expression) => ExpressionHelper.IsComplexExpression(expression);

    public static string StripOuterParentheses(string expression) => ExpressionHelper.RemoveOuterParentheses(expression);

    public static string GetExpressionAfter(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetRightOperand(line, position, precedence);

    public static string GetNextExpression(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetRightOperand(line, position, precedence);

    public static string GetPreviousExpression(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetLeftOperand(line, position, precedence);

    public static void SplitTypeName(string typeName, out string baseName, out string typeArguments, out string arraySuffix) => ExpressionHelper.SplitTypeName(typeName, out baseName, out typeArguments, out arraySuffix);

    public static bool FindLineStartingWith(IReadOnlyList<string> lines, string text, int startIndex, int maxLines, bool exactMatch, bool startsWith, out int foundIndex) => ExpressionHelper.FindLineWithin(lines, text, startIndex, maxLines, exactMatch, startsWith, out foundIndex);
    /// <summary>
    /// The declarator that follows a type name ending at typeEnd, up to and including the '=' of
    /// its initializer: "&lt;int&gt;* count =" in "std::vector&lt;int&gt;* count = null;". The
    /// declared type is a reference when a '*' or '&amp;' follows the type name. "" when the text
    /// after typeEnd is not such a declarator.
    /// </summary>
    public static string GetDeclaredType(string line, int typeEnd, out bool isReferenceType)
    {
        isReferenceType = false;
        int position = SkipSpaces(line, typeEnd);
        if (position < line.Length && line[position] == '<')
        {
            int close = BracketHelper.FindClosingBracket(line, position);
            if (close == -1)
                return "";
            position = SkipSpaces(line, close + 1);
        }

        bool isReference = false;
        while (position < line.Length && (line[position] == '*' || line[position] == '&' || line[position] == '[' || line[position] == ']' || line[position] == ' '))
        {
            if (line[position] == '*' || line[position] == '&')
                isReference = true;
            position++;
        }

        int nameStart = position;
        while (position < line.Length && (char.IsLetterOrDigit(line[position]) || line[position] == '_'))
            position++;
        if (position == nameStart || char.IsDigit(line[nameStart]))
            return "";

        position = SkipSpaces(line, position);
        if (position >= line.Length || line[position] != '=' || (position + 1 < line.Length && line[position + 1] == '='))
            return "";

        isReferenceType = isReference;
        return line.Substring(typeEnd, position + 1 - typeEnd);
    }

    /// <summary>
    /// The assignment operator ("=" or a compound one such as "+=") written just before position,
    /// white space between them skipped; "" when none stands there.
    /// </summary>
    public static string GetAssignedVariableType(string line, int position)
    {
        int index = position - 1;
        while (index > -1 && line[index] == ' ')
            index--;
        if (index < 1 || line[index] != '=')
            return "";

        const string compoundOperators = "+-*/%&|^";
        int start = index;
        if (compoundOperators.IndexOf(line[index - 1]) > -1)
            start--;
        else if (line[index - 1] == '<' || line[index - 1] == '>')
        {
            // "<<=" and ">>=" are assignments, "<=" and ">=" are comparisons.
            if (index < 2 || line[index - 2] != line[index - 1])
                return "";
            start -= 2;
            if (start > 0 && line[index - 1] == '>' && line[start - 1] == '>')
                start--;
        }
        else if (line[index - 1] == '=' || line[index - 1] == '!')
            return "";

        return line.Substring(start, index + 1 - start);
    }

    /// <summary>
    /// The operand that ends before the operator at position (see ExpressionHelper.GetLeftOperand).
    /// </summary>
    public static string GetExpressionAt(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetLeftOperand(line, position, precedence);

    /// <summary>
    /// The kind of block the statement opens (if, else if, loop, switch), NoBlock for a plain
    /// statement.
    /// </summary>
    public static LorriVik.ControlBlockType SplitStatement(string line) => ExpressionHelper.GetBlockType(line);

    public static void InsertStatementBefore(ref string line, LorriVik.ControlBlockType blockType, System.Text.StringBuilder output, string text, List<string>? lines, int index, out bool convertedElseIf, ConversionContext state, string loopStatement, string prefix) => ExpressionHelper.PrepareBlockStatement(ref line, blockType, output, text, lines, index, out convertedElseIf, state, loopStatement, prefix);

    private static int SkipSpaces(string line, int position)
    {
        while (position < line.Length && line[position] == ' ')
            position++;
        return position;
    }
}
