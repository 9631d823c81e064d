using Options;

/// <summary>
/// The one indent unit of the converted code: a tab when leading white space is written as
/// tabs, else TabSize spaces.
/// </summary>
public static class Indentation
{
	private static int _tabSize = -1;

	public static string IndentString
	{
		get
		{
			if (ConverterOptions.LeadingWhiteSpaceTabs)
			{
				return "\t";
			}
			if (_tabSize < 0)
			{
				_tabSize = ConverterOptions.TabSize;
			}
			return new string(' ', _tabSize);
		}
	}

	public static void SetTabSize(int tabSize)
	{
		_tabSize = tabSize;
	}

	public static string Indent => IndentString;
	public static string IndentUnit => IndentString;
	public static string Unit => IndentString;
	public static string tabReplacement => IndentString;

	public static string ReturnValueName => LorriVik.TempVariableNames.Temp;
	public static string TempVariable => LorriVik.TempVariableNames.Temp;
	public static string GetModuleName(string fileName) => JavaToCPlus.ModuleNames.FromFileName(fileName);
}
