/// <summary>
/// The names Copyright_LorriVik.Type uses for the type name conversions of JavaToCPlusTypes.
/// </summary>
internal static class TypeNameConverter
{
    public static string Convert(string typeName) => JavaToCPlusTypes.ConvertTypeName(typeName);
    public static bool IsPrimitive(string typeName) => JavaToCPlusTypes.IsValueType(typeName);
}
