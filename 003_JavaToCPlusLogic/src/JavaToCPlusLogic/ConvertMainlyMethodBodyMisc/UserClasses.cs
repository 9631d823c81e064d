namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

internal static class UserClasses
{
    /// <summary>
    /// The qualified name under which the converted input declares the type qualifiedName
    /// ("java.lang.String" or "java::lang::String"), or "" when the input does not declare it.
    /// </summary>
    public static string GetDefinition(string qualifiedName)
    {
        var dataType = ConversionSymbolTable.Instance.FindDataTypeExact(qualifiedName) ?? ConversionSymbolTable.Instance.FindDataTypeExact(qualifiedName.Replace(".", "::"));
        return dataType != null ? dataType.TypeName : "";
    }
}
