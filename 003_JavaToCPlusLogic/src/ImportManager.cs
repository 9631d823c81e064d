/*
 * Keeps a static registry of known packages and the simple type names in each, filled by
 * RegisterPackageType and cleared by Reset. It also keeps a per-conversion list of imported names
 * and of ImportedType records. AddImport sorts each import name into a package or a type; for a
 * type, TryRegisterType looks it up in the ConversionSymbolTable and keeps an ImportedType only
 * when that record reports member names or referenced files. ApplyToLine and ApplyToText then run
 * every kept record over source text in registration order. ClearImports empties the
 * per-conversion state but leaves the package registry, so packages survive between conversions
 * until Reset. The global alias makes ImportResolver another name for this class throughout the
 * project.
 */
global using ImportResolver = ImportManager;
using System;
using System.Collections.Generic;

/*
This class adds usings to the top of the file, using the methods found below.
*/
internal static class ImportManager
{
    /// <summary>
    /// Holds the simple type names registered under one package, with duplicate adds ignored.
    /// </summary>
    private sealed class PackageTypes
    {
        private readonly HashSet<string> typeNames = new HashSet<string>();
        public void AddTypeName(string typeName)
        {
            if (!typeNames.Contains(typeName))
            {
                typeNames.Add(typeName);
            }
        }
        public bool ContainsTypeName(string typeName)
        {
            return typeNames.Contains(typeName);
        }
    }
    /// <summary>
    /// Keyed by dotted package name; IsKnownPackage turns "::" into "." before looking a name up.
    /// </summary>
    private static readonly Dictionary<string, PackageTypes> knownPackages = new Dictionary<string, PackageTypes>();
    /// <summary>
    /// Kept as a list with Contains checks so duplicates are avoided and import order is preserved,
    /// which GetImport relies on when it returns the first match.
    /// </summary>
    private static readonly List<string> importedNames = new List<string>();
    /// <summary>
    /// Contains only ImportedType records that report member names or referenced files.
    /// </summary>
    private static readonly List<ImportedType> usingInformationList = new List<ImportedType>();
    internal static void ApplyToLine(ref string line, bool flag)
    {
        for (int index = 0; index < usingInformationList.Count; index++)
        {
            usingInformationList[index].QualifyMemberNames(ref line, flag);
        }
    }
    internal static void ApplyToText(ref string text)
    {
        for (int index = 0; index < usingInformationList.Count; index++)
        {
            usingInformationList[index].AddMissingIncludes(ref text);
        }
    }
    /// <summary>
    /// Returns null when the type is not found exactly, with this generic argument count, or when
    /// it provides no file names.
    /// </summary>
    private static List<string>? GetAssemblyReferences(string packageName, int genericArgCount, string typeName)
    {
        string fullName = (packageName.Length > 0 ? packageName + "." : "") + typeName;
        MiscellaneousStatements typeInfo = ConversionSymbolTable.Instance.FindDataTypeExact(fullName, genericArgCount);
        if (typeInfo != null && typeInfo.TryGetVariableNames(out List<string> assemblyFiles))
        {
            return assemblyFiles;
        }
        return null;
    }
    /// <summary>
    /// For "a.b.C" the candidate package is "a.b" and the simple name "C". If "a.b" is registered
    /// but "C" is not in it, the method returns false with packageName already set, and the
    /// fallback lookup is skipped.
    /// </summary>
    internal static bool TryRegisterType(string importName, out string packageName)
    {
        packageName = "";
        ExpressionHelper.SplitGenericType(importName, out string typeName, out string genericArgs);
        bool packageFound = false;
        int lastDotPos = typeName.LastIndexOf('.');
        if (lastDotPos > -1)
        {
            string candidatePackage = typeName.Substring(0, lastDotPos);
            if (knownPackages.TryGetValue(candidatePackage, out PackageTypes package))
            {
                packageFound = true;
                packageName = candidatePackage;
                string simpleName = typeName.Substring(lastDotPos + 1);
                if (package.ContainsTypeName(simpleName))
                {
                    // The generic argument count is part of the lookup, so the same name with a
                    // different number of arguments finds a different type or none.
                    int genericArgCount = genericArgs.Length > 0 ? TypeArgumentLogic.CountArguments(genericArgs) : 0;
                    string fullName = (candidatePackage.Length > 0 ? candidatePackage + "." : "") + simpleName;
                    List<NestedTypeReference>? typeMembers;
                    MiscellaneousStatements typeInfo = ConversionSymbolTable.Instance.FindDataTypeExact(fullName, genericArgCount);
                    if (typeInfo != null)
                    {
                        typeMembers = typeInfo.AccessSpecifiers;
                    }
                    else
                    {
                        typeMembers = null;
                    }
                    var usingInformation = new ImportedType(simpleName, genericArgs, typeMembers, GetAssemblyReferences(candidatePackage, genericArgCount, simpleName), candidatePackage);
                    // Returns true even when the record is dropped here, because the name was
                    // still recognised as a type.
                    if (usingInformation.HasMemberNames || usingInformation.HasReferencedFiles)
                    {
                        usingInformationList.Add(usingInformation);
                    }
                    return true;
                }
            }
        }
        // Runs only when the prefix matched no registered package. Names starting with "System"
        // are never looked up this way.
        if (!packageFound && !StringExtensions.StartsWithOrdinal(typeName, "System"))
        {
            int genericArgCount = genericArgs.Length > 0 ? TypeArgumentLogic.CountArguments(genericArgs) : 0;
            bool nameFound = ConversionSymbolTable.Instance.IsDataType(typeName, genericArgCount, out MiscellaneousStatements typeInfo);
            // A non-generic built-in type also counts as known even without a symbol table entry.
            // Then typeInfo is null and the record has no member names.
            if (nameFound || (genericArgCount == 0 && TypeLookup.IsBuiltInType(typeName)))
            {
                List<NestedTypeReference>? typeMembers;
                if (typeInfo != null)
                {
                    typeMembers = typeInfo.AccessSpecifiers;
                }
                else
                {
                    typeMembers = null;
                }
                var usingInformation = new ImportedType(typeName, genericArgs, typeMembers, GetAssemblyReferences("", genericArgCount, typeName), "");
                if (usingInformation.HasMemberNames || usingInformation.HasReferencedFiles)
                {
                    usingInformationList.Add(usingInformation);
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// skipTracking leaves importedNames alone, though TryRegisterType may still add an
    /// ImportedType record; both public overloads pass false.
    /// </summary>
    private static void AddImport(string importName, bool skipTracking, out bool alreadyImported, out bool isPackage, out bool isKnownType, out string packageName)
    {
        alreadyImported = false;
        isPackage = IsKnownPackage(importName);
        if (isPackage)
        {
            isKnownType = false;
            packageName = "";
        }
        else
        {
            isKnownType = TryRegisterType(importName, out packageName);
        }
        if (!skipTracking)
        {
            if (isKnownType)
            {
                // A known type counts as already imported when its package was recorded earlier,
                // even if this exact type name was not.
                if (importedNames.Contains(packageName))
                {
                    alreadyImported = true;
                }
                else
                {
                    // Records the package first and then the full import name, so one type import
                    // also makes later imports from the same package report alreadyImported.
                    if (packageName.Length > 0)
                    {
                        importedNames.Add(packageName);
                    }
                    if (!importedNames.Contains(importName))
                    {
                        importedNames.Add(importName);
                    }
                }
            }
            else
            {
                if (importedNames.Contains(importName))
                {
                    alreadyImported = true;
                }
                else
                {
                    importedNames.Add(importName);
                }
            }
        }
    }
    internal static void AddImport(string importName)
    {
        AddImport(importName, false, out _, out _, out _, out _);
    }
    internal static void AddImport(string importName, out bool isKnownType)
    {
        AddImport(importName, false, out _, out _, out isKnownType, out _);
    }
    internal static void ClearImports()
    {
        importedNames.Clear();
        usingInformationList.Clear();
    }
    /// <summary>
    /// Clears only the package registry; imported names and records stay until ClearImports.
    /// </summary>
    internal static void Reset()
    {
        knownPackages.Clear();
    }
    internal static bool IsKnownPackage(string name)
    {
        return knownPackages.ContainsKey(name.Replace("::", "."));
    }
    /// <summary>
    /// Null or empty package names are ignored. TryAdd creates the type set on first use and keeps
    /// the existing set on later calls.
    /// </summary>
    internal static void RegisterPackageType(string packageName, string typeName)
    {
        if (packageName == null || packageName.Length == 0)
        {
            return;
        }
        knownPackages.TryAdd(packageName, new PackageTypes());
        knownPackages[packageName].AddTypeName(typeName);
    }
    internal static bool IsImported(string name)
    {
        return importedNames.Contains(name);
    }
    internal static IReadOnlyList<string> ImportedNames
    {
        get
        {
            // Returns the live list, so later imports show up through a reference obtained
            // earlier.
            return importedNames;
        }
    }

    // The names the conversion lifecycle uses for the members above.
    internal static void Initialize() => Reset();

    internal static void Release() => ClearImports();

    /// <summary>
    /// True when the type was imported by its name, or by a qualified import ending in "." + name.
    /// </summary>
    internal static bool IsKnownType(string typeName) => GetImport(typeName).Length > 0 || importedNames.Contains(typeName);

    /// <summary>
    /// The qualified import that ends in "." + typeName, "" when there is none.
    /// </summary>
    internal static string GetImport(string typeName)
    {
        // Matching on "." + typeName means "java.util.List" matches "List" but not "ArrayList".
        // When several imports match, the earliest one wins.
        foreach (string importName in importedNames)
        {
            if (importName.EndsWith("." + typeName, StringComparison.Ordinal))
                return importName;
        }
        return "";
    }

    /// <summary>
    /// True when the type fullName, whose simple name is name, was imported by itself or through
    /// an import of its whole package.
    /// </summary>
    internal static bool IsImported(string name, string fullName)
    {
        if (importedNames.Contains(fullName))
            return true;
        // For name "List" and fullName "java.util.List", dot is 14 - 4 - 1 = 9, fullName[9] is
        // '.', and the package "java.util" is checked. When name equals fullName, dot is -1 and
        // the check fails.
        int dot = fullName.Length - name.Length - 1;
        return dot > 0 && fullName[dot] == '.' && importedNames.Contains(fullName.Substring(0, dot));
    }

    /// <summary>
    /// True when the name at index is qualified: a '.' or "::" comes right before it (spaces
    /// allowed), or, with includeFollowing, right after it.
    /// </summary>
    internal static bool IsQualified(string text, int index, string name, bool includeFollowing)
    {
        int before = index - 1;
        while (before >= 0 && char.IsWhiteSpace(text[before]))
            before--;
        // A single ':' does not count; the character before it must also be ':'.
        if (before >= 0 && (text[before] == '.' || (text[before] == ':' && before > 0 && text[before - 1] == ':')))
            return true;
        if (!includeFollowing)
            return false;
        int after = index + name.Length;
        while (after < text.Length && char.IsWhiteSpace(text[after]))
            after++;
        // Looks past the name and any spaces for a following '.' or "::".
        return after < text.Length && (text[after] == '.' || (text[after] == ':' && after + 1 < text.Length && text[after + 1] == ':'));
    }
}
