
/// <summary>
/// The type a method returns, or the type a qualifier resolves to: name, type arguments and array
/// suffix.
/// </summary>
internal sealed class ReturnTypeInfo
{
    public string TypeName { get; }

    public string TypeArguments { get; }

    public string ArraySuffix { get; }

    public ReturnTypeInfo(string typeName, string typeArguments, string arraySuffix)
    {
        TypeName = typeName;
        TypeArguments = typeArguments;
        ArraySuffix = arraySuffix;
    }
}
