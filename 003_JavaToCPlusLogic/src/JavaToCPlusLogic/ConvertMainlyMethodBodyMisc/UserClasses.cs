namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

internal static class UserClasses
{
    /// <summary>
    /// The qualified name under which the converted input declares the type qualifiedName
    /// ("java.lang.String" or "java::lang::String"), or "" when the input does not declare it.
    /// </summary>
    public static string GetDefinition(string qualifiedName)
    {
        var dataType = ElvaLin_g2456._g2420.FindDataTypeExact(qualifiedName) ?? ElvaLin_g2456._g2420.FindDataTypeExact(qualifiedName.Replace(".", "::"));
        return dataType != null ? dataType.TypeName : "";
    }
}
