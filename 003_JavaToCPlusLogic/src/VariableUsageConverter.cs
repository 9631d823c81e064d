/*
 * Gives each kind of converted variable its own entry point into the HardCodedSolutions
 * member-call rewrites, and every method forwards its arguments unchanged. The source text and, in
 * most methods, the start and end of the span go by reference, so the rewrite can edit the source
 * in place and the caller must go on from the positions it hands back. Some wrappers reach a
 * rewrite named for another kind, as ConvertList reaching the queue rewrite and
 * ConvertUnorderedSet the sorted-set rewrite.
 */
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// The names Copyright_LorriVik.Type uses for the member-call rewrites of HardCodedSolutions, one
/// per kind of variable.
/// </summary>
internal static class VariableUsageConverter
{
    /// <summary>
    /// skipIdentityComparisons passes through untouched; of these wrappers only the string rewrite
    /// takes it.
    /// </summary>
    public static void ConvertString(ref string source, string variable, ref int start, ref int end, bool skipIdentityComparisons) => HardCodedSolutions.ConvertStringInstanceMethods(ref source, variable, ref start, ref end, skipIdentityComparisons);
    public static void ConvertStringBuilder(ref string source, ref int start, ref int end) => HardCodedSolutions.ConvertStringBuilderMethods(ref source, ref start, ref end);
    public static void ConvertObject(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertObjectMethods(ref source, variable, ref start, ref end);
    public static void ConvertTypeInfo(ref string source, ref int start, ref int end) => HardCodedSolutions.ConvertClassMethods(ref source, ref start, ref end);
    /// <summary>
    /// Forwards to the exception rewrite and takes no variable name.
    /// </summary>
    public static void ConvertLibraryType(ref string source, ref int start, ref int end) => HardCodedSolutions.ConvertExceptionMethods(ref source, ref start, ref end);
    public static void ConvertMap(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertMapMethods(ref source, variable, ref start, ref end);
    /// <summary>
    /// Here start and end go by value, so any position the array rewrite moves stays inside it and
    /// the caller keeps its own span.
    /// </summary>
    public static void ConvertVectorArray(ref string source, string variable, int start, int end) => HardCodedSolutions.ConvertArrayMethods(ref source, variable, start, end);
    /// <summary>
    /// Only the list rewrite is also given the element type of the variable.
    /// </summary>
    public static void ConvertVector(ref string source, string variable, string elementType, ref int start, ref int end) => HardCodedSolutions.ConvertListMethods(ref source, variable, elementType, ref start, ref end);
    public static void ConvertList(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertQueueMethods(ref source, variable, ref start, ref end);
    public static void ConvertStack(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertStackMethods(ref source, variable, ref start, ref end);
    public static void ConvertSet(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertSetMethods(ref source, variable, ref start, ref end);
    public static void ConvertUnorderedSet(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertSortedSetMethods(ref source, variable, ref start, ref end);
    /// <summary>
    /// Reads source without changing it and may set collectionName through its ref argument; the
    /// returned flag is the check's answer.
    /// </summary>
    public static bool TryConvertIterator(string source, string variable, ref string collectionName, int end) => HardCodedSolutions.IsIteratorAssignment(source, variable, ref collectionName, end);
    /// <summary>
    /// Takes the kind of the iterated collection instead of a variable name.
    /// </summary>
    public static void ConvertIterator(ref string source, LorriVik.CollectionTypeKind collectionType, ref int start, ref int end) => HardCodedSolutions.CheckIteratorMethods(ref source, collectionType, ref start, ref end);
    public static void ConvertCloseable(ref string source, string variable, ref int start, ref int end) => HardCodedSolutions.ConvertCloseToDelete(ref source, variable, ref start, ref end);
}
