internal static class MethodNameHelper
{
	/// <summary>
	/// Index of the method name inside the invocation text, or -1 when the invocation does not
	/// hold it. A qualified name such as "System.out.println" is searched as written.
	/// </summary>
	public static int GetReplacementIndex(string invocation, string methodName)
	{
		return invocation.IndexOf(methodName, System.StringComparison.Ordinal);
	}
}
