global using Templates = TypeArgumentLogic;
global using GenericUtility = TypeArgumentLogic;
global using TypeArguments = TypeArgumentLogic;

using System.Collections.Generic;
using JavaToCPlusLogic;

/// <summary>
/// Text helpers for type-argument lists such as "&lt;K, V&gt;". A text holding a '&lt;' is read at its
/// first type-argument group, so "Map&lt;K, V&gt;" and "&lt;K, V&gt;" give the same arguments.
/// </summary>
internal static class TypeArgumentLogic
{
    /// <summary>
    /// "&lt;T, U&gt;" for the type parameters T and U, "" for none.
    /// </summary>
    public static string FormatTypeArguments(IReadOnlyList<string> typeParameters)
    {
        if (typeParameters == null || typeParameters.Count == 0)
        {
            return "";
        }

        return "<" + string.Join(", ", typeParameters) + ">";
    }

    /// <summary>
    /// Looks up the custom type replacement for startName, or for endingName when startName is
    /// empty. On a match name becomes the replacement name and arrangedName the replacement name
    /// with its type arguments; suffix is kept. False when there is no replacement.
    /// </summary>
    public static bool TryGetTypeReplacement(string startName, TypeUsage usage, string endingName, ref string name, ref string arrangedName, ref string suffix, bool isPost)
    {
        string typeName = startName.Length > 0 ? startName : endingName;
        if (typeName.Length == 0 || !CustomReplacementHelper.TryReplaceType(typeName, "", out string newName, out string newArguments))
        {
            return false;
        }

        if (newName.Length > 0)
        {
            name = newName;
        }
        arrangedName = name + newArguments;
        return true;
    }

    /// <summary>
    /// The type name without its type arguments and array brackets.
    /// </summary>
    public static string GetBaseName(string typeName)
    {
        int end = typeName.IndexOfAny(new[] { '<', '[' });
        return (end == -1 ? typeName : typeName.Substring(0, end)).Trim();
    }

    /// <summary>
    /// The type argument at index, "" when there is none.
    /// </summary>
    public static string GetTypeArgument(string typeArguments, int index = 0)
    {
        IReadOnlyList<string> arguments = GetTypeArguments(typeArguments);
        return index >= 0 && index < arguments.Count ? arguments[index] : "";
    }

    /// <summary>
    /// When name is one of typeParameters (a parameter may carry bounds, as in "T extends X"),
    /// start and end (exclusive) are set to its first whole-word use in text.
    /// </summary>
    public static bool TryLocateTypeParameter(IReadOnlyList<string> typeParameters, string text, string name, out int start, out int end)
    {
        start = -1;
        end = -1;
        if (typeParameters == null || name.Length == 0)
        {
            return false;
        }

        foreach (string typeParameter in typeParameters)
        {
            string parameterName = typeParameter.Trim();
            int space = parameterName.IndexOf(' ');
            if (space > -1)
            {
                parameterName = parameterName.Substring(0, space);
            }

            if (parameterName == name)
            {
                start = StringHelper.IndexOfWord(text, name, 0, true);
                if (start == -1)
                {
                    return false;
                }

                end = start + name.Length;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The trimmed type arguments; a text without '&lt;' is taken as a bare argument list.
    /// </summary>
    public static IReadOnlyList<string> GetTypeArguments(string typeArguments)
    {
        string inner = typeArguments.IndexOf('<') > -1 ? FirstGroupContents(typeArguments) : typeArguments.Trim();
        if (inner.Length == 0)
        {
            return new List<string>();
        }

        return StringHelper.SplitTopLevel(inner, ',', true);
    }

    /// <summary>
    /// The number of arguments in the first type-argument group, 0 when there is none.
    /// </summary>
    public static int CountArguments(string typeArguments)
    {
        if (typeArguments.IndexOf('<') == -1)
        {
            return 0;
        }

        string inner = FirstGroupContents(typeArguments);
        return inner.Length == 0 ? 0 : StringHelper.SplitTopLevel(inner, ',', false).Count;
    }

    /// <summary>
    /// The text inside the outer angle brackets when the whole text is one "&lt;...&gt;" group,
    /// otherwise the trimmed text itself.
    /// </summary>
    public static string StripBrackets(string typeArguments)
    {
        string text = typeArguments.Trim();
        if (text.Length > 1 && text[0] == '<' && BracketHelper.FindClosingAngleBracket(text, 0) == text.Length - 1)
        {
            return text.Substring(1, text.Length - 2).Trim();
        }

        return text;
    }

    /// <summary>
    /// True for a template declaration such as "template &lt;typename T&gt;".
    /// </summary>
    public static bool IsTemplate(string templateDeclaration)
    {
        return StringHelper.StartsWithWord(templateDeclaration, 0, "template", true, true);
    }

    // Other names callers use for the members above.
    public static int Count(string typeArguments) => CountArguments(typeArguments);
    public static string Inner(string typeArguments) => StripBrackets(typeArguments);
    public static string GetFirstArgument(string typeArguments) => GetTypeArgument(typeArguments, 0);

    private static string FirstGroupContents(string text)
    {
        int open = text.IndexOf('<');
        int close = BracketHelper.FindClosingAngleBracket(text, open);
        return close == -1 ? "" : text.Substring(open + 1, close - open - 1).Trim();
    }
}
