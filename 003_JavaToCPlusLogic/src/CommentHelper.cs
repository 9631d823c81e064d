/*
 * Finds, splits off and adds "//" line comments in lines of source during conversion, and comments
 * out whole lines. Remove and IndexOfComment search for CurrentCommentStart, a static marker
 * shared by every caller and chosen through UseCommentHeaderStart or UseMultiLineCommentStart.
 * Both start markers are "//", so either choice searches for the same text. Matches that fall
 * inside a string literal are skipped, so only a real trailing comment is split off.
 * Comment_Out_Conditionally_Compiled_Code prefixes each line of one preprocessor branch with the
 * marker. MarkPrecedingCommentLinesIgnored turns a run of comment lines into "ignore" lines.
 */
using System.Collections.Generic;
using static StringHelper;
using static SourceHelper;

public static class CommentHelper
{
	public static string CommentHeaderStart {get;} = "//";
	public static string MultiLineCommentStart {get;} = "//";
	/// <summary>
	/// Static and settable, so the marker chosen by the last Use call holds for every later Remove
	/// or IndexOfComment call until it is switched again.
	/// </summary>
	public static string CurrentCommentStart {get; private set;} = CommentHeaderStart;

	/// <summary>
	/// Starts of lines that carry no code: comment lines and lines dropped as "ignore".
	/// </summary>
	public static string[] IgnoredLineMarkers {get;} = [CommentHeaderStart, MultiLineCommentStart, "ignore"];

	// Other names the converter files use for the markers and for Remove.
	public static string LineCommentStart => CommentHeaderStart;
	public static string LineComment => CommentHeaderStart;
	public static string LineCommentPrefix => CommentHeaderStart;
	public static string BlockCommentStart => MultiLineCommentStart;
	public static void StripTrailingComment(ref string line, out string comment) => Remove(ref line, out comment);
	public static void SplitOffComment(ref string line, out string comment) => Remove(ref line, out comment);
	public static string CommentOut(string line) => ReplaceWithEmptyCommentHeader(line);
	public static string CommentPrefix => CommentHeaderStart;
	public static string CommentToken => CommentHeaderStart;
	public static string LineCommentMarker => CommentHeaderStart;
	public static void SplitTrailingComment(ref string line, out string comment) => Remove(ref line, out comment);
	public static void ExtractTrailingComment(ref string line, out string comment) => Remove(ref line, out comment);
	public static string CommentOutLine(string line) => ReplaceWithEmptyCommentHeader(line);
	public static int GetLineCommentIndex(string line) => IndexOfComment(line);
	public static string Prefix => CommentHeaderStart;
	public static string Marker => CommentHeaderStart;
	public static void Extract(ref string line, out string comment) => Remove(ref line, out comment);

	public static void UseCommentHeaderStart()
	{
		CurrentCommentStart = CommentHeaderStart;
	}
	public static void UseMultiLineCommentStart()
	{
		CurrentCommentStart = MultiLineCommentStart;
	}

	internal static int IndexOfComment(string line)
	{
		int c = -1;
		// The search starts at c + 1, so the first pass starts at 0 and each later pass starts
		// just past a match that was rejected. A line with no double quote takes the first match
		// at once. For s = "a//b"; // c the "//" inside the literal is skipped and the second one
		// is returned. When no match remains, IndexOf gives -1, and that is returned.
		while ((c = IndexOf(line, CurrentCommentStart, c + 1)) > -1)
		{
			if (line.IndexOf('\"') <= -1 || !IsInStringLiteral(line, c))
			{
				break;
			}
		}
		return c;
	}
	public static void Remove(ref string line, out string comment)
	{

		comment = "";

		// With no marker anywhere, line is left as it is and comment stays empty.
		if (IndexOf(line, CurrentCommentStart) == -1)
		{
			return;
		}

		// A line that LineStartsWith reports as beginning with the marker is left whole and yields
		// no comment, so comment-only lines keep their text.
		if (LineStartsWith(line, 0, CurrentCommentStart, true, true))
		{
			return;
		}

		int i = IndexOfComment(line);
		if (i > -1)
		{
			// The comment drops the marker and any trailing whitespace, while the code part loses
			// only trailing spaces. For "x = 1;  // set", line becomes "x = 1;" and comment
			// becomes " set".
			comment = line.Substring(i + CurrentCommentStart.Length).TrimEnd();
			line = line.Substring(0, i).TrimEnd(' ');
		}

	}
	/// <summary>
	/// Works the same way as the Remove above, but searches for the caller's startChars instead of
	/// CurrentCommentStart.
	/// </summary>
	public static void Remove(ref string line, string startChars, out string comment)
	{

		comment = "";

		if (IndexOf(line, startChars) == -1)
		{
			return;
		}

		if (LineStartsWith(line, 0, startChars, true, true))
		{
			return;
		}

		int i = -1;
		while ((i = IndexOf(line, startChars, i + 1)) > -1)
		{
			if (line.IndexOf('\"') <= -1 || !IsInStringLiteral(line, i))
			{
				break;
			}
		}

		if (i > -1)
		{
			comment = line.Substring(i + startChars.Length).TrimEnd();
			line = line.Substring(0, i).TrimEnd(' ');
		}

	}

	internal static void MarkPrecedingCommentLinesIgnored(List<string> lines, int index)
	{
		// Walks backward from the line just above index and replaces each comment line with
		// "ignore". It stops at the first line that is not a comment. With index 0 the loop does
		// not run.
		for (int i = index - 1; i > -1; i--)
		{
			if (!LineStartsWith(lines[i], 0, MultiLineCommentStart, true, true))
			{
				break;
			}
			lines[i] = "ignore";
		}
	}

	public static string ReplaceWithEmptyMultiLineComment(string line)
	{
		return MultiLineCommentStart + LineText(line);
	}
	public static string ReplaceWithEmptyCommentHeader(string line)
	{
		return CommentHeaderStart + LineText(line);
	}

	/// <summary>
	/// Removes the comment marker that starts the line, keeping the indentation: "\t//x = 1;"
	/// gives "\tx = 1;". A line that does not start with the marker is returned as it is.
	/// </summary>
	public static string Uncomment(string line)
	{
		string code = line.TrimStart();
		if (!code.StartsWith(CommentHeaderStart, System.StringComparison.Ordinal))
		{
			return line;
		}
		return line.Substring(0, line.Length - code.Length) + code.Substring(CommentHeaderStart.Length);
	}

	/// <summary>
	/// Appends a comment line naming the output section, its words split at the capitals:
	/// ForwardClassDeclarations gives "// Forward class declarations:".
	/// </summary>
	public static void AddSectionComment(ref string comment, LorriVik.ConversionIssue section)
	{
		string name = section.ToString();
		System.Text.StringBuilder words = new System.Text.StringBuilder();
		for (int i = 0; i < name.Length; i++)
		{
			if (i > 0 && char.IsUpper(name[i]))
			{
				words.Append(' ').Append(char.ToLowerInvariant(name[i]));
			}
			else
			{
				words.Append(name[i]);
			}
		}
		// A line break is added only between entries, so the first section comment has no leading
		// "\r\n".
		if (comment.Length > 0)
		{
			comment += "\r\n";
		}
		comment += CommentHeaderStart + " " + words + ":";
	}

	public static void Comment_Out_Conditionally_Compiled_Code(List<string> code, int directiveIndex)
	{

		// Depth starts at 1 for the directive at directiveIndex. A nested #if raises it, and
		// #endif lowers it. The matching #endif, or an #elif/#else at depth 1, ends the branch and
		// is not commented. For lines after the directive "a", "#if X", "b", "#endif", "#else",
		// the depth goes 1, 2, 1, so the first four lines are commented and the loop stops at
		// "#else".
		int ifEndifCount = 1;
		for (int i = directiveIndex + 1; i < code.Count; i++)
		{
			string trimmedLine = GetTrimmedLine(code[i]);

			if (StartsWith(trimmedLine, "#if"))
			{
				ifEndifCount += 1;
			}
			else if (StartsWith(trimmedLine, "#endif"))
			{
				ifEndifCount -= 1;
				if (ifEndifCount == 0)
				{
					break;
				}
			}
			else if ((StartsWith(trimmedLine, "#elif") || StartsWith(trimmedLine, "#else")) && ifEndifCount == 1)
			{
				break;
			}

			code[i] = CommentHeaderStart + code[i];
		}

	}
}
