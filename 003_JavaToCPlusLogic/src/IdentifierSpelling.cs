/// <summary>
/// Spelling fixes for Java identifiers that the output language does not accept.
/// </summary>
internal static class IdentifierSpelling
{
    /// <summary>
    /// Java allows '$' in identifiers; it becomes '_'. A '$' inside a string or character literal
    /// is kept.
    /// </summary>
    public static void ReplaceDollarSigns(ref string line)
    {
        int index = -1;
        while ((index = line.IndexOf('$', index + 1)) > -1)
        {
            bool inIdentifier = index > 0 && IdentifierHelper.IsIdentifierChar(line[index - 1]) || index + 1 < line.Length && IdentifierHelper.IsIdentifierChar(line[index + 1]);
            if (inIdentifier && !StringHelper.IsInStringLiteral(line, index))
                line = line.Substring(0, index) + "_" + line.Substring(index + 1);
        }
    }
}
