namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

using LorriVik;

/// <summary>
/// Java wrapper classes and the getters of the primitive Optional types.
/// </summary>
internal static class WrapperTypes
{
    /// <summary>
    /// OptionalInt.getAsInt, OptionalLong.getAsLong and OptionalDouble.getAsDouble, with the
    /// primitive type each returns.
    /// </summary>
    public static IReadOnlyDictionary<string, PrimitiveType> OptionalGetters { get; } = new Dictionary<string, PrimitiveType>
    {
        { "getAsInt", PrimitiveType.Int },
        { "getAsLong", PrimitiveType.Long },
        { "getAsDouble", PrimitiveType.Double }
    };

    /// <summary>
    /// Accepts the simple name ("Integer") and the java.lang-qualified name.
    /// </summary>
    public static bool IsWrapperClass(string name)
    {
        const string javaLang = "java.lang.";
        if (name.StartsWith(javaLang, StringComparison.Ordinal))
            name = name.Substring(javaLang.Length);

        return JavaTypeInfo.IsWrapperType(name);
    }
}
