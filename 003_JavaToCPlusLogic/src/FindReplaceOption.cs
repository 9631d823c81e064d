/// <summary>
/// One find/replace rule: the find and replace text, an active flag, and matching flags for case,
/// whole word, comments, string literals and regex. PostConversion picks the stage at which the
/// rule runs. _timing is its display label, either "Post-conversion" or "Pre-conversion", fixed at
/// construction. _postConversion mirrors PostConversion.
/// </summary>
public sealed class FindReplaceOption
{
	private const string PostConversionTiming = "Post-conversion";
	private const string PreConversionTiming = "Pre-conversion";

	public string _find {get;}
	public string _replace {get;}
	public bool _active {get;}
	public bool PostConversion {get;}
	public string _timing {get;}
	public bool _matchCase {get;}
	public bool _matchWholeWord {get;}
	public bool _matchInComments {get;}
	public bool _matchInStringLiterals {get;}
	public bool _regex {get;}

	public FindReplaceOption(string find, string replace, bool active, bool postConversion, bool matchCase, bool matchWholeWord, bool matchInComments, bool matchInStringLiterals, bool regex)
	{
		_find = find;
		_replace = replace;
		_active = active;
		PostConversion = postConversion;
		_timing = postConversion ? PostConversionTiming : PreConversionTiming;
		_matchCase = matchCase;
		_matchWholeWord = matchWholeWord;
		_matchInComments = matchInComments;
		_matchInStringLiterals = matchInStringLiterals;
		_regex = regex;
	}

	public bool _postConversion => PostConversion;
}
