namespace JavaToCPlusLogic;

/// <summary>
/// Converts the arguments of a constructor call for the parameters of the constructor that
/// handles it.
/// </summary>
internal static class ParentMethodConverter
{
    /// <summary>
    /// Each argument is converted as a value of its parameter's type (IdentifierType.ConvertValue),
    /// so a null, a diamond creation, a collection initializer or a method name passed for a
    /// functional interface takes its C++ form. called tells whether the argument count fits the
    /// constructor (between its required and total parameter counts); when it does not, the list
    /// is returned unchanged.
    /// </summary>
    public static string Convert(string argumentList, FindEntry constructor, IReadOnlyList<Identifier> parameters, string upcastClass, string classToken, out bool called)
    {
        List<string> arguments = StringHelper.SplitTopLevel(argumentList, ',', false);
        called = arguments.Count >= constructor.FindLength && arguments.Count <= constructor.ReplacementIndexInSource;
        if (!called)
            return argumentList;

        string result = "";
        for (int i = 0; i < arguments.Count; i++)
        {
            string argument = arguments[i].Trim();
            if (i < parameters.Count && parameters[i].TypeInfo != null)
                parameters[i].TypeInfo.ConvertValue(ref argument, false);

            result += (i > 0 ? ", " : "") + argument;
        }

        return result;
    }
}
