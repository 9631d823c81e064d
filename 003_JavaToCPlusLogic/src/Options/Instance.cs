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
}
