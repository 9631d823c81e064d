internal static class EnclosingExpressions
{
    /// <summary>
    /// Finds the parenthesized expression that ends with the use between start and end and is
    /// itself used as an object, as "((Shape) s).area()" for s: enclosingStart is its '(' and
    /// enclosingEnd its ')'. A use that is the whole parenthesized text, "(s)", is not enclosed.
    /// </summary>
    public static bool TryFind(string source, int start, int end, out int enclosingStart, out int enclosingEnd)
    {
        enclosingStart = -1;
        enclosingEnd = -1;
        if (end >= source.Length || StringHelper.NextNonSpaceChar(source, end) != ')')
            return false;

        int close = source.IndexOf(')', end);
        int open = BracketHelper.FindOpeningBracket(source, close);
        if (open < 0 || source.Substring(open + 1, start - open - 1).Trim().Length == 0)
            return false;

        if (close + 1 >= source.Length || StringHelper.NextNonSpaceChar(source, close + 1) != '.')
            return false;

        enclosingStart = open;
        enclosingEnd = close;
        return true;
    }
}
