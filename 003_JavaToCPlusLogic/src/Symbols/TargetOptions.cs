/// <summary>
/// What the target language's code has: namespace declarations, and "::" to qualify names.
/// </summary>
internal static class TargetOptions
{
    public static bool HasNamespaces => LanguageSettings.TargetIsCPlusPlus || LanguageSettings.TargetIsCSharp || LanguageSettings.TargetIsVisualBasic;

    public static bool UsesScopeResolution => LanguageSettings.TargetIsCPlusPlus;
}

/// <summary>
/// How CodeParser.GetPrecedingObject reads the object before a position.
/// </summary>
internal enum ObjectSearchOptions
{
    None
}
