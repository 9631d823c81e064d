using JavaToCPlusTranslator;

namespace JavaToCPlusLogic;

/// <summary>
/// C++ type text for Java reference types, which the converted code holds through pointers.
/// </summary>
internal static class PointerTypeHelper
{
    /// <summary>
    /// "Foo" gives "Foo*"; value types, void, auto and function types stay bare.
    /// </summary>
    public static string ConvertType(string type)
    {
        type = type.Trim();
        return type + JavaConversion.PointerSuffix(type, false);
    }

    /// <summary>
    /// Turns raw-pointer parameter types into std::shared_ptr and a "new T(...)" default value
    /// into std::make_shared&lt;T&gt;(...).
    /// </summary>
    public static void ConvertToSmartPointer(ref string defaultValue, ref string cPlusName, ref string cPlusOriginal)
    {
        cPlusName = ToSharedPointer(cPlusName);
        cPlusOriginal = ToSharedPointer(cPlusOriginal);

        string value = defaultValue.Trim();
        const string newKeyword = "new ";
        if (value.StartsWith(newKeyword, StringComparison.Ordinal))
        {
            int openParen = value.IndexOf('(');
            if (openParen > newKeyword.Length && value.EndsWith(')'))
            {
                string typeName = value.Substring(newKeyword.Length, openParen - newKeyword.Length).Trim();
                defaultValue = "std::make_shared<" + typeName + ">" + value.Substring(openParen);
            }
        }
    }

    private static string ToSharedPointer(string type)
    {
        string trimmed = type.Trim();
        if (!trimmed.EndsWith('*'))
            return type;

        return "std::shared_ptr<" + trimmed.TrimEnd('*', ' ') + ">";
    }
}
