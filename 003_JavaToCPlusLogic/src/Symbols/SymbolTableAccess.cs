/// <summary>
/// The symbol table of the conversion in progress, under the names the passes use for it. There is
/// one table, ElvaLin_g2456._g2420.
/// </summary>
internal static class TypeRegistry
{
    public static ElvaLin_g2456 Current => ElvaLin_g2456._g2420;

    public static ElvaLin_g2456 Instance => ElvaLin_g2456._g2420;
}

internal static class SymbolTable
{
    public static ElvaLin_g2456 Current => ElvaLin_g2456._g2420;

    public static void Initialize() => Current.ClearTypeInformation();
}

internal static class MemberRegistry
{
    public static ElvaLin_g2456 Current => ElvaLin_g2456._g2420;
}

internal static class VariableRegistry
{
    public static ElvaLin_g2456 Instance => ElvaLin_g2456._g2420;
}

internal static class ClassRegistry
{
    public static ElvaLin_g2456 Instance => ElvaLin_g2456._g2420;
}

/// <summary>
/// The locals of the method being converted, as the string conversions read them.
/// </summary>
internal static class LocalVariables
{
    public static IEnumerable<string> StringVariableNames => ElvaLin_g2456._g2420.StringVariableNames;
}
