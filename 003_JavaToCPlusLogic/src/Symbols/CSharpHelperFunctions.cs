using System.Collections.Generic;
using System.Text;

/// <summary>
/// Searches in the token list of a statement.
/// </summary>
internal static class CSharpHelperFunctions
{
    /// <summary>
    /// Finds text in the tokens from startIndex on, the text being allowed to run over consecutive
    /// tokens with white space between them ignored, as "synchronized(this)" over "synchronized",
    /// "(", "this" and ")". foundIndex is the token it starts at, -1 when not found. The search
    /// runs backwards from startIndex when searchBackwards is set, stops at a token equal to
    /// stopToken (when not ""), and skips comment tokens when skipComments is set.
    /// </summary>
    public static bool FindStandardText(IReadOnlyList<string> tokens, string text, int startIndex, bool matchCase, bool searchBackwards, out int foundIndex, string stopToken, bool skipComments)
    {
        foundIndex = -1;
        string find = RemoveWhiteSpace(text);
        if (find.Length == 0 || tokens == null)
            return false;

        var comparison = matchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase;
        int step = searchBackwards ? -1 : 1;
        for (int i = startIndex < 0 ? 0 : startIndex; i >= 0 && i < tokens.Count; i += step)
        {
            if (stopToken.Length > 0 && tokens[i].Trim() == stopToken)
                return false;
            if (skipComments && tokens[i].TrimStart().StartsWith(CommentHelper.CommentHeaderStart, System.StringComparison.Ordinal))
                continue;

            var joined = new StringBuilder();
            for (int j = i; j < tokens.Count && joined.Length < find.Length; j++)
                joined.Append(RemoveWhiteSpace(tokens[j]));

            if (joined.Length >= find.Length && joined.ToString().StartsWith(find, comparison))
            {
                foundIndex = i;
                return true;
            }
        }

        return false;
    }

    private static string RemoveWhiteSpace(string text)
    {
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
            if (!char.IsWhiteSpace(c))
                result.Append(c);
        return result.ToString();
    }
}
