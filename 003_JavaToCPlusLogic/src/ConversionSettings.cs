/// <summary>
/// Mode and progress of the conversion that is running: what kind of run it is, and the line it
/// is working on.
/// </summary>
public static class ConversionSettings
{
	/// <summary>
	/// Output goes to C++20 modules instead of header and source files.
	/// </summary>
	public static bool UseModules { get; set; }

	/// <summary>
	/// The line being converted, as it was read.
	/// </summary>
	public static string CurrentSourceLine { get; set; } = "";

	/// <summary>
	/// The statement being converted, as far as it has been rewritten.
	/// </summary>
	public static string CurrentStatement { get; set; } = "";

	public static bool IsProjectConversion { get; set; }
	public static bool IsSnippetConversion { get; set; }
	public static bool PutHelperClassesInNamespace { get; set; }

	/// <summary>
	/// Code written ahead of the main pass is Java: it calls "super(...)" and has no C# "using (...)"
	/// statement; the outerInstance field it writes for an anonymous class has no 'final' (no const
	/// member in the C++ text).
	/// </summary>
	public static bool UsesSuperCall => true;
	public static bool UsesUsingStatements => false;
	public static bool OmitsFinalModifier => true;

	public static string NamespaceName => CurrentStatement;
}
