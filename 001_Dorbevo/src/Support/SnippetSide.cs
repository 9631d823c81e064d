/// <summary>
/// The two snippet boxes: the original code and the converted code.
/// </summary>
public enum SnippetSide
{
	OriginalCode,
	ConvertedCode
}
