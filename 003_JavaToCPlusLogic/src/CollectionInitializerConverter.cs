/*
 * Rewrites a Java list or map initializer expression, passed by ref, into collection creation text
 * for the target language selected in LanguageSettings. ConvertListInitializer handles List.of and
 * Arrays.asList calls, either bare or as the sole argument of a constructor call. Inside such a
 * call it treats a leading array creation specially and converts nested list element types by
 * calling itself on each element. ConvertMapInitializer first tries Map.ofEntries with Map.entry
 * pairs, then Map.of with alternating keys and values, converting each value through an
 * IdentifierType built from the map's second type argument. Both return true only when they
 * rewrote the initializer, and ConvertVector and ConvertMap simply forward to them.
 */
using System;
using System.Collections.Generic;
using LorriVik;

/*
Converts Collection and Map related declarations to new collections.
*/
internal static class CollectionInitializerConverter
{
    /// <summary>
    /// Returns false when no factory call is recognised or its shape does not fit, but the
    /// java.util prefixes shortened at the start stay shortened in the ref argument even then.
    /// </summary>
    internal static bool ConvertListInitializer(ref string initializer, string collectionType, string typeArguments)
    {
        initializer = StringHelper.ReplaceWord(initializer, "java.util.List.of", "List.of", true, true);
        initializer = StringHelper.ReplaceWord(initializer, "java.util.Arrays.asList", "Arrays.asList", true, true);

        // Unwraps "(List.of(1))" to "List.of(1)" so the prefix checks below can see the factory
        // name at position 0.
        if (ExpressionHelper.IsFullyParenthesized(initializer))
        {
            initializer = ExpressionHelper.RemoveOuterParentheses(initializer);
        }

        // Stays empty unless a supported factory call is found; an empty value skips everything
        // and ends in return false.
        string factoryCall = "";
        if (StringExtensions.StartsWithOrdinal(initializer, "Arrays.asList(") || StringExtensions.StartsWithOrdinal(initializer, "asList("))
        {
            factoryCall = initializer;
        }
        else if (StringExtensions.StartsWithOrdinal(initializer, "List.of(") || StringExtensions.StartsWithOrdinal(initializer, "of("))
        {
            factoryCall = initializer;
        }
        else if (StringExtensions.StartsWithOrdinal(initializer, Keywords.NewKeyword + " ") && initializer.EndsWith(')'))
        {
            // Finds the '(' matching the final ')', so for "new ArrayList<>(Arrays.asList(1, 2))"
            // the position is that of the '(' after "<>". The checks below then look at the text
            // right after it, and GetBracketContents yields the inner "Arrays.asList(1, 2)".
            int variableEqualSignPos = BracketHelper.FindOpeningBracket(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "Arrays.asList(", true, true) || StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "asList(", true, true))
                {
                    factoryCall = BracketHelper.GetBracketContents(initializer, variableEqualSignPos, initializer.Length - 1);
                }
                else if (StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "List.of(", true, true) || StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "of(", true, true))
                {
                    factoryCall = BracketHelper.GetBracketContents(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            // The first '(' in the factory call is the one opening its argument list, because
            // every accepted form starts with a factory name directly followed by '('.
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = BracketHelper.FindClosingBracket(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = BracketHelper.GetBracketContents(factoryCall, paramPos, closingParen);

                // The element type is split into a base name, generic arguments and a suffix so
                // the array-creation prefixes below can be rebuilt around each possible spelling
                // of the base name.
                ExpressionHelper.SplitTypeName(TypeArgumentLogic.StripBrackets(typeArguments), out string baseType, out string typeGenericArgs, out string typeSuffix);

                // Ends up as the index just past a recognised "new <element type>" array-creation
                // prefix at the start of the arguments, or stays -1 when none of the spellings
                // below match.
                int createPos = -1;

                string elementTypeName;
                // With this option set, the base type goes through JavaToCPlusTypes.ConvertTypeName first, so the
                // creation text must match that form.
                if (Options.ConversionOptions.UsePrimitivesForGenericTypeArgs)
                {
                    elementTypeName = JavaToCPlusTypes.ConvertTypeName(baseType) + typeGenericArgs + typeSuffix;
                }
                else
                {
                    elementTypeName = baseType + typeGenericArgs + typeSuffix;
                }

                // Each branch tries one spelling of the creation prefix, first the element type
                // itself and then ArrayList with and without java.util. Only when none matches are
                // the Nullable (C#) or std::optional (C++) wrapped forms tried.
                if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " " + elementTypeName))
                {
                    createPos = (Keywords.NewKeyword + " " + elementTypeName).Length;
                }
                else if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " ArrayList" + typeGenericArgs + typeSuffix))
                {
                    createPos = (Keywords.NewKeyword + " ArrayList" + typeGenericArgs + typeSuffix).Length;
                }
                else if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " java.util.ArrayList" + typeGenericArgs + typeSuffix))
                {
                    createPos = (Keywords.NewKeyword + " java.util.ArrayList" + typeGenericArgs + typeSuffix).Length;
                }
                else if (LanguageSettings.TargetIsCSharp)
                {
                    if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " System.Nullable<" + elementTypeName + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " System.Nullable<" + elementTypeName + ">").Length;
                    }
                    else if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " System.Nullable<ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " System.Nullable<ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                    else if (StringExtensions.StartsWithOrdinal(arguments, Keywords.NewKeyword + " System.Nullable<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " System.Nullable<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                }
                else if (LanguageSettings.TargetIsCPlusPlus)
                {
                    if (StringExtensions.StartsWithOrdinal(arguments, "new std::optional<" + elementTypeName + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " std::optional<" + elementTypeName + ">").Length;
                    }
                    else if (StringExtensions.StartsWithOrdinal(arguments, "new std::optional<ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " std::optional<ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                    else if (StringExtensions.StartsWithOrdinal(arguments, "new std::optional<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">"))
                    {
                        createPos = (Keywords.NewKeyword + " std::optional<java.util.ArrayList" + typeGenericArgs + typeSuffix + ">").Length;
                    }
                }

                // An interface type cannot be instantiated with new in C#, so the concrete List is
                // used for the creation text.
                if (LanguageSettings.TargetIsCSharp && collectionType == "System.Collections.Generic.IList")
                {
                    collectionType = "System.Collections.Generic.List";
                }

                // A '[' right after the prefix means the sole argument is an array creation such
                // as "new Integer[5]" or "new Integer[] {1, 2}". Any other argument text goes to
                // the else branch as a plain element list.
                if (createPos > -1 && createPos < arguments.Length && StringHelper.NextNonSpaceChar(arguments, createPos) == '[')
                {
                    int createParamBrackOpenPos = arguments.IndexOf('[', createPos);
                    int createParamBrackClosePos = BracketHelper.FindClosingSquareBracket(arguments, createParamBrackOpenPos);
                    if (createParamBrackClosePos > -1)
                    {
                        // The bracket closes at the very end of the arguments, so this is a sized
                        // array with no initial values.
                        if (createParamBrackClosePos + 1 == arguments.Length)
                        {
                            if (LanguageSettings.TargetIsCSharp)
                            {
                                // C# passes the whole array-creation text to the collection
                                // constructor unchanged.
                                initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + "(" + arguments + ")";
                            }
                            else if (LanguageSettings.TargetIsCPlusPlus)
                            {
                                // C++ keeps only the text between the square brackets, so "new
                                // Integer[5]" becomes the constructor argument "5".
                                string variableArrayParams = arguments.Substring(createParamBrackOpenPos + 1, createParamBrackClosePos - createParamBrackOpenPos - 1);
                                initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + "(" + variableArrayParams + ")";
                            }
                            else if (LanguageSettings.TargetIsJava)
                            {
                                string variableArrayParams = arguments.Substring(createParamBrackOpenPos + 1, createParamBrackClosePos - createParamBrackOpenPos - 1);

                                // The generated form fills the list with one default per slot,
                                // chosen from the base element type: "0" for numeric kinds,
                                // "False" for Boolean, a NUL character literal for Char, and
                                // "None" otherwise.
                                var elementKind = TypeLookup.GetPrimitiveType(baseType);
                                string variableDefaultValue;
                                if (TypeLookup.IsNumericType(elementKind))
                                {
                                    variableDefaultValue = "0";
                                }
                                else if (elementKind == PrimitiveType.Boolean)
                                {
                                    variableDefaultValue = "False";
                                }
                                else if (elementKind == PrimitiveType.Char)
                                {
                                    variableDefaultValue = "'\\0'";
                                }
                                else
                                {
                                    variableDefaultValue = "None";
                                }
                                // With size text "5" and a numeric element this yields "[0 for _
                                // in range(5)]".
                                initializer = "[" + variableDefaultValue + " for _ in range(" + variableArrayParams + ")]";
                            }
                            return true;
                        }
                        else if (createParamBrackClosePos + 1 < arguments.Length && StringHelper.NextNonSpaceChar(arguments, createParamBrackClosePos + 1) == '{')
                        {
                            int createInitialValueBrackOpenPos = arguments.IndexOf('{', createParamBrackClosePos + 1);
                            int varParamClosingParen = BracketHelper.FindClosingBracket(arguments, createInitialValueBrackOpenPos);
                            // The brace must close the arguments exactly. When it does not,
                            // nothing is returned here and control reaches the final return false.
                            if (varParamClosingParen == arguments.Length - 1)
                            {
                                string initialValues = BracketHelper.GetBracketContents(arguments, createInitialValueBrackOpenPos, arguments.Length - 1);
                                // The initial values are wrapped in braces because
                                // ConvertBraceInitializer works on a braced span. The span's
                                // closing index is passed by ref, and the braces are stripped
                                // again afterwards.
                                string val = "{" + initialValues + "}";
                                int val2 = val.Length - 1;
                                LineConversionHelper.ConvertBraceInitializer(ref val, TypeArgumentLogic.StripBrackets(typeArguments), "", CollectionKind.ListType, 1, 0, ref val2);
                                initialValues = val.Substring(1, val.Length - 2);

                                if (LanguageSettings.TargetIsCSharp)
                                {
                                    initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " {" + initialValues + "}";
                                }
                                else if (LanguageSettings.TargetIsCPlusPlus)
                                {
                                    initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " {" + initialValues + "}";
                                }
                                else if (LanguageSettings.TargetIsJava)
                                {
                                    initializer = "[" + val.Substring(1, val.Length - 2) + "]";
                                }
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // The remaining case is a plain element list. When the element type is itself
                    // a list type of the target language, each element is rewritten as a nested
                    // list first.
                    if (typeArguments.StartsWith('<'))
                    {
                        // Takes the text inside the outer angle brackets, so "<std::vector<int>>"
                        // gives "std::vector<int>".
                        string genericArgs = BracketHelper.GetBracketContents(typeArguments, 0);
                        if (LanguageSettings.TargetIsCSharp && StringExtensions.StartsWithOrdinal(genericArgs, "System.Collections.Generic.List<") ||
                            LanguageSettings.TargetIsCPlusPlus && StringExtensions.StartsWithOrdinal(genericArgs, "std::vector<") ||
                            LanguageSettings.TargetIsJava && (StringExtensions.StartsWithOrdinal(genericArgs, "ArrayList<") || StringExtensions.StartsWithOrdinal(genericArgs, "java.util.ArrayList<")))
                        {
                            ExpressionHelper.SplitTypeName(genericArgs, out string elementArgsType, out string vectorStyleInit, out string vectorStyleFini);
                            // Splitting only at top-level commas keeps "List.of(1, 2), List.of(3)"
                            // as two elements instead of three.
                            IList<string> elementsList = StringHelper.SplitTopLevel(arguments, ',', false);
                            string updatedElements = "";
                            for (int i = 0; i < elementsList.Count; i++)
                            {
                                if (i > 0)
                                {
                                    updatedElements += ", ";
                                }
                                string element = elementsList[i].Trim();
                                // The inner type's name and its generic arguments serve as the
                                // collection type and type arguments of the nested call. Its
                                // result is ignored, so an element it cannot convert is kept as it
                                // was.
                                ConvertListInitializer(ref element, elementArgsType, vectorStyleInit);
                                updatedElements += element;
                            }
                            arguments = updatedElements;
                        }
                    }

                    // Same brace-wrapping round trip as for array initial values, now over the
                    // whole element list.
                    string val3 = "{" + arguments + "}";
                    int val4 = val3.Length - 1;
                    LineConversionHelper.ConvertBraceInitializer(ref val3, TypeArgumentLogic.StripBrackets(typeArguments), "", CollectionKind.ListType, 1, 0, ref val4);
                    arguments = val3.Substring(1, val3.Length - 2);
                    if (LanguageSettings.TargetIsCSharp)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " {" + arguments + "}";
                    }
                    else if (LanguageSettings.TargetIsCPlusPlus)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " {" + arguments + "}";
                    }
                    else if (LanguageSettings.TargetIsJava)
                    {
                        // Only the square-bracketed element list is produced here, with no
                        // collection type or type arguments.
                        initializer = "[" + arguments + "]";
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false for an empty argument list, for any entry that is not a two-argument Map.entry
    /// call, and for an odd number of Map.of arguments.
    /// </summary>
    internal static bool ConvertMapInitializer(ref string initializer, string collectionType, string typeArguments)
    {
        initializer = StringHelper.ReplaceWord(initializer, "java.util.Map.ofEntries", "Map.ofEntries", true, true);
        initializer = StringHelper.ReplaceWord(initializer, "java.util.Map.entry", "Map.entry", true, true);

        // The first pass accepts only Map.ofEntries, bare or as the sole argument of a constructor
        // call. Map.of is tried only after this pass finds nothing to convert.
        string factoryCall = "";
        if (StringExtensions.StartsWithOrdinal(initializer, "Map.ofEntries(") || StringExtensions.StartsWithOrdinal(initializer, "ofEntries("))
        {
            factoryCall = initializer;
        }
        else if (StringExtensions.StartsWithOrdinal(initializer, Keywords.NewKeyword + " ") && initializer.EndsWith(')'))
        {
            int variableEqualSignPos = BracketHelper.FindOpeningBracket(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "Map.ofEntries(", true, true) || StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "ofEntries(", true, true))
                {
                    factoryCall = BracketHelper.GetBracketContents(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = BracketHelper.FindClosingBracket(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = BracketHelper.GetBracketContents(factoryCall, paramPos, closingParen);
                if (arguments.Length > 0)
                {
                    // Reads the second type argument, the map's value type, so typeArguments must
                    // list both key and value types. Only values are converted with it; keys are
                    // copied as written.
                    IdentifierType valueConverter = new IdentifierType(TypeArgumentLogic.GetTypeArguments(typeArguments)[1], "", "");
                    IList<string> entries = StringHelper.SplitTopLevel(arguments, ',', false);
                    string convertedEntries = "";
                    for (int entryIndex = 0; entryIndex < entries.Count; entryIndex++)
                    {
                        string entry = entries[entryIndex].Trim();
                        // Every entry must be a Map.entry or entry call. The first that is not one
                        // returns false at once, without the Map.of pass being tried.
                        if (StringExtensions.StartsWithOrdinal(entry, "Map.entry(") || StringExtensions.StartsWithOrdinal(entry, "entry("))
                        {
                            int entryParenPos = entry.IndexOf('(');
                            int entryCloseParen = BracketHelper.FindClosingBracket(entry, entryParenPos);
                            if (entryCloseParen == -1)
                            {
                                return false;
                            }
                            string variableArgs = BracketHelper.GetBracketContents(entry, entryParenPos, entryCloseParen);
                            IList<string> entryArgs = StringHelper.SplitTopLevel(variableArgs, ',', false);
                            // Rejects "entry()" and calls with anything other than exactly one key
                            // and one value at top level.
                            if (variableArgs.Length == 0 || entryArgs.Count != 2)
                            {
                                return false;
                            }
                            if (entryIndex > 0)
                            {
                                convertedEntries += ", ";
                            }
                            string element = entryArgs[1].Trim();
                            valueConverter.ConvertValue(ref element, false);
                            // Each entry becomes a braced pair, so "entry(\"a\", 1)" contributes
                            // "{\"a\", 1}" after the value passes through ConvertValue.
                            convertedEntries = convertedEntries + "{" + entryArgs[0].Trim() + ", " + element + "}";
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // As with lists, a C# interface type is replaced by its concrete class so that
                    // new can create it.
                    if (LanguageSettings.TargetIsCSharp && collectionType == "System.Collections.Generic.IDictionary")
                    {
                        collectionType = "System.Collections.Generic.Dictionary";
                    }

                    if (LanguageSettings.TargetIsCSharp)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (LanguageSettings.TargetIsCPlusPlus)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (LanguageSettings.TargetIsJava)
                    {
                        initializer = "{ " + convertedEntries + " }";
                    }
                    return true;
                }
            }
        }

        // Second pass: the java.util.Map.of prefix is shortened only now, after the ofEntries pass
        // found nothing.
        initializer = StringHelper.ReplaceWord(initializer, "java.util.Map.of", "Map.of", true, true);
        factoryCall = "";
        if (StringExtensions.StartsWithOrdinal(initializer, "Map.of(") || StringExtensions.StartsWithOrdinal(initializer, "of("))
        {
            factoryCall = initializer;
        }
        else if (StringExtensions.StartsWithOrdinal(initializer, Keywords.NewKeyword + " ") && initializer.EndsWith(')'))
        {
            int variableEqualSignPos = BracketHelper.FindOpeningBracket(initializer, initializer.Length - 1);
            if (variableEqualSignPos > -1)
            {
                if (StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "Map.of(", true, true) || StringHelper.StartsWithAt(initializer, variableEqualSignPos + 1, "of(", true, true))
                {
                    factoryCall = BracketHelper.GetBracketContents(initializer, variableEqualSignPos, initializer.Length - 1);
                }
            }
        }
        if (factoryCall.Length > 0)
        {
            int paramPos = factoryCall.IndexOf('(');
            int closingParen = BracketHelper.FindClosingBracket(factoryCall, paramPos);
            if (closingParen > -1)
            {
                string arguments = BracketHelper.GetBracketContents(factoryCall, paramPos, closingParen);
                if (arguments.Length > 0)
                {
                    IList<string> mapArgs = StringHelper.SplitTopLevel(arguments, ',', false);
                    // Map.of takes keys and values alternately. "Map.of(\"a\", 1, \"b\", 2)"
                    // splits into 4 arguments and becomes "{\"a\", 1}, {\"b\", 2}", while 3
                    // arguments return false.
                    if (mapArgs.Count % 2 != 0)
                    {
                        return false;
                    }
                    IdentifierType valueConverter = new IdentifierType(TypeArgumentLogic.GetTypeArguments(typeArguments)[1], "", "");
                    string convertedEntries = "";
                    // Steps by two so argIndex is always a key and argIndex + 1 its value. The
                    // even count checked above keeps argIndex + 1 in range.
                    for (int argIndex = 0; argIndex < mapArgs.Count; argIndex += 2)
                    {
                        string key = mapArgs[argIndex].Trim();
                        string value = mapArgs[argIndex + 1].Trim();
                        if (argIndex > 0)
                        {
                            convertedEntries += ", ";
                        }
                        valueConverter.ConvertValue(ref value, false);
                        convertedEntries = convertedEntries + "{" + key + ", " + value + "}";
                    }
                    if (LanguageSettings.TargetIsCSharp && collectionType == "System.Collections.Generic.IDictionary")
                    {
                        collectionType = "System.Collections.Generic.Dictionary";
                    }

                    if (LanguageSettings.TargetIsCSharp)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (LanguageSettings.TargetIsCPlusPlus)
                    {
                        initializer = Keywords.NewKeyword + " " + collectionType + typeArguments + " { " + convertedEntries + " }";
                    }
                    else if (LanguageSettings.TargetIsJava)
                    {
                        initializer = "{ " + convertedEntries + " }";
                    }
                    return true;
                }
            }
        }
        return false;
    }

    // Names JavaToCPlusLogic.Identifier uses for the two conversions.
    internal static bool ConvertVector(ref string initializer, string collectionType, string typeArguments) => ConvertListInitializer(ref initializer, collectionType, typeArguments);
    internal static bool ConvertMap(ref string initializer, string collectionType, string typeArguments) => ConvertMapInitializer(ref initializer, collectionType, typeArguments);
}
