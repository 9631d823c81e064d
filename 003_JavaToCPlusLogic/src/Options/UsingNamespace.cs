namespace Options;

/// <summary>
/// The imports a snippet conversion assumes and the imports every conversion omits, stored by
/// ConversionOptions under that class's keys.
/// </summary>
public static class UsingNamespace
{
	public static bool AssumeImportJavaUtil
	{
		get => ConversionOptions.AssumeJavaUtilImportForSnippets;
		set => ConversionOptions.AssumeJavaUtilImportForSnippets = value;
	}

	public static bool AssumeImportJavaUtilConcurrent
	{
		get => ConversionOptions.AssumeJavaUtilConcurrentImportForSnippets;
		set => ConversionOptions.AssumeJavaUtilConcurrentImportForSnippets = value;
	}

	public static bool AssumeImportJavaUtilFunction
	{
		get => ConversionOptions.AssumeJavaUtilFunctionImportForSnippets;
		set => ConversionOptions.AssumeJavaUtilFunctionImportForSnippets = value;
	}

	public static bool AssumeImportJavaUtilStream
	{
		get => ConversionOptions.AssumeJavaUtilStreamImportForSnippets;
		set => ConversionOptions.AssumeJavaUtilStreamImportForSnippets = value;
	}

	public static string IgnoreImports
	{
		get => ConversionOptions.IgnoreImports;
		set => ConversionOptions.IgnoreImports = value;
	}
}
