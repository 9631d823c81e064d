using JavaToCPlusTranslator;

/// <summary>
/// The names Copyright_LorriVik.Type uses for the array conversions of JavaConversion.
/// </summary>
internal static class ArrayLogic
{
    public static void ConvertToVector(ref string brackets, ref string elementType, ref string originalType, ref string genericArguments, ref string originalGenericArguments) => JavaConversion.ConvertArrayToVector(ref brackets, ref elementType, ref originalType, ref genericArguments, ref originalGenericArguments);
    public static string ConvertLength(string arrayName) => JavaConversion.ArrayLengthExpression(arrayName);
}
