/*
 * Holds the settings for renaming identifiers that clash with reserved keywords, and applies them.
 * IdentifierFromReservedKeyword reads both settings on each call to build a replacement name.
 * IsValidIdentifier checks a candidate against JavaKeywords, and its three-argument form also
 * reports when the candidate equals the name it would replace.
 */
namespace Options;

public static class VisitorIdentifierName
{
	private const string @SettingName_KeywordRenamingToken = "keyword_renaming_token";
	private const string @Default_KeywordRenamingToken = "_Keyword";
	public static string @KeywordRenamingToken
	{
		get
		{
			return AppSettings.@TextOption(@SettingName_KeywordRenamingToken, @Default_KeywordRenamingToken);
		}

		set
		{
			string @newValue = value;

			// An empty token would leave a keyword unchanged after renaming, so an empty value is
			// stored as the default instead.
			if (@newValue.Length == 0)
			{
				@newValue = @Default_KeywordRenamingToken;
			}

			AppSettings.@SetTextOption(@SettingName_KeywordRenamingToken, @newValue);
		}
	}

	private const string @SettingName_RenameKeywordIdentifiersWithSuffix = "keyword_renaming_suffix";
	public static bool @RenameKeywordIdentifiersWithSuffix
	{
		get
		{
			return AppSettings.@YesNoOption(@SettingName_RenameKeywordIdentifiersWithSuffix, true);
		}

		set
		{
			AppSettings.@SetYesNoOption(@SettingName_RenameKeywordIdentifiersWithSuffix, value);
		}
	}

	public static bool @IsValidIdentifier(string @identifier, string @newIdentifier, out bool @identifierIsSame)
	{
		// Assigned first because an out parameter must be set on every path, including the early
		// failure return.
		@identifierIsSame = false;

		if (@identifier.Length == 0 || ! @JavaKeywords.@IsValidIdentifierOrKeyword(@identifier))
		{
			return false;
		}

		// A name equal to the one it replaces counts as not valid, and identifierIsSame lets
		// callers tell this case apart from a malformed name.
		if (@identifier == @newIdentifier)
		{
			@identifierIsSame = true;
			return false;
		}

		return true;
	}

	public static bool @IsValidIdentifier(string @identifier)
	{
		if (@identifier.Length == 0 || ! @JavaKeywords.@IsValidIdentifierOrKeyword(@identifier))
		{
			return false;
		}

		return true;
	}

	public static string @IdentifierFromReservedKeyword(string @keyword)
	{
		string @renamed;

		// With the default token, suffix mode turns "@class" into "@class_Keyword" and then drops
		// the leading @ to give "class_Keyword". Prefix mode strips the @ first and gives
		// "_Keywordclass". A keyword without @ becomes "class_Keyword" or "_Keywordclass".
		if (@RenameKeywordIdentifiersWithSuffix)
		{
			@renamed = @keyword + @KeywordRenamingToken;

			if (@renamed.StartsWith('@'))
			{
				@renamed = @renamed.Substring(1);
			}
		}
		else
		{
			if (@keyword.StartsWith('@'))
			{
				@renamed = @KeywordRenamingToken + @keyword.Substring(1);
			}
			else
			{
				@renamed = @KeywordRenamingToken + @keyword;
			}
		}

		return @renamed;
	}
}
