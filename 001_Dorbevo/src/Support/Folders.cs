namespace AvaloniaMVVM.Data;

/// <summary>
/// A source folder converted before and the target folder of its last conversion.
/// </summary>
public sealed class Folders
{
	public string _source { get; }
	public string _target { get; }

	public Folders(string source, string target)
	{
		_source = source;
		_target = target;
	}
}
