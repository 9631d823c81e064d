namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// One hard-coded Java library type and the C++ type it becomes, for example "java.util.HashMap"
/// (package "java.util", class "HashMap") and "std::unordered_map".
/// </summary>
internal sealed class NodeConvertedExpression
{
    private readonly string _packageName;
    private readonly string _javaPackageClassName;
    private readonly string _className;
    private readonly string _cPlusName;

    public NodeConvertedExpression(string packageName, string javaPackageClassName, string className, string cPlusName)
    {
        _packageName = packageName;
        _javaPackageClassName = javaPackageClassName;
        _className = className;
        _cPlusName = cPlusName;
    }

    /// <summary>
    /// The C++ name for the qualified or the simple Java name of this type, else "".
    /// </summary>
    public string GetConvertedName(string name)
    {
        if (name == _javaPackageClassName || name == _className || name == _javaPackageClassName.Replace(".", "::"))
            return _cPlusName;

        return "";
    }

    /// <summary>
    /// Replaces the qualified Java name, written with '.' or with "::", by the C++ name. Text in
    /// string literals and names that only start with the Java name are left alone.
    /// </summary>
    public void ConvertExpression(ref string line)
    {
        if (line.IndexOf(_className, StringComparison.Ordinal) == -1 || line.IndexOf(_packageName.Split('.')[0], StringComparison.Ordinal) == -1)
            return;

        line = ReplaceQualifiedName(line, _javaPackageClassName);
        line = ReplaceQualifiedName(line, _javaPackageClassName.Replace(".", "::"));
    }

    private string ReplaceQualifiedName(string line, string qualifiedName)
    {
        int index = -1;
        while ((index = line.IndexOf(qualifiedName, index + 1, StringComparison.Ordinal)) > -1)
        {
            int end = index + qualifiedName.Length;
            bool startsName = index == 0 || !IsNameChar(line[index - 1]) && line[index - 1] != '.' && line[index - 1] != ':';
            bool endsName = end == line.Length || !IsNameChar(line[end]);
            if (startsName && endsName && !IsInStringLiteral(line, index))
                line = line.Substring(0, index) + _cPlusName + line.Substring(end);
        }

        return line;
    }

    private static bool IsNameChar(char c)
    {
        return char.IsLetterOrDigit(c) || c == '_' || c == '$';
    }

    private static bool IsInStringLiteral(string line, int position) => StringHelper.IsInStringLiteral(line, position);
}
