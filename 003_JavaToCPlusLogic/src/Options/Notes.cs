namespace Options;

public static class Notes
{
	private const string EnabledKey = "notes_enabled";

	/// <summary>
	/// Notes about what the conversion changed are written into the converted code.
	/// </summary>
	public static bool Enabled
	{
		get => DorbevoOptions.GetOption(EnabledKey, true);
		set => DorbevoOptions.SetOption(EnabledKey, value);
	}
}
