namespace Options;

/// <summary>
/// The renaming of identifiers that are C++ keywords, stored by VisitorIdentifierName under that
/// class's keys.
/// </summary>
public static class KeywordRenamingUtil
{
	public static string KeywordRenamingTag
	{
		get => VisitorIdentifierName.KeywordRenamingToken;
		set => VisitorIdentifierName.KeywordRenamingToken = value;
	}

	public static bool KeywordRenamingTagIsSuffix
	{
		get => VisitorIdentifierName.RenameKeywordIdentifiersWithSuffix;
		set => VisitorIdentifierName.RenameKeywordIdentifiersWithSuffix = value;
	}

	/// <summary>
	/// False for an invalid tag, and for a tag identical to the conflict renaming tag, which
	/// conflicting then tells apart.
	/// </summary>
	public static bool IsValidKeywordRenamingTag(string tag, string conflictRenamingTag, out bool conflicting) => VisitorIdentifierName.IsValidIdentifier(tag, conflictRenamingTag, out conflicting);
}
