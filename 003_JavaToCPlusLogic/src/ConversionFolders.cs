/// <summary>
/// The source and target folders of the conversion run.
/// </summary>
public static class ConversionFolders
{
	public static string SourceDirectory { get; set; } = "";

	public static string TargetDirectory { get; set; } = "";
}
