using Copyright.LorriVik.JavaToCPlusLogic;

/// <summary>
/// Line-level helpers that sit beside StringHelper (the two are imported together with
/// "using static").
/// </summary>
public static class SourceHelper
{
	/// <summary>
	/// The line without its line break.
	/// </summary>
	public static string LineText(string line)
	{
		return line.TrimEnd('\r', '\n');
	}

	public static string GetTrimmedLine(string line)
	{
		return line.Trim();
	}

	public static bool LineStartsWith(string line, int index, string find, bool skipWhitespace = true, bool matchCase = true) => StringHelper.StartsWithAt(line, index, find, skipWhitespace, matchCase);
	public static string ReplaceBetweenIndexes(string text, int startIndex, int length, string newText) => text.ReplaceAt(startIndex, length, newText);
}
