/*
 * Matches brackets within a single line of code, so converter steps can find where an argument
 * list, an index group or a type-argument list begins or ends. The global aliases make this one
 * static class reachable under many names, and the block of forwarding members near the end gives
 * its methods more names. Each public method that scans text builds its own literal mask first, so
 * quoted text is skipped and no state is kept between calls. Round, square and curly brackets are
 * matched by depth counting in either direction. Angle brackets use two dedicated scans that
 * return -1 once the '<' or '>' reads as an operator.
 */
global using BracketType = JavaToCSharpConverter.BracketType;
global using BracketKind = JavaToCSharpConverter.BracketType;
global using BracketMatching = BracketHelper;
global using Brackets = BracketHelper;
global using BracketUtility = BracketHelper;
global using ParenthesisMatcher = BracketHelper;
global using ParenthesesHelper = BracketHelper;
global using ConvertMethodHelper = BracketHelper;
global using CodeSnippetInfo = BracketHelper;
global using MiscUtil = BracketHelper;

using System;
using System.Collections.Generic;

/// <summary>
/// Bracket matching within a line of code. Brackets inside string and char literals never count.
/// Angle brackets are matched as type-argument brackets: "->" is no bracket, and a '<' that meets
/// ';', '{', '}', "&&", "||" or an unmatched ')' or ']' before its '>' is a less-than operator.
/// </summary>
internal static class BracketHelper
{
    /// <summary>
    /// The two strings are parallel: the same position in each names one pair, and a BracketType
    /// value cast to int indexes both, so the enum's numeric values pick the characters.
    /// </summary>
    private const string OpeningBrackets = "([{<";
    private const string ClosingBrackets = ")]}>";

    /// <summary>
    /// The text between the bracket at openIndex and closeIndex, both excluded. Without closeIndex
    /// the matching closing bracket is used. Returns "" when no match is found.
    /// </summary>
    public static string GetBracketContents(string text, int openIndex, int closeIndex = -1)
    {
        // A negative closeIndex means the match is searched for. ResolveOpening may move openIndex
        // forward to the first '(' when it is not on a bracket: for "foo(a, b)" with openIndex 0
        // the '(' at 3 is used, its match is 8, and the result is "a, b".
        if (closeIndex < 0)
        {
            openIndex = ResolveOpening(text, openIndex, LiteralMask(text));
            closeIndex = FindClosingBracket(text, openIndex);
        }

        // A failed search gives -1 and fails closeIndex <= openIndex. A caller-supplied closeIndex
        // equal to text.Length is accepted and takes the text up to the end.
        if (openIndex < 0 || closeIndex <= openIndex || closeIndex > text.Length)
        {
            return "";
        }

        return text.Substring(openIndex + 1, closeIndex - openIndex - 1);
    }

    /// <summary>
    /// The opening bracket of the given kind that encloses index (the character at index itself
    /// is not counted), or -1.
    /// </summary>
    public static int EnclosingOpeningIndex(string text, int index, BracketType kind)
    {
        char open = OpeningBrackets[(int)kind];
        char close = ClosingBrackets[(int)kind];
        bool[] literal = LiteralMask(text);
        int depth = 0;
        // The scan walks left from just before index. Each closing bracket of the kind raises
        // depth, so the pair it closes is passed over, and the first opener met at depth 0 is the
        // answer. In "f(a(b), c)" with index 8 on 'c', the ')' at 5 and '(' at 3 cancel out, and 1
        // is returned.
        for (int i = Math.Min(index, text.Length) - 1; i >= 0; i--)
        {
            // The '>' of "->" is skipped so an arrow never counts as a closing angle bracket; for
            // the other kinds it changes nothing, because '>' is not their closer.
            if (literal[i] || IsArrow(text, i))
            {
                continue;
            }

            if (text[i] == close)
            {
                depth++;
            }
            else if (text[i] == open)
            {
                if (depth == 0)
                {
                    return i;
                }

                depth--;
            }
        }

        return -1;
    }

    /// <summary>
    /// The bracket closing the one at openIndex, or -1. When openIndex is on no opening bracket,
    /// the first '(' after it is matched (the argument list of a call).
    /// </summary>
    public static int FindClosingBracket(string text, int openIndex)
    {
        bool[] literal = LiteralMask(text);
        openIndex = ResolveOpening(text, openIndex, literal);
        if (openIndex < 0)
        {
            return -1;
        }

        char open = text[openIndex];
        // A '<' is handed to the angle scan, because its match depends on operator rules rather
        // than plain counting.
        if (open == '<')
        {
            return FindClosingAngleBracket(text, openIndex);
        }

        // The scan starts on the opener itself, so depth becomes 1 at once, and the first closer
        // that brings depth back to 0 is the match. Only the pair's own two characters count: in
        // "(a[1])" from 0, the '[' and ']' are ignored and 5 is returned.
        char close = ClosingBrackets[OpeningBrackets.IndexOf(open)];
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            if (literal[i])
            {
                continue;
            }

            if (text[i] == open)
            {
                depth++;
            }
            else if (text[i] == close && --depth == 0)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// The bracket opening the one at closeIndex, or -1.
    /// </summary>
    public static int FindOpeningBracket(string text, int closeIndex)
    {
        // Anything that is not one of the four closing characters gives -1. A bracket inside a
        // literal is also refused, once the mask is built.
        if (text == null || closeIndex < 0 || closeIndex >= text.Length || ClosingBrackets.IndexOf(text[closeIndex]) == -1)
        {
            return -1;
        }

        char close = text[closeIndex];
        if (close == '>')
        {
            return FindOpeningAngleBracket(text, closeIndex);
        }

        bool[] literal = LiteralMask(text);
        if (literal[closeIndex])
        {
            return -1;
        }

        char open = OpeningBrackets[ClosingBrackets.IndexOf(close)];
        int depth = 0;
        // This mirrors the forward scan: the closer at closeIndex itself raises depth to 1, and
        // the opener that returns depth to 0 is the match.
        for (int i = closeIndex; i >= 0; i--)
        {
            if (literal[i])
            {
                continue;
            }

            if (text[i] == close)
            {
                depth++;
            }
            else if (text[i] == open && --depth == 0)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// The first opening bracket of the bracket groups ending at closeIndex, e.g. the first '['
    /// of "[][]" in "int[][]", or -1.
    /// </summary>
    public static int FindOpeningSquareBracket(string text, int closeIndex)
    {
        // For "int[][]" with closeIndex 6, the group opener is 5. The character before it, at 4,
        // is ']', so the group starting at 3 is taken. The character at 2 is 't', so 3 is
        // returned. Whitespace between groups is passed over. A -1 from the first match skips the
        // loop and is returned as is.
        int openIndex = FindOpeningBracket(text, closeIndex);
        while (openIndex > 0)
        {
            int previous = openIndex - 1;
            while (previous >= 0 && char.IsWhiteSpace(text[previous]))
            {
                previous--;
            }

            if (previous < 0 || text[previous] != ']')
            {
                break;
            }

            int groupStart = FindOpeningBracket(text, previous);
            if (groupStart == -1)
            {
                break;
            }

            openIndex = groupStart;
        }

        return openIndex;
    }

    /// <summary>
    /// True when index lies within a bracket pair of the given kind.
    /// </summary>
    public static bool IsInsideBrackets(string text, int index, BracketType kind)
    {
        int openIndex = EnclosingOpeningIndex(text, index, kind);
        if (openIndex == -1)
        {
            return false;
        }

        // For angles, the '<' found going backwards may be an operator or may close before index.
        // The closing '>' is therefore checked too. A -1 from FindClosingAngleBracket makes the
        // result false.
        return kind != BracketType.Angle || index < FindClosingAngleBracket(text, openIndex);
    }

    /// <summary>
    /// The number of outermost bracket groups of the given kind, e.g. 2 for "[][,]".
    /// </summary>
    public static int BracketGroupCount(string text, BracketType kind)
    {
        return BracketGroups(text, kind).Count;
    }

    /// <summary>
    /// The outermost bracket groups of the given kind, brackets included, in order.
    /// </summary>
    public static List<string> BracketGroups(string text, BracketType kind)
    {
        // Depth counting collects each outermost pair. A stray closer at depth 0 is ignored, and a
        // group still open at the end of the text is not added. "[][,]" gives "[]" and "[,]".
        char open = OpeningBrackets[(int)kind];
        char close = ClosingBrackets[(int)kind];
        bool[] literal = LiteralMask(text);
        List<string> groups = new List<string>();
        int depth = 0;
        int groupStart = -1;
        for (int i = 0; i < text.Length; i++)
        {
            if (literal[i] || IsArrow(text, i))
            {
                continue;
            }

            if (text[i] == open)
            {
                if (depth++ == 0)
                {
                    groupStart = i;
                }
            }
            else if (text[i] == close && depth > 0 && --depth == 0)
            {
                groups.Add(text.Substring(groupStart, 1 + i - groupStart));
            }
        }

        return groups;
    }

    /// <summary>
    /// The closing bracket of the group at openIndex and of every '[' group directly after it,
    /// e.g. the last ']' of "[3][4]", or -1.
    /// </summary>
    public static int FindClosingSquareBracket(string text, int openIndex)
    {
        // Starting on an opening bracket, each '[' group that follows after optional whitespace is
        // added on. In "a[3][4]" from 1, the first match is 3, the '[' at 4 matches 6, and the end
        // of the text stops the loop, so 6 is returned.
        if (text == null || openIndex < 0 || openIndex >= text.Length || OpeningBrackets.IndexOf(text[openIndex]) == -1)
        {
            return -1;
        }

        int closeIndex = FindClosingBracket(text, openIndex);
        while (closeIndex > -1)
        {
            int next = closeIndex + 1;
            while (next < text.Length && char.IsWhiteSpace(text[next]))
            {
                next++;
            }

            if (next >= text.Length || text[next] != '[')
            {
                break;
            }

            int groupEnd = FindClosingBracket(text, next);
            if (groupEnd == -1)
            {
                break;
            }

            closeIndex = groupEnd;
        }

        return closeIndex;
    }

    /// <summary>
    /// The '>' closing the type-argument '<' at openIndex, or -1 when that '<' is an operator.
    /// </summary>
    public static int FindClosingAngleBracket(string text, int openIndex)
    {
        if (text == null || openIndex < 0 || openIndex >= text.Length || text[openIndex] != '<')
        {
            return -1;
        }

        bool[] literal = LiteralMask(text);
        int depth = 0;
        // depth counts '<' and '>'. nested counts '(' and '[' opened after the '<', and a '>' met
        // while nested is above 0 leaves depth alone. For "Map<String, List<Integer>> m;" from 3,
        // depth goes 1, 2, 1, 0 and the second '>' at 25 is returned.
        int nested = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            if (literal[i])
            {
                continue;
            }

            switch (text[i])
            {
                case '<':
                    depth++;
                    break;
                case '>':
                    // An arrow anywhere after the '<' means the '<' is treated as an operator.
                    if (IsArrow(text, i))
                    {
                        return -1;
                    }
                    if (nested == 0 && --depth == 0)
                    {
                        return i;
                    }
                    break;
                case '(':
                case '[':
                    nested++;
                    break;
                case ')':
                case ']':
                    // The test reads nested before the decrement. A ')' or ']' seen while nested
                    // is 0 closes a bracket opened before the '<', as in "if (a < b)", so the '<'
                    // is a comparison.
                    if (nested-- == 0)
                    {
                        return -1;
                    }
                    break;
                case ';':
                case '{':
                case '}':
                    return -1;
                case '&':
                case '|':
                    // Only a doubled "&&" or "||" ends the search. A single '&' or '|' does not,
                    // so "<T extends A & B>" still matches.
                    if (i + 1 < text.Length && text[i + 1] == text[i])
                    {
                        return -1;
                    }
                    break;
            }
        }

        return -1;
    }

    /// <summary>
    /// The type-argument '<' opened for the '>' at closeIndex, or -1 when that '>' is an operator.
    /// </summary>
    public static int FindOpeningAngleBracket(string text, int closeIndex)
    {
        // An arrow's '>' is refused before any scanning, so "->" never yields an opener.
        if (text == null || closeIndex < 0 || closeIndex >= text.Length || text[closeIndex] != '>' || IsArrow(text, closeIndex))
        {
            return -1;
        }

        bool[] literal = LiteralMask(text);
        int depth = 0;
        int nested = 0;
        for (int i = closeIndex; i >= 0; i--)
        {
            if (literal[i])
            {
                continue;
            }

            // This is the forward scan reversed: '>' raises depth, '<' lowers it, and ')' and ']'
            // now open nesting while '(' and '[' close it.
            switch (text[i])
            {
                case '>':
                    if (IsArrow(text, i))
                    {
                        return -1;
                    }
                    depth++;
                    break;
                case '<':
                    if (nested == 0 && --depth == 0)
                    {
                        return i;
                    }
                    break;
                case ')':
                case ']':
                    nested++;
                    break;
                case '(':
                case '[':
                    if (nested-- == 0)
                    {
                        return -1;
                    }
                    break;
                case ';':
                case '{':
                case '}':
                    return -1;
                case '&':
                case '|':
                    // When scanning backwards the pair partner lies at i - 1, so "&&" and "||" are
                    // still recognised.
                    if (i > 0 && text[i - 1] == text[i])
                    {
                        return -1;
                    }
                    break;
            }
        }

        return -1;
    }

    /// <summary>
    /// How many '(', '[' and '{' are open before position.
    /// </summary>
    public static int GetNestingLevel(string text, int position)
    {
        return GetOpenBrackets(text, position).Count;
    }

    /// <summary>
    /// The kinds of the brackets still open before position, the innermost on top.
    /// </summary>
    public static Stack<BracketType> GetOpenBrackets(string text, int position)
    {
        bool[] literal = LiteralMask(text);
        Stack<BracketType> open = new Stack<BracketType>();
        // Only characters before position are read. A closer that does not match the kind on top
        // of the stack is ignored, and the stack is left unchanged.
        for (int i = 0; i < Math.Min(position, text.Length); i++)
        {
            if (literal[i])
            {
                continue;
            }

            int kind = OpeningBrackets.IndexOf(text[i]);
            // Only kinds whose numeric value is below Angle are tracked, so '<' and '>' never
            // change the stack. kind is reused for the closing-bracket lookup on the next branch.
            // For "f(a[1], {" the stack ends as Round then Curly, a level of 2.
            if (kind > -1 && kind < (int)BracketType.Angle)
            {
                open.Push((BracketType)kind);
            }
            else if ((kind = ClosingBrackets.IndexOf(text[i])) > -1 && kind < (int)BracketType.Angle && open.Count > 0 && open.Peek() == (BracketType)kind)
            {
                open.Pop();
            }
        }

        return open;
    }

    /// <summary>
    /// The last ']' of at most rank index groups starting at openBracket, as in "a[i][j]";
    /// indexCount is the number of groups taken. Returns -1 when the first group is unmatched.
    /// </summary>
    public static int FindArrayAccessEnd(string text, int openBracket, int rank, out int indexCount)
    {
        indexCount = 0;
        int end = -1;
        int index = openBracket;
        // Each pass needs a '[' at index, so the loop stops at the first other character after
        // optional whitespace. A rank of 0 or less returns -1 with indexCount 0. For "a[i][j][k]"
        // from 1 with rank 2, groups 1..3 and 4..6 are taken, and 6 is returned with indexCount 2.
        while (indexCount < rank && index > -1 && index < text.Length && text[index] == '[')
        {
            int close = FindClosingBracket(text, index);
            if (close == -1)
            {
                break;
            }

            indexCount++;
            end = close;
            index = close + 1;
            while (index < text.Length && char.IsWhiteSpace(text[index]))
            {
                index++;
            }
        }

        return end;
    }

    // Other names callers use for the members above.
    public static string BracketContents(string text, int openIndex, int closeIndex = -1) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetContents(string text, int openIndex, int closeIndex = -1) => GetBracketContents(text, openIndex, closeIndex);
    /// <summary>
    /// Forwards without a closeIndex always search for the match themselves. The forwards that take
    /// a closeIndex pass it through, and a negative value there still triggers the search.
    /// </summary>
    public static string GetParenContents(string text, int openIndex) => GetBracketContents(text, openIndex);
    public static string GetInside(string text, int openIndex, int closeIndex = -1) => GetBracketContents(text, openIndex, closeIndex);
    public static string Inner(string text, int openIndex, int closeIndex) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetParenthesizedContents(string text, int openIndex) => GetBracketContents(text, openIndex);
    public static string GetArguments(string text, int index) => GetBracketContents(text, index);
    public static string GetContentsBetween(string text, int openIndex, int closeIndex) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetInnerText(string text, int openIndex) => GetBracketContents(text, openIndex);
    public static string GetSourceCodeBetween(string text, int openIndex, int closeIndex) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetTextBetweenDelimiters(string text, int openIndex, int closeIndex = -1) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetTextBetween(string text, int openIndex, int closeIndex) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetTextWithin(string text, int openIndex, int closeIndex) => GetBracketContents(text, openIndex, closeIndex);
    public static string GetTextWithinParens(string text, int openIndex) => GetBracketContents(text, openIndex);
    public static int ClosingBracketIndex(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int FindMatchingClosing(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int GetClosingIndex(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int FindClosing(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int FindClosingParen(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int FindClosingParenthesis(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int FindMatchingRightParenthesis(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int IndexOfEndArgList(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int GetMatchingDelimiter(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int IndexOfEndingParen(string text, int openIndex) => FindClosingBracket(text, openIndex);
    public static int OpeningBracketIndex(string text, int closeIndex) => FindOpeningBracket(text, closeIndex);
    public static int FindMatchingOpening(string text, int closeIndex) => FindOpeningBracket(text, closeIndex);
    public static int FindOpening(string text, int closeIndex) => FindOpeningBracket(text, closeIndex);
    public static int FindMatchingLeftParenthesis(string text, int closeIndex) => FindOpeningBracket(text, closeIndex);
    public static int GetMatchingOpeningDelimiter(string text, int closeIndex) => FindOpeningBracket(text, closeIndex);
    public static int ClosingAngleIndex(string text, int openIndex) => FindClosingAngleBracket(text, openIndex);
    public static int GetClosingAngleBracketIndex(string text, int openIndex) => FindClosingAngleBracket(text, openIndex);
    public static int FindClosingAngle(string text, int openIndex) => FindClosingAngleBracket(text, openIndex);
    public static int GetMatchingAngleBracket(string text, int openIndex) => FindClosingAngleBracket(text, openIndex);
    public static int IndexOfEndingAngleBracket(string text, int openIndex) => FindClosingAngleBracket(text, openIndex);
    public static int OpeningAngleIndex(string text, int closeIndex) => FindOpeningAngleBracket(text, closeIndex);
    public static int FindOpeningAngle(string text, int closeIndex) => FindOpeningAngleBracket(text, closeIndex);
    public static int IndexOfStartingAngleBracket(string text, int closeIndex) => FindOpeningAngleBracket(text, closeIndex);
    public static int FindMatchingOpenSquare(string text, int closeIndex) => FindOpeningSquareBracket(text, closeIndex);
    public static int OpeningSquareBracketsIndex(string text, int closeIndex) => FindOpeningSquareBracket(text, closeIndex);
    public static int FindMatchingCloseSquare(string text, int openIndex) => FindClosingSquareBracket(text, openIndex);
    public static int ClosingSquareBracketsIndex(string text, int openIndex) => FindClosingSquareBracket(text, openIndex);
    public static bool IsInside(string text, int index, BracketType kind) => IsInsideBrackets(text, index, kind);
    public static bool IsWithin(string text, int index, BracketType kind) => IsInsideBrackets(text, index, kind);
    public static bool IsWithinBrackets(string text, int index, BracketType kind) => IsInsideBrackets(text, index, kind);
    public static int Count(string text, BracketType kind) => BracketGroupCount(text, kind);
    public static int GetParenthesisDepth(string text, int position) => GetNestingLevel(text, position);

    /// <summary>
    /// index itself when it is on an opening bracket outside literals, else the first '(' after
    /// it outside literals, else -1.
    /// </summary>
    private static int ResolveOpening(string text, int index, bool[] literal)
    {
        // An out-of-range index gives -1 before the mask is read.
        if (text == null || index < 0 || index >= text.Length)
        {
            return -1;
        }

        if (!literal[index] && OpeningBrackets.IndexOf(text[index]) > -1)
        {
            return index;
        }

        // Only '(' is searched for here. So for an index on a name, as in "foo(x)" at 0, the '('
        // at 3 is returned, while square or curly brackets further on are not.
        for (int i = index + 1; i < text.Length; i++)
        {
            if (!literal[i] && text[i] == '(')
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// text[index] is read first, so index must be within the text; a '&gt;' at 0 has nothing
    /// before it and is no arrow.
    /// </summary>
    private static bool IsArrow(string text, int index)
    {
        return text[index] == '>' && index > 0 && text[index - 1] == '-';
    }

    /// <summary>
    /// Marks every character of a string or char literal, quotes included.
    /// </summary>
    private static bool[] LiteralMask(string text)
    {
        // A null text gives an empty mask.
        bool[] literal = new bool[text == null ? 0 : text.Length];
        for (int i = 0; i < literal.Length; i++)
        {
            char quote = text[i];
            if (quote != '"' && quote != '\'')
            {
                continue;
            }

            int end = i + 1;
            // The scan looks for the same quote character that opened the literal. A backslash
            // skips the character after it, so in "a\"b" the escaped quote does not end the
            // literal.
            while (end < text.Length && text[end] != quote)
            {
                if (text[end] == '\\')
                {
                    end++;
                }
                end++;
            }

            // An unterminated literal runs off the end, and the clamp marks everything from its
            // quote to the last character.
            end = Math.Min(end, text.Length - 1);
            for (int k = i; k <= end; k++)
            {
                literal[k] = true;
            }
            // Setting i to the closing quote lets the for step resume just after it, so that quote
            // is not read again as an opening one.
            i = end;
        }

        return literal;
    }
}
