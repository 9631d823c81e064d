using System;

/// <summary>
/// Reads parts of a Java declaration line.
/// </summary>
internal static class DeclarationParser
{
    private static readonly string[] TypeKeywords = { "class", "interface", "enum", "record" };

    /// <summary>
    /// The name declared by a type header: "public enum Color implements Named {" gives "Color".
    /// Gives "" when the line declares no type.
    /// </summary>
    public static string ExtractTypeName(string header)
    {
        foreach (string keyword in TypeKeywords)
        {
            int keywordIndex = StringHelper.IndexOfWord(header, keyword, 0, true);
            if (keywordIndex > -1)
            {
                return IdentifierHelper.GetIdentifierForwards(header, keywordIndex + keyword.Length);
            }
        }
        return "";
    }

    /// <summary>
    /// True when "static" is one of the modifiers in front of the declared name or parameter
    /// list.
    /// </summary>
    public static bool IsStatic(string declaration)
    {
        int staticIndex = StringHelper.IndexOfWord(declaration, "static", 0, true);
        if (staticIndex == -1)
        {
            return false;
        }
        int parenthesisIndex = StringHelper.IndexOfCode(declaration, '(', 0);
        int equalsIndex = StringHelper.IndexOfCode(declaration, '=', 0);
        return (parenthesisIndex == -1 || staticIndex < parenthesisIndex) && (equalsIndex == -1 || staticIndex < equalsIndex);
    }

    /// <summary>
    /// Splits a declared type into name, type arguments and suffix, as ExpressionHelper.SplitTypeName.
    /// </summary>
    public static void SplitDeclaration(string declaration, out string typeName, out string typeArguments, out string typeSuffix)
    {
        ExpressionHelper.SplitTypeName(declaration, out typeName, out typeArguments, out typeSuffix);
    }

    /// <summary>
    /// The index of the '(' that opens the argument list after the name at position, skipping
    /// white space and explicit type arguments ("name&lt;T&gt;(...)", given in typeArguments).
    /// -1 when no argument list follows.
    /// </summary>
    public static int FindArgumentListStart(string text, int position, string name, out string typeArguments)
    {
        typeArguments = "";
        int index = position + name.Length;
        while (index < text.Length && char.IsWhiteSpace(text[index]))
            index++;
        if (index < text.Length && text[index] == '<')
        {
            int close = BracketHelper.FindClosingBracket(text, index);
            if (close == -1)
                return -1;
            typeArguments = text.Substring(index, close - index + 1);
            index = close + 1;
            while (index < text.Length && char.IsWhiteSpace(text[index]))
                index++;
        }
        return index < text.Length && text[index] == '(' ? index : -1;
    }
}
