internal static class TypeNameHelper
{
    /// <summary>
    /// True when the text declares a name with a type in front of it, as "int count",
    /// "List&lt;String&gt; names" or "final char[] buffer": a name at the end and, before it, a
    /// type that ends in a name, '&gt;' or ']'.
    /// </summary>
    public static bool ContainsTypeName(string text)
    {
        text = text.Trim();
        string name = IdentifierHelper.GetIdentifierBackwards(text);
        if (name.Length == 0 || !text.EndsWith(name, System.StringComparison.Ordinal))
            return false;

        string type = text.Substring(0, text.Length - name.Length).TrimEnd();
        if (type.Length == 0)
            return false;

        char last = type[type.Length - 1];
        return last == '>' || last == ']' || IdentifierHelper.IsIdentifierChar(last);
    }

    /// <summary>
    /// The (qualified) type name that ends at index, as "java.util.Comparator" in "new
    /// java.util.Comparator"; -1 reads from the end.
    /// </summary>
    public static string GetNewTypeName(string text, int index) => IdentifierHelper.GetQualifiedIdentifierBackwards(text, index);

    public static string GetClassName(string typeName) => ExpressionHelper.GetSimpleTypeName(typeName);
}
