/// <summary>
/// How the converted code is laid out: a header and a .cpp file for each Java file (the default),
/// header files only, or C++20 modules. The choice is stored with the other options.
/// </summary>
public static class OutputStructure
{
	private const string HeaderFilesOnlyKey = "header_files_only";
	private const string HeaderModuleKey = "header_module";

	public static bool HeaderFilesOnly
	{
		get => DorbevoOptions.GetOption(HeaderFilesOnlyKey, false);
		set => DorbevoOptions.SetOption(HeaderFilesOnlyKey, value);
	}

	public static bool HeaderModule
	{
		get => DorbevoOptions.GetOption(HeaderModuleKey, false);
		set => DorbevoOptions.SetOption(HeaderModuleKey, value);
	}

	public static bool HeaderAndCPPFiles => !HeaderFilesOnly && !HeaderModule;
}
