using JavaToCPlusTranslator;

namespace JavaToCPlusLogic;

internal static class AccessModifierHelper
{
    public static string GetAccessModifier(string declaration) => JavaConversion.GetAccessModifier(declaration);

    /// <summary>
    /// True when the declaration names public, private or protected as a whole word.
    /// </summary>
    public static bool HasAccessModifier(string declaration) => JavaConversion.GetAccessModifier(declaration).Length > 0;
}
