/// <summary>
/// A local of a method body as the signature store records it: its normalized and declared names,
/// the value it starts with and its declared type.
/// </summary>
internal sealed class LocalVariableInfo
{
    public string Name { get; }
    public string DeclaredName { get; }
    public string DefaultValue { get; }
    public string TypeName { get; }

    public LocalVariableInfo(string name, string declaredName, string defaultValue, string typeName)
    {
        Name = name;
        DeclaredName = declaredName;
        DefaultValue = defaultValue;
        TypeName = typeName;
    }
}
