global using NoteKind = LorriVik.ConversionIssue;
global using ConversionIssue = LorriVik.ConversionIssue;
global using Notes = ConversionNotes;
global using TranslationRisk = ConversionNotes;
global using CommentTagWriter = ConversionNotes;
global using Messages = ConversionNotes;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using LorriVik;

/// <summary>
/// Records the conversion notes (notes, warnings and tasks) raised while a statement is converted
/// and writes them as comment lines above the converted statement. Each issue is noted once per
/// statement. The counts cover every note written since the last ResetCounts.
/// </summary>
public static class ConversionNotes
{
	/// <summary>
	/// A conversion that has not finished a file after this long is taken to be looping.
	/// </summary>
	private static readonly TimeSpan MaxRuntime = TimeSpan.FromMinutes(5);

	private static Dictionary<ConversionIssue, ConvertComment> _messages;
	private static readonly List<string> _pending = [];
	private static readonly HashSet<ConversionIssue> _pendingIssues = [];
	private static long _runtimeStart = Stopwatch.GetTimestamp();
	private static int _commentaryWarnings;
	private static int _processingWarnings;
	private static int _errors;

	private static Dictionary<ConversionIssue, ConvertComment> RegisteredMessages
	{
		get
		{
			if (_messages == null)
			{
				var messages = new Dictionary<ConversionIssue, ConvertComment>();
				JavaToCPlusMessages.AddMessages(messages);
				_messages = messages;
			}

			return _messages;
		}
	}

	/// <summary>
	/// Adds the messages of the issues this class reports itself.
	/// </summary>
	public static void RegisterMessages(Dictionary<ConversionIssue, ConvertComment> messages)
	{
		messages.Add(ConversionIssue.LineCouldNotBeConverted, new ConvertComment("The following line could not be converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.InvalidSyntax, new ConvertComment("The following line has invalid Java syntax:", ConversionCommentKind.Task, false));
	}

	public static void GetCounts(ref int commentaryWarnings, ref int processingWarnings, ref int errors)
	{
		commentaryWarnings = _commentaryWarnings;
		processingWarnings = _processingWarnings;
		errors = _errors;
	}

	public static void ResetCounts()
	{
		_commentaryWarnings = 0;
		_processingWarnings = 0;
		_errors = 0;
	}

	/// <summary>
	/// Starts a new statement: notes not yet written are dropped.
	/// </summary>
	public static void BeginStatement()
	{
		ClearPending();
		_runtimeStart = Stopwatch.GetTimestamp();
	}

	private static void ClearPending()
	{
		_pending.Clear();
		_pendingIssues.Clear();
	}

	public static void Add(ConversionIssue issue)
	{
		if (_pendingIssues.Add(issue))
		{
			string text = CommentText(issue, "");
			if (text.Length > 0)
			{
				_pending.Add(text);
			}
		}
	}

	/// <summary>
	/// Adds the issue's note with detail, such as the text that caused it, after the message.
	/// </summary>
	public static void AddComment(ConversionIssue issue, string detail = "")
	{
		if (_pendingIssues.Add(issue))
		{
			string text = CommentText(issue, detail);
			if (text.Length > 0)
			{
				_pending.Add(text);
			}
		}
	}

	/// <summary>
	/// Adds a note whose text is given here instead of registered for an issue.
	/// </summary>
	public static void AddComment(string text)
	{
		_commentaryWarnings++;
		_pending.Add(CommentHelper.CommentHeaderStart + Options.ConverterOptions.NoteMessage + text);
	}

	/// <summary>
	/// Writes the notes of the current statement into output, each on its own line, and clears them.
	/// </summary>
	public static void CollectStatementResults(StringBuilder output)
	{
		string indent = StringHelper.GetLeadingWhitespace(ConversionSettings.CurrentSourceLine);
		foreach (string text in _pending)
		{
			output.Append("\r\n" + indent + text);
		}

		ClearPending();
	}

	/// <summary>
	/// Inserts the notes of the current statement into lines ahead of index and clears them.
	/// </summary>
	public static void InsertPendingComments(List<string> lines, int index, out int insertedCount)
	{
		string indent = index < lines.Count ? StringHelper.GetLeadingWhitespace(lines[index]) : "";
		insertedCount = _pending.Count;
		for (int i = 0; i < _pending.Count; i++)
		{
			lines.Insert(index + i, indent + _pending[i]);
		}

		ClearPending();
	}

	/// <summary>
	/// Writes the issue's note into output at once, without waiting for the statement to end.
	/// </summary>
	public static void Write(StringBuilder output, ConversionIssue issue)
	{
		string text = CommentText(issue, "");
		if (text.Length > 0)
		{
			output.Append("\r\n" + StringHelper.GetLeadingWhitespace(ConversionSettings.CurrentSourceLine) + text);
		}
	}

	/// <summary>
	/// Inserts the issue's note as its own line ahead of lines[index].
	/// </summary>
	public static void Insert(List<string> lines, int index, ConversionIssue issue)
	{
		string text = CommentText(issue, "");
		if (text.Length > 0)
		{
			lines.Insert(index, StringHelper.GetLeadingWhitespace(lines[index]) + text);
		}
	}

	/// <summary>
	/// A statement whose conversion failed: it is counted as an error and marked as not converted.
	/// </summary>
	public static void CalculateThisTranslationAsNotHandled(StringBuilder output)
	{
		ClearPending();
		Write(output, ConversionIssue.LineCouldNotBeConverted);
	}

	public static void WriteException(StringBuilder output, bool isSubLine, Exception exception)
	{
		// A failing sub-line is part of a statement whose own note follows, so only the
		// statement as a whole is marked.
		if (isSubLine)
		{
			_errors++;
			return;
		}

		Write(output, ConversionIssue.LineCouldNotBeConverted);
		output.Append(" (" + exception.Message + ")");
	}

	/// <summary>
	/// Stops a conversion that has run longer than any statement needs since it started or since
	/// the last BeginStatement, which only a loop that never ends can do.
	/// </summary>
	public static void MaxRuntimeInCaseOfInfiniteLoop()
	{
		if (Stopwatch.GetElapsedTime(_runtimeStart) > MaxRuntime)
		{
			throw new TimeoutException(AppCore.CurrentProductName + " stopped a conversion that ran longer than " + MaxRuntime.TotalMinutes + " minutes.");
		}
	}

	/// <summary>
	/// The comment line for the issue, counted by its kind; empty when no message is registered
	/// for the issue.
	/// </summary>
	private static string CommentText(ConversionIssue issue, string detail)
	{
		if (!RegisteredMessages.TryGetValue(issue, out ConvertComment comment) || !ConverterCommentMessages.MessagesSelectedList(issue))
		{
			return "";
		}

		if (issue == ConversionIssue.LineCouldNotBeConverted || issue == ConversionIssue.InvalidSyntax)
		{
			_errors++;
		}
		else if (comment.Type == ConversionCommentKind.Note)
		{
			_commentaryWarnings++;
		}
		else
		{
			_processingWarnings++;
		}

		string text = CommentHelper.CommentHeaderStart + comment.CommentHeader;
		if (detail.Length > 0)
		{
			text += " " + detail;
		}

		return text;
	}

	// The same steps under the names other callers use.
	public static void AddTag(ConversionIssue issue) => Add(issue);
	public static void AddError(ConversionIssue issue) => Add(issue);
	// A conversion starts with no notes pending and its runtime guard restarted.
	public static void Initialize()
	{
		ResetCounts();
		BeginStatement();
	}
	public static void Release() => BeginStatement();

	/// <summary>
	/// Drops the notes of the current statement not yet written, keeping the runtime guard running.
	/// </summary>
	public static void ClearStatementNotes() => ClearPending();
}
