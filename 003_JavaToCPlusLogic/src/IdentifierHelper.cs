using System;
using System.Diagnostics;

public static class IdentifierHelper
{
    /// <summary>
    /// Checks whether the character is a valid C# identifier starting character.
    /// </summary>
    /// <param name="c">The C# source file character to check.</param>
    /// <returns>A value indicating whether or not the character is a valid C# identifier starting character.</returns>
    [DebuggerStepThrough]
    internal static bool IsIdentifierStartChar(char c)
    {
        // '@' is allowed only as a first character. IsIdentifierChar does not accept it.
        if (IsIdentifierLetter(c))
            return true;

        if (c == '_')
            return true;

        if (c == '@')
            return true;

        return false;
    }

    [DebuggerStepThrough]
    internal static bool IsIdentifierChar(char c)
    {
        return IsIdentifierLetter(c) || char.IsDigit(c) || c == '_';
    }

    [DebuggerStepThrough]
    internal static bool IsIdentifierLetter(char c)
    {
        if (c == '\0')
            return false;

        if (c == '$')
            return true;

        // Every character above 127 counts as a letter, whatever its Unicode category. '$' counts
        // as one too.
        if (c > 127)
            return true;

        return char.IsLetter(c);
    }

    private static readonly System.Buffers.SearchValues<char> IdentifierDelimiters = System.Buffers.SearchValues.Create(" {}[]()=,/<>+*-;:\"^~#%&|'\\?!`");

    [DebuggerStepThrough]
    public static bool IsIdentifier(string s)
    {
        if (s.Length == 0)
            return false;

        if (char.IsDigit(s[0]))
            return false;

        // Replace scope-resolution operators with dots.
        s = s.Replace("::", ".").Replace("->", ".");

        // '::' and '->' were turned into '.' just above because ':', '-' and '>' are delimiters
        // and would otherwise reject qualified names. Only the last '@' is tested, and it must be
        // at index 0 or directly after a '.'.
        int index = s.LastIndexOf('@');
        if (index > 0 && s[index - 1] != '.')
            return false;

        // The span is trimmed first, so leading and trailing spaces do not count as delimiters.
        // '.' is not a delimiter, so qualified names pass.
        if (s.AsSpan().Trim().IndexOfAny(IdentifierDelimiters) > -1)
            return false;

        return true;
    }

    /// <summary>
    /// Searches backwards starting at startIndex for an unqualified identifier and returns its substring in the same case.
    /// </summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index to start searching backwards.  A value of -1 starts at the end of the whole string.</param>
    /// <returns>The found identifier substring in the same case.</returns>
    [DebuggerStepThrough]
    public static string GetIdentifierBackwards(string s, int startIndex = -1)
    {
        if (startIndex == -1)
            startIndex = s.Length - 1;

        int endIndex = -1;
        // Trailing spaces, tabs and line breaks up to startIndex are skipped. startIndex must be a
        // valid index or -1.
        for (int i = startIndex; i > -1; i--)
        {
            if (s[i] != ' ' && s[i] != '\t' && s[i] != '\r' && s[i] != '\n')
            {
                endIndex = i;
                break;
            }
        }

        if (endIndex == -1)
            return "";

        // Example: "foo(bar  " gives "bar". Reaching index 0 returns everything up to endIndex.
        for (int i = endIndex; i > -1; i--)
        {
            // '@' is tested before the identifier-character check because it is not an identifier
            // letter. If it were tested after, the result would stop just behind it. Example: "x
            // @if" gives "@if".
            if (s[i] == '@')
                return s.Substring(i, (1 + endIndex) - i);

            if (!IsIdentifierLetter(s[i]) && !char.IsDigit(s, i) && s[i] != '_')
            {
                // endIndex equal to i means the last non-blank character is not part of an
                // identifier, so "f(x)" gives "".
                if (endIndex > i)
                    return s.Substring(i + 1, endIndex - i);
                else
                    return "";
            }
        }

        if (endIndex == s.Length - 1)
            return s;
        else
            return s.Substring(0, endIndex + 1);
    }

    /// <summary>
    /// Searches backwards starting at startIndex for an unqualified identifier with scope resolution and returns its substring in the same case.
    /// </summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index to start searching backwards.  A value of -1 starts at the end of the whole string.</param>
    /// <returns>The found identifier with scope resolution substring in the same case.</returns>
    [DebuggerStepThrough]
    public static string GetQualifiedIdentifierBackwards(string s, int startIndex = -1)
    {
        if (startIndex == -1)
            startIndex = s.Length - 1;

        int endIndex = -1;
        for (int i = startIndex; i > -1; i--)
        {
            if (s[i] != ' ' && s[i] != '\t' && s[i] != '\r' && s[i] != '\n')
            {
                endIndex = i;
                break;
            }
        }

        if (endIndex == -1)
            return "";

        for (int i = endIndex; i > -1; i--)
        {
            if (!IsIdentifierLetter(s[i]) && !char.IsDigit(s[i]) && s[i] != '_')
            {
                // '::' and '->' are stepped over as one unit: i-- here plus the loop's own
                // decrement. '.' continues the scan except at index 0. For "x = a::b->c.d" the
                // result is "a::b->c.d".
                if (i > 0 && s[i - 1] == ':' && s[i] == ':')
                    i--;
                else if (i > 0 && s[i - 1] == '-' && s[i] == '>')
                    i--;
                else if (s[i] == '@')
                {
                    // A '@' after '.', '::' or '->', or within the first two characters, stays
                    // part of the qualified name and scanning goes on. Any other '@' starts the
                    // result. i <= 1 is tested first, so s[i - 2] is never read out of range.
                    if (i <= 1 || s[i - 1] == '.' || s[i - 2] == ':' && s[i - 1] == ':' || s[i - 2] == '-' && s[i - 1] == '>')
                        continue;
                    else
                        return s.Substring(i, 1 + endIndex - i);
                }
                else if (i <= 0 || s[i] != '.')
                {
                    if (endIndex > i)
                        return s.Substring(i + 1, endIndex - i);
                    else
                        return "";
                }
            }
        }

        if (endIndex == s.Length - 1)
            return s;
        else
            return s.Substring(0, endIndex + 1);
    }

    /// <summary>Searches backwards one character for a scope-resolution operator.</summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index just after the scope-resolution operator.</param>
    /// <returns>Whether or not it found a scope-resolution operator.</returns>
    [DebuggerStepThrough]
    public static bool IsPrecededByScopeResolution(string s, int startIndex)
    {
        // Only the characters directly before startIndex are inspected. Whitespace between the
        // operator and the name makes this return false.
        if (startIndex > 0)
        {
            if (s[startIndex - 1] == '.')
                return true;
            else if (startIndex > 1)
            {
                if (s[startIndex - 2] == ':' && s[startIndex - 1] == ':')
                    return true;
                else if (s[startIndex - 2] == '-' && s[startIndex - 1] == '>')
                    return true;
            }
        }

        return false;
    }

    /// <summary>Searches backwards one character for a scope-resolution operator.</summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index just after the scope-resolution operator.</param>
    /// <param name="scopeResolutionIndex">The index of the first side of the scope-resolution operator when found.</param>
    /// <returns>Whether or not it found a scope-resolution operator.</returns>
    [DebuggerStepThrough]
    public static bool IsPrecededByScopeResolution(string s, int startIndex, out int scopeResolutionIndex)
    {
        // scopeResolutionIndex is the operator's first character: startIndex - 1 for '.',
        // startIndex - 2 for '::' and '->', and -1 when none is found.
        if (startIndex > 0)
        {
            if (s[startIndex - 1] == '.')
            {
                scopeResolutionIndex = startIndex - 1;
                return true;
            }
            else if (startIndex > 1)
            {
                if (s[startIndex - 2] == ':' && s[startIndex - 1] == ':')
                {
                    scopeResolutionIndex = startIndex - 2;
                    return true;
                }
                else if (s[startIndex - 2] == '-' && s[startIndex - 1] == '>')
                {
                    scopeResolutionIndex = startIndex - 2;
                    return true;
                }
            }
        }

        scopeResolutionIndex = -1;
        return false;
    }

    /// <summary>
    /// Searches forwards for an unqualified identifier and returns its substring in the same case.
    /// </summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index to start searching forwards.  </param>
    /// <returns>The found identifier substring in the same case.</returns>
    [DebuggerStepThrough]
    public static string GetIdentifierForwards(string s, int startIndex = 0)
    {
        int beginIndex = -1;
        // Only spaces and tabs are skipped here. The backward searches also skip line breaks.
        for (int i = startIndex; i < s.Length; i++)
        {
            if (s[i] != ' ' && s[i] != '\t')
            {
                beginIndex = i;
                break;
            }
        }

        if (beginIndex == -1)
            return "";

        // '@' may open the identifier but is not accepted after it, and digits cannot start it.
        // Example: "  @if(x" gives "@if".
        if (!IsIdentifierStartChar(s[beginIndex]))
            return "";

        for (int i = beginIndex + 1; i < s.Length; i++)
        {
            if (!IsIdentifierLetter(s[i]) && !char.IsDigit(s[i]) && s[i] != '_')
                return s.Substring(beginIndex, i - beginIndex);
        }

        if (beginIndex == 0)
            return s;
        else
            return s.Substring(beginIndex);
    }

    /// <summary>
    /// Searches forwards starting at startIndex for an unqualified identifier with scope resolution and returns its substring in the same case.
    /// </summary>
    /// <param name="s">The string to look in.</param>
    /// <param name="startIndex">The index to start searching forwards.  </param>
    /// <returns>The found identifier with scope resolution substring in the same case.</returns>
    [DebuggerStepThrough]
    public static string GetQualifiedIdentifierForwards(string s, int startIndex = 0)
    {
        int beginIndex = -1;
        for (int i = startIndex; i < s.Length; i++)
        {
            if (s[i] != ' ' && s[i] != '\t')
            {
                beginIndex = i;
                break;
            }
        }

        if (beginIndex == -1)
            return "";

        if (!IsIdentifierStartChar(s[beginIndex]))
            return "";

        bool onScopeResolutionOperator = false;

        for (int i = beginIndex + 1; i < s.Length; i++)
        {
            if (!IsIdentifierLetter(s[i]) && !char.IsDigit(s[i]) && s[i] != '_')
            {
                // '@' is accepted only directly after '.', '::' or '->'. The flag is cleared for
                // every other character at the bottom of the loop. An operator at the end stays in
                // the result: "a.(" gives "a.", and "std::vector<int>" gives "std::vector".
                if (onScopeResolutionOperator && s[i] == '@')
                    onScopeResolutionOperator = false;
                else if (s[i] == '.')
                {
                    onScopeResolutionOperator = true;
                    continue;
                }
                else if (i < s.Length - 1)
                {
                    if (s[i] == ':' && s[i + 1] == ':')
                    {
                        onScopeResolutionOperator = true;
                        i++;
                        continue;
                    }
                    else if (s[i] == '-' && s[i + 1] == '>')
                    {
                        onScopeResolutionOperator = true;
                        i++;
                        continue;
                    }
                    else
                        return s.Substring(beginIndex, i - beginIndex);
                }
                else
                    return s.Substring(beginIndex, i - beginIndex);
            }

            onScopeResolutionOperator = false;
        }

        if (beginIndex == 0)
            return s;
        else
            return s.Substring(beginIndex);
    }

    /// <summary>
    /// Returns the estimated unqualified name.
    /// </summary>
    /// <param name="fullType">Any combination of chars.</param>
    /// <returns>The identifier characters of the type name.</returns>
    [DebuggerStepThrough]
    internal static string GetEstimatedName(string fullType)
    {
        // Keeps identifier letters, digits and '_' and drops everything else, including '@' and
        // separators. "std::map<K, V>" becomes "stdmapKV".
        string result = "";
        for (int i = 0; i < fullType.Length; i++)
        {
            if (IsIdentifierLetter(fullType[i]) || char.IsDigit(fullType[i]) || fullType[i] == '_')
                result += fullType[i];
        }
        return result;
    }

    // The names ExpressionHelper and EnumConverter call these checks by.
    internal static bool IsLetter(char c) => IsIdentifierLetter(c);
    internal static bool IsIdentifierStart(char c) => IsIdentifierStartChar(c);
    public static string GetWordAt(string s, int startIndex) => ReadTypeName(s, startIndex);
    public static string GetIdentifierAt(string s, int startIndex) => GetIdentifierForwards(s, startIndex);
    public static string GetWordBefore(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string GetLastWord(string s, int startIndex) => GetQualifiedIdentifierBackwards(s, startIndex);
    public static string GetLastIdentifier(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string GetLastEntireWordBeforeIndex(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string GetFirstEntireWordFromIndex(string s, int startIndex) => GetIdentifierForwards(s, startIndex);
    public static string GetName(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    /// <summary>
    /// The identifier ending at startIndex (trailing white space skipped) with its C++ "::"
    /// qualifiers: "std::format" in "std::format(", "std::wstring" in "std::wstring*".
    /// </summary>
    public static string IdentifierBefore(string s, int startIndex)
    {
        string name = GetIdentifierBackwards(s, startIndex);
        int end = startIndex == -1 ? s.Length - 1 : startIndex;
        while (end > -1 && char.IsWhiteSpace(s[end]))
            end--;
        int start = end - name.Length + 1;
        while (name.Length > 0 && start >= 3 && s[start - 1] == ':' && s[start - 2] == ':')
        {
            string qualifier = GetIdentifierBackwards(s, start - 3);
            if (qualifier.Length == 0 || start - 2 - qualifier.Length < 0 || string.CompareOrdinal(s, start - 2 - qualifier.Length, qualifier, 0, qualifier.Length) != 0)
                break;
            name = qualifier + "::" + name;
            start -= 2 + qualifier.Length;
        }
        return name;
    }
    public static string LastIdentifier(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string IdentifierAt(string s, int startIndex) => GetIdentifierForwards(s, startIndex);
    public static string QualifiedIdentifierAt(string s, int startIndex) => GetQualifiedIdentifierForwards(s, startIndex);
    public static string ReadWord(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static bool IsQualified(string s) => s.IndexOf('.') > -1;

    /// <summary>
    /// The qualified name at startIndex (after spaces and tabs) with the type argument list that
    /// directly follows it. "  java.util.Map<K, List<V>> m" gives "java.util.Map<K, List<V>>".
    /// </summary>
    public static string ReadTypeName(string s, int startIndex)
    {
        string name = GetQualifiedIdentifierForwards(s, startIndex);
        if (name.Length == 0)
            return "";

        int end = s.IndexOf(name, startIndex, StringComparison.Ordinal) + name.Length;
        if (end < s.Length && s[end] == '<')
        {
            int depth = 0;
            for (int i = end; i < s.Length; i++)
            {
                if (s[i] == '<')
                    depth++;
                else if (s[i] == '>' && --depth == 0)
                    return name + s.Substring(end, 1 + i - end);
            }
        }
        return name;
    }
    public static string GetIdentifierBefore(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string ReadLastIdentifier(string s, int startIndex) => GetIdentifierBackwards(s, startIndex);
    public static string ReadIdentifier(string s, int startIndex) => GetIdentifierForwards(s, startIndex);
}
