using System.Text;

/// <summary>
/// Undoes spacing that parsing put between source characters.
/// </summary>
internal static class SourceCleanup
{
    /// <summary>
    /// In the code part of the statement, outside literals, the spaces after '(' and '[' and
    /// before ')', ']', ',' and ';' are removed, and "> >" closing nested template arguments
    /// becomes "&gt;&gt;". Indentation and the trailing comment are kept.
    /// </summary>
    public static void RemoveSpacingBetweenSourceCharactersAlteredByParser(ref string statement)
    {
        string indentation = StringHelper.GetLeadingWhitespace(statement);
        string code = statement.Substring(indentation.Length);
        string comment;
        CommentHelper.Remove(ref code, out comment);

        StringBuilder result = new StringBuilder(code.Length);
        int index = 0;
        while (index < code.Length)
        {
            char c = code[index];
            if (c == '"' || c == '\'')
            {
                int end = c == '"' ? StringHelper.FindStringLiteralEnd(code, index) : StringHelper.FindCharLiteralEnd(code, index);
                if (end == -1)
                {
                    result.Append(code.Substring(index));
                    break;
                }
                result.Append(code, index, end + 1 - index);
                index = end + 1;
                continue;
            }
            if (c == ' ')
            {
                char previous = result.Length > 0 ? result[result.Length - 1] : '\0';
                int nextIndex = index;
                while (nextIndex < code.Length && code[nextIndex] == ' ')
                {
                    nextIndex++;
                }
                char next = nextIndex < code.Length ? code[nextIndex] : '\0';
                bool dropSpace = previous == '(' || previous == '[' || next == ')' || next == ']' || next == ',' || next == ';' || (previous == '>' && next == '>' && nextIndex + 1 < code.Length && code[nextIndex + 1] != '=');
                if (dropSpace && next != '\0')
                {
                    index = nextIndex;
                    continue;
                }
            }
            result.Append(c);
            index++;
        }

        statement = indentation + result.ToString() + (comment.Length > 0 ? " " + CommentHelper.CommentHeaderStart + comment : "");
    }
}
