internal static class TypeParser
{
    /// <summary>
    /// Splits the type of a declaration such as "final Map&lt;String, int[]&gt;[] table = null" into
    /// its name "Map", its type arguments "&lt;String, int[]&gt;" and its array suffix "[]". The
    /// declared name and any initializer are dropped. Modifiers in front of the type are dropped
    /// unless includeModifiers is set; "var" is refused unless allowVar is set. False when the
    /// text declares no name with a type.
    /// </summary>
    public static bool TrySplitType(string declaration, out string typeName, out string typeArguments, out string arraySuffix, bool includeModifiers, bool allowVar)
    {
        typeName = "";
        typeArguments = "";
        arraySuffix = "";

        string text = declaration;
        int equals = StringHelper.IndexOfCode(text, '=', 0);
        if (equals > -1)
            text = text.Substring(0, equals);
        text = text.Trim();

        if (!TypeNameHelper.ContainsTypeName(text))
            return false;

        string name = IdentifierHelper.GetIdentifierBackwards(text);
        string type = text.Substring(0, text.Length - name.Length).Trim();
        if (!includeModifiers)
        {
            while (type.StartsWith("final ", System.StringComparison.Ordinal) || type.StartsWith("static ", System.StringComparison.Ordinal))
                type = type.Substring(type.IndexOf(' ') + 1).TrimStart();
        }

        if (type == "var" && !allowVar)
            return false;

        ExpressionHelper.SplitTypeName(type, out typeName, out typeArguments, out arraySuffix);
        return typeName.Length > 0;
    }

    public static void Split(string typeName, out string baseName, out string typeArguments, out string arraySuffix) => ExpressionHelper.SplitTypeName(typeName, out baseName, out typeArguments, out arraySuffix);
}
