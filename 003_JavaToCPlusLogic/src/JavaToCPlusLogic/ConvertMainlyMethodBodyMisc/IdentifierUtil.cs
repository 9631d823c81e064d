namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// Identifier tests for HardCodedSolutions that IdentifierHelper does not cover.
/// </summary>
internal static class IdentifierUtil
{
    /// <summary>
    /// True when the method name at index is called on an object: the name is preceded, apart
    /// from white space, by '.' or "->" with something in front of it.
    /// </summary>
    public static bool IsInstanceMethodCall(string line, int index)
    {
        int i = index - 1;
        while (i > -1 && line[i] == ' ')
            i--;

        if (i < 1)
            return false;

        if (line[i] == '.')
            return true;

        return line[i] == '>' && line[i - 1] == '-' && i > 1;
    }

    // With its "::" qualifiers: ConvertParseAndValueOf compares it with "std::wstring".
    public static string GetIdentifierEndingAt(string line, int index) => IdentifierHelper.IdentifierBefore(line, index);

    public static string GetDeclaredVariableName(string declaration, int index) => IdentifierHelper.GetIdentifierBackwards(declaration, index);

    public static string GetIdentifierStartingAt(string line, int index) => IdentifierHelper.GetIdentifierForwards(line, index);

    public static bool IsSimpleIdentifier(string text) => IdentifierHelper.IsIdentifier(text);
}
