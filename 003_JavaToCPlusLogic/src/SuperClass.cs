using JavaToCPlusLogic;

internal static class SuperClass
{
    /// <summary>
    /// True when the type is declared in the converted code, so it is a class of its own (or a
    /// subclass of one) and needs no generated exception class.
    /// </summary>
    public static bool IsTypeOrSubType(string typeName)
    {
        return ConversionSymbolTable.Instance.IsDataType(typeName);
    }
}
