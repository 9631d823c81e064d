/// <summary>
/// Rewrites of single enum-body pieces used by EnumConverter.
/// </summary>
internal static class FinalPassMethods
{
    /// <summary>
    /// Spaces the '=' of an enumerator initializer: "RED=1" becomes "RED = 1".
    /// </summary>
    public static void ConvertMemberInitializer(ref string enumMember)
    {
        string memberName = IdentifierHelper.GetIdentifierForwards(enumMember, 0);
        if (memberName.Length > 0)
        {
            ExpressionHelper.NormalizeAssignmentSpacing(ref enumMember, memberName);
        }
    }

    public static void ExtractAnnotations(ref string line, out string attributes, out bool isOverride, out bool isFunctionalInterface) => JavaToCPlusLogic.OtherReplacements.ConvertAnnotations(ref line, out attributes, out isOverride, out isFunctionalInterface);
    public static void RemoveAccessModifier(ref string line, bool removeAccessModifier, out bool hadNoAccessModifier) => JavaToCPlusLogic.OtherReplacements.ConvertToAccessSpecifierFormatting(ref line, removeAccessModifier, out hadNoAccessModifier);
}
