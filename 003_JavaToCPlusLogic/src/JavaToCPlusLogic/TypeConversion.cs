namespace JavaToCPlusLogic;

/// <summary>
/// Converts an argument passed to a parameter of a given C++ type, with the value rules of
/// IdentifierType (null, optional, casts), and supplies the parameter's default value for an
/// argument left out.
/// </summary>
internal sealed class TypeConversion
{
    private readonly IdentifierType _type;
    private readonly string _defaultValue;

    public TypeConversion(string cPlusName, string cPlusOriginal, string defaultValue)
    {
        // cPlusOriginal is the type as declared, before custom replacements; the argument is
        // converted for the type the parameter has now.
        string typeText = cPlusName.Trim();
        int end = typeText.Length;
        while (end > 0 && (typeText[end - 1] == '*' || typeText[end - 1] == '&' || typeText[end - 1] == ' '))
            end--;
        string pointerSuffix = typeText.Substring(end).Replace(" ", "");
        ExpressionHelper.SplitTypeName(typeText.Substring(0, end), out var typeName, out var typeArguments, out var arraySuffix);
        _type = new IdentifierType(typeName, typeArguments, arraySuffix + pointerSuffix);
        _defaultValue = defaultValue;
    }

    /// <summary>
    /// True when argument was changed.
    /// </summary>
    public bool ApplyToType(ref string argument, bool isReference)
    {
        if (argument.Trim().Length == 0)
        {
            if (_defaultValue.Length == 0)
                return false;

            argument = _defaultValue;
            return true;
        }

        return _type.ConvertValue(ref argument, isReference);
    }
}
