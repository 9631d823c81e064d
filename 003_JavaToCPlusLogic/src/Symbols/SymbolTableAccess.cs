/// <summary>
/// The symbol table of the conversion in progress, under the names the passes use for it. There is
/// one table, ConversionSymbolTable.Instance.
/// </summary>
internal static class TypeRegistry
{
    public static ConversionSymbolTable Current => ConversionSymbolTable.Instance;

    public static ConversionSymbolTable Instance => ConversionSymbolTable.Instance;
}

internal static class SymbolTable
{
    public static ConversionSymbolTable Current => ConversionSymbolTable.Instance;

    public static void Initialize() => Current.ClearTypeInformation();
}

internal static class MemberRegistry
{
    public static ConversionSymbolTable Current => ConversionSymbolTable.Instance;
}

internal static class VariableRegistry
{
    public static ConversionSymbolTable Instance => ConversionSymbolTable.Instance;
}

internal static class ClassRegistry
{
    public static ConversionSymbolTable Instance => ConversionSymbolTable.Instance;
}

/// <summary>
/// The locals of the method being converted, as the string conversions read them.
/// </summary>
internal static class LocalVariables
{
    public static IEnumerable<string> StringVariableNames => ConversionSymbolTable.Instance.StringVariableNames;
}
