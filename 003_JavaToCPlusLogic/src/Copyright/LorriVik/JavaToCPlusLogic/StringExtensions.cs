/*
 * Provides ordinal and case-insensitive ordinal forms of common string searches, comparisons and
 * prefix and suffix checks, plus path-separator searches, in-place style replacements and searches
 * for the earliest of several strings. Each is a stateless extension method marked
 * DebuggerStepThrough, so the debugger steps over it. The replacement helpers rebuild the string
 * with Remove followed by Insert and return the input unchanged when the range reaches past the
 * end. A block of plain static forwarders at the end maps further names onto these members or onto
 * StringHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Copyright.LorriVik.JavaToCPlusLogic;

public static class StringExtensions
{
    /// <summary>
    /// Picks one separator kind per string rather than searching for both.
    /// </summary>
    [DebuggerStepThrough]
    public static int IndexOfPathSeparator(this string value, int afterIndex = 0)
    {
        // The check looks at the whole string, not just the part after afterIndex. So "a/b\c"
        // searched from 3 still looks for '/', finds none there and returns -1, even though a
        // backslash follows.
        if (value.IndexOf('/') > -1)
        {
            return value.IndexOf('/', afterIndex);
        }

        return value.IndexOf('\\', afterIndex);
    }
    [DebuggerStepThrough]
    public static int LastIndexOfPathSeparator(this string value, int beforeIndex = -1)
    {
        // -1 means the whole string, so the search starts at the last character; any other value
        // searches backward from beforeIndex.
        if (beforeIndex == -1)
        {
            if (value.IndexOf('/') > -1)
            {
                return value.LastIndexOf('/', value.Length - 1);
            }

            return value.LastIndexOf('\\', value.Length - 1);
        }
        else
        {
            if (value.IndexOf('/') > -1)
            {
                return value.LastIndexOf('/', beforeIndex);
            }

            return value.LastIndexOf('\\', beforeIndex);
        }
    }
    [DebuggerStepThrough]
    public static bool EqualsIgnoreCase(this string value, string strVal)
    {
        // The static string.Equals accepts null on either side and treats two nulls as equal.
        return string.Equals(value, strVal, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static bool EqualsIgnoreCase(this ReadOnlySpan<char> value, string strVal)
    {
        return value.Equals(strVal, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static string RemoveSpaces(this string value)
    {
        // Trim strips every leading and trailing whitespace character, but Replace removes only
        // inner ' ' characters. For example "  a b\tc " becomes "ab\tc", with the tab kept.
        return value.Trim().Replace(" ", "");
    }

    /// <summary>
    /// This allows for a c# replace in-place, which is useful when manipulating chars
    /// </summary>
    [DebuggerStepThrough]
    public static string ReplaceAt(this string value, int startIndex, int length, string newVal)
    {
        // Only the end of the range is checked. A range that ends past the string leaves it
        // unchanged instead of throwing.
        if (startIndex + length > value.Length)
        {
            return value;
        }

        // The new text need not match the removed length. For example "abcdef" with start 1,
        // length 3 and "Z" gives "aZef", and with start 2, length 2 and "XY" gives "abXYef".
        return value.Remove(startIndex, length).Insert(startIndex, newVal);
    }

    /// <summary>
    /// This allows for a c# replace in-place, which is useful when manipulating chars
    /// </summary>
    [DebuggerStepThrough]
    public static string ReplaceAt(this string value, int startIndex, int length, char newVal)
    {
        if (startIndex + length > value.Length)
        {
            return value;
        }

        // The char is turned into a one-character string so the same Remove and Insert path is
        // used.
        return value.Remove(startIndex, length).Insert(startIndex, newVal + "");
    }

    /// <summary>
    /// This allows for a c# replace in-place, which is useful when manipulating chars
    /// </summary>
    [DebuggerStepThrough]
    public static string ReplaceCharAt(this string value, int index, char newVal)
    {
        // An index at or past the end returns the string as it was.
        if (index >= value.Length)
        {
            return value;
        }

        return value.Remove(index, 1).Insert(index, newVal + "");
    }

    /// <summary>
    /// This allows for a c# replace in-place, which is useful when manipulating chars
    /// </summary>
    [DebuggerStepThrough]
    public static string ReplaceCharAt(this string value, int index, string newVal)
    {
        if (index >= value.Length)
        {
            return value;
        }

        // Exactly one character is removed, but newVal may be longer, so "abc" with index 1 and
        // "XY" gives "aXYc".
        return value.Remove(index, 1).Insert(index, newVal);
    }

    [DebuggerStepThrough]
    public static bool StartsWithOrdinal(this string value, string matchString)
    {
        return value.StartsWith(matchString, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static bool StartsWithOrdinal(this ReadOnlySpan<char> value, string matchString)
    {
        return value.StartsWith(matchString, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static bool StartsWithIgnoreCase(this string value, string matchString)
    {
        return value.StartsWith(matchString, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static bool StartsWithIgnoreCase(this ReadOnlySpan<char> value, string matchString)
    {
        return value.StartsWith(matchString, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static bool EndsWithOrdinal(this string value, string matchString)
    {
        return value.EndsWith(matchString, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static bool EndsWithOrdinal(this ReadOnlySpan<char> value, string matchString)
    {
        return value.EndsWith(matchString, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static bool EndsWithIgnoreCase(this string value, string matchString)
    {
        return value.EndsWith(matchString, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static bool EndsWithIgnoreCase(this ReadOnlySpan<char> value, string matchString)
    {
        return value.EndsWith(matchString, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static int IndexOfOrdinal(this string value, string search)
    {
        return value.IndexOf(search, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static int IndexOfOrdinal(this string value, string search, int index)
    {
        return value.IndexOf(search, index, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static int IndexOfOrdinal(this string value, string search, int index, int count)
    {
        return value.IndexOf(search, index, count, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static int IndexOfIgnoreCase(this string value, string search)
    {
        return value.IndexOf(search, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static int IndexOfIgnoreCase(this string value, string search, int index)
    {
        return value.IndexOf(search, index, StringComparison.OrdinalIgnoreCase);
    }
    [DebuggerStepThrough]
    public static bool ContainsAnyOrdinal(this string value, IReadOnlyList<string> compareArray)
    {
        // Returns true on the first hit, and false for an empty list.
        foreach (var search in compareArray)
        {
            if (value.IndexOf(search, StringComparison.Ordinal) > -1)
            {
                return true;
            }
        }

        return false;
    }
    [DebuggerStepThrough]
    public static bool ContainsAnyIgnoreCase(this string value, IReadOnlyList<string> compareArray)
    {
        foreach (var search in compareArray)
        {
            if (value.IndexOf(search, StringComparison.OrdinalIgnoreCase) > -1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This method should be used to find which of many elements appears first.  We cannot use IndexOf with a char[] nor a
    /// params string array, because we have to find the first of several strings.
    /// </summary>
    [DebuggerStepThrough]
    public static int IndexOfFirst(this string value, int index, IReadOnlyList<string> compareArray)
    {
        // -1 is both the "nothing found yet" marker and the final result when no string occurs at
        // or after index.
        var lowestIndex = -1;

        foreach (var search in compareArray)
        {
            var tempIndex = value.IndexOf(search, index, StringComparison.Ordinal);

            // A hit exactly at the start position cannot be beaten, so the loop stops there. An
            // empty search string always hits here, because IndexOf returns the start index for
            // "".
            if (tempIndex == index) //Nothing can be found earlier, so return immediately
            {
                return tempIndex;
            }
            else if (tempIndex > 0)
            {
                // Strict less-than keeps the earlier list entry on ties. For example "a(b[c" from
                // 0 with ["[", "("] finds 3, then 1, and returns 1.
                if (lowestIndex == -1 || tempIndex < lowestIndex)
                {
                    lowestIndex = tempIndex;
                }
            }
        }

        return lowestIndex;
    }

    /// <summary>
    /// This method should be used to find which of many elements appears first.  We cannot use IndexOf with a char[] nor a
    /// params string array, because we have to order it this way and find the first string that matches and return it in "output".
    /// </summary>
    [DebuggerStepThrough]
    public static int IndexOfFirst(this string value, int index, IReadOnlyList<string> compareArray, out string output)
    {
        // output stays "" when nothing is found, and otherwise names the search string at the
        // returned index.
        output = "";

        var lowestIndex = -1;

        foreach (var search in compareArray)
        {
            var tempIndex = value.IndexOf(search, index, StringComparison.Ordinal);

            if (tempIndex == index) //Nothing can be found earlier, so return immediately
            {
                output = search;

                return tempIndex;
            }
            else if (tempIndex > 0)
            {
                if (lowestIndex == -1 || tempIndex < lowestIndex)
                {
                    lowestIndex = tempIndex;
                    // output is updated together with lowestIndex, so it always matches the
                    // position returned. For the "a(b[c" example it ends as "(".
                    output = search;
                }
            }
        }

        return lowestIndex;
    }
    [DebuggerStepThrough]
    public static int LastIndexOfOrdinal(this string value, string search)
    {
        return value.LastIndexOf(search, StringComparison.Ordinal);
    }
    [DebuggerStepThrough]
    public static int LastIndexOfOrdinal(this string value, string search, int startIndex)
    {
        return value.LastIndexOf(search, startIndex, StringComparison.Ordinal);
    }
    ///<summary>
    /// Returns whether the string equals any of the values.
    ///</summary>
    [DebuggerStepThrough]
    public static bool IsOneOf(this string value, params string[] values)
    {
        // A null value counts as a match only if one of the values is itself null.
        if (value == null)
        {
            return values.Contains(null);
        }
        // Matches are exact and case-sensitive. For example "Int" is not one of "int" and "long".
        return values.Contains(value, StringComparer.FromComparison(StringComparison.Ordinal));
    }
    [DebuggerStepThrough]
    public static bool IsOneOfIgnoreCase(this string value, params string[] values)
    {
        if (value == null)
        {
            return values.Contains(null);
        }
        // Same as IsOneOf, but an ordinal comparison that ignores case, so "Int" does match "int".
        return values.Contains(value, StringComparer.FromComparison(StringComparison.OrdinalIgnoreCase));
    }

    // Names under which callers use the members above (and a few StringHelper members).
    public static bool StartsWith(string value, string matchString) => value.StartsWithOrdinal(matchString);
    /// <summary>
    /// These forwarders have no this parameter, so callers name the class, for example
    /// StringExtensions.StartsWithText(s, "x"). They therefore never compete with string's own
    /// instance methods of the same name.
    /// </summary>
    public static bool StartsWithText(string value, string matchString) => value.StartsWithOrdinal(matchString);
    public static bool EndsWith(string value, string matchString) => value.EndsWithOrdinal(matchString);
    public static int IndexOf(string value, string search) => value.IndexOfOrdinal(search);
    public static int IndexOf(string value, string search, int index) => value.IndexOfOrdinal(search, index);
    public static int IndexOfFrom(string value, string search, int index) => value.IndexOfOrdinal(search, index);
    /// <summary>
    /// GetStartOfSection, StartOfBefore and FindQualifierStart add no logic of their own; they are
    /// the same ordinal forward and backward searches under other names.
    /// </summary>
    public static int GetStartOfSection(string value, string search) => value.IndexOfOrdinal(search);
    public static int GetStartOfSection(string value, string search, int index) => value.IndexOfOrdinal(search, index);
    public static int LastIndexOfText(string value, string search) => value.LastIndexOfOrdinal(search);
    public static int StartOfBefore(string value, string search, int startIndex) => value.LastIndexOfOrdinal(search, startIndex);
    public static int FindQualifierStart(string value, string search, int startIndex) => value.LastIndexOfOrdinal(search, startIndex);
    public static string ReplaceRange(string value, int startIndex, int length, string newVal) => value.ReplaceAt(startIndex, length, newVal);
    public static string ReplaceSubstring(string value, int startIndex, int length, string newVal) => value.ReplaceAt(startIndex, length, newVal);
    /// <summary>
    /// From here several members delegate to StringHelper instead of to this class, keeping
    /// StringHelper's defaults: search from 0, match case, and skip whitespace where it applies.
    /// </summary>
    public static int IndexOfText(string value, string search, int index = 0, bool matchCase = true) => StringHelper.IndexOfText(value, search, index, matchCase);
    public static string RemoveWhitespace(string value) => StringHelper.RemoveWhitespace(value);
    public static string RemoveWhiteSpace(string value) => StringHelper.RemoveWhitespace(value);
    /// <summary>
    /// Normalize only removes whitespace through StringHelper; it does no Unicode normalization,
    /// and as a static member it does not hide string.Normalize.
    /// </summary>
    public static string Normalize(string value) => StringHelper.RemoveWhitespace(value);
    public static bool EndsWithAt(string value, int index, string matchString, bool skipWhitespace = true, bool matchCase = true) => StringHelper.EndsWithAt(value, index, matchString, skipWhitespace, matchCase);
    public static bool EndsAt(string value, int index, string matchString, bool skipWhitespace = true, bool matchCase = true) => StringHelper.EndsWithAt(value, index, matchString, skipWhitespace, matchCase);
    /// <summary>
    /// By default every occurrence is replaced and case must match.
    /// </summary>
    public static string Replace(string value, string find, string replacement, bool replaceAll = true, bool matchCase = true) => StringHelper.ReplaceText(value, find, replacement, replaceAll, matchCase);
    /// <summary>
    /// These three are extension forms again, each passing straight through to the ordinal member
    /// of the same kind.
    /// </summary>
    public static int IndexOf__Dorbevo__(this string value, string search) => IndexOfOrdinal(value, search);
    public static int IndexOf__Dorbevo__(this string value, string search, int index) => IndexOfOrdinal(value, search, index);
    public static bool StartsWith__Dorbevo__(this string value, string matchString) => StartsWithOrdinal(value, matchString);
}
