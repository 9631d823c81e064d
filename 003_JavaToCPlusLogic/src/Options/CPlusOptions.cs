/*
 * Exposes the C++ target options as static properties over the DorbevoOptions store, so no option
 * value is cached here and a change made through a setter is seen by the next read. Each property
 * pairs a private key string with a getter that passes that key and a built-in value to GetOption,
 * and a setter that passes the key and the new value to SetOption. The two enum options also hand
 * GetOption a map from member names to members. UseSharedPtrFor builds on UseSmartPointers and the
 * store's stack-allocated type list. SetConversionTypePriorities writes the bypass-conversion
 * types back sorted longest name first. The global alias above lets the rest of the program name
 * InstanceFieldSelection as InitializerListOption.
 */
global using InitializerListOption = LorriVik.InstanceFieldSelection;

using System.Collections.Generic;
using System.Linq;

using LorriVik;

namespace Options;

/// <summary>
/// The C++ target options. Like the other option classes, every property reads or writes the
/// store on each access under the key string beside it.
/// </summary>
public static class CPlusOptions
{
	/// <summary>
	/// Each key is produced by nameof from its own member, so a stored name matches a member name
	/// exactly, and the built-in name given to GetOption for StringType is one of these keys. If an
	/// enum member is renamed, its key changes with it, and a name stored under the old spelling no
	/// longer matches any entry.
	/// </summary>
	private static readonly IReadOnlyDictionary<string, CppStringType> StringTypes = new Dictionary<string, CppStringType>
	{
		{nameof(CppStringType.StdString), CppStringType.StdString},
		{nameof(CppStringType.StdWString), CppStringType.StdWString},
		{nameof(CppStringType.StdU8String), CppStringType.StdU8String},
		{nameof(CppStringType.StdU16String), CppStringType.StdU16String},
		{nameof(CppStringType.StdU32String), CppStringType.StdU32String}
	};

	/// <summary>
	/// Key strings are the names values are stored under, and they are separate from the property
	/// names. If a key is changed, values stored under the old key are no longer read by this
	/// property.
	/// </summary>
	private const string StringTypeKey = "string_type";
	public static CppStringType StringType
	{
		// The built-in value is given as a member name, StdWString, rather than as an enum value.
		// It is passed along with the map, the same way a stored name is.
		get => DorbevoOptions.GetOption(StringTypeKey, nameof(CppStringType.StdWString), StringTypes);
		set => DorbevoOptions.SetOption(StringTypeKey, value);
	}

	/// <summary>
	/// Lists the three accepted selections under their nameof names. The built-in name given to
	/// GetOption for InitializerListMode is one of these keys.
	/// </summary>
	private static readonly IReadOnlyDictionary<string, InstanceFieldSelection> InitializerListModes = new Dictionary<string, InstanceFieldSelection>
	{
		{nameof(InstanceFieldSelection.ReadOnlyInstanceFields), InstanceFieldSelection.ReadOnlyInstanceFields},
		{nameof(InstanceFieldSelection.AllInstanceFields), InstanceFieldSelection.AllInstanceFields},
		{nameof(InstanceFieldSelection.None), InstanceFieldSelection.None}
	};

	/// <summary>
	/// The key text is "initializer_list_fields", not the property name. Anything that reads or
	/// writes this option through the store must use this exact string.
	/// </summary>
	private const string InitializerListModeKey = "initializer_list_fields";
	/// <summary>
	/// Which instance fields a constructor initializes in its member initializer list.
	/// </summary>
	public static InstanceFieldSelection InitializerListMode
	{
		// ReadOnlyInstanceFields is the name passed as the built-in value. It is one of the three
		// keys in InitializerListModes.
		get => DorbevoOptions.GetOption(InitializerListModeKey, nameof(InstanceFieldSelection.ReadOnlyInstanceFields), InitializerListModes);
		set => DorbevoOptions.SetOption(InitializerListModeKey, value);
	}

	/// <summary>
	/// Default.ConvertToSharedPtr reads and writes through this same property. Both names therefore
	/// share one stored value.
	/// </summary>
	private const string UseSmartPointersKey = "use_smart_pointers";
	/// <summary>
	/// Objects are held by std::shared_ptr instead of raw pointers.
	/// </summary>
	public static bool UseSmartPointers
	{
		get => DorbevoOptions.GetOption(UseSmartPointersKey, true);
		set => DorbevoOptions.SetOption(UseSmartPointersKey, value);
	}

	/// <summary>
	/// Whether a '*' declaration becomes a std::shared_ptr. Other pointer symbols, such as '&amp;',
	/// never do.
	/// </summary>
	public static bool UseSharedPtrFor(string pointerSymbol)
	{
		// Only the exact string "*" counts, and only while smart pointers are on. With
		// UseSmartPointers true, "*" gives true and "&" gives false. With it false, every symbol
		// gives false.
		return UseSmartPointers && pointerSymbol == "*";
	}

	/// <summary>
	/// As above, except that a type the user has chosen to allocate on the stack stays as it is.
	/// </summary>
	public static bool UseSharedPtrFor(string pointerSymbol, string type)
	{
		// The symbol rule is checked first, so the stack-allocated list is only walked when the
		// answer could still be true.
		if (!UseSharedPtrFor(pointerSymbol))
			return false;

		// The match uses C# string equality, which is ordinal and case-sensitive. A listed "Foo"
		// therefore keeps "Foo" off shared_ptr, but "Foo<int>" and "foo" still get one.
		foreach (var stackAllocatedType in DorbevoOptions.StackAllocatedTypes)
		{
			if (stackAllocatedType._type == type)
				return false;
		}

		// Reached only when the symbol is "*", smart pointers are on, and no listed
		// stack-allocated type equals the type.
		return true;
	}

	/// <summary>
	/// Default.AddDestructorDeleteForClassMembers is another name for this option.
	/// </summary>
	private const string GenerateDestructorsKey = "generate_destructors";
	public static bool GenerateDestructors
	{
		get => DorbevoOptions.GetOption(GenerateDestructorsKey, true);
		set => DorbevoOptions.SetOption(GenerateDestructorsKey, value);
	}

	private const string FinalizeToDestructorKey = "finalize_to_destructor";
	public static bool FinalizeToDestructor
	{
		get => DorbevoOptions.GetOption(FinalizeToDestructorKey, true);
		set => DorbevoOptions.SetOption(FinalizeToDestructorKey, value);
	}

	private const string UsePragmaOnceKey = "use_pragma_once";
	/// <summary>
	/// Headers start with "#pragma once" instead of an include guard.
	/// </summary>
	public static bool UsePragmaOnce
	{
		get => DorbevoOptions.GetOption(UsePragmaOnceKey, true);
		set => DorbevoOptions.SetOption(UsePragmaOnceKey, value);
	}

	private const string HeaderGuardPrefixKey = "header_guard_prefix";
	/// <summary>
	/// The built-in prefix is the empty string and the built-in suffix is "_H". Each is read on its
	/// own, under its own key.
	/// </summary>
	public static string HeaderGuardPrefix
	{
		get => DorbevoOptions.GetOption(HeaderGuardPrefixKey, "");
		set => DorbevoOptions.SetOption(HeaderGuardPrefixKey, value);
	}

	private const string HeaderGuardSuffixKey = "header_guard_suffix";
	public static string HeaderGuardSuffix
	{
		get => DorbevoOptions.GetOption(HeaderGuardSuffixKey, "_H");
		set => DorbevoOptions.SetOption(HeaderGuardSuffixKey, value);
	}

	private const string HeaderFileExtensionKey = "header_file_extension";
	/// <summary>
	/// The built-in value includes the leading dot, as does ModuleExtension's ".cpp". A value set
	/// here should likely keep that same form.
	/// </summary>
	public static string HeaderFileExtension
	{
		get => DorbevoOptions.GetOption(HeaderFileExtensionKey, ".h");
		set => DorbevoOptions.SetOption(HeaderFileExtensionKey, value);
	}

	private const string ModuleExtensionKey = "module_file_extension";
	public static string ModuleExtension
	{
		get => DorbevoOptions.GetOption(ModuleExtensionKey, ".cpp");
		set => DorbevoOptions.SetOption(ModuleExtensionKey, value);
	}

	private const string IncludeReferencedTypesKey = "include_referenced_types";
	/// <summary>
	/// Adds include lines for the types a file refers to that the converted code does not define
	/// (off by default, as the option dialog's help says).
	/// </summary>
	public static bool IncludeReferencedTypes
	{
		get => DorbevoOptions.GetOption(IncludeReferencedTypesKey, false);
		set => DorbevoOptions.SetOption(IncludeReferencedTypesKey, value);
	}

	/// <summary>
	/// The key "include_stdafx" differs from the property name. Code that looks the option up by
	/// its stored key must use this string.
	/// </summary>
	private const string UsePrecompiledHeaderKey = "include_stdafx";
	public static bool UsePrecompiledHeader
	{
		get => DorbevoOptions.GetOption(UsePrecompiledHeaderKey, false);
		set => DorbevoOptions.SetOption(UsePrecompiledHeaderKey, value);
	}

	/// <summary>
	/// The two template options use separate keys. Class and method implementations can therefore
	/// be placed independently, and both are on unless set otherwise.
	/// </summary>
	private const string KeepTemplateClassImplementationsKey = "keep_template_class_implementations_within_header_files";
	public static bool KeepTemplateClassImplementationsWithinHeaderFiles
	{
		get => DorbevoOptions.GetOption(KeepTemplateClassImplementationsKey, true);
		set => DorbevoOptions.SetOption(KeepTemplateClassImplementationsKey, value);
	}

	private const string KeepTemplateMethodImplementationsKey = "keep_template_method_implementations_within_header_files";
	public static bool KeepTemplateMethodImplementationsWithinHeaderFiles
	{
		get => DorbevoOptions.GetOption(KeepTemplateMethodImplementationsKey, true);
		set => DorbevoOptions.SetOption(KeepTemplateMethodImplementationsKey, value);
	}

	/// <summary>
	/// This key contains a dot ("use_std.any"), as do several keys below. It must be spelled
	/// exactly, dot included, wherever the store is read by key.
	/// </summary>
	private const string UseStdAnyKey = "use_std.any";
	/// <summary>
	/// java.lang.Object becomes std::any.
	/// </summary>
	public static bool UseStdAny
	{
		get => DorbevoOptions.GetOption(UseStdAnyKey, true);
		set => DorbevoOptions.SetOption(UseStdAnyKey, value);
	}

	private const string UseVectorsForArraysKey = "use_std.vector_for_arrays";
	public static bool UseVectorsForArrays
	{
		get => DorbevoOptions.GetOption(UseVectorsForArraysKey, true);
		set => DorbevoOptions.SetOption(UseVectorsForArraysKey, value);
	}

	private const string VarargsAsVectorKey = "varargs_as_std.vector";
	public static bool VarargsAsVector
	{
		get => DorbevoOptions.GetOption(VarargsAsVectorKey, true);
		set => DorbevoOptions.SetOption(VarargsAsVectorKey, value);
	}

	private const string UseConceptsKey = "use_concepts";
	public static bool UseConcepts
	{
		get => DorbevoOptions.GetOption(UseConceptsKey, false);
		set => DorbevoOptions.SetOption(UseConceptsKey, value);
	}

	private const string UseStdNumbersKey = "use_std.numbers";
	public static bool UseStdNumbers
	{
		get => DorbevoOptions.GetOption(UseStdNumbersKey, false);
		set => DorbevoOptions.SetOption(UseStdNumbersKey, value);
	}

	private const string UseStartsWithKey = "use_starts_with";
	public static bool UseStartsWith
	{
		get => DorbevoOptions.GetOption(UseStartsWithKey, false);
		set => DorbevoOptions.SetOption(UseStartsWithKey, value);
	}

	private const string UseStringContainsKey = "use_string_contains";
	public static bool UseStringContains
	{
		get => DorbevoOptions.GetOption(UseStringContainsKey, false);
		set => DorbevoOptions.SetOption(UseStringContainsKey, value);
	}

	private const string UseMapContainsKey = "use_map_contains";
	public static bool UseMapContains
	{
		get => DorbevoOptions.GetOption(UseMapContainsKey, false);
		set => DorbevoOptions.SetOption(UseMapContainsKey, value);
	}

	private const string UseFixedWidthIntegersKey = "use_fixed_width_integers";
	public static bool UseFixedWidthIntegers
	{
		get => DorbevoOptions.GetOption(UseFixedWidthIntegersKey, false);
		set => DorbevoOptions.SetOption(UseFixedWidthIntegersKey, value);
	}

	/// <summary>
	/// UseStringLiteralSuffix is stored under "create_real_string_literals". Its built-in value is
	/// off.
	/// </summary>
	private const string UseStringLiteralSuffixKey = "create_real_string_literals";
	public static bool UseStringLiteralSuffix
	{
		get => DorbevoOptions.GetOption(UseStringLiteralSuffixKey, false);
		set => DorbevoOptions.SetOption(UseStringLiteralSuffixKey, value);
	}

	private const string AttachPointerToTypeKey = "attach_pointer_to_type";
	/// <summary>
	/// "Foo* p" instead of "Foo *p".
	/// </summary>
	public static bool AttachPointerToType
	{
		get => DorbevoOptions.GetOption(AttachPointerToTypeKey, true);
		set => DorbevoOptions.SetOption(AttachPointerToTypeKey, value);
	}

	/// <summary>
	/// String parameters are passed by const reference unless this is set off. Fundamental-type
	/// parameters (the next option) are not, unless that option is set on.
	/// </summary>
	private const string PassStringsByConstReferenceKey = "string_params_to_const_reference";
	public static bool PassStringsByConstReference
	{
		get => DorbevoOptions.GetOption(PassStringsByConstReferenceKey, true);
		set => DorbevoOptions.SetOption(PassStringsByConstReferenceKey, value);
	}

	private const string PassValueTypesByConstReferenceKey = "fundamental_type_params_to_const_reference";
	public static bool PassValueTypesByConstReference
	{
		get => DorbevoOptions.GetOption(PassValueTypesByConstReferenceKey, false);
		set => DorbevoOptions.SetOption(PassValueTypesByConstReferenceKey, value);
	}

	private const string PassCollectionsByReferenceKey = "collection_params_to_reference";
	public static bool PassCollectionsByReference
	{
		get => DorbevoOptions.GetOption(PassCollectionsByReferenceKey, false);
		set => DorbevoOptions.SetOption(PassCollectionsByReferenceKey, value);
	}

	/// <summary>
	/// The key speaks of pure virtual parameters, while the property is named for prototypes. Both
	/// refer to this one stored value, which is on unless set otherwise.
	/// </summary>
	private const string ParameterNamesInPrototypesKey = "keep_names_for_pure_virtual_parameters";
	public static bool ParameterNamesInPrototypes
	{
		get => DorbevoOptions.GetOption(ParameterNamesInPrototypesKey, true);
		set => DorbevoOptions.SetOption(ParameterNamesInPrototypesKey, value);
	}

	private const string SupportCustomExceptionsKey = "add_helper_classes_for_exceptions";
	public static bool SupportCustomExceptions
	{
		get => DorbevoOptions.GetOption(SupportCustomExceptionsKey, true);
		set => DorbevoOptions.SetOption(SupportCustomExceptionsKey, value);
	}

	private const string KeepQualifiedCloseableKey = "keep_qualified_closeable";
	public static bool KeepQualifiedCloseable
	{
		get => DorbevoOptions.GetOption(KeepQualifiedCloseableKey, false);
		set => DorbevoOptions.SetOption(KeepQualifiedCloseableKey, value);
	}

	/// <summary>
	/// Default.AddDeleteForLocalVars reads and writes this option.
	/// </summary>
	private const string TrackLocalUsageKey = "track_local_usage";
	public static bool TrackLocalUsage
	{
		get => DorbevoOptions.GetOption(TrackLocalUsageKey, true);
		set => DorbevoOptions.SetOption(TrackLocalUsageKey, value);
	}

	private const string KeepLocalDeclarationsKey = "keep_local_declarations";
	public static bool KeepLocalDeclarations
	{
		get => DorbevoOptions.GetOption(KeepLocalDeclarationsKey, false);
		set => DorbevoOptions.SetOption(KeepLocalDeclarationsKey, value);
	}

	private const string MainArgsAsVectorKey = "main_args_as_std.vector";
	/// <summary>
	/// main(String[] args) takes a std::vector of strings.
	/// </summary>
	public static bool MainArgsAsVector
	{
		get => DorbevoOptions.GetOption(MainArgsAsVectorKey, true);
		set => DorbevoOptions.SetOption(MainArgsAsVectorKey, value);
	}

	private const string SynchronizedToMutexKey = "synchronized_to_std.mutex";
	/// <summary>
	/// Object lock fields and 'synchronized' blocks become std::mutex locks.
	/// </summary>
	public static bool SynchronizedToMutex
	{
		get => DorbevoOptions.GetOption(SynchronizedToMutexKey, true);
		set => DorbevoOptions.SetOption(SynchronizedToMutexKey, value);
	}

	/// <summary>
	/// The key text is "keep_object_type_of_initialized_locals". Its built-in value is off.
	/// </summary>
	private const string KeepObjectLocalTypeKey = "keep_object_type_of_initialized_locals";
	/// <summary>
	/// An Object-typed local with an initializer keeps its type instead of becoming auto.
	/// </summary>
	public static bool KeepObjectLocalType
	{
		get => DorbevoOptions.GetOption(KeepObjectLocalTypeKey, false);
		set => DorbevoOptions.SetOption(KeepObjectLocalTypeKey, value);
	}

	private const string NoArrayPointerNotesKey = "no_array_to_pointer_notes";
	/// <summary>
	/// Local arrays converted to pointers get no note.
	/// </summary>
	public static bool NoArrayPointerNotes
	{
		// Off by default, so the note is written unless this is set.
		get => DorbevoOptions.GetOption(NoArrayPointerNotesKey, false);
		set => DorbevoOptions.SetOption(NoArrayPointerNotesKey, value);
	}

	/// <summary>
	/// Orders the types that bypass conversion longest name first, so that a name is marked before a
	/// shorter name it contains.
	/// </summary>
	public static void SetConversionTypePriorities() => DorbevoOptions.SetBypassConversionTypes(DorbevoOptions.BypassConversionTypes.OrderByDescending(type => type.Length).ToList());
}
