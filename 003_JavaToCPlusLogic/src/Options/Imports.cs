namespace Options;

public static class Imports
{
	/// <summary>
	/// Names from java.util are taken as imported in a snippet that has no import for them.
	/// </summary>
	public static bool FixImports => ConversionOptions.AssumeJavaUtilImportForSnippets;
}
