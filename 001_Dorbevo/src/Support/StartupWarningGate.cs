/// <summary>
/// While a warning shown at start-up has not been dealt with, the buttons that start work
/// (browse, convert, insert file, get the newest version) only repeat the warning.
/// </summary>
internal static class StartupWarningGate
{
	/// <summary>
	/// Set while the start-up warning holds the buttons back.
	/// </summary>
	public static bool IsActive { get; set; }

	public static string Message => "Please complete the steps requested when " + AppCore.CurrentProductName + " started before using this function.";

	// The same flag under the name other callers use.
	public static bool ToolbarButtonClicksLimitedByStartupGate => IsActive;
}
