using JavaToCPlusTranslator;

/// <summary>
/// The names Copyright_LorriVik.Type uses for the array conversions of JavaConversion.
/// </summary>
internal static class ArrayLogic
{
    public static void ConvertToVector(ref string brackets, ref string elementType, ref string originalType, ref string genericArguments, ref string originalGenericArguments) => JavaConversion.ConvertArrayToVector(ref brackets, ref elementType, ref originalType, ref genericArguments, ref originalGenericArguments);
    public static string ConvertLength(string arrayName) => JavaConversion.ArrayLengthExpression(arrayName);

    /// <summary>
    /// The std::vector type that an array declaration becomes when arrays are converted to
    /// vectors, one level for each bracket pair: "z", "[][]", "", "*" gives
    /// "std::vector<std::vector<z*>>".
    /// </summary>
    public static string VectorTypeName(string elementType, string brackets, string genericArguments, string pointer)
    {
        int rank = StringHelper.CharCount(brackets, '[');
        return StringHelper.Repeat(rank, "std::vector<") + elementType.Replace(".", "::") + genericArguments + pointer + StringHelper.Repeat(rank, ">");
    }
}
