namespace JavaToCPlusLogic;

/// <summary>
/// How one member of a replaced type is converted: the original member and the member, class and
/// argument list that replace it.
/// </summary>
public sealed class TypeMemberConversion
{
	public string OriginalMemberName {get;}
	public bool OriginalInstance {get;}
	public bool OriginalMethod {get;}
	public bool OriginalConstructor {get;}
	public int OriginalArgumentCount {get;}
	public string OriginalReplacementName {get;}
	public bool ReplacementInstance {get;}
	public bool ReplacementMethod {get;}
	public bool ReplacementConstructor {get;}
	public string ReplacementClass {get;}
	/// <summary>
	/// The argument that becomes the instance the replacement is called on.
	/// </summary>
	public int OriginalArgumentBecomingInstance {get;}
	public bool OriginalCommentedOriginalStatement {get;}
	public string ReplacementArgumentList {get;}

	public TypeMemberConversion(string originalName, bool originalInstance, bool originalMethod, bool originalConstructor, int originalArgumentCount, string replacementName, bool replacementInstance, bool replacementMethod, bool replacementConstructor, string replacementClass, int argumentPosition, bool includeCommentedOriginalStatement, string replacementArgumentList)
	{
		OriginalMemberName = originalName;
		OriginalInstance = originalInstance;
		OriginalMethod = originalMethod;
		OriginalConstructor = originalConstructor;
		OriginalArgumentCount = originalArgumentCount;
		OriginalReplacementName = replacementName;
		ReplacementInstance = replacementInstance;
		ReplacementMethod = replacementMethod;
		ReplacementConstructor = replacementConstructor;
		ReplacementClass = replacementClass;
		OriginalArgumentBecomingInstance = argumentPosition;
		OriginalCommentedOriginalStatement = includeCommentedOriginalStatement;
		ReplacementArgumentList = replacementArgumentList;
	}

	public TypeMemberConversion Copy
	{
		get { return new TypeMemberConversion(OriginalMemberName, OriginalInstance, OriginalMethod, OriginalConstructor, OriginalArgumentCount, OriginalReplacementName, ReplacementInstance, ReplacementMethod, ReplacementConstructor, ReplacementClass, OriginalArgumentBecomingInstance, OriginalCommentedOriginalStatement, ReplacementArgumentList); }
	}
}
