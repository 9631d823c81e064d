using System.Collections.Generic;
using System.Text;

using LorriVik;

namespace Options;

/// <summary>
/// The formatting steps FinalPass runs on each written statement, under the formatting options.
/// </summary>
public static class Formatting
{
	private const string VerifyBlocksKey = "verify_blocks";

	/// <summary>
	/// With this set, every statement is checked for unbalanced brackets and a failing one is
	/// recorded as InvalidSyntax.
	/// </summary>
	public static bool VerifyBlocks
	{
		get => DorbevoOptions.GetOption(VerifyBlocksKey, false);
		set => DorbevoOptions.SetOption(VerifyBlocksKey, value);
	}

	/// <summary>
	/// Writes a one-line initializer list one item a line (ExpressionHelper.SplitInitializerList,
	/// e.g. "return { {a, 1}, {b, 2} };"), or else breaks a long statement as the line-breaking
	/// options say (ConverterOptions.BreakLongLine). The pieces stay in the one statement, joined by
	/// line breaks, so they are not converted a second time as statements of their own.
	/// </summary>
	public static void FormatStatement(ref string statement, List<string> blockStatements, int index, bool keepOnOneLine)
	{
		if (keepOnOneLine || statement.Trim().Length == 0)
			return;

		var pieces = new List<string> { statement };
		int lastPiece = 0;
		if (ExpressionHelper.SplitInitializerList(statement, pieces, ref lastPiece, ""))
		{
			statement = string.Join("\r\n", pieces.GetRange(1, lastPiece));
			return;
		}
		ConverterOptions.BreakLongLine(ref statement, pieces, 0);
		for (int i = 1; i < pieces.Count; i++)
			statement += "\r\n" + pieces[i];
	}

	/// <summary>
	/// A name written with a leading '@' (an escaped keyword) is no C++ identifier; it gets the
	/// keyword renaming instead: "@class" becomes "class_Keyword" with the default token.
	/// </summary>
	public static void FormatIdentifiers(ref string statement)
	{
		int index = -1;
		while ((index = StringHelper.IndexOfCode(statement, '@', index + 1)) > -1)
		{
			if (index > 0 && IdentifierHelper.IsIdentifierChar(statement[index - 1]))
				continue;
			string name = IdentifierHelper.GetIdentifierForwards(statement, index + 1);
			if (name.Length == 0 || statement.Length <= index + 1 || statement[index + 1] == ' ')
				continue;
			string renamed = VisitorIdentifierName.IdentifierFromReservedKeyword("@" + name);
			statement = statement.Substring(0, index) + renamed + statement.Substring(index + 1 + name.Length);
			index += renamed.Length - 1;
		}
	}

	/// <summary>
	/// A comment is written without trailing white space.
	/// </summary>
	public static string FormatComment(string comment)
	{
		return comment.TrimEnd();
	}

	/// <summary>
	/// Records InvalidSyntax for a statement whose round or square brackets do not balance in its
	/// code part.
	/// </summary>
	public static void VerifyBlock(string statement, List<string> blockStatements, int index)
	{
		string code = statement;
		string comment;
		CommentHelper.Remove(ref code, out comment);
		LiteralStripper.RemoveLiterals(ref code);
		int round = 0, square = 0;
		foreach (char c in code)
		{
			if (c == '(') round++;
			else if (c == ')') round--;
			else if (c == '[') square++;
			else if (c == ']') square--;
		}
		if (round != 0 || square != 0)
			ConversionNotes.Add(ConversionIssue.InvalidSyntax);
	}

	/// <summary>
	/// A run of blank statements is written as one blank line: the first one stays, and index moves
	/// past the others. A blank statement right after an opening brace is dropped.
	/// </summary>
	public static void ProcessBlockStatement(ref string statement, List<string> blockStatements, ref int index, out bool skipStatement)
	{
		skipStatement = false;
		if (statement.Trim().Length > 0)
			return;

		if (index > 0 && blockStatements[index - 1].Trim() == "{")
		{
			skipStatement = true;
			return;
		}
		while (index + 1 < blockStatements.Count && blockStatements[index + 1].Trim().Length == 0)
			index++;
		statement = "";
	}
}
