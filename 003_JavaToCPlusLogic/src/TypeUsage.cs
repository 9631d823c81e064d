using System.Linq;

/// <summary>
/// How a declared type is used in the converted code: where its declaration is registered and
/// whether a user type replacement applies to it.
/// </summary>
internal sealed class TypeUsage
{
    /// <summary>
    /// A type replacement is keyed by the type's own name, as "Foo".
    /// </summary>
    public bool HasSimpleNameReplacement { get; private set; }

    /// <summary>
    /// A type replacement is keyed by a qualified name ending in the type's name, as "pkg.Foo".
    /// </summary>
    public bool HasQualifiedNameReplacement { get; private set; }

    /// <summary>
    /// Position of the type among the data types declared in the converted code, or -1 when the
    /// code does not declare it.
    /// </summary>
    public int DeclarationIndex { get; }

    public TypeUsage(string convertedType, string javaTypeArguments)
    {
        string simpleName = ExpressionHelper.GetSimpleTypeName(convertedType);
        var declared = ConversionSymbolTable.Instance.AllDataTypes;
        DeclarationIndex = -1;
        for (int i = 0; i < declared.Count; i++)
        {
            if (declared[i].TypeName == simpleName)
            {
                DeclarationIndex = i;
                break;
            }
        }

        var replacedTypes = DorbevoOptions.TypeReplacements.Keys;
        HasSimpleNameReplacement = replacedTypes.Contains(simpleName);
        HasQualifiedNameReplacement = replacedTypes.Any(key => key.EndsWith("." + simpleName, System.StringComparison.Ordinal));
    }

    /// <summary>
    /// An array turned into a vector is used as the vector, so the replacements of the element
    /// type no longer apply to it.
    /// </summary>
    public void MarkAsVector()
    {
        HasSimpleNameReplacement = false;
        HasQualifiedNameReplacement = false;
    }
}
