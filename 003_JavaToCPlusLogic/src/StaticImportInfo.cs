/*
 * Recognises static imports of System, System.in, out or err, of Math or Math.random, and of
 * Character and Thread, and records each in a flag. Flags are only ever set on an instance, so
 * they add up over all the imports processed.
 */
using Copyright.LorriVik.JavaToCPlusLogic;

/*
This class contains information about using Java and .NET things.
*/
internal sealed class StaticImportInfo
{
    internal bool ImportsSystemAll { get; private set; }
    internal bool ImportsSystemIn { get; private set; }
    internal bool ImportsSystemOut { get; private set; }
    internal bool ImportsSystemErr { get; private set; }
    internal bool ImportsMathAll { get; private set; }
    internal bool ImportsMathRandom { get; private set; }
    internal bool ImportsCharacterAll { get; private set; }
    internal bool ImportsThreadAll { get; private set; }
    /// <summary>
    /// Checks run in a fixed order and stop at the first match, returning true. Unmatched names
    /// return false and change no flag.
    /// </summary>
    public bool ProcessStaticImport(string importName)
    {
        // Trailing semicolons are trimmed before each check. The short patterns begin with a
        // space, so "import static System.*" matches but a longer name that merely ends in
        // "System.*" does not.
        if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.System.*") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " System.*"))
        {
            ImportsSystemAll = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.System.in") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " System.in"))
        {
            ImportsSystemIn = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.System.out") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " System.out"))
        {
            ImportsSystemOut = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.System.err") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " System.err"))
        {
            ImportsSystemErr = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.Math.*") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " Math.*"))
        {
            ImportsMathAll = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.Math.random") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " Math.random"))
        {
            ImportsMathRandom = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.Character.*") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " Character.*"))
        {
            ImportsCharacterAll = true;
            return true;
        }
        else if (StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), "java.lang.Thread.*") || StringExtensions.EndsWithOrdinal(importName.TrimEnd(';'), " Thread.*"))
        {
            ImportsThreadAll = true;
            return true;
        }
        return false;
    }
}
