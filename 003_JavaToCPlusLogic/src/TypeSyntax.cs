using System.Collections.Generic;

internal static class TypeSyntax
{
    private static readonly HashSet<string> IndexedCollections = new HashSet<string>
    {
        "List", "ArrayList", "LinkedList", "Vector", "Stack", "AbstractList", "CopyOnWriteArrayList"
    };

    /// <summary>
    /// True for a Java list type, whose elements are read by index with get(i): "List",
    /// "java.util.ArrayList" and the like. Maps and sets are not indexed.
    /// </summary>
    public static bool IsIndexedCollection(string javaTypeName)
    {
        string name = javaTypeName.StartsWith("java.util.", System.StringComparison.Ordinal) ? javaTypeName.Substring("java.util.".Length) : javaTypeName;
        if (name.StartsWith("concurrent.", System.StringComparison.Ordinal))
            name = name.Substring("concurrent.".Length);
        return IndexedCollections.Contains(name);
    }

    // Names Copyright_LorriVik.Type uses for ExpressionHelper's type syntax helpers.
    public static bool IsWrappedInParentheses(string text, int start, int end) => ExpressionHelper.IsEnclosedInParentheses(text, start, end);
    public static void Split(string typeName, out string baseName, out string typeArguments, out string arraySuffix) => ExpressionHelper.SplitTypeName(typeName, out baseName, out typeArguments, out arraySuffix);
}
