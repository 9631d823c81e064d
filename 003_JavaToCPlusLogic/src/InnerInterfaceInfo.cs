/// <summary>
/// A field of an interface type that an anonymous class body declares, passed into the nested class
/// that replaces it.
/// </summary>
internal sealed class InnerInterfaceInfo
{
    public string Name { get; }
    public InterfaceType Type { get; }

    public InnerInterfaceInfo(string name, string typeName, string genericArguments, string arraySuffix, string fullTypeName)
    {
        Name = name;
        Type = new InterfaceType(typeName, genericArguments, arraySuffix, fullTypeName);
    }

    internal sealed class InterfaceType
    {
        public string TypeName { get; }
        public string GenericArguments { get; }
        public string ArraySuffix { get; }
        public string FullTypeName { get; }

        public InterfaceType(string typeName, string genericArguments, string arraySuffix, string fullTypeName)
        {
            TypeName = typeName;
            GenericArguments = genericArguments;
            ArraySuffix = arraySuffix;
            FullTypeName = fullTypeName;
        }
    }
}
