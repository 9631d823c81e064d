/// <summary>
/// Texts shown by more than one window.
/// </summary>
internal static class StringResources
{
	/// <summary>
	/// Shown when a feature is locked because the Premium Edition licence has expired.
	/// </summary>
	public static string AvailableInFullVersion => "This feature is available only with a current Premium Edition license of " + AppCore.CurrentProductName + ". Please renew your license.";
}
