using JavaToCPlusTranslator;

/// <summary>
/// The name HelperClassManager uses for JavaConversion.AddHeaderGuard.
/// </summary>
internal static class IncludeGuards
{
    public static string AddIncludeGuards(string content, string fileName) => JavaConversion.AddHeaderGuard(content, fileName);
}
