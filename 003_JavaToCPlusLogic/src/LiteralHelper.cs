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

    /// <summary>
    /// The number literal that ends the text, with a sign in front of it when the sign is not a
    /// binary operator: "x = -12" gives "-12", "a-12" gives "12", "y * 0x1f" gives "" (it ends in a hex letter), "y * 0x1" gives "0x1",
    /// "value1" gives "1". "" when the text does not end in a digit.
    /// </summary>
    public static string TrailingNumericLiteral(string text)
    {
        int start = text.Length;
        while (start > 0 && (char.IsDigit(text[start - 1]) || text[start - 1] == '.'))
            start--;
        if (start == text.Length)
            return "";

        // Hex digits before an "0x" prefix belong to the literal.
        int hexStart = start;
        while (hexStart > 0 && System.Uri.IsHexDigit(text[hexStart - 1]))
            hexStart--;
        if (hexStart > 1 && (text[hexStart - 1] == 'x' || text[hexStart - 1] == 'X') && text[hexStart - 2] == '0')
            start = hexStart - 2;

        if (start > 0 && (text[start - 1] == '-' || text[start - 1] == '+'))
        {
            string before = text.Substring(0, start - 1).TrimEnd();
            char previous = before.Length > 0 ? before[before.Length - 1] : '(';
            if (!IdentifierHelper.IsIdentifierChar(previous) && previous != ')' && previous != ']')
                start--;
        }
        return text.Substring(start);
    }

    /// <summary>
    /// True for a literal: a number, a string or character literal, true, false or null.
    /// </summary>
    public static bool IsLiteral(string text)
    {
        text = text.Trim();
        if (text.Length == 0)
            return false;
        if (IsCharacters(text) || StringHelper.IsCharLiteral(text) || StringHelper.IsBooleanLiteral(text) || StringHelper.IsNullLiteral(text))
            return true;
        return TrailingNumericLiteral(text) == text || (char.IsDigit(text[0]) && TrailingNumericLiteral(text.TrimEnd('L', 'l', 'F', 'f', 'D', 'd')) == text.TrimEnd('L', 'l', 'F', 'f', 'D', 'd'));
    }

    /// <summary>
    /// The value of an integer literal, decimal or hex, with '_' separators and an 'L' suffix
    /// allowed: "1_000L" gives 1000, "0x10" gives 16. 0 when the text is no integer literal.
    /// </summary>
    public static int ToInt(string text)
    {
        string digits = text.Trim().Replace("_", "").TrimEnd('L', 'l');
        if (digits.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
            return int.TryParse(digits.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out int hex) ? hex : 0;
        return int.TryParse(digits, out int value) ? value : 0;
    }

    /// <summary>
    /// Rewrites Java octal integer literals (a leading 0 and digits 0-7, such as 017) as decimal,
    /// for targets without octal literals; an 'L' suffix is kept. Literals in strings are left.
    /// </summary>
    public static void ConvertOctalLiterals(ref string line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] != '0' || i > 0 && (char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_' || line[i - 1] == '$' || line[i - 1] == '.'))
                continue;
            string literal = NumberHelper.GetNumericLiteral(line.Substring(i));
            if (literal.Length > 1 && NumberHelper.IsOctalLiteral(literal) && !StringHelper.IsInStringLiteral(line, i))
            {
                string digits = literal.Replace("_", "").TrimEnd('L', 'l');
                string suffix = literal.Substring(literal.TrimEnd('L', 'l').Length);
                string value = System.Convert.ToInt64(digits, 8).ToString() + suffix;
                line = line.Substring(0, i) + value + line.Substring(i + literal.Length);
                i += value.Length - 1;
            }
            else if (literal.Length > 1)
                i += literal.Length - 1;
        }
    }
}
