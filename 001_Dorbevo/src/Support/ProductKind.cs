using LorriVik;

/// <summary>
/// What this product converts, taken from AppCore._currentProductEnum: the source and target
/// languages, their file extensions, and the product's names.
/// </summary>
internal static class ProductKind
{
	private static ConverterProduct Current => AppCore._currentProductEnum;

	public static bool IsJavaToPython => Current == ConverterProduct.JavaToPythonConverter;
	public static bool IsJavaToCSharp => Current == ConverterProduct.JavaToCSharpConverter;
	public static bool IsJavaToCPlus => Current == ConverterProduct.JavaToCPlusConverter;
	public static bool IsCPlusToCSharp => Current == ConverterProduct.CPlusToCSharpConverter;
	public static bool IsCPlusToJava => Current == ConverterProduct.CPlusToJavaConverter;
	public static bool IsCPlusToPython => Current == ConverterProduct.CPlusToPythonConverter;
	public static bool IsCSharpToVB => Current == ConverterProduct.InstantVB;
	public static bool IsVBToCSharp => Current == ConverterProduct.InstantCSharp;
	public static bool IsCSharpToJava => Current == ConverterProduct.CSharpToJavaConverter;
	public static bool IsCSharpToCPlus => Current == ConverterProduct.CSharpToCPlusConverter;
	public static bool IsCSharpToPython => Current == ConverterProduct.CSharpToPythonConverter;

	public static string SourceLanguage
	{
		get
		{
			if (IsJavaToPython || IsJavaToCSharp || IsJavaToCPlus)
				return "Java";
			if (IsCPlusToCSharp || IsCPlusToJava || IsCPlusToPython)
				return "C++";
			if (IsVBToCSharp)
				return "VB";
			return "C#";
		}
	}

	public static string TargetLanguage
	{
		get
		{
			if (IsJavaToCSharp || IsCPlusToCSharp || IsVBToCSharp)
				return "C#";
			if (IsCSharpToVB)
				return "VB";
			if (IsCPlusToJava || IsCSharpToJava)
				return "Java";
			if (IsJavaToPython || IsCPlusToPython || IsCSharpToPython)
				return "Python";
			return "C++";
		}
	}

	public static bool OutputIsCPlus => TargetLanguage == "C++";

	/// <summary>
	/// The extension of converted files when the output is not C++ (C++ output is .h and .cpp).
	/// </summary>
	public static string OtherLanguageFileExtension => TargetLanguage switch
	{
		"C#" => ".cs",
		"VB" => ".vb",
		"Java" => ".java",
		"Python" => ".py",
		_ => ".h"
	};

	/// <summary>
	/// The extension of the source code files, with its dot.
	/// </summary>
	public static string JavaCodeExt => SourceLanguage switch
	{
		"Java" => ".java",
		"C++" => ".cpp",
		"VB" => ".vb",
		_ => ".cs"
	};

	/// <summary>
	/// The extension a saved snippet result is given, without its dot.
	/// </summary>
	public static string SaveSnippetAs => OtherLanguageFileExtension.TrimStart('.');

	// Projects and solutions exist only for the products that convert projects of C# or VB.
	public static bool IsCSharp => TargetLanguage == "C#";
	public static bool IsVBNet => TargetLanguage == "VB";
	public static bool ProjectToCPlusProject => IsCSharpToCPlus;

	/// <summary>
	/// No product of the line converts to Swift.
	/// </summary>
	public static bool ProjectToSwiftProject => false;

	public static string ProjectFileExtension => TargetLanguage switch
	{
		"C#" => ".csproj",
		"VB" => ".vbproj",
		_ => ".vcxproj"
	};

	public static string SolutionExt => ".slnx";

	/// <summary>
	/// The folder the product is installed in and its program file.
	/// </summary>
	public static string ProgramDirectoryName(ConverterProduct product) => product == Current ? AppCore.CurrentProductName : product.ToString();

	public static string ExecutableFileName(ConverterProduct product) => ProgramDirectoryName(product) + ".exe";

	/// <summary>
	/// The product whose newest build replaces this one: the same product.
	/// </summary>
	public static ConverterProduct ToConvertTo(ConverterProduct product) => product;

	/// <summary>
	/// The editions that are products of their own. The line has neither a trial nor a restricted
	/// product, so no product compares equal to them.
	/// </summary>
	public static class Product
	{
		public static ConverterProduct? Trial => null;
		public static ConverterProduct? Restricted => null;
	}

	// The same members under the names other callers use.
	public static bool JavaToCSharp => IsJavaToCSharp;
	public static bool CSharpToJava => IsCSharpToJava;
	public static bool CanTargetCSharp => IsCSharp;
	public static bool CanTargetVBNet => IsVBNet;
	public static string SourceDescription => SourceLanguage;
	public static string TargetDescription => TargetLanguage;
}
