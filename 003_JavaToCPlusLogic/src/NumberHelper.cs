/// <summary>
/// Recognises numeric literals in code text: decimal (with fraction, exponent and type suffix),
/// hexadecimal, octal and binary. Digit separators ('_' in Java, '\'' in C++) are accepted
/// between digits.
/// </summary>
internal static class NumberHelper
{
    public const string HexDigits = "0123456789abcdefABCDEF";

    private const string IntegerSuffixes = "lLuU";
    private const string RealSuffixes = "fFdDmM";

    private static bool IsSeparator(char c)
    {
        return c == '_' || c == '\'';
    }

    private static int SkipDigits(string text, int index, string digits)
    {
        while (index < text.Length && (digits.IndexOf(text[index]) > -1 || (index > 0 && IsSeparator(text[index]) && digits.IndexOf(text[index - 1]) > -1)))
        {
            index++;
        }
        return index;
    }

    private static int SkipSuffix(string text, int index, string suffixes)
    {
        while (index < text.Length && suffixes.IndexOf(text[index]) > -1)
        {
            index++;
        }
        return index;
    }

    /// <summary>
    /// The length of the hexadecimal literal at the start of text ("0x1F", "0xFFL"), or 0 when
    /// text does not start with "0x".
    /// </summary>
    public static int GetHexLiteralLength(string text)
    {
        if (text.Length < 2 || text[0] != '0' || char.ToUpper(text[1]) != 'X')
        {
            return 0;
        }
        int index = SkipDigits(text, 2, HexDigits);
        return SkipSuffix(text, index, IntegerSuffixes);
    }

    /// <summary>
    /// The numeric literal at the start of text: "1.5e-3f + x" gives "1.5e-3f". Hexadecimal and
    /// binary literals are taken whole. Gives "" when text does not start with a digit or '.'.
    /// </summary>
    public static string GetNumericLiteral(string text)
    {
        if (text.Length == 0 || !(char.IsDigit(text[0]) || (text[0] == '.' && text.Length > 1 && char.IsDigit(text[1]))))
        {
            return "";
        }
        int hexLength = GetHexLiteralLength(text);
        if (hexLength > 0)
        {
            return text.Substring(0, hexLength);
        }
        if (text.Length > 1 && text[0] == '0' && char.ToUpper(text[1]) == 'B')
        {
            return text.Substring(0, SkipSuffix(text, SkipDigits(text, 2, "01"), IntegerSuffixes));
        }
        int index = SkipDigits(text, 0, "0123456789");
        bool isReal = false;
        if (index < text.Length && text[index] == '.' && (index + 1 == text.Length || !char.IsLetter(text[index + 1]) || "eEfFdD".IndexOf(text[index + 1]) > -1))
        {
            isReal = true;
            index = SkipDigits(text, index + 1, "0123456789");
        }
        if (index < text.Length && char.ToUpper(text[index]) == 'E')
        {
            int exponent = index + 1;
            if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
            {
                exponent++;
            }
            if (exponent < text.Length && char.IsDigit(text[exponent]))
            {
                isReal = true;
                index = SkipDigits(text, exponent, "0123456789");
            }
        }
        index = SkipSuffix(text, index, isReal ? RealSuffixes : IntegerSuffixes + RealSuffixes);
        return text.Substring(0, index);
    }

    /// <summary>
    /// The numeric literal that ends text: "x + 1.5" gives "1.5". Gives "" when text does not end
    /// in one.
    /// </summary>
    public static string GetNumericLiteralBefore(string text)
    {
        int start = text.Length;
        while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '.' || IsSeparator(text[start - 1]) || ((text[start - 1] == '+' || text[start - 1] == '-') && start > 1 && char.ToUpper(text[start - 2]) == 'E' && start > 2 && char.IsDigit(text[start - 3]))))
        {
            start--;
        }
        // The walk also takes in the identifier a member access like "a.b1" is made of, so the
        // candidate must itself be a whole literal.
        while (start < text.Length)
        {
            string candidate = text.Substring(start);
            bool afterIdentifier = start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_');
            if (!afterIdentifier && GetNumericLiteral(candidate) == candidate)
            {
                return candidate;
            }
            start++;
        }
        return "";
    }

    public static bool IsNumericLiteral(string text)
    {
        text = text.Trim();
        return text.Length > 0 && GetNumericLiteral(text) == text;
    }

    public static bool IsHexLiteral(string text)
    {
        text = text.Trim();
        return text.Length > 2 && GetHexLiteralLength(text) == text.Length;
    }

    /// <summary>
    /// A '0' followed only by octal digits, as "017" or "017L".
    /// </summary>
    public static bool IsOctalLiteral(string text)
    {
        text = text.Trim();
        if (text.Length < 2 || text[0] != '0')
        {
            return false;
        }
        return SkipSuffix(text, SkipDigits(text, 1, "01234567"), IntegerSuffixes) == text.Length;
    }

    public static bool IsBinaryLiteral(string text)
    {
        text = text.Trim();
        if (text.Length < 3 || text[0] != '0' || char.ToUpper(text[1]) != 'B')
        {
            return false;
        }
        return SkipSuffix(text, SkipDigits(text, 2, "01"), IntegerSuffixes) == text.Length;
    }
}
