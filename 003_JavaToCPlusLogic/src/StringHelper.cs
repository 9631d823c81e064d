/*
 * Searches, tests and edits C# or Java-like source text while telling code apart from string
 * literals, character literals and comments. SkipNonCode is the shared step. Each code-aware walk
 * starts at index 0 and jumps over a whole literal or comment in one step, so a literal that opens
 * before the requested start position is still recognised as one. Find drives the IndexOf,
 * LastIndexOf, word and replace methods. SplitTopLevel and LastIndexOfTopLevel also keep a bracket
 * stack through TrackBrackets, which asks IsTypeArgumentOpen whether a '<' opens a type argument
 * list. The regions at the end only forward to these members under other names, apart from a few
 * small parsers. The only shared state is CurrentIndentation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Copyright.LorriVik.JavaToCPlusLogic;

/// <summary>
/// Code-aware string search and edit. The "Code" and "Word" searches skip string and character
/// literals and comments; word searches also require identifier boundaries at the ends of the
/// searched text that are identifier characters. Plain ordinal pieces stay in StringExtensions.
/// </summary>
public static class StringHelper
{
	/// <summary>
	/// The indentation of the line being converted, set by the caller that reads the line.
	/// </summary>
	public static string CurrentIndentation {get; set;} = "";

	/// <summary>
	/// Counts only spaces and tabs, so "\t  x" gives "\t  " and a leading '\r' or other whitespace
	/// ends the indentation; empty text gives "".
	/// </summary>
	public static string GetLeadingWhitespace(string text)
	{
		int i = 0;
		while (i < text.Length && (text[i] == ' ' || text[i] == '\t'))
		{
			i++;
		}
		return text.Substring(0, i);
	}

	/// <summary>
	/// Unlike GetLeadingWhitespace, TrimStart removes every char.IsWhiteSpace character, line
	/// breaks included.
	/// </summary>
	public static string TrimLeadingWhitespace(string text)
	{
		return text.TrimStart();
	}

	/// <summary>
	/// A depth of zero or less gives "" because Repeat's loop does not run.
	/// </summary>
	public static string GetIndentation(int depth)
	{
		return Repeat(depth, Indentation.IndentString);
	}

	/// <summary>
	/// Removes up to count leading spaces; a leading tab counts as the whole amount.
	/// </summary>
	public static string RemoveIndentation(string text, int count)
	{
		// Example with count 4: "  x" loses both spaces and gives "x", while "\t\tx" loses only
		// the first tab and gives "\tx". A count of 0 returns the text unchanged.
		int i = 0;
		while (i < text.Length && i < count && (text[i] == ' ' || text[i] == '\t'))
		{
			i++;
			// The tab test comes after the increment, so the tab itself is removed before the loop
			// stops.
			if (text[i - 1] == '\t')
			{
				break;
			}
		}
		return text.Substring(i);
	}

	public static List<string> SplitLines(string text)
	{
		// "\r\n" is replaced first so it counts as one break, and a lone '\r' also breaks.
		// "a\r\nb\rc" gives ["a","b","c"]. A trailing break yields a final empty item, and empty
		// text yields one empty item.
		return new List<string>(text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
	}

	public static char GetCharAtIndex(string text, int index)
	{
		// Out-of-range indexes, negative ones included, give '\0', so callers can probe the
		// characters next to a position without bounds checks.
		return index > -1 && index < text.Length ? text[index] : '\0';
	}

	public static int IndexOf(string text, string find, int startIndex = 0)
	{
		// A start past the end gives -1 instead of throwing, and a negative start is clamped to 0.
		return startIndex > text.Length ? -1 : text.IndexOfOrdinal(find, Math.Max(startIndex, 0));
	}

	public static bool StartsWith(string text, string find)
	{
		return text.StartsWithOrdinal(find);
	}

	public static bool BeginsWith(string text, IReadOnlyList<string> prefixes)
	{
		// Prefixes are tested in list order, and the first match returns; an empty list gives
		// false.
		foreach (string prefix in prefixes)
		{
			if (text.StartsWithOrdinal(prefix))
			{
				return true;
			}
		}
		return false;
	}

	public static string Repeat(int count, string text)
	{
		StringBuilder result = new StringBuilder();
		for (int i = 0; i < count; i++)
		{
			result.Append(text);
		}
		return result.ToString();
	}

	public static int CharCount(string text, char c)
	{
		int count = 0;
		foreach (char t in text)
		{
			if (t == c)
			{
				count++;
			}
		}
		return count;
	}

	public static int SubstringCount(string text, string find)
	{
		int count = 0;
		// The next search starts after the whole match, so counts do not overlap: "aaaa" with "aa"
		// gives 2. An empty find gives 0 because the loop condition fails.
		for (int i = text.IndexOfOrdinal(find); i > -1 && find.Length > 0; i = text.IndexOfOrdinal(find, i + find.Length))
		{
			count++;
		}
		return count;
	}

	public static bool ContainsOtherThan(string text, string allowedChars)
	{
		foreach (char c in text)
		{
			// Empty text contains nothing and gives false, so ConsistsOf treats empty text as
			// consisting of anything.
			if (allowedChars.IndexOf(c) == -1)
			{
				return true;
			}
		}
		return false;
	}

	public static bool ConsistsOf(string text, string allowedChars)
	{
		return !ContainsOtherThan(text, allowedChars);
	}

	public static string RemoveWhitespace(string text)
	{
		StringBuilder result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			// This is not code-aware: whitespace inside string and character literals is removed
			// as well.
			if (!char.IsWhiteSpace(c))
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Collapses runs of spaces and tabs after the indentation into one space, outside literals
	/// and comments, and drops trailing spaces.
	/// </summary>
	public static void NormalizeSpaces(ref string text)
	{
		string indent = GetLeadingWhitespace(text);
		StringBuilder result = new StringBuilder(indent);
		for (int i = indent.Length; i < text.Length;)
		{
			// A literal or comment starting here is copied verbatim, so its spacing is kept.
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				result.Append(text, i, next - i);
				i = next;
			}
			else if (text[i] == ' ' || text[i] == '\t')
			{
				// A run of spaces and tabs is consumed as a whole and written as one space only
				// when more text follows. This is how trailing spaces are dropped: "  a \t b  "
				// becomes "  a b".
				while (i < text.Length && (text[i] == ' ' || text[i] == '\t'))
				{
					i++;
				}
				if (i < text.Length)
				{
					result.Append(' ');
				}
			}
			else
			{
				result.Append(text[i]);
				i++;
			}
		}
		text = result.ToString();
	}

	/// <summary>
	/// Drops the line-comment marker that follows the indentation, keeping the indentation.
	/// </summary>
	public static string UncommentLine(string line)
	{
		// Only a "//" that directly follows the indentation is removed, and the text after it is
		// kept as is. "  // x" becomes "   x". A block comment is not touched.
		string indent = GetLeadingWhitespace(line);
		if (line.Length >= indent.Length + 2 && line[indent.Length] == '/' && line[indent.Length + 1] == '/')
		{
			return indent + line.Substring(indent.Length + 2);
		}
		return line;
	}

	#region literals

	/// <summary>
	/// The index of the quote that closes the string literal opening at start, or -1.
	/// </summary>
	public static int FindStringLiteralEnd(string text, int start)
	{
		if (start < 0 || start >= text.Length)
		{
			return -1;
		}
		// A text block opening with three quotes ends at the next three quotes, and the index of
		// their last quote is returned: for """ab""" that is 7.
		if (string.CompareOrdinal(text, start, "\"\"\"", 0, 3) == 0)
		{
			int close = text.IndexOfOrdinal("\"\"\"", start + 3);
			return close == -1 ? -1 : close + 2;
		}
		// Because && binds tighter than ||, this reads as "preceded by '@'" or "preceded by '@$'".
		// The form "$@" is caught by its '@'. In a verbatim literal a backslash is an ordinary
		// character and a doubled quote stands for one quote.
		bool verbatim = start > 0 && text[start - 1] == '@' || start > 1 && text[start - 1] == '$' && text[start - 2] == '@';
		for (int i = start + 1; i < text.Length; i++)
		{
			// In a regular literal a backslash skips the next character, so \" does not close it.
			// Unlike character literals, a regular string does not stop at a line break.
			if (text[i] == '\\' && !verbatim)
			{
				i++;
			}
			else if (text[i] == '"')
			{
				if (verbatim && i + 1 < text.Length && text[i + 1] == '"')
				{
					i++;
				}
				else
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The index of the quote that closes the character literal opening at start, or -1.
	/// </summary>
	public static int FindCharLiteralEnd(string text, int start)
	{
		if (start < 0 || start >= text.Length)
		{
			return -1;
		}
		// A backslash escapes the next character, so '\'' closes at its last quote. A line break
		// ends the search with -1, so a lone apostrophe cannot pair with a quote on a later line.
		for (int i = start + 1; i < text.Length; i++)
		{
			if (text[i] == '\\')
			{
				i++;
			}
			else if (text[i] == '\'')
			{
				return i;
			}
			else if (text[i] == '\n')
			{
				return -1;
			}
		}
		return -1;
	}

	/// <summary>
	/// The index of the quote that opens the character literal closing at end, or -1.
	/// </summary>
	public static int FindCharLiteralStart(string text, int end)
	{
		// The walk starts at 0 and skips literals whole, so an apostrophe inside a string is never
		// taken as an opener. For "x = 'a';" and end 6, the literal at 4 closes at 6, and 4 is
		// returned.
		for (int i = 0; i < text.Length && i < end;)
		{
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				if (text[i] == '\'' && next - 1 == end)
				{
					return i;
				}
				i = next;
			}
			else
			{
				i++;
			}
		}
		return -1;
	}

	/// <summary>
	/// The literal that text starts with, quotes included; the whole text if it is unterminated.
	/// </summary>
	public static string GetStringLiteral(string text)
	{
		// Only a quote at index 0 counts, so a prefixed "@\"x\"" gives "". For "\"ab\" + c" the
		// result is "\"ab\"".
		if (text.Length == 0 || text[0] != '"' && text[0] != '\'')
		{
			return "";
		}
		int end = text[0] == '"' ? FindStringLiteralEnd(text, 0) : FindCharLiteralEnd(text, 0);
		return end == -1 ? text : text.Substring(0, end + 1);
	}

	/// <summary>
	/// The literal that text ends with, quotes included, or "".
	/// </summary>
	public static string GetStringLiteralBefore(string text)
	{
		// A literal is returned only if its span reaches the very end of the text. Trailing
		// whitespace or a trailing comment after it gives "". An unterminated string also
		// qualifies, because SkipNonCode carries it to the end.
		for (int i = 0; i < text.Length;)
		{
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				if ((text[i] == '"' || text[i] == '\'') && next == text.Length)
				{
					return text.Substring(i);
				}
				i = next;
			}
			else
			{
				i++;
			}
		}
		return "";
	}

	public static bool IsStringLiteral(string text)
	{
		// One '@' or '$' before the opening quote is allowed. The literal must close at the last
		// character, so "\"a\" + \"b\"" is false, and the length test rejects a lone quote.
		text = text.Trim();
		int start = text.StartsWithOrdinal("@\"") || text.StartsWithOrdinal("$\"") ? 1 : 0;
		return text.Length > start + 1 && text[start] == '"' && FindStringLiteralEnd(text, start) == text.Length - 1;
	}

	public static bool IsCharLiteral(string text)
	{
		text = text.Trim();
		// The length test rejects the empty pair "''".
		return text.Length > 2 && text[0] == '\'' && FindCharLiteralEnd(text, 0) == text.Length - 1;
	}

	public static bool IsBooleanLiteral(string text)
	{
		// Both lowercase and capitalized spellings count, after trimming.
		return text.Trim().IsOneOf("true", "false", "True", "False");
	}

	public static bool IsNullLiteral(string text)
	{
		return text.Trim().IsOneOf("null", "nullptr", "NULL", "Nothing");
	}

	/// <summary>
	/// Whether index lies within a string or character literal (its quotes included).
	/// </summary>
	public static bool IsInStringLiteral(string text, int index)
	{
		// Literals reached by the walk from 0 are tested against index, quotes included. An index
		// inside a comment gives false, and an unterminated string covers the rest of the text.
		// For "a \"b\" c", index 3 gives true.
		for (int i = 0; i < text.Length && i <= index;)
		{
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				if ((text[i] == '"' || text[i] == '\'') && index < next)
				{
					return true;
				}
				i = next;
			}
			else
			{
				i++;
			}
		}
		return false;
	}

	/// <summary>
	/// Where the literal or comment starting at index ends (the index after it), or index itself
	/// when code starts there.
	/// </summary>
	private static int SkipNonCode(string text, int index)
	{
		// The caller must pass index < text.Length. The loops that call this keep to that.
		char c = text[index];
		if (c == '"')
		{
			int end = FindStringLiteralEnd(text, index);
			// An unterminated string is treated as running to the end of the text.
			return end == -1 ? text.Length : end + 1;
		}
		if (c == '\'')
		{
			int end = FindCharLiteralEnd(text, index);
			// An unterminated apostrophe is treated as ordinary code, so the walk moves on one
			// character.
			return end == -1 ? index : end + 1;
		}
		if (c == '/' && index + 1 < text.Length)
		{
			if (text[index + 1] == '/')
			{
				int end = text.IndexOf('\n', index);
				// A line comment ends before its '\n', so the line break itself is scanned as
				// code.
				return end == -1 ? text.Length : end;
			}
			if (text[index + 1] == '*')
			{
				int end = text.IndexOfOrdinal("*/", index + 2);
				return end == -1 ? text.Length : end + 2;
			}
		}
		return index;
	}

	#endregion

	#region searches

	private static bool IsIdentifierChar(char c)
	{
		// '$' counts because Java allows it in identifiers. char.IsLetterOrDigit also accepts
		// non-ASCII letters.
		return char.IsLetterOrDigit(c) || c == '_' || c == '$';
	}

	private static bool MatchesHere(ReadOnlySpan<char> text, int index, string find, bool matchCase)
	{
		// Out-of-range positions give false instead of throwing.
		return index > -1 && index + find.Length <= text.Length && text.Slice(index, find.Length).Equals(find, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
	}

	private static bool HasWordBoundaries(ReadOnlySpan<char> text, int index, string find)
	{
		// A boundary is checked only at an end of find that is an identifier character. "count"
		// fails in "recount" and matches in "count+1", while a find such as "(" never fails this
		// test.
		if (find.Length == 0)
		{
			return true;
		}
		if (IsIdentifierChar(find[0]) && index > 0 && IsIdentifierChar(text[index - 1]))
		{
			return false;
		}
		int after = index + find.Length;
		return !(IsIdentifierChar(find[find.Length - 1]) && after < text.Length && IsIdentifierChar(text[after]));
	}

	/// <summary>
	/// Scans text outside literals and comments and returns the last match starting in
	/// [startIndex, lastStart], or the first such match when first is set.
	/// </summary>
	private static int Find(string text, string find, int startIndex, int lastStart, bool matchCase, bool wholeWord, bool first)
	{
		// An empty find never matches.
		int found = -1;
		if (find.Length == 0)
		{
			return -1;
		}
		for (int i = 0; i < text.Length && i <= lastStart;)
		{
			// The match test runs before the literal or comment is skipped. A find that begins
			// with a quote or "//" can therefore match where a literal or comment opens, but a
			// match that starts inside one is never found.
			if (i >= startIndex && MatchesHere(text, i, find, matchCase) && (!wholeWord || HasWordBoundaries(text, i, find)))
			{
				if (first)
				{
					return i;
				}
				// When first is false, the latest match is kept and the walk goes on to lastStart.
				found = i;
			}
			int next = SkipNonCode(text, i);
			i = next > i ? next : i + 1;
		}
		return found;
	}

	public static int IndexOfCode(string text, string find, int startIndex = 0, bool matchCase = true)
	{
		return Find(text, find, startIndex, int.MaxValue, matchCase, false, true);
	}

	public static int IndexOfCode(string text, char find, int startIndex = 0)
	{
		return Find(text, find.ToString(), startIndex, int.MaxValue, true, false, true);
	}

	public static int LastIndexOfCode(string text, string find, int startIndex = -1, bool matchCase = true)
	{
		// startIndex is the latest match start allowed, and a negative value means the whole text.
		// For "a,b,c", "," and 2 the result is 1.
		return Find(text, find, 0, startIndex < 0 ? int.MaxValue : startIndex, matchCase, false, false);
	}

	public static int LastIndexOfCode(string text, char find, int startIndex = -1)
	{
		return LastIndexOfCode(text, find.ToString(), startIndex, true);
	}

	public static int IndexOfWord(string text, string word, int startIndex = 0, bool matchCase = true)
	{
		return Find(text, word, startIndex, int.MaxValue, matchCase, true, true);
	}

	/// <summary>
	/// The last match at or before startIndex, outside literals, that starts a word; it may go on
	/// as a longer word: the lambda pass finds "DorbevoLambdaToken1" by its prefix.
	/// </summary>
	public static int LastIndexOfWord(string text, string word, int startIndex = -1, bool matchCase = true)
	{
		// Only the left boundary is required. In "aFoo Foo1", "Foo" gives 5 although '1' follows.
		// In "Foo aFoo", the match at 5 is preceded by 'a', so the search repeats up to 4 and
		// returns 0. At 0 nothing precedes the match, so the loop stops.
		int found = LastIndexOfCode(text, word, startIndex, matchCase);
		while (found > 0 && IsIdentifierChar(word[0]) && IsIdentifierChar(text[found - 1]))
			found = LastIndexOfCode(text, word, found - 1, matchCase);
		return found;
	}

	public static bool ContainsWord(string text, string word)
	{
		return IndexOfWord(text, word) > -1;
	}

	public static bool ContainsOutsideLiterals(string text, string find)
	{
		return IndexOfCode(text, find) > -1;
	}

	/// <summary>
	/// Plain search (literals included).
	/// </summary>
	public static int IndexOfText(string text, string find, int startIndex = 0, bool matchCase = true)
	{
		if (startIndex > text.Length)
		{
			return -1;
		}
		return text.IndexOf(find, Math.Max(startIndex, 0), matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Search that includes literals and comments, optionally for whole words only.
	/// </summary>
	public static int IndexOfIncludingLiterals(string text, string find, int startIndex, bool allowPartialWord, bool matchCase)
	{
		// The next try starts one character on, so overlapping candidates are tested too. The
		// first one with word boundaries is returned, or the first one of all when
		// allowPartialWord is set.
		for (int i = IndexOfText(text, find, startIndex, matchCase); i > -1; i = IndexOfText(text, find, i + 1, matchCase))
		{
			if (allowPartialWord || HasWordBoundaries(text, i, find))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The last index of c at or before startIndex that is outside literals and outside any
	/// bracket pair.
	/// </summary>
	public static int LastIndexOfTopLevel(string text, char c, int startIndex)
	{
		int found = -1;
		Stack<char> open = new Stack<char>();
		for (int i = 0; i < text.Length && i <= startIndex;)
		{
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				i = next;
				continue;
			}
			char t = text[i];
			// The test comes before TrackBrackets, so a bracket character being sought counts if
			// it opens at top level. For "f(a,b),c" and ',' the result is 6, because the comma at
			// 3 lies inside the parentheses.
			if (open.Count == 0 && t == c)
			{
				found = i;
			}
			TrackBrackets(open, text, i);
			i++;
		}
		return found;
	}

	/// <summary>
	/// Splits at separator where it stands outside literals and outside brackets; an angle
	/// bracket counts only where it opens a type argument list.
	/// </summary>
	public static List<string> SplitTopLevel(string text, char separator, bool trimItems = false)
	{
		List<string> items = new List<string>();
		Stack<char> open = new Stack<char>();
		int itemStart = 0;
		for (int i = 0; i < text.Length;)
		{
			int next = SkipNonCode(text, i);
			if (next > i)
			{
				i = next;
				continue;
			}
			char t = text[i];
			if (t == separator && open.Count == 0)
			{
				// The separator is not passed to TrackBrackets, so a bracket used as separator
				// opens nothing.
				items.Add(text.Substring(itemStart, i - itemStart));
				itemStart = i + 1;
			}
			else
			{
				TrackBrackets(open, text, i);
			}
			i++;
		}
		// The result always has at least one item: "" gives [""], "a,,b" gives ["a","","b"], and a
		// trailing separator adds a final "". "Map<K,V> m, int n" split at ',' gives ["Map<K,V>
		// m", " int n"].
		items.Add(text.Substring(itemStart));
		if (trimItems)
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i] = items[i].Trim();
			}
		}
		return items;
	}

	/// <summary>
	/// Keeps the stack of open brackets up to date for the character at index. A '&gt;' closes
	/// only an open type argument list; a closing bracket also closes any such list left open.
	/// </summary>
	private static void TrackBrackets(Stack<char> open, string text, int index)
	{
		char c = text[index];
		// '<' is pushed only when IsTypeArgumentOpen accepts it, so comparisons and shifts do not
		// change the depth.
		if (c == '(' || c == '[' || c == '{' || c == '<' && IsTypeArgumentOpen(text, index))
		{
			open.Push(c);
		}
		else if (c == '>' && open.Count > 0 && open.Peek() == '<')
		{
			open.Pop();
		}
		else if (c == ')' || c == ']' || c == '}')
		{
			// A '<' still open when a closing bracket arrives is dropped first. Then one open
			// bracket is popped whatever its kind, and a closer with an empty stack is ignored.
			while (open.Count > 0 && open.Peek() == '<')
			{
				open.Pop();
			}
			if (open.Count > 0)
			{
				open.Pop();
			}
		}
	}

	/// <summary>
	/// Whether the '&lt;' at index opens a type argument list: it closes before any character that
	/// cannot stand in one.
	/// </summary>
	private static bool IsTypeArgumentOpen(string text, int index)
	{
		// "a < b" reads as a comparison: a space on both sides of the bracket.
		char before = index > 0 ? text[index - 1] : ' ';
		// The bracket is rejected when the character before it is neither an identifier character
		// nor a space, as in "(<". It is also rejected when a space stands on both sides. At index
		// 0 the character before counts as a space.
		if (!IsIdentifierChar(before) && (before != ' ' || index + 1 < text.Length && text[index + 1] == ' '))
		{
			return false;
		}
		// Depth follows nested brackets, and the list is confirmed only when the first '<' closes.
		// Only identifier characters and " \t,.?[]&*:" may stand between. "Map<String,
		// List<Integer>> m" gives true. "i<n; i++" gives false at ';', and text that never closes
		// gives false.
		int depth = 0;
		for (int i = index; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '<')
			{
				depth++;
			}
			else if (c == '>')
			{
				if (--depth == 0)
				{
					return true;
				}
			}
			else if (!IsIdentifierChar(c) && " \t,.?[]&*:".IndexOf(c) == -1)
			{
				return false;
			}
		}
		return false;
	}

	public static char NextNonSpaceChar(string text, int index)
	{
		// A negative index is clamped to 0, and '\0' means only whitespace follows.
		for (int i = Math.Max(index, 0); i < text.Length; i++)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				return text[i];
			}
		}
		return '\0';
	}

	public static char PreviousNonSpaceChar(string text, int index)
	{
		// An index past the end is clamped to the last character. Empty or all-whitespace text
		// gives '\0'.
		for (int i = Math.Min(index, text.Length - 1); i > -1; i--)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				return text[i];
			}
		}
		return '\0';
	}

	/// <summary>
	/// Whether find stands at index, after any whitespace there when skipWhitespace is set.
	/// </summary>
	public static bool StartsWithAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		return MatchStart(text, index, find, skipWhitespace, matchCase) > -1;
	}

	public static bool StartsWithAt(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true)
	{
		return StartsWithAt(text, index, find.ToString(), skipWhitespace, matchCase);
	}

	/// <summary>
	/// Whether find ends at index, before any whitespace there when skipWhitespace is set.
	/// </summary>
	public static bool EndsWithAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		// index is where the match should end. For "foo  " with index 4, the spaces are skipped
		// back to 2, and "foo" is matched from 0.
		return MatchEndStart(text, index, find, skipWhitespace, matchCase) > -1;
	}

	public static bool EndsWithAt(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true)
	{
		return EndsWithAt(text, index, find.ToString(), skipWhitespace, matchCase);
	}

	/// <summary>
	/// As StartsWithAt, and the match is a whole word.
	/// </summary>
	public static bool StartsWithWord(ReadOnlySpan<char> text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		int start = MatchStart(text, index, find, skipWhitespace, matchCase);
		return start > -1 && HasWordBoundaries(text, start, find);
	}

	public static bool StartsWithWord(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		return StartsWithWord(text.AsSpan(), index, find, skipWhitespace, matchCase);
	}

	public static bool StartsWithWord(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true)
	{
		return StartsWithWord(text.AsSpan(), index, find.ToString(), skipWhitespace, matchCase);
	}

	/// <summary>
	/// As EndsWithAt, and the match is a whole word.
	/// </summary>
	public static bool EndsWithWord(ReadOnlySpan<char> text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		int start = MatchEndStart(text, index, find, skipWhitespace, matchCase);
		return start > -1 && HasWordBoundaries(text, start, find);
	}

	public static bool EndsWithWord(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true)
	{
		return EndsWithWord(text.AsSpan(), index, find, skipWhitespace, matchCase);
	}

	private static int MatchStart(ReadOnlySpan<char> text, int index, string find, bool skipWhitespace, bool matchCase)
	{
		// A negative index fails at once. Whitespace is skipped forward before matching, and the
		// match start is returned for boundary checks.
		if (index < 0)
		{
			return -1;
		}
		while (skipWhitespace && index < text.Length && char.IsWhiteSpace(text[index]))
		{
			index++;
		}
		return MatchesHere(text, index, find, matchCase) ? index : -1;
	}

	private static int MatchEndStart(ReadOnlySpan<char> text, int index, string find, bool skipWhitespace, bool matchCase)
	{
		// An index at or past the end fails. If skipping reaches -1, the computed start is
		// negative and MatchesHere rejects it.
		if (index >= text.Length)
		{
			return -1;
		}
		while (skipWhitespace && index > -1 && char.IsWhiteSpace(text[index]))
		{
			index--;
		}
		int start = index - find.Length + 1;
		return MatchesHere(text, start, find, matchCase) ? start : -1;
	}

	#endregion

	#region replacements

	private static string ReplaceInCode(string text, string find, string replacement, bool replaceAll, bool matchCase, bool wholeWord)
	{
		int position = Find(text, find, 0, int.MaxValue, matchCase, wholeWord, true);
		while (position > -1)
		{
			// Each replacement rebuilds the text. The next search starts after the inserted text,
			// so a replacement that contains find is not replaced again: ReplaceWord("a b", "a",
			// "aa") gives "aa b".
			text = text.Remove(position, find.Length).Insert(position, replacement);
			if (!replaceAll)
			{
				break;
			}
			// Find walks the rebuilt text from 0 again, so literals and word boundaries are judged
			// in the text as already changed.
			position = Find(text, find, position + replacement.Length, int.MaxValue, matchCase, wholeWord, true);
		}
		return text;
	}

	/// <summary>
	/// Replaces whole-word occurrences outside literals and comments.
	/// </summary>
	public static string ReplaceWord(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true)
	{
		return ReplaceInCode(text, find, replacement, replaceAll, matchCase, true);
	}

	/// <summary>
	/// Replaces occurrences outside literals and comments, parts of words included.
	/// </summary>
	public static string ReplaceText(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true)
	{
		return ReplaceInCode(text, find, replacement, replaceAll, matchCase, false);
	}

	public static string ReplaceFirst(string text, string find, string replacement, bool wholeWord, bool matchCase)
	{
		return ReplaceInCode(text, find, replacement, false, matchCase, wholeWord);
	}

	#endregion

	#region names under which callers use the members above

	/// <summary>
	/// The members from here on pass their arguments through to a member above or to an ordinal
	/// string extension without change, so literal skipping and word rules are those of the target.
	/// </summary>
	public static string IndentString => Indentation.IndentString;
	public static string GetIndentation(string text) => GetLeadingWhitespace(text);
	public static string LeadingWhitespace(string text) => GetLeadingWhitespace(text);
	public static string LeadingWhiteSpace(string text) => GetLeadingWhitespace(text);
	public static string GetLeadingWhiteSpace(string text) => GetLeadingWhitespace(text);
	public static string GetTabIndent(string text) => GetLeadingWhitespace(text);
	public static string IndentOf(int depth) => GetIndentation(depth);
	public static string Outdent(string text, int count) => RemoveIndentation(text, count);
	/// <summary>
	/// Despite its name this only removes indentation and adds none.
	/// </summary>
	public static string Reindent(string text, int count) => RemoveIndentation(text, count);
	public static string RepeatText(int count, string text) => Repeat(count, text);
	public static int CountChar(string text, char c) => CharCount(text, c);
	public static int CountOf(string text, char c) => CharCount(text, c);
	public static int CountOccurrences(string text, char c) => CharCount(text, c);
	public static void CollapseSpaces(ref string text) => NormalizeSpaces(ref text);
	public static string RemoveWhiteSpace(string text) => RemoveWhitespace(text);
	/// <summary>
	/// Only trailing whitespace is removed.
	/// </summary>
	public static string CleanLine(string line) => line.TrimEnd();
	/// <summary>
	/// Splits at line breaks only, not at ';'.
	/// </summary>
	public static List<string> SplitIntoStatements(string text) => SplitLines(text);
	public static char CharAt(string text, int index) => GetCharAtIndex(text, index);
	public static bool BeginsWith(string text, string prefix) => text.StartsWithOrdinal(prefix);
	public static bool StartsWithText(string text, string prefix) => text.StartsWithOrdinal(prefix);
	public static bool EndsWithText(string text, string suffix) => text.EndsWithOrdinal(suffix);
	public static bool EndsWith(string text, string suffix) => text.EndsWithOrdinal(suffix);
	public static bool StartsWithOrdinal(string text, string prefix) => text.StartsWithOrdinal(prefix);
	public static bool EndsWithOrdinal(string text, string suffix) => text.EndsWithOrdinal(suffix);
	public static int IndexOfOrdinal(string text, string find) => text.IndexOfOrdinal(find);
	public static int IndexOfOrdinal(string text, string find, int startIndex) => text.IndexOfOrdinal(find, startIndex);
	public static int LastIndexOfOrdinal(string text, string find) => text.LastIndexOfOrdinal(find);
	public static int LastIndexOfOrdinal(string text, string find, int startIndex) => text.LastIndexOfOrdinal(find, startIndex);
	/// <summary>
	/// A plain ordinal search that does not skip literals or comments.
	/// </summary>
	public static int LastIndexOf(string text, string find, int startIndex) => text.LastIndexOfOrdinal(find, startIndex);
	public static bool ContainsAny(string text, IReadOnlyList<string> values) => text.ContainsAnyOrdinal(values);
	public static string RemoveSpaces(string text) => text.RemoveSpaces();
	public static string ReplaceAt(string text, int startIndex, int length, string newText) => text.ReplaceAt(startIndex, length, newText);
	public static string ReplaceRange(string text, int startIndex, int length, string newText) => text.ReplaceAt(startIndex, length, newText);
	public static string ReplaceCharAt(string text, int index, string newText) => text.ReplaceCharAt(index, newText);
	public static string ReplaceCharAt(string text, int index, char newChar) => text.ReplaceCharAt(index, newChar);
	public static int CharLiteralEnd(string text, int start) => FindCharLiteralEnd(text, start);
	public static int StringLiteralEnd(string text, int start) => FindStringLiteralEnd(text, start);
	public static int IndexOfClosingQuote(string text, int start) => FindStringLiteralEnd(text, start);
	public static bool IsQuotedString(string text) => IsStringLiteral(text);
	public static int FindInCode(string text, string find, int startIndex = 0, bool matchCase = true) => IndexOfCode(text, find, startIndex, matchCase);
	public static int CodeIndexOf(string text, string find, int startIndex = 0, bool matchCase = true) => IndexOfCode(text, find, startIndex, matchCase);
	/// <summary>
	/// IndexOfCode skips comments as well as quoted text.
	/// </summary>
	public static int IndexOfOutsideQuotes(string text, string find, int startIndex = 0, bool matchCase = true) => IndexOfCode(text, find, startIndex, matchCase);
	public static int IndexOfOutsideQuotes(string text, char find, int startIndex = 0) => IndexOfCode(text, find, startIndex);
	public static int IndexOfOutsideLiterals(string text, string find, int startIndex = 0, bool matchCase = true) => IndexOfCode(text, find, startIndex, matchCase);
	public static int IndexOfOutsideStrings(string text, string find, int startIndex = 0, bool matchCase = true) => IndexOfCode(text, find, startIndex, matchCase);
	public static int IndexOfOutsideStrings(string text, char find, int startIndex = 0) => IndexOfCode(text, find, startIndex);
	public static int IndexOfWholeWord(string text, string word, int startIndex = 0, bool matchCase = true) => IndexOfWord(text, word, startIndex, matchCase);
	public static int IndexOfToken(string text, string word, int startIndex = 0, bool matchCase = true) => IndexOfWord(text, word, startIndex, matchCase);
	public static int IndexOfExpression(string text, string expression, int startIndex = 0) => IndexOfWord(text, expression, startIndex);
	public static int FindIdentifier(string text, string word, int startIndex = 0, bool matchCase = true) => IndexOfWord(text, word, startIndex, matchCase);
	public static int FindQualifiedIdentifier(string text, string word, int startIndex = 0, bool matchCase = true) => IndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// Unlike LastIndexOfWord, this requires a boundary at both ends, so "Foo" is not found in
	/// "Foo1".
	/// </summary>
	public static int LastIndexOfWholeWord(string text, string word, int startIndex = -1, bool matchCase = true) => Find(text, word, 0, startIndex < 0 ? int.MaxValue : startIndex, matchCase, true, false);
	public static char NextNonBlank(string text, int index) => NextNonSpaceChar(text, index);
	public static char NextNonWhitespaceChar(string text, int index) => NextNonSpaceChar(text, index);
	public static char NextNonWhiteSpaceChar(string text, int index) => NextNonSpaceChar(text, index);
	public static char PreviousNonBlank(string text, int index) => PreviousNonSpaceChar(text, index);
	public static char PreviousNonWhitespaceChar(string text, int index) => PreviousNonSpaceChar(text, index);
	public static char PreviousNonWhiteSpaceChar(string text, int index) => PreviousNonSpaceChar(text, index);
	public static char NonSpaceCharBefore(string text, int index) => PreviousNonSpaceChar(text, index);
	/// <summary>
	/// With an index argument this is StartsWithAt, not the two-argument prefix test.
	/// </summary>
	public static bool StartsWith(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool MatchesAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool MatchesAt(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool NextTextIs(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool StartsWithCode(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool StartsWithCode(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool StartsWithAfterIndent(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool StartsWithAfterIndent(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool MatchExists(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	/// <summary>
	/// skipWhitespace still applies; with false the character must stand exactly at index.
	/// </summary>
	public static bool NextNonSpaceIs(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true) => StartsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool EndsWith(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => EndsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool PreviousTextIs(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => EndsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool MatchesBefore(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => EndsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool MatchesBefore(string text, int index, char find, bool skipWhitespace = true, bool matchCase = true) => EndsWithAt(text, index, find, skipWhitespace, matchCase);
	public static bool IsIdentifierAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithWord(text, index, find, skipWhitespace, matchCase);
	public static bool IsTokenAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithWord(text, index, find, skipWhitespace, matchCase);
	public static bool HasArgumentAt(string text, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StartsWithWord(text, index, find, skipWhitespace, matchCase);
	public static string ReplaceWholeWord(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true) => ReplaceWord(text, find, replacement, replaceAll, matchCase);
	public static string ReplaceName(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true) => ReplaceWord(text, find, replacement, replaceAll, matchCase);
	/// <summary>
	/// ReplaceToken is a part-word replacement, unlike ReplaceName and ReplaceWholeWord.
	/// </summary>
	public static string ReplaceToken(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true) => ReplaceText(text, find, replacement, replaceAll, matchCase);
	/// <summary>
	/// Unlike string.Replace, text inside literals and comments is left alone.
	/// </summary>
	public static string Replace(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true) => ReplaceText(text, find, replacement, replaceAll, matchCase);
	public static List<string> Split(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> split(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> SplitOutsideParentheses(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> SplitOutsideGroupings(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> SplitOutsideBrackets(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> SplitAtPrimaryDelimiter(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);
	public static List<string> GetParameterListFromParameterSet(string text, char separator, bool trimItems = false) => SplitTopLevel(text, separator, trimItems);

	#endregion

	#region CodeLineHelper members and other requested names

	public static string FormatLine(string line) => CleanLine(line);
	public static int IndexOfCompactWord(string text, string word, int startIndex = 0, bool matchCase = true) => IndexOfWord(text, word, startIndex, matchCase);
	public static int NextCodeLineIndex(IReadOnlyList<string> lines, int startIndex) => ExpressionHelper.NextCodeLine(lines, startIndex);
	public static string GetSimpleName(string typeName) => ExpressionHelper.GetSimpleTypeName(typeName);
	/// <summary>
	/// The text before the first assignment '=' outside brackets and literals, trimmed; the whole
	/// text, trimmed, when there is none. "int x = 5" gives "int x"; "a == b" has no assignment.
	/// </summary>
	public static string GetTextBeforeEquals(string text)
	{
		int index = -1;
		// IndexOfCode skips '=' characters inside literals and comments.
		while ((index = StringHelper.IndexOfCode(text, '=', index + 1)) > -1)
		{
			char before = index > 0 ? text[index - 1] : ' ';
			char after = index + 1 < text.Length ? text[index + 1] : ' ';
			if (after == '=')
			{
				// Moving past the second '=' of "==" keeps it from being taken as an assignment on
				// the next search. "a == b" therefore finds none and returns "a == b".
				index++;
				continue;
			}
			// An '=' that ends "==", "!=", "<=" or ">=" belongs to a comparison.
			if (before == '=' || before == '!' || before == '<' || before == '>')
				continue;
			// Only an '=' at nesting level 0 is taken.
			if (BracketHelper.GetNestingLevel(text, index) == 0)
				return text.Substring(0, index).Trim();
		}
		return text.Trim();
	}

	/// <summary>
	/// True for a literal (number, string, character, true, false, null) or a plain or qualified
	/// name such as "count" or "Outer.LIMIT".
	/// </summary>
	public static bool IsSimpleExpression(string text)
	{
		text = text.Trim();
		if (text.Length == 0)
			return false;
		if (StringHelper.IsStringLiteral(text) || StringHelper.IsCharLiteral(text) || StringHelper.IsBooleanLiteral(text) || StringHelper.IsNullLiteral(text))
			return true;
		// A number is a digit, or '-' and a digit, followed only by letters, digits, '.' and '_'.
		// So "1e5", "0x1F", "3.14f" and "-2" pass, while "1e-5" fails on its second '-'.
		if (char.IsDigit(text[0]) || (text[0] == '-' && text.Length > 1 && char.IsDigit(text[1])))
		{
			for (int i = 1; i < text.Length; i++)
			{
				if (!char.IsLetterOrDigit(text[i]) && text[i] != '.' && text[i] != '_')
					return false;
			}
			return true;
		}
		// Each dot-separated part must pass IdentifierHelper.IsIdentifier.
		foreach (string part in text.Split('.'))
		{
			if (!IdentifierHelper.IsIdentifier(part))
				return false;
		}
		return true;
	}

	public static bool MatchesAt(string text, int index, IReadOnlyList<string> finds, bool skipWhitespace, bool matchCase = true)
	{
		// True when any entry matches at index; an empty list gives false.
		foreach (string find in finds)
		{
			if (StartsWithAt(text, index, find, skipWhitespace, matchCase))
				return true;
		}
		return false;
	}

	public static bool MatchesBefore(string text, int index, IReadOnlyList<string> finds, bool skipWhitespace, bool matchCase = true)
	{
		// True when any entry ends at index; an empty list gives false.
		foreach (string find in finds)
		{
			if (EndsWithAt(text, index, find, skipWhitespace, matchCase))
				return true;
		}
		return false;
	}

	#endregion
}
