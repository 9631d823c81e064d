/// <summary>
/// The C++ spelling of a qualified type name: "java.util.Map.Entry" is written
/// "java::util::Map::Entry". An unqualified name has no full name.
/// </summary>
internal sealed class FullTypeName
{
    private readonly string typeName;
    private readonly string typeArguments;
    private readonly string arraySuffix;

    public string FullName { get; }

    public FullTypeName(string typeName, string typeArguments, string arraySuffix)
    {
        this.typeName = typeName;
        this.typeArguments = typeArguments;
        this.arraySuffix = arraySuffix;
        FullName = typeName.IndexOf('.') > -1 ? typeName.Replace(".", "::") : "";
    }

    /// <summary>
    /// Writes the dotted type name in C++ form wherever it appears as a whole name between start
    /// and end, as in a cast or a creation expression; end moves with the text.
    /// </summary>
    public void ConvertAt(ref string source, ref int start, ref int end)
    {
        if (FullName.Length == 0)
            return;

        int index = StringHelper.IndexOfWord(source, typeName, start, true);
        while (index > -1 && index + typeName.Length <= end)
        {
            source = source.Substring(0, index) + FullName + source.Substring(index + typeName.Length);
            end += FullName.Length - typeName.Length;
            index = StringHelper.IndexOfWord(source, typeName, index + FullName.Length, true);
        }
    }

    /// <summary>
    /// Converts a value passed where this type is expected: a character literal given for a string
    /// becomes a one-character string, and a one-character string literal given for a char becomes
    /// a character literal. With explicitConversion any other argument is wrapped in a
    /// construction of the type. True when the argument changed.
    /// </summary>
    public bool TryConvertArgument(ref string argument, bool explicitConversion)
    {
        string text = argument.Trim();
        bool isStringType = typeName == "std::string" || typeName == "std::wstring" || typeName == "std::u8string" || typeName == "std::u16string" || typeName == "std::u32string";
        if (isStringType && StringHelper.IsCharLiteral(text))
        {
            argument = typeName + "(1, " + text + ")";
            return true;
        }

        bool isCharType = typeName == "char" || typeName == "wchar_t" || typeName == "char16_t" || typeName == "char32_t";
        if (isCharType && StringHelper.IsStringLiteral(text) && text.EndsWith('"'))
        {
            int open = text.IndexOf('"');
            string contents = text.Substring(open + 1, text.Length - open - 2);
            if (contents.Length == 1 || (contents.Length == 2 && contents[0] == '\\'))
            {
                argument = text.Substring(0, open) + "'" + contents + "'";
                return true;
            }
        }

        if (explicitConversion && arraySuffix.Length == 0)
        {
            argument = typeName + typeArguments + "(" + text + ")";
            return true;
        }
        return false;
    }
}
