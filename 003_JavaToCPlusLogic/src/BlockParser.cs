using System.Collections.Generic;

internal static class BlockParser
{
    /// <summary>
    /// True when the line heads the method that becomes the C++ destructor: "finalize()" with no
    /// parameters, or "close()" with no parameters when Closeable.close is converted to a
    /// destructor. The method must have a body, on the line itself or on the next code line.
    /// </summary>
    public static bool IsDestructor(string line, List<string> lines, int lineIndex)
    {
        int openParen = line.IndexOf('(');
        if (openParen < 1)
            return false;

        string name = IdentifierHelper.GetIdentifierBackwards(line, openParen - 1);
        if (name != "finalize" && (name != "close" || !Options.JavaToCSharpConversionOptions.ConvertCloseableCloseToDestructor))
            return false;

        int closeParen = BracketHelper.FindClosingBracket(line, openParen);
        if (closeParen < 0 || line.Substring(openParen + 1, closeParen - openParen - 1).Trim().Length > 0)
            return false;

        string rest = line.Substring(closeParen + 1).Trim();
        if (rest.StartsWith("throws ", System.StringComparison.Ordinal))
        {
            int brace = rest.IndexOf('{');
            rest = brace > -1 ? rest.Substring(brace) : "";
        }
        if (rest.StartsWith('{'))
            return true;
        if (rest.Length > 0)
            return false;

        int next = ExpressionHelper.NextCodeLine(lines, lineIndex + 1);
        return next > -1 && lines[next].TrimStart().StartsWith('{');
    }

    public static int FindBlockEnd(IReadOnlyList<string> lines, int blockStartIndex) => CodeBlockHelper.FindBlockEnd(lines, blockStartIndex);
    public static void ExtractBody(List<string> lines, int headerIndex, List<string> extractedLines) => CodeBlockHelper.ExtractBlockBody(lines, headerIndex, extractedLines);
}
