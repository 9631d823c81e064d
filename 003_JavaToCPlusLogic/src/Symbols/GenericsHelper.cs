using System.Collections.Generic;
using System.Text;

/// <summary>
/// Type arguments of generic members: stripping them from a name, converting them to C++, inferring
/// them from a call's arguments and putting them in place of a type parameter.
/// </summary>
internal static class GenericsHelper
{
    /// <summary>
    /// Removes every type-argument list from the name: "Outer&lt;T&gt;.Inner&lt;U&gt;" becomes
    /// "Outer.Inner".
    /// </summary>
    public static void RemoveGenericArguments(ref string name)
    {
        int open;
        while ((open = name.IndexOf('<')) > -1)
        {
            int close = BracketHelper.FindClosingAngleBracket(name, open);
            if (close == -1)
            {
                name = name.Substring(0, open).TrimEnd();
                return;
            }
            name = name.Remove(open, close - open + 1);
        }
    }

    /// <summary>
    /// The C++ form of Java type arguments, such as "&lt;std::wstring&gt;" for "&lt;String&gt;".
    /// </summary>
    public static string ConvertGenericArguments(string typeArguments)
    {
        string converted = typeArguments;
        JavaToCPlusLogic.OtherReplacements.ConvertGenericArguments(ref converted);
        return converted;
    }

    /// <summary>
    /// The type arguments of a generic call written without them, taken from the types of the
    /// arguments passed for parameters declared with a type parameter: "&lt;A, B&gt;" in type
    /// parameter order. "" when no argument list follows the name at position or a type parameter
    /// stays unresolved.
    /// </summary>
    public static string InferTypeArguments(string text, int position, int endIndex, IReadOnlyList<MethodParameter> parameters)
    {
        if (parameters == null || parameters.Count == 0)
            return "";

        // endIndex, the end of the reference, plays no part: the argument list is found after the
        // name at position.
        string name = IdentifierHelper.GetIdentifierForwards(text, position);
        int open = name.Length > 0 ? DeclarationParser.FindArgumentListStart(text, position, name, out _) : -1;
        if (open == -1)
            return "";
        int close = BracketHelper.FindClosingBracket(text, open);
        if (close == -1)
            return "";

        List<string> arguments = StringHelper.SplitTopLevel(text.Substring(open + 1, close - open - 1), ',', true);
        var inferred = new SortedDictionary<int, string>();
        for (int i = 0; i < parameters.Count && i < arguments.Count; i++)
        {
            int index = parameters[i].DeclaredType == null ? -1 : parameters[i].DeclaredType.GenericParameterIndex;
            if (index == -1 || inferred.ContainsKey(index))
                continue;

            string argumentType = TypeLookup.GetExpressionTypeName(arguments[i], false);
            if (argumentType.Length == 0)
                return "";
            inferred.Add(index, argumentType);
        }

        if (inferred.Count == 0)
            return "";

        var result = new StringBuilder("<");
        int expected = 0;
        foreach (var pair in inferred)
        {
            if (pair.Key != expected)
                return "";
            if (expected > 0)
                result.Append(", ");
            result.Append(pair.Value);
            expected++;
        }
        return result.Append('>').ToString();
    }

    /// <summary>
    /// Puts the type argument that stands for typeParameter in place of the type: from the explicit
    /// typeArguments when given, else from the type arguments of the qualifier's declared type. The
    /// type argument's own arguments become typeModifier; typeSuffix is kept. False, with nothing
    /// changed, when the type is no type parameter or no argument stands for it.
    /// </summary>
    public static bool ResolveTypeArguments(string typeArguments, TypeReference typeParameter, string qualifier, ref string typeName, ref string typeModifier, ref string typeSuffix, bool convert)
    {
        if (typeParameter == null || typeParameter.GenericParameterIndex == -1)
            return false;

        string arguments = typeArguments;
        if (arguments.Length == 0 && qualifier.Length > 0)
        {
            if (!TypeLookup.TryGetExpressionType(qualifier, out _, out arguments, out _))
                return false;
        }

        string argument = TypeArgumentLogic.GetTypeArgument(arguments, typeParameter.GenericParameterIndex);
        if (argument.Length == 0 || argument == "?")
            return false;

        ExpressionHelper.SplitTypeName(argument, out string argumentName, out string argumentTypeArguments, out _);
        typeName = convert ? TypeLookup.Correct(argumentName) : argumentName;
        typeModifier = argumentTypeArguments;
        return true;
    }
}
