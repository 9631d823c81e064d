/*
 * Rewrites Java source text into C++ text, one line or one list of lines at a time. It converts
 * call arguments (folding trailing varargs into one vector or initializer-list argument), generic
 * argument lists, type-parameter lists (into template headers with constraints), `instanceof`
 * tests, C-style casts, null/super keywords, access modifiers, block comments and annotations.
 * Most methods take the text by ref, walk it with a moving index, and return early once
 * AppCore.FinishedWithThisFile is set. ConvertComments drives ConvertBlockComment line by line,
 * and the two share the static blockCommentIndentation field across calls. Constructs with no
 * direct C++ form are reported through CommentTagWriter.AddTag and are otherwise left as they are.
 */
using System;
using System.Collections.Generic;
using JavaToCPlusTranslator;
using Replacements = Options.Replacements;

namespace JavaToCPlusLogic;

internal static class OtherReplacements
{
    /// <summary>
    /// Prepended to every line of a block comment that is kept in block form rather than turned
    /// into `//` lines. This lets those lines be told apart from ordinary comments.
    /// </summary>
    private const string MultilinePreserveMarker = "//Dorbevo multiline preserve";

    /// <summary>
    /// ReplaceSuperKeywords applies these pairs key to value (null to the null-pointer keyword,
    /// super to base). ReplaceThisKeywords applies them in reverse, value to key.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> ReplacementsDictionary
        = new Dictionary<string, string>
        {
            { Keywords.Null, Keywords.NullPointer },
            { "super", "base" }
        };

    private static string blockCommentIndentation = "";

    /// <summary>
    /// Splits the argument text on ',' with SplitOutsideGroupings and converts each argument with
    /// the parameter pattern at the same position. Only the last parameter of a varargs signature
    /// collects all remaining arguments. parameterPatterns is dereferenced with '!', so callers
    /// must supply an entry for every position reached. arrayHandlerIncluded becomes true when a
    /// varargs wrapper is emitted or any converter's ApplyToType returns true.
    /// </summary>
    public static string ReplaceNamedParameters(string line, MethodSignature signature,
                                                IReadOnlyList<ParameterPattern>? parameterPatterns,
                                                string className, string methodName, out bool arrayHandlerIncluded)
    {
        arrayHandlerIncluded = false;

        var returnValue = "";

        var parameters = StringUtilities.SplitOutsideGroupings(line, ',', false);

        for (var j = 0; j < parameters.Count; j++)
        {
            if (j > 0)
            {
                returnValue += ", ";
            }

            var param = parameters[j].Trim();

            TypeConversion? converter;
            // Trace for a two-parameter varargs signature. A call with four arguments reaches j ==
            // 1, opens a wrapper, appends arguments 1 to 3 converted by patternTemp, then closes
            // it. A call with one argument never reaches this branch.
            if (signature.HasVarArgs && (j == (signature.ParameterCount - 1)))
            {
                var arrayHandlerUsed = false;

                // Exactly one argument in the varargs slot. It is wrapped unless
                // SplitTypeArguments parses it with type arguments or as std::vector, in which
                // case it is passed through as an existing collection.
                if (parameters.Count == signature.ParameterCount)
                {
                    if (TypeHelper.SplitTypeArguments(param, out var typeName, out _, out var typeArg, false, false))
                    {
                        if (typeArg.Length == 0 && typeName != "std::vector")
                        {
                            arrayHandlerUsed = true;
                        }
                    }
                    else
                    {
                        arrayHandlerUsed = true;
                    }
                }
                else if (parameters.Count > signature.ParameterCount)
                {
                    arrayHandlerUsed = true;
                }

                if (arrayHandlerUsed)
                {
                    // With vectors the arguments become `std::vector<T> { a, b }`; otherwise they
                    // become an initializer-list array `T[] {a, b }`. Both forms are closed by the
                    // " }" appended below.
                    returnValue += Options.CPlusOptions.UseVectorsForArrays
                        ? $"std::vector<{parameterPatterns![j].CPlusName}> {{ "
                        : $"{Keywords.InitializerList} {parameterPatterns![j].CPlusName}[] {{";

                    arrayHandlerIncluded = true;
                }

                // Every trailing argument is converted with the varargs parameter's pattern and no
                // default value, whether or not a wrapper was opened.
                var patternTemp = new TypeConversion(
                    parameterPatterns![signature.VarArgsIndex].CPlusName, parameterPatterns[
                        signature.VarArgsIndex].CPlusOriginal, "");

                for (var k = j; k < parameters.Count; k++)
                {
                    if (k > j)
                    {
                        returnValue += ", ";
                    }

                    var argument = parameters[k].Trim();
                    patternTemp.ApplyToType(ref argument, false);
                    returnValue += argument;
                }

                // No wrapper was opened, so the raw converted arguments stand alone and no closing
                // brace is added. In both branches the remaining arguments have all been consumed,
                // which is why the loop ends here.
                if (!arrayHandlerUsed)
                {
                    break;
                }

                returnValue += " }";

                break;
            }

            var replacementCPlusName = parameterPatterns![j].CPlusName;
            var replacementCPlusOriginal = parameterPatterns[j].CPlusOriginal;
            var defaultValue = parameterPatterns[j].DefaultValue;
            // A committed match may overwrite the C++ name, the original type and the default
            // value through the refs. In that case a fresh TypeConversion is built from them;
            // otherwise the pattern's precomputed Converter is used.
            if (ParameterMatcher.FindAndCommitParameterMatch(methodName,
                    parameterPatterns[j].JavaName, className, ref replacementCPlusName,
                    ref replacementCPlusOriginal, ref defaultValue, false))
            {
                // When vectors are in use and a default value exists, the three values are passed
                // through ConvertToSmartPointer before the converter is built.
                if (Options.CPlusOptions.UseVectorsForArrays && defaultValue.Length > 0)
                {
                    PointerTypeHelper.ConvertToSmartPointer(ref defaultValue, ref replacementCPlusName,
                        ref replacementCPlusOriginal);
                }

                converter = new TypeConversion(replacementCPlusName, replacementCPlusOriginal, defaultValue);
            }
            else
            {
                converter = parameterPatterns[j].Converter;
            }

            // A null converter leaves the argument unchanged. A true result from ApplyToType is
            // treated the same as an emitted array wrapper.
            if (converter is not null && converter.ApplyToType(ref param, false))
            {
                arrayHandlerIncluded = true;
            }

            //add the converted parameter...
            returnValue += param;
        }

        return returnValue;
    }

    /// <summary>
    /// Scans every '&lt;' in code and reformats the generic argument list that starts there, in
    /// place. Occurrences after `array`, `dynamic_cast` and `static_cast`, and after
    /// `std::shared_ptr` when smart pointers are on, are left alone.
    /// </summary>
    public static void ConvertGenericArguments(ref string returnValue)
    {
        var index = -1;
        while ((index = StringUtilities.IndexOfCode(returnValue, '<', index + 1)) > -1)
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            // A '<<' is a shift operator. Bumping index makes the next search start after both
            // characters.
            if (index + 1 < returnValue.Length && returnValue[index + 1] == '<')
            {
                index++;
                continue;
            }

            var previousWord = WordHelper.GetLastEntireWordBeforeIndex(returnValue, index - 1);
            if (previousWord == "array" || previousWord == "dynamic_cast" || previousWord == "static_cast")
            {
                continue;
            }

            if (Options.CPlusOptions.UseSmartPointers && previousWord == "std::shared_ptr")
            {
                continue;
            }

            var closingIndex = BracketHelper.GetClosingAngleBracketIndex(returnValue, index);
            // If no matching '>' is found, index is not moved and the search simply resumes at the
            // next character.
            if (closingIndex > -1)
            {
                var length = 1 + closingIndex - index;
                var typeArguments = returnValue.Substring(index, length);
                // A span holding operator characters is treated as a comparison, not type
                // arguments; for example `a < b && c > d` contains '&' and is left unchanged.
                // Either way the scan resumes after the closing '>'.
                if (typeArguments.IndexOfAny(new[] { '&', '|', '+', '-', '=', '*', '/' }) == -1)
                {
                    var formatted = FormatGenericArguments(typeArguments);
                    returnValue = TextHelper.ReplaceRange(returnValue, index, length, formatted);
                    // The formatted text can differ in length, so the end position is recomputed
                    // from the replacement rather than reused.
                    closingIndex = index + formatted.Length - 1;
                }

                index = closingIndex;
            }
        }
    }

    /// <summary>
    /// Converts each argument inside a leading `&lt;...&gt;` list and re-joins the arguments with
    /// ", ". Text that does not start with '&lt;' is returned unchanged, and an empty list becomes
    /// "&lt;&gt;".
    /// </summary>
    public static string FormatGenericArguments(string typeArguments)
    {
        if (!typeArguments.StartsWith('<'))
        {
            return typeArguments;
        }

        var closingIndex = BracketHelper.GetClosingAngleBracketIndex(typeArguments, 0);
        var contents = BracketHelper.GetContents(typeArguments, 0, closingIndex);
        if (contents.Length == 0)
        {
            return "<>";
        }

        var argumentList = StringUtilities.SplitOutsideGroupings(contents, ',', false);
        var arguments = "";
        for (var i = 0; i < argumentList.Count; i++)
        {
            if (i > 0)
            {
                arguments += ", ";
            }

            string argument;
            // Wildcards ('?') and bounded arguments containing `extends` are kept verbatim. Other
            // arguments lose trailing '*' and spaces, then go through
            // PointerTypeHelper.ConvertType.
            if (StringUtilities.IndexOfWord(argumentList[i], Keywords.Extends, 0, true) > -1 || argumentList[i].IndexOf('?') > -1)
            {
                argument = argumentList[i];
            }
            else
            {
                argument = PointerTypeHelper.ConvertType(argumentList[i].TrimEnd('*', ' '));
            }

            // For an argument text ending in ')', any '*' added by the conversion is trimmed off
            // again.
            if (argumentList[i].EndsWith(')'))
            {
                argument = argument.TrimEnd('*');
            }

            arguments += argument;
        }

        var result = "<" + arguments + ">";
        // Anything after the closing '>' is carried over unchanged; for example in "<T>::value"
        // the "::value" part is kept.
        if (closingIndex < typeArguments.Length - 1)
        {
            result += typeArguments.Substring(closingIndex + 1);
        }

        return result;
    }

    /// <summary>
    /// Builds a C++ template header from a Java type-parameter list, returning "" when the list has
    /// no closing '&gt;'. Example: "&lt;T extends A &amp; B&gt;" becomes `template&lt;typename
    /// T&gt; requires (std::derived_from&lt;T, A&gt; &amp;&amp; std::derived_from&lt;T, B&gt;)`
    /// when concepts are on, with A and B passed through ConvertTypeName. Without concepts it
    /// becomes `template&lt;typename T&gt;` plus a commented static_assert inserted into lines.
    /// </summary>
    public static string ConvertTypeParameters(string typeParameters, List<string>? lines, int lineIndex)
    {
        var closingIndex = BracketHelper.GetClosingAngleBracketIndex(typeParameters, 0);
        if (closingIndex == -1)
        {
            return "";
        }

        var typesArray = typeParameters.Substring(1, closingIndex - 1);
        var insertedBlankLine = false;
        var prefix = "";
        var suffix = "";
        var typeList = StringUtilities.SplitOutsideGroupings(typesArray, ',', false);

        for (var i = 0; i < typeList.Count; i++)
        {
            var word = WordHelper.GetFirstEntireWordFromIndex(typeList[i], 0);
            // A "T base" bound has no conversion. It is tagged and reduced to the bare name.
            if (StringUtilities.MatchesAt(typeList[i], 0, word + " base", true, true))
            {
                CommentTagWriter.AddTag(CommentTag.GenericSuperConstraint);
                typeList[i] = word;
            }

            // The parameter holds more than its name, so only the recognised shapes are kept:
            // `T[...]`, `T extends ...` and `T<...>`. Any other shape breaks the loop, so it and
            // all later parameters are left out of the header.
            if (word != typeList[i].Trim())
            {
                if (TextHelper.StartsWith(TextHelper.TrimLeadingWhitespace(typeList[i]), word + "["))
                {
                    var bracketIndex = typeList[i].IndexOf('[');
                    // A `T[...]` form is accepted only if its bracket closes at the last non-space
                    // character.
                    if (BracketHelper.GetClosingIndex(typeList[i], bracketIndex) != typeList[i].AsSpan().TrimEnd().Length - 1)
                    {
                        break;
                    }
                }
                else if (StringUtilities.MatchesAt(typeList[i], 0, word + " " + Keywords.Extends, true, true))
                {
                    var indexOfExtends = StringUtilities.IndexOfWord(typeList[i], Keywords.Extends, 0, true);
                    var restrictionsList = StringUtilities.SplitOutsideGroupings(
                        typeList[i].Substring(indexOfExtends + Keywords.Extends.Length).Trim(), '&', false);

                    if (Options.CPlusOptions.UseConcepts)
                    {
                        for (var r = 0; r < restrictionsList.Count; r++)
                        {
                            var restriction = restrictionsList[r].Trim();
                            ConvertTypeName(ref restriction);
                            if (suffix.Length > 0)
                            {
                                suffix += " && ";
                            }

                            suffix += "std::derived_from<" + word + ", " + restriction + ">";
                        }
                    }
                    else
                    {
                        var addedRestriction = false;

                        if (lines != null)
                        {
                            int insertIndex;
                            // The assert goes right after the body's opening '{' if
                            // FindLineStartingWith finds one starting at lineIndex + 1; otherwise
                            // it goes after the declaration line itself. bodyStartIndex is also
                            // read below to decide on the marker and the blank line.
                            if (ExpressionParser.FindLineStartingWith(lines, "{", lineIndex + 1, 3, true, false, out var bodyStartIndex))
                            {
                                insertIndex = bodyStartIndex;
                            }
                            else
                            {
                                insertIndex = lineIndex;
                            }

                            // A negative lineIndex with no body found leaves nothing to insert, so
                            // the restriction is only tagged.
                            if (insertIndex > -1)
                            {
                                var commentPrefix = StringUtilities.GetIndentation(lines[insertIndex]) +
                                    (bodyStartIndex > -1 ? ConversionMarkers.SeeCommentForDetails : "") + "//static_assert(";
                                addedRestriction = true;
                                var errorMessage = $"{word} must inherit from ";
                                // Example with restrictions A, B, C: k=0 adds "A"; k=1 adds ", B"
                                // because k is below Count-1; k=2 adds ", and C". This gives "T
                                // must inherit from A, B, and C". With exactly two restrictions
                                // the result is "A and B".
                                for (var k = 0; k < restrictionsList.Count; k++)
                                {
                                    if (k > 0)
                                    {
                                        commentPrefix += " && ";
                                    }

                                    var restriction = restrictionsList[k].Trim();
                                    ConvertTypeName(ref restriction);
                                    commentPrefix = $"{commentPrefix}std::is_base_of<{restriction}, {word}>::value";
                                    if (k > 0)
                                    {
                                        if (restrictionsList.Count == 2)
                                        {
                                            errorMessage += " and ";
                                        }
                                        else if (restrictionsList.Count > 2)
                                        {
                                            if (k < (restrictionsList.Count - 1))
                                            {
                                                errorMessage += ", ";
                                            }
                                            else
                                            {
                                                errorMessage += ", and ";
                                            }
                                        }
                                    }

                                    errorMessage += restriction;
                                }

                                commentPrefix = $"{commentPrefix}, \"{errorMessage}\");";
                                // At most one blank line is added per call. Each assert is then
                                // inserted at insertIndex + 1, so it lands above the blank line
                                // and above asserts added for earlier parameters; the parameters
                                // therefore appear in reverse order.
                                if (bodyStartIndex > -1 && !insertedBlankLine)
                                {
                                    insertedBlankLine = true;
                                    lines.Insert(insertIndex + 1, "");
                                }

                                lines.Insert(insertIndex + 1, commentPrefix);
                            }
                        }

                        if (!addedRestriction)
                        {
                            CommentTagWriter.AddTag(CommentTag.NoEquivalentToThisGenericConstraint);
                        }
                    }

                    // The `extends` clause is cut off so that only the parameter name reaches the
                    // header.
                    typeList[i] = typeList[i].Substring(0, indexOfExtends).Trim();
                }
                else if (!TextHelper.StartsWith(TextHelper.TrimLeadingWhitespace(typeList[i]), word + "<"))
                {
                    break;
                }
            }

            if (i > 0)
            {
                prefix += ", ";
            }

            prefix = $"{prefix}typename {typeList[i].Trim()}";
        }

        if (suffix.Length > 0)
        {
            // A single constraint is emitted bare. Several constraints joined by "&&" are wrapped
            // in parentheses, as a requires clause with a conjunction needs.
            return suffix.Contains("&&")
                ? $"template<{prefix}> requires ({suffix})"
                : $"template<{prefix}> requires {suffix}";
        }

        return $"template<{prefix}>";
    }

    /// <summary>
    /// Rewrites each `x instanceof T`, working from the last occurrence to the first. The kind of
    /// test depends on the type VariableTypes reports for x: static_cast for shared pointers and
    /// simple references, and for Object when std::any is off; a `.type() == typeid(...)`
    /// comparison for Object when std::any is on; dynamic_cast otherwise, including when x's type
    /// is unknown. Cast forms end in `!= ` plus the null-pointer keyword.
    /// </summary>
    public static void ReplaceInstanceOf(ref string returnValue, List<string>? parameterList, int parameterIndex,
        ParameterPatterns? parameterPatterns)
    {
        var index = returnValue.Length;
        while (index > 0 && (index = StringUtilities.LastIndexOfWord(returnValue, "instanceof", index - 1, true)) > -1)
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            var endIndex = index + "instanceof".Length;

            var type = ExpressionParser.GetNextExpression(returnValue, endIndex, ExpressionOptions.None);
            // With no type after the keyword, the occurrence is skipped and the backward search
            // continues before it.
            if (type.Length == 0)
            {
                continue;
            }

            var after = TextHelper.IndexOf(returnValue, type, endIndex);

            var instanceExpression = ExpressionParser.GetPreviousExpression(returnValue, index, ExpressionOptions.None);
            var instanceObject = VariableTypes.Instance.GetExpressionType(instanceExpression.Trim());

            var typeCPlusOriginal = PointerTypeHelper.ConvertType(type.Trim());

            var prefix = "";

            var suffix = "";

            if (instanceObject.Length > 0)
            {
                if (TypeLookup.Instance.IsSharedPointer(instanceObject) || TypeLookup.Instance.IsSimpleReference(instanceObject))
                {
                    prefix = "static_cast";
                }
                else if (!Options.CPlusOptions.UseStdAny && TypeLookup.GetExpressionPrimitiveType(instanceObject) == TypeCategory.Object)
                {
                    prefix = "static_cast";
                }
                else if (Options.CPlusOptions.UseStdAny && TypeLookup.GetExpressionPrimitiveType(instanceObject) == TypeCategory.Object)
                {
                    if (Options.CPlusOptions.UseSmartPointers)
                    {
                        suffix = instanceExpression.Trim() + ".type() == typeid(std::shared_ptr<" + type.Trim() + ">)";
                    }
                    else
                    {
                        suffix = instanceExpression.Trim() + ".type() == typeid(" + type.Trim() + ")";
                    }
                }
                else
                {
                    prefix = "dynamic_cast";
                }
            }
            else
            {
                prefix = "dynamic_cast";
            }

            // Text following the type may hold a pattern variable, as in `o instanceof Foo f`. A
            // type ending in ')' is never rewritten here; it is only tagged.
            var afterPatternVariable = after + type.Length;
            if (afterPatternVariable < returnValue.Length)
            {
                if (type.EndsWith(')'))
                {
                    CommentTagWriter.AddTag(CommentTag.InstanceOfOperatorPatternVariable);
                }
                else
                {
                    var nextWordPatternVariable = WordHelper.GetFirstEntireWordFromIndex(returnValue, afterPatternVariable);
                    // A following word that is not reserved is taken as the pattern variable's
                    // name.
                    if (nextWordPatternVariable.Length > 0 && !ReservedWords.IsReserved(nextWordPatternVariable))
                    {
                        // A rewrite needs the parameter context, a non-empty operand before
                        // `instanceof`, and a line not starting with `else`. Otherwise the case is
                        // only tagged and the plain cast test below is applied.
                        if (parameterPatterns != null && parameterList != null && parameterIndex > -1 && ExpressionParser.GetPreviousExpression(returnValue, index, ExpressionOptions.None).Trim().Length > 0 && !StringUtilities.MatchesAt(returnValue, 0, Keywords.Else, true, true))
                        {
                            var split = ExpressionParser.SplitStatement(returnValue);
                            // The declaration always uses dynamic_cast, whatever cast kind was
                            // chosen above. It is placed before the enclosing statement through
                            // InsertStatementBefore.
                            var newLine = VariableAssignmentHelper.ReplaceAssignmentExpression($"{type} {nextWordPatternVariable} = dynamic_cast<{typeCPlusOriginal}>({instanceExpression.Trim()});", true, parameterPatterns, false);
                            ExpressionParser.InsertStatementBefore(ref returnValue, split, parameterPatterns.CurrentOutput, newLine, parameterList, parameterIndex, out _, parameterPatterns, "", "");

                            var patternVariableOperandStart = TextHelper.IndexOfExpression(returnValue, instanceExpression.Trim(), index);
                            var patternVariableOperandEnd = TextHelper.IndexOf(returnValue, nextWordPatternVariable, afterPatternVariable) + nextWordPatternVariable.Length;

                            // Example: `if (o instanceof Foo f && f.ok())` becomes `if (f !=
                            // nullptr && f.ok())`, since the span from `o` through `f` is
                            // replaced.
                            returnValue = TextHelper.ReplaceRange(returnValue, patternVariableOperandStart, patternVariableOperandEnd - patternVariableOperandStart, nextWordPatternVariable + " != nullptr");

                            continue;
                        }

                        CommentTagWriter.AddTag(CommentTag.InstanceOfOperatorPatternVariable);
                    }
                }
            }

            // The std::any comparison replaces the whole `x instanceof T` text. All other cases
            // replace it with the chosen cast compared against the null-pointer keyword.
            if (suffix.Length > 0)
            {
                returnValue = StringUtilities.ReplaceText(returnValue, instanceExpression.Trim() + " instanceof " + type.Trim(), suffix, false, true);
            }
            else
            {
                returnValue = StringUtilities.ReplaceText(returnValue, instanceExpression.Trim() + " instanceof " + type.Trim(), prefix + "<" + typeCPlusOriginal + ">(" + instanceExpression.Trim() + ") != " + Keywords.NullPointer, false, true);
            }
        }
    }

    /// <summary>
    /// Both dictionary entries are applied, so null is replaced along with super.
    /// </summary>
    public static void ReplaceSuperKeywords(ref string returnValue)
    {
        foreach (var replacement in ReplacementsDictionary.Keys)
        {
            returnValue = StringUtilities.ReplaceWord(returnValue, replacement, ReplacementsDictionary[replacement], true, true);
        }
    }

    /// <summary>
    /// The inverse of ReplaceSuperKeywords: each C++ value is turned back into its key.
    /// </summary>
    public static void ReplaceThisKeywords(ref string returnValue)
    {
        foreach (var replacement in ReplacementsDictionary)
        {
            returnValue = StringUtilities.ReplaceWord(returnValue, replacement.Value, replacement.Key, true, true);
        }
    }

    /// <summary>
    /// Adds the default access keyword after the indentation, but only when the flag is set and the
    /// text has no access modifier.
    /// </summary>
    public static void AddDefaultAccessSpecifier(ref string type, bool addAccessSpecifier)
    {
        if (!AccessModifierHelper.HasAccessModifier(type))
        {
            if (addAccessSpecifier)
            {
                type = StringUtilities.GetIndentation(type) + Keywords.DefaultAccess + " " + type.Trim();
            }
        }
    }

    /// <summary>
    /// In remove mode, the modifier word and its trailing space are dropped, and
    /// hadNoAccessModifier reports that none was present. In add mode, the default access keyword
    /// is inserted when none exists, and hadNoAccessModifier stays false.
    /// </summary>
    public static void ConvertToAccessSpecifierFormatting(ref string value, bool removeAccessModifier, out bool hadNoAccessModifier)
    {
        hadNoAccessModifier = false;

        var accessModifier = AccessModifierHelper.GetAccessModifier(value);
        if (removeAccessModifier)
        {
            if (accessModifier.Length > 0)
            {
                value = StringUtilities.ReplaceWord(value, accessModifier + " ", "", false, true);
            }
            else
            {
                hadNoAccessModifier = true;
            }
        }
        else
        {
            if (accessModifier.Length == 0)
            {
                value = StringUtilities.GetIndentation(value) + Keywords.DefaultAccess + " " + value.Trim();
            }
        }
    }

    /// <summary>
    /// Turns each C-style cast recognised by TryParseCast into `static_cast&lt;U&gt;(expr)`, where
    /// U is ConvertType's result for the cast type and expr has its outer parentheses stripped.
    /// </summary>
    public static void ConvertCasts(ref string returnValue)
    {
        var index = -1;
        while ((index = StringUtilities.IndexOfCode(returnValue, '(', index + 1)) > -1)
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            if (CodeParser.TryParseCast(ref returnValue, index, out var expressionStart, out var castType,
                                        out var expression))
            {
                // The end position is taken from the untrimmed expression, so the replaced span
                // covers its surrounding whitespace as well.
                var parameterEndIndex = expressionStart + expression.Length;

                expression = expression.Trim();

                expression = ExpressionParser.StripOuterParentheses(expression);

                var convertedType = PointerTypeHelper.ConvertType(castType);

                var typeArgument = "<" + convertedType + ">";

                var sb = "static_cast" + typeArgument + "(" + expression + ")";

                returnValue = TextHelper.ReplaceRange(returnValue, index,
                                                      1 + parameterEndIndex - index, sb);

                // Index now points at the '(' after `static_cast<U>`. The next search starts just
                // inside it, so casts nested in the expression are converted on later iterations.
                index += "static_cast".Length + typeArgument.Length;
            }
        }
    }

    /// <summary>
    /// Renames identifiers that clash with keywords first, then applies the configured identifier
    /// replacements.
    /// </summary>
    public static void ConvertTypeName(ref string value)
    {
        KeywordReplacements.AvoidJavaKeywordsAsIdentifiers(ref value);
        value = Replacements.JavaIdentifiersToCPlus(value);
    }

    /// <summary>
    /// Makes two passes over lines. The first handles ignore blocks (every line becomes "ignore"),
    /// pass-through blocks (the inner lines are uncommented and the tag lines become "ignore"), and
    /// block comments through ConvertBlockComment. The second hands each line comment to
    /// ProcessTagComment with a shared tagState.
    /// </summary>
    public static void ConvertComments(List<string> lines)
    {
        CodeParser.RemoveContainedMethodBodyCurlyBraces(lines);

        var inBlockComment = false;
        var asLineComments = false;
        var inIgnoreBlock = false;
        var inPassThroughBlock = false;
        var tagState = false;

        var passThroughOpenTag = "<" + Options.CommentTags.PassThroughTag + ">";
        var passThroughCloseTag = "</" + Options.CommentTags.PassThroughTag + ">";
        var ignoreOpenTag = "<" + Options.CommentTags.IgnoreTag + ">";
        var ignoreCloseTag = "</" + Options.CommentTags.IgnoreTag + ">";

        var startIndex = -1;

        // Count is re-read on every iteration because lines are inserted during the pass.
        // startIndex starts at -1 and is incremented first, so the body sees 0 through Count-1.
        while (startIndex < (lines.Count - 1))
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            CommentTagWriter.MaxRuntimeInCaseOfInfiniteLoop();

            startIndex += 1;
            var i = startIndex;
            var line = lines[startIndex];
            if (inIgnoreBlock)
            {
                // The closing ignore tag is recognised only on a line that starts with a line
                // comment. That closing line is also replaced with "ignore".
                if (StringUtilities.MatchesAt(line, 0, CommentHelper.LineCommentMarker, true, true) &&
                    StringUtilities.IndexOfCode(line, ignoreCloseTag, 0, true) > -1)
                {
                    inIgnoreBlock = false;
                }

                lines[startIndex] = "ignore";
            }
            else if (inPassThroughBlock)
            {
                if (StringUtilities.MatchesAt(line, 0, CommentHelper.LineCommentMarker, true, true) &&
                    StringUtilities.IndexOfCode(line, passThroughCloseTag, 0, true) > -1)
                {
                    inPassThroughBlock = false;
                    lines[startIndex] = "ignore";
                }
                else
                {
                    lines[startIndex] = CommentHelper.Uncomment(line);
                }
            }
            else
            {
                if (StringUtilities.MatchesAt(line, 0, CommentHelper.LineCommentMarker, true, true))
                {
                    // An empty tag name turns the feature off, since the open tag would otherwise
                    // be just "<>".
                    if (Options.CommentTags.IgnoreTag.Length > 0 &&
                        StringUtilities.IndexOfCode(line, ignoreOpenTag, 0, true) > -1)
                    {
                        inIgnoreBlock = true;
                        lines[startIndex] = "ignore";
                        continue;
                    }

                    if (Options.CommentTags.PassThroughTag.Length > 0 && !inBlockComment &&
                        StringUtilities.IndexOfCode(line, passThroughOpenTag, 0, true) > -1)
                    {
                        var markerIndex = TextHelper.IndexOf(line, CommentHelper.LineCommentMarker);
                        // The pass-through open tag counts only when it sits at the position right
                        // after the comment marker.
                        if (StringUtilities.MatchesAt(line, markerIndex + CommentHelper.LineCommentMarker.Length,
                                passThroughOpenTag, true, true))
                        {
                            inPassThroughBlock = true;
                            lines[startIndex] = "ignore";
                            continue;
                        }
                    }
                }

                if (!inBlockComment)
                {
                    if (StringUtilities.MatchesAt(line, 0, CommentHelper.LineCommentMarker, true, true))
                    {
                        continue;
                    }

                    if (line.Trim() == "/**/")
                    {
                        lines[startIndex] = "ignore";
                        continue;
                    }
                }

                // Lines that ConvertBlockComment inserts after the current one are visited by
                // later iterations, because startIndex is not moved past them.
                ConvertBlockComment(ref line, lines, ref i, ref inBlockComment, ref asLineComments, out _);
                CommentTagWriter.InsertPendingComments(lines, startIndex, out var insertedCount);
                // Pending comments are inserted so that the current line moves down by
                // insertedCount. The converted text is written at the line's new position.
                startIndex += insertedCount;
                lines[startIndex] = line;
            }
        }

        startIndex = -1;
        while (startIndex < (lines.Count - 1))
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            startIndex += 1;
            var i = startIndex;
            var line = lines[startIndex];
            if (StringUtilities.MatchesAt(line, 0, CommentHelper.LineCommentMarker, true, true))
            {
                Options.CommentTags.ProcessTagComment(line, lines, startIndex, ref i, ref tagState);
            }
        }
    }

    /// <summary>
    /// Converts the block-comment parts of one line and updates the open-comment state for the next
    /// line. Lines inside a block either get `//` (when asLineComments is set) or the preserve
    /// marker, aligned to blockCommentIndentation when the line starts with it. On the closing line
    /// both flags are cleared.
    /// </summary>
    private static void ConvertBlockComment(ref string line, List<string> lines, ref int lineIndex,
        ref bool inBlockComment, ref bool asLineComments, out bool converted)
    {
        converted = false;
        if (inBlockComment)
        {
            var endIndex = TextHelper.IndexOf(line, "*/");
            if (endIndex > -1)
            {
                if (asLineComments)
                {
                    line = line.Remove(endIndex, 2);
                    line = "//" + line;
                }
                else if (TextHelper.StartsWith(line, blockCommentIndentation))
                {
                    line = blockCommentIndentation + MultilinePreserveMarker + line.Substring(blockCommentIndentation.Length);
                }
                else
                {
                    line = StringUtilities.GetIndentation(line) + MultilinePreserveMarker + line.TrimStart();
                }

                converted = true;
                inBlockComment = false;
                asLineComments = false;
                return;
            }

            if (asLineComments)
            {
                line = "//" + line;
            }
            else if (TextHelper.StartsWith(line, blockCommentIndentation))
            {
                line = blockCommentIndentation + MultilinePreserveMarker + line.Substring(blockCommentIndentation.Length);
            }
            else
            {
                line = StringUtilities.GetIndentation(line) + MultilinePreserveMarker + line.TrimStart();
            }

            converted = true;
            return;
        }

        if (StringUtilities.IndexOfCode(line, "/*", 0, true) > -1)
        {
            blockCommentIndentation = "";
            var lineCommentIndex = CommentHelper.GetLineCommentIndex(line);
            var index = -1;
            while ((index = StringUtilities.IndexOfCode(line, "/*", index + 1, true)) > -1)
            {
                if (AppCore.FinishedWithThisFile)
                {
                    return;
                }

                if (lineCommentIndex > -1 && lineCommentIndex < index)
                {
                    continue;
                }

                bool startsLine;
                if (TextHelper.StartsWith(line.TrimStart(), "/*"))
                {
                    startsLine = true;
                }
                else
                {
                    if (line[index - 1] == '/')
                    {
                        return;
                    }

                    startsLine = false;
                }

                var closeIndex = TextHelper.IndexOf(line, "*/", index + 2);
                if (closeIndex > -1 && closeIndex + 2 < line.Length && TextHelper.StartsWith(line.Substring(closeIndex + 2), "/*"))
                {
                    closeIndex = TextHelper.IndexOf(line, "*/", closeIndex + 2);
                }

                if (closeIndex == -1)
                {
                    inBlockComment = true;
                    if (startsLine)
                    {
                        if (asLineComments)
                        {
                            line = "//" + line.Remove(index, 2);
                        }
                        else
                        {
                            var commentText = line.Remove(index, 2).TrimStart();
                            // A block opening with the line-comment tag (or its alternate) is
                            // converted entirely to `//` lines. Any other block is kept with the
                            // marker, and its indentation is recorded for the lines that follow.
                            if (commentText.Length > 0 && commentText[0] == '<' &&
                                (TextHelper.StartsWithOrdinal(commentText, "<" + Options.CommentTags.LineCommentTag + ">") ||
                                 TextHelper.StartsWithOrdinal(commentText, "<" + Options.CommentTags.AltLineCommentTag + ">")))
                            {
                                line = "//" + line.Remove(index, 2);
                                asLineComments = true;
                            }
                            else
                            {
                                blockCommentIndentation = StringUtilities.GetIndentation(line);
                                line = StringUtilities.GetIndentation(line) + MultilinePreserveMarker + line.TrimStart();
                                index += MultilinePreserveMarker.Length;
                            }
                        }

                        converted = true;
                    }
                    else
                    {
                        if (StringUtilities.PreviousNonWhitespaceChar(line, index - 1) == '{')
                        {
                            var braceIndex = line.LastIndexOf('{', index);
                            var commentPart = line.Substring(index);
                            lineIndex = lineIndex + 1;
                            lines.Insert(lineIndex, StringUtilities.GetIndentation(line) + "{");
                            lineIndex = lineIndex + 1;
                            lines.Insert(lineIndex, StringUtilities.GetIndentation(line) + commentPart);
                            line = line.Substring(0, braceIndex).TrimEnd();
                            inBlockComment = false;
                            return;
                        }

                        if (asLineComments)
                        {
                            line = TextHelper.ReplaceRange(line, index, 2, "//");
                        }
                        else
                        {
                            line = line.Insert(index, MultilinePreserveMarker);
                            index += MultilinePreserveMarker.Length;
                        }
                    }
                }
                else if (line.Length > closeIndex + 2 && !string.IsNullOrWhiteSpace(line.Substring(closeIndex + 2)))
                {
                    if (startsLine)
                    {
                        line = StringUtilities.GetIndentation(line) + line.Substring(closeIndex + 2).Trim();
                    }
                    else
                    {
                        line = line.Substring(0, index) + line.Substring(closeIndex + 2);
                        StringUtilities.CollapseSpaces(ref line);
                    }
                }
                else if (startsLine)
                {
                    if (asLineComments)
                    {
                        line = line.Remove(closeIndex, 2);
                        line = TextHelper.ReplaceRange(line, index, 2, "//");
                    }
                    else
                    {
                        line = StringUtilities.GetIndentation(line) + MultilinePreserveMarker + line.TrimStart();
                        index += MultilinePreserveMarker.Length;
                    }

                    converted = true;
                }
                else
                {
                    line = line.Remove(closeIndex, 2);
                    line = TextHelper.ReplaceRange(line, index, 2, "//");
                }
            }
        }
    }

    public static void ConvertAnnotations(ref string line, out string attributes, out bool isOverride,
        out bool isFunctionalInterface)
    {
        attributes = "";
        isOverride = false;
        isFunctionalInterface = false;

        var hasUnconvertedAnnotation = false;
        var index = 0;
        int annotationIndex;
        while (index < line.Length && (annotationIndex = TextHelper.IndexOf(line, "@@", index)) > -1)
        {
            if (AppCore.FinishedWithThisFile)
            {
                return;
            }

            // An annotation inside round brackets, such as one on a parameter, stops the scan, so
            // it and everything after it stays in the line.
            if (BracketHelper.IsInsideBrackets(line, annotationIndex, BracketType.Round))
            {
                break;
            }

            var name = WordHelper.GetFirstEntireWordFromIndex(line, annotationIndex + "@@".Length);
            var nameIndex = TextHelper.IndexOf(line, name, annotationIndex);
            if (StringUtilities.NextNonWhitespaceChar(line, nameIndex + name.Length) == '(')
            {
                var openIndex = StringUtilities.IndexOfCode(line, '(', nameIndex);
                var closeIndex = BracketHelper.GetClosingIndex(line, openIndex);
                hasUnconvertedAnnotation = true;
                // With unbalanced parentheses the scan stops, and index stays before this
                // annotation, so it remains in the line.
                if (closeIndex == -1)
                {
                    break;
                }

                index = closeIndex + 1;
            }
            else
            {
                index = nameIndex + name.Length;
                if (name == "Override" || name == "java.lang.Override")
                {
                    isOverride = true;
                }
                else if (name == "FunctionalInterface" || name == "java.lang.FunctionalInterface")
                {
                    isFunctionalInterface = true;
                }
                else
                {
                    hasUnconvertedAnnotation = true;
                }
            }
        }

        // Everything before index is dropped, which removes the consumed annotations while keeping
        // the original indentation.
        line = StringUtilities.GetIndentation(line) + line.Substring(index).TrimStart();

        if (hasUnconvertedAnnotation)
        {
            CommentTagWriter.AddTag(CommentTag.MostJavaAnnotationsWillNotHaveDirectEquivalents);
        }
    }
}
