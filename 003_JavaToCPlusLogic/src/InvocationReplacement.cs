/// <summary>
/// Pairs an original invocation with its converted form and a comment header. The index of the
/// method name within the original is set through MethodNameHelper only when a method name is
/// given; with an empty name it stays 0.
/// </summary>
internal sealed class InvocationReplacement
{
	public string OriginalInvocation {get;}
	public string ConvertedInvocation {get;}
	public string CommentHeader {get;}
	public string OriginalMethodName {get;}
	public int ReplacementIndexInOriginalInvocation {get;}

	public InvocationReplacement(string originalInvocation, string convertedInvocation, string commentHeader, string originalMethodName)
	{
		OriginalInvocation = originalInvocation;
		ConvertedInvocation = convertedInvocation;
		CommentHeader = commentHeader;
		OriginalMethodName = originalMethodName;

		if (originalMethodName.Length > 0)
		{
			ReplacementIndexInOriginalInvocation = MethodNameHelper.GetReplacementIndex(originalInvocation, originalMethodName);
		}
	}

}
