using System;
using System.Collections.Generic;

/*
Converts Collection and Map related declarations to new collections.
*/
internal static class CollectionInitializerConverter
{
    /// <summary>
    /// Rewrites a Java list factory call into an initializer for the current target. collectionType
    /// and typeArguments are spliced in as they stand, while Python output uses neither. The method
    /// returns true only when initializer was replaced.
    /// </summary>
    internal static bool ConvertListInitializer(ref string initializer, string collectionType, string typeArguments)
    {
        // The qualified names are shortened first, so the later checks need only the short forms.
        // This shortening stays in initializer even when the method returns false.
        initializer = _g1542._g1577(initializer, "java.util.List.of", "List.of", true, true);
        initializer = _g1542._g1577(initializer, "java.util.Arrays.asList", "Arrays.asList", true, true);

        if (_g1707._g1782(initializer))
        {
            initializer = _g1707._g1783(initializer);
        }

        string factoryCall = "";
        if (Copyright_LorriVik_g501._g508(initializer, "Arrays.asList(") || Copyright_LorriVik_g501._g508(initializer, "asList("))
        {
            factoryCall = initializer;
        }
        else if (Copyright_LorriVik_g501._g508(initializer, "List.of(") || Copyright_LorriVik_g501._g508(initializer, "of("))
        {
            factoryCall = initializer;
        }
        else if (Copyright_LorriVik_g501._g508(initializer, _g1197._g1234 + " ") && initializer.EndsWith(')'))
        {
            int variableEqualSignPos = _g107._g113(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (_g1542._g1558(initializer, variableEqualSignPos + 1, "Arrays.asList(", true, true) || _g1542._g1558(initializer, variableEqualSignPos + 1, "asList(", true, true))
                {
                    factoryCall = _g107._g109(initializer, variableEqualSignPos, initializer.Length - 1);
                }
                else if (_g1542._g1558(initializer, variableEqualSignPos + 1, "List.of(", true, true) || _g1542._g1558(initializer, variableEqualSignPos + 1, "of(", true, true))
                {
                    factoryCall = _g107._g109(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            // The arguments are the text between the first '(' and its matching position. If no
            // match is found, nothing is converted.
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = _g107._g112(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = _g107._g109(factoryCall, paramPos, closingParen);

                _g1707.Copyright_LorriVik_g1751(_g944._g960(typeArguments), out string baseType, out string typeGenericArgs, out string typeSuffix);

                // createPos stays -1 unless the arguments begin with one of the creation forms
                // below. It then marks where a '[' must follow.
                int createPos = -1;

                string elementTypeName;
                // With this option set, the base type goes through _g2142._g2147 first, so the
                // creation text must match that form.
                if (Options._g1142._g1144)
                {
                    elementTypeName = _g2142._g2147(baseType) + typeGenericArgs + typeSuffix;
                }
                else
                {
                    elementTypeName = baseType + typeGenericArgs + typeSuffix;
                }

                if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " " + elementTypeName))
                {
                    createPos = (_g1197._g1234 + " " + elementTypeName).Length;
                }
                else if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " ArrayList" + typeGenericArgs + typeSuffix))
                {
                    createPos = (_g1197._g1234 + " ArrayList" + typeGenericArgs + typeSuffix).Length;
                }
                else if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " java.util.ArrayList" + typeGenericArgs + typeSuffix))
                {
                    createPos = (_g1197._g1234 + " java.util.ArrayList" + typeGenericArgs + typeSuffix).Length;
                }
                else if (_g53.Copyright_LorriVik_g56)
                {
                    if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " System.Nullable<" + elementTypeName + ">"))
                    {
                        createPos = (_g1197._g1234 + " System.Nullable<" + elementTypeName + ">").Length;
                    }
                    else if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " System.Nullable<ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (_g1197._g1234 + " System.Nullable<ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                    else if (Copyright_LorriVik_g501._g508(arguments, _g1197._g1234 + " System.Nullable<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (_g1197._g1234 + " System.Nullable<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                }
                else if (_g53._g57)
                {
                    if (Copyright_LorriVik_g501._g508(arguments, "new std::optional<" + elementTypeName + ">"))
                    {
                        createPos = (_g1197._g1234 + " std::optional<" + elementTypeName + ">").Length;
                    }
                    else if (Copyright_LorriVik_g501._g508(arguments, "new std::optional<ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (_g1197._g1234 + " std::optional<ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                    else if (Copyright_LorriVik_g501._g508(arguments, "new std::optional<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (_g1197._g1234 + " std::optional<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                }

                // An interface type cannot be constructed, so IList becomes List for this target.
                if (_g53.Copyright_LorriVik_g56 && collectionType == "System.Collections.Generic.IList")
                {
                    collectionType = "System.Collections.Generic.List";
                }

                // createPos must lie inside the arguments, and a '[' must be found there.
                // Otherwise the arguments are treated as a plain element list.
                if (createPos > -1 && createPos < arguments.Length && _g1542._g1597(arguments, createPos) == '[')
                {
                    int createParamBrackOpenPos = arguments.IndexOf('[', createPos);
                    int createParamBrackClosePos = _g107._g128(arguments, createParamBrackOpenPos);
                    if (createParamBrackClosePos > -1)
                    {
                        // Nothing follows the closing bracket, so the creation gives only a size
                        // and no values.
                        if (createParamBrackClosePos + 1 == arguments.Length)
                        {
                            if (_g53.Copyright_LorriVik_g56)
                            {
                                // This target passes the whole array expression to the collection
                                // constructor. The other targets use only the text inside the
                                // brackets.
                                initializer = _g1197._g1234 + " " + collectionType + typeArguments + "(" + arguments + ")";
                            }
                            else if (_g53._g57)
                            {
                                string variableArrayParams = arguments.Substring(createParamBrackOpenPos + 1, createParamBrackClosePos - createParamBrackOpenPos - 1);
                                initializer = _g1197._g1234 + " " + collectionType + typeArguments + "(" + variableArrayParams + ")";
                            }
                            else if (_g53._g58)
                            {
                                // Python fills the list with a default chosen by element kind:
                                // numeric kinds give 0, Boolean gives False, Char gives '\0', and
                                // all others give None. A size n with a numeric element gives "[0
                                // for _ in range(n)]".
                                string variableArrayParams = arguments.Substring(createParamBrackOpenPos + 1, createParamBrackClosePos - createParamBrackOpenPos - 1);

                                var elementKind = _g1945._g2008(baseType);
                                string variableDefaultValue;
                                if (_g1945._g2003(elementKind))
                                {
                                    variableDefaultValue = "0";
                                }
                                else if (elementKind == _g152.Boolean)
                                {
                                    variableDefaultValue = "False";
                                }
                                else if (elementKind == _g152.Char)
                                {
                                    variableDefaultValue = "'\\0'";
                                }
                                else
                                {
                                    variableDefaultValue = "None";
                                }
                                initializer = "[" + variableDefaultValue + " for _ in range(" + variableArrayParams + ")]";
                            }
                            return true;
                        }
                        else if (createParamBrackClosePos + 1 < arguments.Length && _g1542._g1597(arguments, createParamBrackClosePos + 1) == '{')
                        {
                            int createInitialValueBrackOpenPos = arguments.IndexOf('{', createParamBrackClosePos + 1);
                            int varParamClosingParen = _g107._g112(arguments, createInitialValueBrackOpenPos);
                            if (varParamClosingParen == arguments.Length - 1)
                            {
                                string initialValues = _g107._g109(arguments, createInitialValueBrackOpenPos, arguments.Length - 1);
                                string val = "{" + initialValues + "}";
                                int val2 = val.Length - 1;
                                _g1073.Copyright_LorriVik_g1086(ref val, _g944._g959(typeArguments), "", _g148.ListType, 1, 0, ref val2);
                                initialValues = val.Substring(1, val.Length - 2);

                                if (_g53.Copyright_LorriVik_g56)
                                {
                                    initializer = _g1197._g1234 + " " + collectionType + typeArguments + " {" + initialValues + "}";
                                }
                                else if (_g53._g57)
                                {
                                    initializer = _g1197._g1234 + " " + collectionType + typeArguments + " {" + initialValues + "}";
                                }
                                else if (_g53._g58)
                                {
                                    // For Python the brace list becomes a bracket list.
                                    initializer = "[" + val.Substring(1, val.Length - 2) + "]";
                                }
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // When the type argument is itself a list type for the current target, each
                    // element is converted again with the inner element type. For example,
                    // list-of-lists elements such as "List.of(1, 2)" become inner initializers.
                    // The return value of the inner call is ignored, so an element that does not
                    // match is kept as it is.
                    if (typeArguments.StartsWith('<'))
                    {
                        string genericArgs = _g107._g109(typeArguments, 0);
                        if (_g53.Copyright_LorriVik_g56 && Copyright_LorriVik_g501._g508(genericArgs, "System.Collections.Generic.List<") ||
                            _g53._g57 && Copyright_LorriVik_g501._g508(genericArgs, "std::vector<") ||
                            _g53._g58 && (Copyright_LorriVik_g501._g508(genericArgs, "ArrayList<") || Copyright_LorriVik_g501._g508(genericArgs, "java.util.ArrayList<")))
                        {
                            _g1707.Copyright_LorriVik_g1751(genericArgs, out string elementArgsType, out string vectorStyleInit, out string vectorStyleFini);
                            IList<string> elementsList = _g1542._g1578(arguments, ',', false);
                            string updatedElements = "";
                            for (int i = 0; i < elementsList.Count; i++)
                            {
                                if (i > 0)
                                {
                                    updatedElements += ", ";
                                }
                                string element = elementsList[i].Trim();
                                ConvertListInitializer(ref element, elementArgsType, vectorStyleInit);
                                updatedElements += element;
                            }
                            arguments = updatedElements;
                        }
                    }

                    // This uses the same brace wrapping and stripping as the array branch.
                    string val3 = "{" + arguments + "}";
                    int val4 = val3.Length - 1;
                    _g1073.Copyright_LorriVik_g1086(ref val3, _g944._g959(typeArguments), "", _g148.ListType, 1, 0, ref val4);
                    arguments = val3.Substring(1, val3.Length - 2);
                    if (_g53.Copyright_LorriVik_g56)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " {" + arguments + "}";
                    }
                    else if (_g53._g57)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " {" + arguments + "}";
                    }
                    else if (_g53._g58)
                    {
                        initializer = "[" + arguments + "]";
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Map.ofEntries is tried first and Map.of second. Each pair becomes "{key, value}". Only
    /// values pass through the converter built from the second type argument; keys are just
    /// trimmed.
    /// </summary>
    internal static bool ConvertMapInitializer(ref string initializer, string collectionType, string typeArguments)
    {
        initializer = _g1542._g1577(initializer, "java.util.Map.ofEntries", "Map.ofEntries", true, true);
        initializer = _g1542._g1577(initializer, "java.util.Map.entry", "Map.entry", true, true);

        string factoryCall = "";
        if (Copyright_LorriVik_g501._g508(initializer, "Map.ofEntries(") || Copyright_LorriVik_g501._g508(initializer, "ofEntries("))
        {
            factoryCall = initializer;
        }
        else if (Copyright_LorriVik_g501._g508(initializer, _g1197._g1234 + " ") && initializer.EndsWith(')'))
        {
            int variableEqualSignPos = _g107._g113(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (_g1542._g1558(initializer, variableEqualSignPos + 1, "Map.ofEntries(", true, true) || _g1542._g1558(initializer, variableEqualSignPos + 1, "ofEntries(", true, true))
                {
                    factoryCall = _g107._g109(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = _g107._g112(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = _g107._g109(factoryCall, paramPos, closingParen);
                // An empty argument list skips this path and falls to the Map.of attempt, which
                // also needs arguments, so an empty call returns false.
                if (arguments.Length > 0)
                {
                    // typeArguments must yield at least two entries, because index 1 is taken as
                    // the value type.
                    _g2392 valueConverter = new _g2392(_g944._g952(typeArguments)[1], "", "");
                    IList<string> entries = _g1542._g1578(arguments, ',', false);
                    string convertedEntries = "";
                    for (int entryIndex = 0; entryIndex < entries.Count; entryIndex++)
                    {
                        string entry = entries[entryIndex].Trim();
                        if (Copyright_LorriVik_g501._g508(entry, "Map.entry(") || Copyright_LorriVik_g501._g508(entry, "entry("))
                        {
                            int entryParenPos = entry.IndexOf('(');
                            int entryCloseParen = _g107._g112(entry, entryParenPos);
                            // Any malformed entry aborts the whole conversion with false, and no
                            // partial initializer is written.
                            if (entryCloseParen == -1)
                            {
                                return false;
                            }
                            string variableArgs = _g107._g109(entry, entryParenPos, entryCloseParen);
                            IList<string> entryArgs = _g1542._g1578(variableArgs, ',', false);
                            // Each Map.entry must hold exactly one key and one value.
                            if (variableArgs.Length == 0 || entryArgs.Count != 2)
                            {
                                return false;
                            }
                            // Every entry is either appended or aborts the method, so entryIndex >
                            // 0 marks exactly the entries that need a separator.
                            if (entryIndex > 0)
                            {
                                convertedEntries += ", ";
                            }
                            string element = entryArgs[1].Trim();
                            valueConverter._g2399(ref element, false);
                            convertedEntries = convertedEntries + "{" + entryArgs[0].Trim() + ", " + element + "}";
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // An interface type cannot be constructed, so IDictionary becomes Dictionary
                    // for this target.
                    if (_g53.Copyright_LorriVik_g56 && collectionType == "System.Collections.Generic.IDictionary")
                    {
                        collectionType = "System.Collections.Generic.Dictionary";
                    }

                    if (_g53.Copyright_LorriVik_g56)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (_g53._g57)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (_g53._g58)
                    {
                        initializer = "{ " + convertedEntries + " }";
                    }
                    return true;
                }
            }
        }

        // Map.of is shortened only here, after the ofEntries attempt has failed.
        initializer = _g1542._g1577(initializer, "java.util.Map.of", "Map.of", true, true);
        factoryCall = "";
        if (Copyright_LorriVik_g501._g508(initializer, "Map.of(") || Copyright_LorriVik_g501._g508(initializer, "of("))
        {
            factoryCall = initializer;
        }
        else if (Copyright_LorriVik_g501._g508(initializer, _g1197._g1234 + " ") && initializer.EndsWith(')'))
        {
            int variableEqualSignPos = _g107._g113(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (_g1542._g1558(initializer, variableEqualSignPos + 1, "Map.of(", true, true) || _g1542._g1558(initializer, variableEqualSignPos + 1, "of(", true, true))
                {
                    factoryCall = _g107._g109(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = _g107._g112(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = _g107._g109(factoryCall, paramPos, closingParen);
                if (arguments.Length > 0)
                {
                    IList<string> mapArgs = _g1542._g1578(arguments, ',', false);
                    // Map.of takes keys and values in turn, so an odd count cannot be paired and
                    // is rejected. Map.of(k1, v1, k2, v2) gives pairs at indexes 0 and 2.
                    if (mapArgs.Count % 2 != 0)
                    {
                        return false;
                    }
                    _g2392 valueConverter = new _g2392(_g944._g952(typeArguments)[1], "", "");
                    string convertedEntries = "";
                    for (int argIndex = 0; argIndex < mapArgs.Count; argIndex += 2)
                    {
                        string key = mapArgs[argIndex].Trim();
                        string value = mapArgs[argIndex + 1].Trim();
                        if (argIndex > 0)
                        {
                            convertedEntries += ", ";
                        }
                        valueConverter._g2399(ref value, false);
                        convertedEntries = convertedEntries + "{" + key + ", " + value + "}";
                    }

                    if (_g53.Copyright_LorriVik_g56)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (_g53._g57)
                    {
                        initializer = _g1197._g1234 + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (_g53._g58)
                    {
                        initializer = "{ " + convertedEntries + " }";
                    }
                    return true;
                }
            }
        }
        return false;
    }
}
