internal static class LiteralHelper
{
    /// <summary>
    /// True when the whole text is one string literal, such as "\"file not found\"", with an
    /// optional C++ prefix (L, u8, u or U). A literal followed by more code does not count.
    /// </summary>
    public static bool IsCharacters(string text)
    {
        text = text.Trim();
        int start = text.IndexOf('"');
        if (start < 0 || text.Length < start + 2 || text[text.Length - 1] != '"')
            return false;

        string prefix = text.Substring(0, start);
        if (prefix != "" && prefix != "L" && prefix != "u8" && prefix != "u" && prefix != "U")
            return false;

        for (int i = start + 1; i < text.Length - 1; i++)
        {
            if (text[i] == '\\')
            {
                // An escape right before the closing quote escapes that quote.
                if (++i == text.Length - 1)
                    return false;
            }
            else if (text[i] == '"')
                return false;
        }
        return true;
    }
}
