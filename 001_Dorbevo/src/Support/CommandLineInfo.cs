/// <summary>
/// What the command-line help of the desktop program says about the console converter, which is
/// a program of its own (JavaToCPlusConsole).
/// </summary>
internal static class CommandLineInfo
{
	/// <summary>
	/// The console converter is installed beside the desktop program, not built into it.
	/// </summary>
	public static bool ConsoleIsBuiltIn => false;

	public static string CommandLineNotes =>
		"Example: JavaToCPlusConsole \"C:\\My Java Code\" \"C:\\My C++ Code\" \"C:\\My Options\\" + AppCore.CurrentProductName + ".opt\"\n\n" +
		"Called without arguments, or when the 'keep console open' option is set, the console converter waits for further commands, each made of the same arguments, until 'exit' is entered.\n\n" +
		"Options imported from an options file apply to that conversion only.";
}
