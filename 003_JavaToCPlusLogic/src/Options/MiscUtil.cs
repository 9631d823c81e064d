using LorriVik;

namespace Options;

/// <summary>
/// The C++ choices of the Miscellaneous Options dialog. Those that CPlusOptions already holds are
/// read and written through it; the two it lacks are stored here under keys of their own.
/// </summary>
public static class MiscUtil
{
	/// <summary>
	/// FieldInitializationMode has the values of InstanceFieldSelection in the same order.
	/// </summary>
	public static FieldInitializationMode FieldInitializations
	{
		get => (FieldInitializationMode)CPlusOptions.InitializerListMode;
		set => CPlusOptions.InitializerListMode = (InstanceFieldSelection)value;
	}

	public static bool CreateRealStringLiterals
	{
		get => CPlusOptions.UseStringLiteralSuffix;
		set => CPlusOptions.UseStringLiteralSuffix = value;
	}

	public static bool KeepNamesForPureVirtualParameters
	{
		get => CPlusOptions.ParameterNamesInPrototypes;
		set => CPlusOptions.ParameterNamesInPrototypes = value;
	}

	public static bool AddHelperClassesForExceptions
	{
		get => CPlusOptions.SupportCustomExceptions;
		set => CPlusOptions.SupportCustomExceptions = value;
	}

	public static bool FundamentalTypeParamsToConstReference
	{
		get => CPlusOptions.PassValueTypesByConstReference;
		set => CPlusOptions.PassValueTypesByConstReference = value;
	}

	public static bool StringParamsToConstReference
	{
		get => CPlusOptions.PassStringsByConstReference;
		set => CPlusOptions.PassStringsByConstReference = value;
	}

	public static string ModuleExtension
	{
		get => CPlusOptions.ModuleExtension;
		set => CPlusOptions.ModuleExtension = value;
	}

	private const string UseSpacesInNestedTemplatesKey = "use_spaces_in_nested_templates";
	/// <summary>
	/// Nested template argument lists close with "> >" for compilers that need the space.
	/// </summary>
	public static bool UseSpacesInNestedTemplates
	{
		get => DorbevoOptions.GetOption(UseSpacesInNestedTemplatesKey, false);
		set => DorbevoOptions.SetOption(UseSpacesInNestedTemplatesKey, value);
	}

	private const string GenerateMainFunctionKey = "generate_main_function";
	/// <summary>
	/// A C++ main function calling the converted Java main method is generated when one is found.
	/// </summary>
	public static bool GenerateMainFunction
	{
		get => DorbevoOptions.GetOption(GenerateMainFunctionKey, true);
		set => DorbevoOptions.SetOption(GenerateMainFunctionKey, value);
	}
}

/// <summary>
/// Which instance field initializations move from a constructor body to its initializer list.
/// </summary>
public enum FieldInitializationMode
{
	ReadOnlyFields,
	AllFields,
	None
}
