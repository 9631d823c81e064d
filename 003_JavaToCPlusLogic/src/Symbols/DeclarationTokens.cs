/// <summary>
/// Tokens that mark parts of a declaration line.
/// </summary>
internal static class DeclarationTokens
{
    /// <summary>
    /// Opens a parameter list; the parameter declarations follow it, separated by commas.
    /// </summary>
    public const string ParameterStart = "(";
}
