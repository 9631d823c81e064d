internal static class ClassHelper
{
    /// <summary>
    /// The name of the class generated for a type: its last part, so "java::io::IOException" and
    /// "java.io.IOException" both give "IOException".
    /// </summary>
    public static string GenerateClassName(string typeName)
    {
        int scope = typeName.LastIndexOf("::", System.StringComparison.Ordinal);
        if (scope > -1)
            return typeName.Substring(scope + 2);

        return typeName.Substring(typeName.LastIndexOf('.') + 1);
    }
}
