using System.Collections.Generic;

/// <summary>
/// Types that the converted code uses but neither declares nor imports, with the type argument
/// counts they are used with.
/// </summary>
internal static class UnknownTypes
{
    private static readonly Dictionary<string, HashSet<int>> Types = new Dictionary<string, HashSet<int>>();

    public static void Add(string typeName, int typeArgumentCount)
    {
        if (!Types.TryGetValue(typeName, out HashSet<int>? counts))
        {
            counts = new HashSet<int>();
            Types.Add(typeName, counts);
        }
        counts.Add(typeArgumentCount);
    }
}
