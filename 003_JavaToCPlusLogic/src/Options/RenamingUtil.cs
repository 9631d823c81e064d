namespace Options;

/// <summary>
/// The renaming options of the Miscellaneous Options dialog, under the names it writes them by;
/// each is stored by ConverterOptions under that class's key.
/// </summary>
public static class RenamingUtil
{
	public static string ConflictRenamingTag
	{
		get => ConverterOptions.RenamingToken;
		set => ConverterOptions.RenamingToken = value;
	}

	public static bool ConflictRenamingTagIsSuffix
	{
		get => ConverterOptions.RenamingAsSuffix;
		set => ConverterOptions.RenamingAsSuffix = value;
	}

	public static bool CopyNonCodeFiles
	{
		get => ConverterOptions.CopyNonCodeFiles;
		set => ConverterOptions.CopyNonCodeFiles = value;
	}

	public static bool KeepConsoleOpen
	{
		get => ConverterOptions.KeepConsoleOpen;
		set => ConverterOptions.KeepConsoleOpen = value;
	}

	public static bool IsValidConflictRenamingTag(string tag) => ConverterOptions.IsValidRenamingToken(tag);
}
