internal static class TypeArgumentConverter
{
    /// <summary>
    /// The type arguments to construct an object with, taken from the declared ones: a wildcard
    /// cannot be constructed, so "? extends T" and "? super T" give T and a bare "?" gives the
    /// Java root type. "&lt;? extends Shape&gt;" gives "&lt;Shape&gt;".
    /// </summary>
    public static string ForConstruction(string typeArguments)
    {
        if (!typeArguments.StartsWith('<') || typeArguments.IndexOf('?') == -1)
            return typeArguments;

        int close = BracketHelper.FindClosingAngleBracket(typeArguments, 0);
        if (close < 0)
            return typeArguments;

        var arguments = StringHelper.SplitTopLevel(BracketHelper.GetBracketContents(typeArguments, 0, close), ',', true);
        for (int i = 0; i < arguments.Count; i++)
        {
            string argument = arguments[i].Trim();
            if (argument == "?")
                arguments[i] = "Object";
            else if (argument.StartsWith("? extends ", System.StringComparison.Ordinal))
                arguments[i] = argument.Substring("? extends ".Length).Trim();
            else if (argument.StartsWith("? super ", System.StringComparison.Ordinal))
                arguments[i] = argument.Substring("? super ".Length).Trim();
            else if (argument.IndexOf('<') > -1)
                arguments[i] = argument.Substring(0, argument.IndexOf('<')) + ForConstruction(argument.Substring(argument.IndexOf('<')));
        }
        return "<" + string.Join(", ", arguments) + ">" + typeArguments.Substring(close + 1);
    }

    /// <summary>
    /// Converts Java type arguments to their C++ form (OtherReplacements.ConvertGenericArguments).
    /// </summary>
    public static void Convert(ref string typeArguments) => JavaToCPlusLogic.OtherReplacements.ConvertGenericArguments(ref typeArguments);
}
