using System.Threading.Tasks;

/// <summary>
/// What the main window loads when it opens: the conversion options from the options file, the
/// user's preferences, and the conversion history.
/// </summary>
internal static class ProgramData
{
	public static Task LoadOptions()
	{
		OptionsFile.InitializeOptions();
		return Task.CompletedTask;
	}

	public static Task LoadDefaultValues()
	{
		MyPreferences.Load();
		return Task.CompletedTask;
	}

	public static Task LoadOtherValues()
	{
		UserSettings.Load();
		Dorbevo.winFileEncoding.ApplyStoredEncoding();
		return Task.CompletedTask;
	}

	// The same flag under the name other callers use.
	public static bool TrialMode => AppState.IsTrialEdition;
}
