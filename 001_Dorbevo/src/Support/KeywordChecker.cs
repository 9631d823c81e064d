/// <summary>
/// Checks the two renaming tags the converter adds to names, which options files and older
/// settings may hold in a form the Miscellaneous Options dialog would refuse.
/// </summary>
internal static class KeywordChecker
{
	/// <summary>
	/// A conflict renaming tag that is not an identifier, or a keyword renaming tag that is not
	/// one or equals the conflict renaming tag, goes back to its default.
	/// </summary>
	public static void CheckKeywords()
	{
		if (!Options.RenamingUtil.IsValidConflictRenamingTag(Options.RenamingUtil.ConflictRenamingTag))
			Options.RenamingUtil.ConflictRenamingTag = "";

		if (!Options.KeywordRenamingUtil.IsValidKeywordRenamingTag(Options.KeywordRenamingUtil.KeywordRenamingTag, Options.RenamingUtil.ConflictRenamingTag, out _))
			Options.KeywordRenamingUtil.KeywordRenamingTag = "";
	}
}
