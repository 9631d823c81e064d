namespace Options;

/// <summary>
/// The options that both programs read as Options.Instance, stored through the option classes that
/// hold them.
/// </summary>
public static class Instance
{
	public static bool StayInConsole
	{
		get => ConverterOptions.KeepConsoleOpen;
		set => ConverterOptions.KeepConsoleOpen = value;
	}

	// The Header File Options dialog's choices, stored by CPlusOptions under its keys.
	public static bool UsePragmaOnce { get => CPlusOptions.UsePragmaOnce; set => CPlusOptions.UsePragmaOnce = value; }
	public static string HeaderGuardPrefix { get => CPlusOptions.HeaderGuardPrefix; set => CPlusOptions.HeaderGuardPrefix = value; }
	public static string HeaderGuardSuffix { get => CPlusOptions.HeaderGuardSuffix; set => CPlusOptions.HeaderGuardSuffix = value; }
	public static bool KeepTemplateClassImplementationsWithinHeaderFiles { get => CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles; set => CPlusOptions.KeepTemplateClassImplementationsWithinHeaderFiles = value; }
	public static bool KeepTemplateMethodImplementationsWithinHeaderFiles { get => CPlusOptions.KeepTemplateMethodImplementationsWithinHeaderFiles; set => CPlusOptions.KeepTemplateMethodImplementationsWithinHeaderFiles = value; }
	public static bool AddIncludeStatementsForUnknownTypes { get => CPlusOptions.IncludeReferencedTypes; set => CPlusOptions.IncludeReferencedTypes = value; }
	public static bool IncludeStdafx { get => CPlusOptions.UsePrecompiledHeader; set => CPlusOptions.UsePrecompiledHeader = value; }
}
