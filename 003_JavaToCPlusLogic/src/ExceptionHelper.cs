using System.Collections.Generic;
using System.Linq;
using JavaToCPlusLogic;

/// <summary>
/// Exception types the converter writes no custom exception class for.
/// </summary>
internal static class ExceptionHelper
{
    /// <summary>
    /// The C++ types that the user's type replacements map Java types to. Code that throws one of
    /// them uses the user's own class.
    /// </summary>
    public static HashSet<string> SystemCustomSet
    {
        get { return DorbevoOptions.TypeReplacements.Values.ToHashSet(); }
    }

    /// <summary>
    /// The text of the exception helper file: the custom exception classes in use.
    /// </summary>
    public static string ExceptionHelperClassText => Exceptions.NewCPlusExceptionClass;

    public static string FileName => HelperClasses.ExceptionHelperFileName;
}
