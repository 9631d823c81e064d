/// <summary>
/// Layout of the converted code; imported with "using static" for its indent unit.
/// </summary>
public static class CodeFormatter
{
	public static string Indent => Indentation.IndentString;
	public static string Format(string code, out int convertedLineCount, bool applyLineShortcuts, bool unusedOption, string sourceName, bool skipKeywordEscaping) => CleanupPass.CleanUpCode(code, out convertedLineCount, applyLineShortcuts, unusedOption, sourceName, skipKeywordEscaping);
}
