/*
 * Exposes conversion settings as static properties, each backed by a named entry in AppSettings
 * with a default that applies when the entry is absent. Getters read through to AppSettings on
 * every access and setters write straight back, so nothing is cached here. Three of the settings
 * are yes/no flags; the fourth picks an exception-specification handling from a fixed set of named
 * choices.
 */
using ThrowsConversion = LorriVik.ExceptionSpecificationHandling;

namespace Options;

public static class JavaToCSharpConversionOptions
{
	private const string @SettingName_UseStdOptionalForWrapperTypes = "use_std.optional_for_wrapper_types";
	public static bool @UseStdOptionalForWrapperTypes
	{
		get
		{
			return AppSettings.@YesNoOption(@SettingName_UseStdOptionalForWrapperTypes, true);
		}

		set
		{
			AppSettings.@SetYesNoOption(@SettingName_UseStdOptionalForWrapperTypes, value);
		}
	}

	private const string @SettingName_ConvertCloseableCloseToDestructor = "convert_closeable_close_to_destructor";
	public static bool @ConvertCloseableCloseToDestructor
	{
		get
		{
			return AppSettings.@YesNoOption(@SettingName_ConvertCloseableCloseToDestructor, false);
		}

		set
		{
			AppSettings.@SetYesNoOption(@SettingName_ConvertCloseableCloseToDestructor, value);
		}
	}

	/// <summary>
	/// Lookup from stored text to enum value, handed to ListOption when reading; its two keys are
	/// the only names this setting offers, and the getter's default, RemoveClause, is one of them.
	/// </summary>
	private static readonly System.Collections.Generic.IReadOnlyDictionary<string, ThrowsConversion> @availableThrowsConversions = new System.Collections.Generic.Dictionary<string, ThrowsConversion>
	{
		{"NoExcept", ThrowsConversion.@NoExcept},
		{"RemoveClause", ThrowsConversion.@RemoveClause}
	};

	private const string @SettingName_ThrowsConversion = "throws_conversion";
	public static ThrowsConversion @ThrowsConversion
	{
		get
		{
			return AppSettings.@ListOption<ThrowsConversion>(@SettingName_ThrowsConversion, "RemoveClause", @availableThrowsConversions);
		}

		set
		{
			// The setter passes only the enum value, without the lookup table, so how it becomes
			// text is left to SetListOption.
			AppSettings.@SetListOption<ThrowsConversion>(@SettingName_ThrowsConversion, value);
		}
	}

	private const string @SettingName_FunctionalInterfacesToFunctionPointers = "functional_interfaces_to_function_pointers";
	public static bool @FunctionalInterfacesToFunctionPointers
	{
		get
		{
			return AppSettings.@YesNoOption(@SettingName_FunctionalInterfacesToFunctionPointers, true);
		}
		set
		{
			AppSettings.@SetYesNoOption(@SettingName_FunctionalInterfacesToFunctionPointers, value);
		}
	}
}
