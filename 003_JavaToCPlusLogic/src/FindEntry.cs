internal sealed class FindEntry
{
	public string FullFind {get;}
	public bool MatchCase {get;}
	public bool MatchWholeWord {get;}
	public bool MatchInComments {get;}
	public bool PostConversion {get;}
	public bool HasReplacement {get;}
	public int ReplacementIndexInSource {get;}
	public int FindLength {get;}
	public bool MatchInStringLiterals {get;}
	public bool Regex {get;}

	public FindEntry(string fullFind, bool matchCase, bool matchWholeWord, bool matchInComments, int replacementIndexInSource, int findLength, bool matchInStringLiterals, bool postConversion, bool regex)
	{
		FullFind = fullFind;
		MatchCase = matchCase;
		MatchWholeWord = matchWholeWord;
		MatchInComments = matchInComments;
		PostConversion = postConversion;
		ReplacementIndexInSource = replacementIndexInSource;
		FindLength = findLength;
		MatchInStringLiterals = matchInStringLiterals;
		Regex = regex;

		// Only a positive index counts as a replacement. An index of 0 or below means there is
		// none.
		HasReplacement = replacementIndexInSource > 0;
	}

	// The names a member signature uses for the same slots: name, static flag, return-type flag,
	// count and skip flag. The return-type flag is the second slot, set for a method that returns
	// a value (as the known library methods are); the seventh lets surplus arguments pass.
	public string Name => FullFind;
	public bool IsStatic => PostConversion;
	public bool HasReturnType => MatchCase;
	public int GenericParameterCount => FindLength;
	public bool SkipConversion => Regex;
}
