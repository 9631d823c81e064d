namespace JavaToCPlusLogic;

internal static class TypeMapper
{
    /// <summary>
    /// The C++ global namespace has no name: a qualifier built from it is just "::".
    /// </summary>
    public const string GlobalNamespace = "";

    public static string MapJavaType(string javaType) => JavaToCPlusTypes.ConvertTypeName(javaType);

    public static string GetDefaultValue(LorriVik.PrimitiveType type) => JavaToCPlusTranslator.JavaConversion.GetDefaultValue(type);

    public static void ConvertArrayPostfix(ref string brackets, ref string elementType, ref string genericArguments) => JavaToCPlusTranslator.JavaConversion.ConvertArrayToVector(ref brackets, ref elementType, ref genericArguments);
}
