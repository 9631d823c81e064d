/// <summary>
/// The type being converted, as the enum pass reads it. Every value comes from the scope tracker
/// (EnclosingTypes.Instance), so it follows the types entered and left.
/// </summary>
internal sealed class TypeContext
{
    private TypeContext()
    {
    }

    public static TypeContext Current { get; } = new TypeContext();

    /// <summary>
    /// How many types enclose the current line: 0 outside any type.
    /// </summary>
    public int NestingLevel => EnclosingTypes.Instance.ClassDepth;

    public TypeKind NestedTypeKind => EnclosingTypes.Instance.CurrentClassKind;

    /// <summary>
    /// The current type qualified by its namespace and outer types, for example "ns.Outer.Inner".
    /// </summary>
    public string QualifiedName => EnclosingTypes.Instance.QualifiedClassName;
}

/// <summary>
/// The class being converted, as the anonymous-class and method-signature conversions read it:
/// the scope tracker EnclosingTypes.Instance.
/// </summary>
internal static class ClassContext
{
    public static EnclosingTypes Instance => EnclosingTypes.Instance;

    public static string CurrentClassName => EnclosingTypes.Instance.CurrentClassName();
}
