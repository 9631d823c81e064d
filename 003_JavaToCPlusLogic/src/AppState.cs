/// <summary>
/// The state of the running program that both programs read: whether a conversion is running and
/// which file it is on.
/// </summary>
public static class AppState
{
	/// <summary>
	/// Set while a conversion runs; a second conversion is refused meanwhile.
	/// </summary>
	public static bool IsSlowOperation { get; set; }

	/// <summary>
	/// The file a folder conversion is working on; null between conversions.
	/// </summary>
	public static string FileBeingConverted { get; set; }

	/// <summary>
	/// A file is written as a header and a .cpp file.
	/// </summary>
	public static bool CreateHeaderFiles => OutputStructure.HeaderAndCPPFiles;
}
