namespace JavaToCPlusLogic;

internal static class TypeMapper
{
    /// <summary>
    /// The C++ global namespace has no name: a qualifier built from it is just "::".
    /// </summary>
    public const string GlobalNamespace = "";
}
