namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// Member-access helpers for HardCodedSolutions; the operand scans themselves are in
/// ExpressionHelper.
/// </summary>
internal static class ExpressionUtil
{
    /// <summary>
    /// Normalises the access after each whole-word occurrence of variableName outside string
    /// literals to a plain '.', so "s -> length()" and "s . length()" read as "s.length()". The
    /// variables handled here are C++ values (strings, iterators), which are not accessed with "->".
    /// </summary>
    public static void PrepareVariableAccess(ref string line, string variableName)
    {
        if (variableName.Length == 0)
            return;

        int index = -1;
        while ((index = line.IndexOf(variableName, index + 1, StringComparison.Ordinal)) > -1)
        {
            int end = index + variableName.Length;
            if (index > 0 && IsNameChar(line[index - 1]) || end < line.Length && IsNameChar(line[end]) || IsInStringLiteral(line, index))
                continue;

            int access = end;
            while (access < line.Length && line[access] == ' ')
                access++;

            int accessLength = 0;
            if (access < line.Length && line[access] == '.')
                accessLength = 1;
            else if (access + 1 < line.Length && line[access] == '-' && line[access + 1] == '>')
                accessLength = 2;

            if (accessLength == 0)
                continue;

            int member = access + accessLength;
            while (member < line.Length && line[member] == ' ')
                member++;

            line = line.Substring(0, end) + "." + line.Substring(member);
        }
    }

    /// <summary>
    /// True when only white space and an optional ';' follow position.
    /// </summary>
    public static bool IsEndOfStatement(string line, int position)
    {
        if (position < 0)
            return false;

        string rest = position < line.Length ? line.Substring(position).Trim() : "";
        return rest.Length == 0 || rest == ";";
    }

    private static bool IsNameChar(char c)
    {
        return char.IsLetterOrDigit(c) || c == '_' || c == '$';
    }

    private static bool IsInStringLiteral(string line, int position) => StringHelper.IsInStringLiteral(line, position);

    public static string GetExpressionBefore(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetLeftOperand(line, position, precedence);

    public static string GetExpressionAfter(string line, int position, OperatorPrecedence precedence) => ExpressionHelper.GetRightOperand(line, position, precedence);

    public static string RemoveOuterParentheses(string expression) => ExpressionHelper.RemoveOuterParentheses(expression);

    public static bool NeedsParentheses(string expression) => ExpressionHelper.IsComplexExpression(expression);
}
