namespace JavaToCPlusLogic;

internal static class ParameterMatcher
{
    /// <summary>
    /// Looks up the parameter parameterName of methodName in className in the symbol table. When
    /// found, its declared type becomes cPlusOriginal and the type after custom type replacements
    /// cPlusName; defaultValue is kept. False when the class, method or parameter is not known.
    /// </summary>
    public static bool FindAndCommitParameterMatch(string methodName, string parameterName, string className,
        ref string cPlusName, ref string cPlusOriginal, ref string defaultValue, bool ignoreCase)
    {
        var methods = ConversionSymbolTable.Instance.GetMethods(className);
        if (methods == null)
            return false;

        var comparison = ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
        foreach (var method in methods)
        {
            if (!string.Equals(method.Name, methodName, comparison) || method.Parameters == null)
                continue;

            foreach (var parameter in method.Parameters)
            {
                if (!string.Equals(parameter.Name, parameterName, comparison) || parameter.TypeName.Length == 0)
                    continue;

                string suffix = parameter.TemplateArguments + parameter.Postfix;
                string replacement = CustomReplacementHelper.GetReplacementType(parameter.TypeName);
                cPlusOriginal = parameter.TypeName + suffix;
                cPlusName = (replacement.Length > 0 ? replacement : parameter.TypeName) + suffix;
                return true;
            }
        }

        return false;
    }
}
