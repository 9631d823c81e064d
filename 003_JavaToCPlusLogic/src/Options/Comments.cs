using System.Collections.Generic;
using System.Text;

namespace Options;

/// <summary>
/// The comment labels, and how FinalPass writes a comment line.
/// </summary>
public static class Comments
{
	public static string Note => ConverterOptions.NoteMessage;

	public static string Warning => ConverterOptions.WarningMessage;

	public static string Task => ConverterOptions.TaskMessage;

	/// <summary>
	/// A note, warning or task comment that directly follows a code line is written at the end of
	/// that line instead of on its own line; handled tells the caller it was written.
	/// </summary>
	public static void WriteCommentLine(string comment, StringBuilder result, List<string> blockStatements, int index, out bool handled)
	{
		handled = false;
		string text = comment.Trim();
		if (!text.StartsWith(CommentHelper.CommentHeaderStart, System.StringComparison.Ordinal))
			return;
		text = text.Substring(CommentHelper.CommentHeaderStart.Length);
		if (!(text.StartsWith(Note, System.StringComparison.Ordinal) || text.StartsWith(Warning, System.StringComparison.Ordinal) || text.StartsWith(Task, System.StringComparison.Ordinal)))
			return;

		string output = result.ToString();
		int lineStart = output.LastIndexOf('\n') + 1;
		string previousLine = output.Substring(lineStart).Trim();
		string previousComment;
		CommentHelper.Remove(ref previousLine, out previousComment);
		if (previousLine.Length == 0 || previousComment.Length > 0 || previousLine.StartsWith(CommentHelper.CommentHeaderStart, System.StringComparison.Ordinal))
			return;

		result.Append(" " + CommentHelper.CommentHeaderStart + text);
		handled = true;
	}
}
