using System.Collections.Generic;
using System.Text;

namespace Options;

/// <summary>
/// Output rules FinalPass applies to each written statement, and the texts it writes around a
/// converted file.
/// </summary>
public static class Output
{
	public static string HeaderLeadingText => ConverterOptions.HeaderFilesTopText;

	public static string SourceLeadingText => ConverterOptions.CppFilesTopText;

	public static string CommentMarker => ConverterOptions.NoteMessage;

	/// <summary>
	/// The indentation of every line of the statement is rewritten as the indentation options say:
	/// tabs (LeadingWhiteSpaceTabs) or TabSize spaces per level.
	/// </summary>
	public static void ApplyOutputRules(ref string statement, List<string> blockStatements, int index)
	{
		if (statement.Length == 0 || (statement[0] != ' ' && statement[0] != '\t' && statement.IndexOf('\n') == -1))
			return;

		int tabSize = ConverterOptions.TabSize > 0 ? ConverterOptions.TabSize : 4;
		string[] lines = statement.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			int columns = 0, length = 0;
			while (length < line.Length && (line[length] == ' ' || line[length] == '\t'))
			{
				columns = line[length] == '\t' ? (columns / tabSize + 1) * tabSize : columns + 1;
				length++;
			}
			string indentation = ConverterOptions.LeadingWhiteSpaceTabs ? new string('\t', columns / tabSize) + new string(' ', columns % tabSize) : new string(' ', columns);
			lines[i] = indentation + line.Substring(length);
		}
		statement = string.Join("\n", lines);
	}
}
