/// <summary>
/// The Java primitive a type name spells exactly; NONE for every other name, wrappers included.
/// </summary>
internal enum StrictPrimitiveTypes
{
    NONE,
    BOOLEAN,
    BYTE,
    CHAR,
    SHORT,
    INT,
    LONG,
    FLOAT,
    DOUBLE
}
