// Steps of FinalPass and EnumConverter known under these names; each is done by an existing
// method.

/// <summary>
/// The placeholder integer types of the main pass (DorbevoCoreTempLong ...) get their C++ names.
/// </summary>
internal static class FinalPassMapTypesToNewNames
{
    public static void MapTypes(ref string statement) => JavaToCPlusTranslator.JavaConversion.ConvertIntegerTypes(ref statement);
}

/// <summary>
/// The user's post-conversion find/replace rules, regular expressions included.
/// </summary>
internal static class FinalPassRegularExpressions
{
    public static void ApplyExpressionPatterns(ref string statement) => CustomReplacements.ApplyPostConversion(ref statement);
}

internal static class OperatorConversion
{
    public static void ConvertOperators(ref string statement) => ConversionHelpers.ConvertOperators(ref statement);
}

/// <summary>
/// Type and namespace names under the chosen naming style.
/// </summary>
internal static class QualifiedNames
{
    public static void ApplyQualifiedNames(ref string statement) => IdiomaticNaming.ConvertNamespaces(ref statement);
    public static bool TryGetQualifiedName(string typeName, out string qualifiedName) => IdiomaticNaming.TryConvertTypeName(typeName, out qualifiedName);
}
