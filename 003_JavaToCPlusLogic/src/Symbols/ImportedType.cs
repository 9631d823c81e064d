using System.Collections.Generic;

/// <summary>
/// One imported type whose uses need rewriting: its member names are qualified with the type name
/// on each converted line, and the files it comes from are included in the converted text.
/// </summary>
internal sealed class ImportedType
{
    private readonly string typeName;
    private readonly List<string> referencedFiles;

    /// <summary>
    /// The member names of the imported type; null when the type is not a known one.
    /// </summary>
    public List<NestedTypeReference> AccessSpecifiers { get; }

    /// <summary>
    /// The type arguments and the package are part of the import; the rewrites need only the
    /// type name.
    /// </summary>
    public ImportedType(string typeName, string typeArguments, List<NestedTypeReference> members, List<string> referencedFiles, string packageName)
    {
        this.typeName = typeName;
        AccessSpecifiers = members;
        this.referencedFiles = referencedFiles;
    }

    /// <summary>
    /// True when the type has member names that lines must qualify.
    /// </summary>
    public bool HasMemberNames => AccessSpecifiers != null && AccessSpecifiers.Count > 0;

    /// <summary>
    /// True when the type comes from files that the converted text must include.
    /// </summary>
    public bool HasReferencedFiles => referencedFiles != null && referencedFiles.Count > 0;

    /// <summary>
    /// Qualifies the unqualified uses of the type's members in the line with the type name, for
    /// example "Inner" becomes "Outer.Inner".
    /// </summary>
    public void QualifyMemberNames(ref string line, bool option)
    {
        if (!HasMemberNames)
            return;
        foreach (NestedTypeReference member in AccessSpecifiers)
        {
            if (!member.IsFlagged)
                member.Qualify(ref line, "", typeName, option);
        }
    }

    /// <summary>
    /// Adds an include line for each file of the type that the text does not include yet.
    /// </summary>
    public void AddMissingIncludes(ref string text)
    {
        if (!HasReferencedFiles)
            return;
        string includes = "";
        foreach (string file in referencedFiles)
        {
            string include = "#include \"" + file + "\"";
            if (text.IndexOf(include, System.StringComparison.Ordinal) == -1 && includes.IndexOf(include, System.StringComparison.Ordinal) == -1)
                includes += include + "\r\n";
        }
        text = includes + text;
    }
}
