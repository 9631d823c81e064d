namespace JavaToCPlusLogic;

internal static class TypeMapper
{
    /// <summary>
    /// The qualifier of a member defined outside any type (a snippet's lone method): C++ has no
    /// class to put there, so the definition names the missing one, as the samples show.
    /// </summary>
    public static string GlobalNamespace => JavaToCPlusTranslator.JavaConversion.MissingClassDefinition;

    public static string MapJavaType(string javaType) => JavaToCPlusTypes.ConvertTypeName(javaType);

    public static string GetDefaultValue(LorriVik.PrimitiveType type) => JavaToCPlusTranslator.JavaConversion.GetDefaultValue(type);

    public static void ConvertArrayPostfix(ref string brackets, ref string elementType, ref string genericArguments) => JavaToCPlusTranslator.JavaConversion.ConvertArrayToVector(ref brackets, ref elementType, ref genericArguments);
}
