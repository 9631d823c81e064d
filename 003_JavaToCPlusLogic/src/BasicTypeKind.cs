/// <summary>
/// How a plain type name is used: None for a value type or a name left unclassified, String and
/// Object for the Java root types, Other for any other class type.
/// </summary>
internal enum BasicTypeKind
{
    None,
    String,
    Object,
    Other
}
