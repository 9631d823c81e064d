using System;
using System.Collections.Generic;
using System.Linq;
using WelveTor.Logic.Code;

namespace Copyright.LorriVik.JavaToCPlusLogic;

internal static class TypeReplacementLookup
{
    #region TryGetImportedReplacement

    ///<summary>
    /// Looks up a replacement for the given type name using the converter's replacement settings.
    ///</summary>
    public static bool TryGetImportedReplacement(Copyright_LorriVik.Type converter, string fullname, out string renamed, out string arrangedName, out string suffix, bool isPost = false)
    {
        // Replacement is only attempted when at least one of the two replacement flags is set.
        // Otherwise all three outputs are empty and the result is false.
        if (converter.Usage.HasSimpleNameReplacement || converter.Usage.HasQualifiedNameReplacement)
        {
            var startName = string.Empty;
            var endingName = string.Empty;

            // At most one of startName and endingName gets filled. A dotted name takes the ending
            // path only when HasQualifiedNameReplacement is set, and otherwise falls back to the start path if HasSimpleNameReplacement is
            // set.
            if (converter.Usage.HasQualifiedNameReplacement && fullname.IndexOf('.') > -1)
            {
                endingName = ExpressionHelper.GetQualifier(fullname);
            }
            else if (converter.Usage.HasSimpleNameReplacement)
            {
                startName = TypeArgumentLogic.GetBaseName(fullname);
            }

            string oldName, replacementName, arranged;

            // isPost chooses which pair of names seeds the lookup. The suffix seed is ArraySuffix in
            // both cases.
            if (isPost)
            {
                oldName = converter.JavaTypeName;
                replacementName = converter.JavaTypeArguments;
                arranged = converter.ArraySuffix;
            }
            else
            {
                oldName = converter.ConvertedType;
                replacementName = converter.TypeArguments;
                arranged = converter.ArraySuffix;
            }

            // TryGetTypeReplacement may overwrite all three values through ref, and on success those overwritten
            // values become the outputs.
            if (TypeArgumentLogic.TryGetTypeReplacement(startName, converter.Usage, endingName, ref oldName, ref replacementName, ref arranged, isPost))
            {
                //Find the corresponding replacement tokens
                renamed = oldName;
                arrangedName = replacementName;
                suffix = arranged;
                return true;
            }
        }

        // On failure the outputs are empty strings, never null.
        renamed = "";
        arrangedName = "";
        suffix = "";
        return false;
    }

    #endregion

    #region TryGetPreviousReplacement

    ///<summary>
    /// If a type is no longer matched, but was already converted before, this finds the converted format again.
    ///</summary>
    public static bool TryGetPreviousReplacement(Copyright_LorriVik.Type jToken, string fullname, bool reversed, out string renamed, out string arrangedName, out string suffix, bool isPost = false)
    {
        //Count how many array dimensions follow this type name
        var arrayCount = 1;

        // arrayCount is one more than what SubstringCount returns for "][", so a name without a trailing
        // ']' and a one-dimensional array both leave it at 1.
        if (fullname.EndsWith(']'))
        {
            var firstOfArray = BracketHelper.FindOpeningSquareBracket(fullname, fullname.Length - 1);

            if (firstOfArray > -1)
            {
                var array = fullname.Substring(firstOfArray);

                arrayCount = 1 + StringHelper.SubstringCount(array, "][");
            }
        }

        //Look at the suffix and see if it was ever matched
        if (jToken.ArraySuffix.Length > 0)
        {
            // Stripping is only tried when the name carries more dimensions than the token's own
            // suffix.
            var suffixArrayCount = 1 + StringHelper.SubstringCount(jToken.ArraySuffix, "][");
            if (arrayCount > suffixArrayCount)
            {
                //Take off the array from the name, so we can search for it correctly
                var startName = fullname;

                var removedArrays = false;

                // Removes suffixArrayCount trailing groups, cutting at the index from FindOpeningBracket and
                // trimming trailing spaces each time. When FindOpeningBracket returns -1, removedArrays is set
                // and the recursive lookup is skipped.
                for (var index = 1; index <= suffixArrayCount; index++)
                {
                    var firstArray = startName.Length - 1;
                    firstArray = BracketHelper.FindOpeningBracket(startName, firstArray);

                    if (firstArray == -1)
                    {
                        removedArrays = true;
                        break;
                    }
                    else
                    {
                        startName = startName.Substring(0, firstArray).TrimEnd();
                    }
                }

                //See if this has been converted before with the correct arrays now
                if (!removedArrays && TryGetPreviousReplacement(jToken.ArrayElementType, startName, true, out renamed, out arrangedName, out suffix, isPost))
                {
                    return true;
                }
            }

            // Any token with a non-empty suffix ends up returning true, even when the recursion
            // failed, and the suffix output is always empty here.
            if (isPost)
            {
                renamed = jToken.JavaTypeName;
                arrangedName = jToken.JavaTypeArguments;
                suffix = "";
            }
            else
            {
                renamed = jToken.ConvertedType;
                arrangedName = jToken.TypeArguments;
                suffix = "";
            }
            return true;
        }
        else if (jToken.NeedsUsageConversion && jToken.TypeArguments.Length > 0)
        {
            //The token was already converted, so split its converted name
            string typeName;
            if (isPost)
            {
                typeName = TypeArgumentLogic.StripBrackets(jToken.JavaTypeArguments);
            }
            else
            {
                typeName = TypeArgumentLogic.StripBrackets(jToken.TypeArguments);
            }
            if (typeName.Length > 0)
            {
                try
                {
                    if (arrayCount == 1)
                    {
                        ExpressionHelper.SplitTypeName(typeName, out renamed, out arrangedName, out suffix);
                    }
                    else
                    {
                        //We shouldn't get here, but we can attempt to work through the name and continue calling the method
                        renamed = "";
                        arrangedName = "";
                        suffix = "";

                        var next = typeName;

                        // Splits once per dimension. Each pass feeds renamed + arrangedName back
                        // in when a suffix came out, otherwise StripBrackets of arrangedName. An empty
                        // arrangedName stops early, and the outputs are those of the last split.
                        for (var index = 1; index <= arrayCount; index++)
                        {
                            ExpressionHelper.SplitTypeName(next, out renamed, out arrangedName, out suffix);

                            if (index < arrayCount)
                            {
                                if (suffix.Length > 0)
                                {
                                    next = renamed + arrangedName;
                                }
                                else
                                {
                                    if (arrangedName.Length <= 0)
                                    {
                                        break;
                                    }

                                    next = TypeArgumentLogic.StripBrackets(arrangedName);
                                }
                            }
                        }
                    }
                    return true;
                }
                catch
                {
                    //Sometimes we refer to types as namespace qualifications, and these names don't convert as a renamed, suffix and array qualification (like "int[]" does).  in this case, return the original all names as is.
                    renamed = typeName;
                    arrangedName = "";
                    suffix = "";

                    return true;
                }
            }
        }

        // Reached when the suffix is empty and the token is not flagged as converted, or when the
        // split name comes out empty.
        renamed = "";
        arrangedName = "";
        suffix = "";
        return false;
    }

    #endregion

    #region ResolveGenericTypes

    /// <summary>
    /// Names pass straight to GetMangledMethodNames when Flag is set or when GetOriginalTypes yields no split results.
    /// </summary>
    public static IReadOnlyList<MethodMangler> ResolveGenericTypes(string startName, string endingName, TypeReference source)
    {
        if (EnclosingTypes.Instance.Flag)
        {
            return MethodManglers.GetMangledMethodNames(startName, endingName, source);
        }

        var splitEndingName = CustomReplacementHelper.GetOriginalTypes(startName, endingName);

        if (splitEndingName.Count > 0)
        {
            //We will only use one of these results
            IReadOnlyList<MethodMangler> final = null;

            // Each entry overwrites final, so the last assigning entry wins. If every entry ends
            // in '>' without a '<', nothing assigns final and null is returned.
            foreach (var newEnding in splitEndingName)
            {
                if (newEnding.EndsWith('>'))
                {
                    // For example "Map<K, V>" becomes newStart "Map" and generics "<K, V>".
                    var indexOfGeneric = newEnding.IndexOf('<');
                    if (indexOfGeneric > -1)
                    {
                        var newStart = newEnding.Substring(0, indexOfGeneric).TrimEnd();
                        var generics = newEnding.Substring(indexOfGeneric);

                        final = MethodManglers.GetMangledMethodNames(newStart, generics, source);
                    }
                }
                else
                {
                    final = MethodManglers.GetMangledMethodNames(newEnding, "", source);
                }
            }
            return final;
        }

        return MethodManglers.GetMangledMethodNames(startName, endingName, source);
    }

    #endregion
}
