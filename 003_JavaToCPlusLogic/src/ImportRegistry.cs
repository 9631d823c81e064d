/// <summary>
/// What the imports of the current file make known, read from ImportManager.
/// </summary>
internal sealed class ImportRegistry
{
    public static ImportRegistry Instance { get; } = new ImportRegistry();

    /// <summary>
    /// True when the type is imported by its name or by a qualified import ending in it.
    /// </summary>
    public bool IsKnownType(string typeName)
    {
        return ImportManager.IsImported(typeName) || GetImport(typeName).Length > 0;
    }

    /// <summary>
    /// The qualified import that names the type: "java.util.List" for "List"; "" when none does.
    /// </summary>
    public string GetImport(string typeName)
    {
        string suffix = "." + typeName.Replace("::", ".");
        foreach (string import in ImportManager.ImportedNames)
        {
            if (import.Replace("::", ".").EndsWith(suffix, System.StringComparison.Ordinal))
                return import;
        }
        return "";
    }
}
