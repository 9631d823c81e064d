using System.Collections.Generic;

internal static class JavaTypeLogic
{
    private static readonly HashSet<string> GenericLibraryTypes = new HashSet<string>
    {
        "Collection", "Iterable", "Iterator", "ListIterator", "List", "ArrayList", "LinkedList", "Vector", "Stack",
        "Queue", "Deque", "ArrayDeque", "PriorityQueue", "Set", "HashSet", "LinkedHashSet", "TreeSet", "SortedSet",
        "Map", "HashMap", "LinkedHashMap", "TreeMap", "SortedMap", "Hashtable", "Optional", "Comparator", "Comparable"
    };

    /// <summary>
    /// True for a generic Java library type written without type arguments, as "List" or
    /// "java.util.HashMap".
    /// </summary>
    public static bool IsRawGenericType(string javaTypeName)
    {
        string name = javaTypeName;
        if (name.StartsWith("java.util.", System.StringComparison.Ordinal) || name.StartsWith("java.lang.", System.StringComparison.Ordinal))
            name = name.Substring("java.util.".Length);
        return GenericLibraryTypes.Contains(name);
    }

    /// <summary>
    /// The single abstract methods of the java.util.function interfaces and of Runnable, Callable
    /// and Comparator.
    /// </summary>
    public static IReadOnlyList<string> FunctionalMethodNames { get; } =
    [
        "apply", "accept", "test", "get", "run", "call", "compare",
        "applyAsInt", "applyAsLong", "applyAsDouble", "getAsInt", "getAsLong", "getAsDouble", "getAsBoolean"
    ];
}
