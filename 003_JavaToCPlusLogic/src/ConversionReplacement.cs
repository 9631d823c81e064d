/// <summary>
/// Immutable record of one conversion: the original text, its converted form and a description.
/// </summary>
public sealed class ConversionReplacement
{
	public string Original {get;}
	public string Converted {get;}
	public string Description {get;}

	public ConversionReplacement(string original, string converted, string description)
	{
		Original = original;
		Converted = converted;
		Description = description;
	}
}
