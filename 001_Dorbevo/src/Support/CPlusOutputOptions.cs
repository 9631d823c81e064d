/// <summary>
/// The output choice of the Options menu: header and .cpp files, header files only, or C++20
/// modules, stored by OutputStructure.
/// </summary>
internal static class CPlusOutputOptions
{
	/// <summary>
	/// Header files only and modules exclude each other; a stored pair that has both keeps header
	/// files only, which the menu shows first.
	/// </summary>
	public static void Initialize()
	{
		if (OutputStructure.HeaderFilesOnly && OutputStructure.HeaderModule)
			OutputStructure.HeaderModule = false;
	}

	/// <summary>
	/// Neither flag set means a header and a .cpp file for each Java file.
	/// </summary>
	public static void ChangeHeaderFilesOnlyOrHeaderPlusCPPOutput(bool headerFilesOnly, bool modules)
	{
		OutputStructure.HeaderFilesOnly = headerFilesOnly;
		OutputStructure.HeaderModule = modules && !headerFilesOnly;
	}
}
