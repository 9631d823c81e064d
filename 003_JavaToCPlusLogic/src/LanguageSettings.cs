global using SourceLanguage = LanguageSettings;
global using Conversion = LanguageSettings;
global using TargetLanguage = LanguageSettings.Target;

/// <summary>
/// Source and target language switches. This converter reads Java and writes C++; the other
/// switches, and the product tests built on them, answer for that pair.
/// </summary>
public static class LanguageSettings
{
    public static bool IsJava => true;
    public static bool IsCSharp => false;
    public static bool IsVisualBasic => false;
    public static bool IsCpp => false;
    public static bool IsJavaScript => false;

    public static bool TargetIsCPlusPlus => true;
    public static bool TargetIsCSharp => false;
    public static bool TargetIsJava => false;
    public static bool TargetIsPython => false;
    public static bool TargetIsVisualBasic => false;

    public static string SourceLanguageName => "Java";
    public static string SourceFileExtension => ".java";

    /// <summary>
    /// Source keywords and names compare without case (Visual Basic).
    /// </summary>
    public static bool IsCaseInsensitive => IsVisualBasic;

    public static bool HasInstanceOf => IsJava || IsJavaScript;
    public static bool HasIsAsOperators => IsCSharp || IsVisualBasic;
    public static bool AllowsDoubleSuffix => IsJava || IsCSharp;
    public static bool AllowsDecimalSuffix => IsCSharp || IsVisualBasic;

    /// <summary>
    /// Custom member replacements may name properties (C# or Visual Basic output).
    /// </summary>
    public static bool ReplacementsHaveProperties => TargetIsCSharp || TargetIsVisualBasic;

    public static bool IsVisualBasicToCSharp => IsVisualBasic && TargetIsCSharp;
    public static bool IsCSharpToVisualBasic => IsCSharp && TargetIsVisualBasic;
    public static bool IsCSharpToCPlusPlus => IsCSharp && TargetIsCPlusPlus;
    public static bool IsCSharpToJava => IsCSharp && TargetIsJava;
    public static bool IsCSharpToPython => IsCSharp && TargetIsPython;

    // Other names callers use for the members above.
    public static bool TargetIsCpp => TargetIsCPlusPlus;
    public static bool TargetIsVB => TargetIsVisualBasic;
    public static bool SourceIsJava => IsJava;
    public static bool SourceIsCSharp => IsCSharp;
    public static bool SourceIsVB => IsVisualBasic;

    /// <summary>
    /// The target switches read without the "Target" prefix.
    /// </summary>
    public static class Target
    {
        public static bool IsCPlusPlus => TargetIsCPlusPlus;
        public static bool IsPython => TargetIsPython;
        public static bool IsVisualBasic => TargetIsVisualBasic;
    }
}
