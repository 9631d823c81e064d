/// <summary>
/// Immutable record of one statement's original text, its converted text and a comment header.
/// </summary>
internal sealed class StatementReplacement
{
	public string Original {get;}
	public string Converted {get;}
	public string CommentHeader {get;}

	public StatementReplacement(string original, string converted, string commentHeader)
	{
		Original = original;
		Converted = converted;
		CommentHeader = commentHeader;
	}
}
