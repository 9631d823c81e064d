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
}
