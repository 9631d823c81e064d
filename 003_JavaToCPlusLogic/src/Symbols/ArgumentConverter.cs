using System.Collections.Generic;

/// <summary>
/// Fits the arguments of a call to the parameters of the method called.
/// </summary>
internal static class ArgumentConverter
{
    /// <summary>
    /// Folds the arguments passed for a variadic parameter into one braced list, which initializes
    /// the vector or initializer list the parameter becomes: "a, b, c" for (int a, int... rest)
    /// gives "a, {b, c}". A single array passed for the variadic parameter is left as it is. The
    /// signature holds the variadic flag in MatchInStringLiterals, the parameter count in
    /// ReplacementIndexInSource and the variadic position in FindLength, as the method entry
    /// (HasVarArgs, ParameterCount, VarArgsIndex) reads them.
    /// </summary>
    public static string Convert(string arguments, MemberSignature signature, IReadOnlyList<MethodParameter> parameters, string qualifier, string typeArguments, out bool changed)
    {
        changed = false;
        if (!signature.MatchInStringLiterals)
            return arguments;

        int variadicIndex = signature.FindLength;
        List<string> items = StringHelper.SplitTopLevel(arguments, ',', true);
        if (variadicIndex < 0 || items.Count < variadicIndex)
            return arguments;

        if (items.Count == signature.ReplacementIndexInSource && items.Count == variadicIndex + 1)
        {
            string last = items[variadicIndex];
            if (last.StartsWith('{') || (TypeLookup.TryGetExpressionType(last, out _, out _, out string arrayRanks) && arrayRanks.Length > 0))
                return arguments;
        }

        var folded = new List<string>();
        for (int i = 0; i < variadicIndex; i++)
            folded.Add(items[i]);
        folded.Add("{" + string.Join(", ", items.GetRange(variadicIndex, items.Count - variadicIndex)) + "}");

        changed = true;
        return string.Join(", ", folded);
    }
}
