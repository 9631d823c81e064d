/// <summary>
/// Empties string and character literals so that searches for operators, spaces or keywords are
/// not misled by literal text.
/// </summary>
internal static class LiteralStripper
{
    /// <summary>
    /// Each literal keeps its quotes and loses its contents: x = "a + b"; gives x = "";, and
    /// c == '=' gives c == ''. An unterminated literal is emptied to the end of the text.
    /// </summary>
    public static void RemoveLiterals(ref string text)
    {
        if (text.IndexOf('"') == -1 && text.IndexOf('\'') == -1)
        {
            return;
        }
        System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);
        int index = 0;
        while (index < text.Length)
        {
            char c = text[index];
            // A '\'' between digits is a C++ digit separator, not a character literal.
            bool isDigitSeparator = c == '\'' && index > 0 && char.IsDigit(text[index - 1]) && index + 1 < text.Length && char.IsDigit(text[index + 1]);
            if ((c == '"' || c == '\'') && !isDigitSeparator)
            {
                result.Append(c);
                int end = index + 1;
                while (end < text.Length && text[end] != c)
                {
                    if (text[end] == '\\')
                    {
                        end++;
                    }
                    end++;
                }
                if (end < text.Length)
                {
                    result.Append(c);
                }
                index = end + 1;
            }
            else
            {
                result.Append(c);
                index++;
            }
        }
        text = result.ToString();
    }
}
