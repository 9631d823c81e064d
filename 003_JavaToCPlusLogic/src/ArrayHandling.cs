/*
 * Rewrites one Java variable declaration, local or field, into C++ declaration text in place.
 * ParseDeclaration breaks the line into modifiers, type parts and parallel per-declarator lists of
 * names, brackets and initializers. ConvertLocalDeclaration and ConvertFieldDeclaration run that
 * parse, reset the line to its leading whitespace and rebuild it one declarator at a time. Each
 * choice among auto, const or constexpr, shared_ptr, vector or raw pointer comes from
 * Options.CPlusOptions and type lookups, and array declarators can go through
 * ConvertArrayToPointer. Every emitted name is registered in ConversionSymbolTable.Instance, and
 * constructs without a direct counterpart add ConversionNotes entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JavaToCPlusTranslator;
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// Keeps no state of its own: it reads AppCore and Options.CPlusOptions and adds to ConversionNotes
/// and ConversionSymbolTable.Instance.
/// </summary>
internal static class ArrayHandling
{
    /// <summary>
    /// Splits one Java declaration into parallel lists: names, initializers and declaratorBrackets
    /// each get exactly one entry per declarator, with "" where a part is absent. Returns false if
    /// AppCore.CancellationRequested is set while modifiers are being read, or if any declarator yields an empty
    /// name.
    /// </summary>
    public static bool ParseDeclaration(string line, bool isField, out string modifiers, out string typeName, out string arrayBrackets, out List<string> names, out bool hasInitializer, out List<string> initializers, out string declaredGenerics, out string generics, out bool isFinal, out bool isTransient, out List<string> declaratorBrackets, out bool hasDeclaratorBrackets, out string rawType, out bool isVar)
    {
        // Every out value is set before any work, so a false return from the cancellation checks
        // or an empty name still leaves each out parameter defined.
        modifiers = "";
        typeName = "";
        arrayBrackets = "";
        names = new List<string>();
        initializers = new List<string>();
        declaratorBrackets = new List<string>();
        hasDeclaratorBrackets = false;
        hasInitializer = false;
        generics = "";
        isTransient = false;
        rawType = "";
        isVar = false;
        declaredGenerics = "";
        isFinal = false;

        int position;

        // Trimming makes the first space found mark the end of the first word; with leading blanks
        // the first word would be empty and the scan would stop at once.
        line = line.Trim();

        if (isField)
        {
            string word;
            // Field mode peels words off the front while each is a known modifier, so "private
            // static final int x = 1;" leaves modifiers "private static final" and line "int x =
            // 1;". In this mode final only lands in modifiers and isFinal stays false.
            while ((position = StringHelper.IndexOfCode(line, ' ')) > -1)
            {
                if (AppCore.CancellationRequested)
                    return false;

                word = line.Substring(0, position);

                bool isModifier = false;
                // A word containing '<' is never tested as a modifier, so a generic type such as
                // List<String> ends the scan.
                if (word.IndexOf('<') == -1)
                    if (word == Keywords.Public || word == Keywords.Private || word == Keywords.Protected || word == Keywords.Static || word == Keywords.Final || word == "volatile")
                        isModifier = true;
                if (isModifier)
                {
                    if (0 == modifiers.Length)
                        modifiers = word;
                    else
                        modifiers += " " + word;
                    // Drops the word plus the one space that IndexOfCode found, which is exactly
                    // where position points.
                    line = line.Substring(word.Length + 1);
                }
                else if (word == "transient")
                {
                    // transient is only reported through the flag and is not added to modifiers,
                    // so it does not reappear in the rebuilt text.
                    isTransient = true;
                    line = line.Substring(word.Length + 1);
                }
                else
                    break;
            }
        }
        else
        {
            // In local mode only the const keyword is stripped, and it sets isFinal. Any other
            // first word ends the loop and is left for the type parser.
            string word;
            while ((position = StringHelper.IndexOfCode(line, ' ')) > -1)
            {
                if (AppCore.CancellationRequested)
                    return false;

                word = line.Substring(0, position);

                // ConvertLocalDeclaration turns final into const before calling here, which is why
                // const, not final, sets isFinal on the local path.
                if (word == Keywords.Const)
                {
                    isFinal = true;
                    line = line.Substring(word.Length + 1);
                }
                else
                    break;
            }
        }

        string declarators;
        List<String> declaratorTexts;

        // From here on only the outputs of ParseTypeName are used; declarators holds the text
        // after the type that the loop below splits into names and initializers.
        JavaToCPlusTypes.ParseTypeName(line, out rawType, out typeName, out declaredGenerics, out generics, out arrayBrackets, out declarators);

        // A Java 'var' declaration is treated as a single declarator.
        if (!isField && rawType == "var")
            isVar = true;

        // A var declaration keeps its whole declarator text as one entry, so commas in its
        // initializer are never split; otherwise SplitTopLevel gives one entry per declarator.
        if (isVar)
            declaratorTexts = [declarators];
        else
            declaratorTexts = StringHelper.SplitTopLevel(declarators, ',');

        for (int index = 0; index < declaratorTexts.Count; index++)
        {
            string declarator = declaratorTexts[index].Trim();

            // An empty identifier, for example a declarator that begins with '=' or '[', aborts
            // the whole parse with false, even if earlier declarators were already added to the
            // lists.
            string name = IdentifierHelper.GetIdentifierForwards(declarator);
            if (name.Length == 0)
                return false;
            names.Add(name);

            // remainder is what follows the name, e.g. declarator "x[] = {1, 2}" gives "[] = {1,
            // 2}".
            string remainder = declarator.Trim().Substring(name.Length);

            if (StringHelper.StartsWithAt(remainder, 0, '['))
            {
                remainder = remainder.TrimStart();
                const int bracketStart = 0;
                position = BracketHelper.FindClosingSquareBracket(remainder, bracketStart);
                if (position > -1)
                {
                    string brackets = remainder.Substring(0, position + 1);
                    remainder = remainder.Substring(position + 1);

                    declaratorBrackets.Add(brackets);
                    hasDeclaratorBrackets = true;
                    // arrayBrackets is overwritten by each bracketed declarator, so afterwards it
                    // holds the brackets of the last one. For "int a, b[];" declaratorBrackets is
                    // ["", "[]"] and arrayBrackets is "[]", and both converters then treat the
                    // declaration as an array one.
                    arrayBrackets = brackets;
                }
                else
                    declaratorBrackets.Add("");
            }
            else
                declaratorBrackets.Add("");

            if (StringHelper.StartsWithAt(remainder, 0, '='))
            {
                // When the declared type has generics, an empty diamond in the initializer is
                // replaced by those type arguments, in both the "<>" and "< >" spellings.
                if (generics.Length > 0)
                {
                    remainder = StringHelper.ReplaceWord(remainder, "<>", generics);
                    remainder = StringHelper.ReplaceWord(remainder, "< >", generics);
                }

                int equalsIndex = remainder.IndexOf('=');

                // For a non-array declaration whose value starts with '[', the matching square
                // brackets become braces, e.g. "= [1, 2]" becomes "= {1, 2}". The swap is skipped
                // when '(' follows the closing bracket. With arrayBrackets empty no declarator
                // brackets were consumed, so the first '[' is the one after '='.
                if (arrayBrackets.Length == 0 && StringHelper.NextNonSpaceChar(remainder, equalsIndex + 1) == '[')
                {
                    int openIndex = remainder.IndexOf('[');
                    int closeIndex = BracketHelper.FindClosingBracket(remainder, openIndex);
                    if (closeIndex > -1)
                        if (closeIndex + 1 >= remainder.Length || StringHelper.NextNonSpaceChar(remainder, closeIndex + 1) != '(')
                        {
                            remainder = StringExtensions.ReplaceCharAt(remainder, openIndex, '{');
                            remainder = StringExtensions.ReplaceCharAt(remainder, closeIndex, '}');
                        }
                }

                // Keeps only the value, with leading blanks and trailing semicolons removed, so "
                // = 5;" is stored as "5".
                initializers.Add(remainder.Substring(equalsIndex + 1).TrimStart().TrimEnd(';'));
                hasInitializer = true;
            }
            else
                initializers.Add("");
        }

        return true;
    }

    /// <summary>
    /// lines and lineIndex let the conversion look at later lines of the same block, and
    /// currentMethod.OpenBlocks.Count is recorded as the scope depth of every variable it
    /// registers.
    /// </summary>
    public static void ConvertLocalDeclaration(ref string line, ConversionContext currentMethod, List<string> lines, int lineIndex)
    {
        // final with no '=' anywhere on the line loses the keyword and records a note, so "final
        // int x;" continues as "int x;". With a value, final becomes const, which ParseDeclaration
        // reports as isFinal and which is received here as isConst.
        bool isFinal = StringHelper.IndexOfWord(line, Keywords.Final, 0) > -1;

        if (isFinal && StringHelper.IndexOfCode(line, '=') == -1)
        {
            isFinal = false;
            line = StringHelper.ReplaceWord(line, Keywords.Final + " ", "");
            ConversionNotes.Add(ConversionIssue.OriginalVariableMarkedFinal);
        }

        if (isFinal)
            line = StringHelper.ReplaceWord(line, Keywords.Final, Keywords.Const);

        string modifiers, typeName, arrayBrackets;
        List<String> names;
        bool hasInitializer;
        List<String> initializers;
        string declaredGenerics, generics;
        bool isConst, isTransient;
        List<String> declaratorBrackets;
        bool hasDeclaratorBrackets;
        string rawType;
        bool isVar;
        if (ParseDeclaration(line, false, out modifiers, out typeName, out arrayBrackets, out names, out hasInitializer, out initializers, out declaredGenerics, out generics, out isConst, out isTransient, out declaratorBrackets, out hasDeclaratorBrackets, out rawType, out isVar))
        {
            // Checked before line is reset to its indentation further down, so the closing
            // semicolon can be restored at the end.
            bool endsWithSemicolon = line.EndsWith(';');

            // When any declarator carries its own brackets, the declarators no longer share one
            // type, so each is emitted as a separate statement joined by "; " instead of commas.
            bool separateStatements = hasDeclaratorBrackets && names.Count > 1;

            // When IsStdGenericType accepts the type, const handling is dropped entirely and a
            // ReadOnlyCollection note is recorded.
            if (isFinal && JavaConversion.IsStdGenericType(typeName, 0 < generics.Length))
            {
                isFinal = false;
                isConst = false;
                line = StringHelper.ReplaceWord(line, Keywords.Const + " ", "");
                ConversionNotes.Add(ConversionIssue.ReadOnlyCollection);
            }

            // auto is used for var, and for an Object-typed, non-array declaration with a value
            // unless KeepObjectLocalType is set. A single bare new Object() or new
            // java.lang.Object() keeps the declared type, so "Object o = make();" becomes "auto o
            // = make();".
            bool useAuto = false;
            if (isVar) // Declared as "var name"
                useAuto = true;
            else if (hasInitializer && arrayBrackets.Length == 0 && TypeLookup.GetPrimitiveType(typeName) == PrimitiveType.Object && !Options.CPlusOptions.KeepObjectLocalType)
            {
                if (initializers.Count != 1 || initializers[0] != "new Object()")
                    if (initializers[0] != "new java.lang.Object()")
                    {
                        typeName = "var";
                        useAuto = true;
                    }
            }

            // auto and names accepted by IsUsingAlias get no pointer suffix. Otherwise
            // PointerSuffix decides it from the type, and the copy in declaredPointerSuffix lets
            // each separate statement start over from it.
            string pointerSuffix;
            if (useAuto)
                pointerSuffix = "";
            else if (JavaConversion.IsUsingAlias(names[0]))
                pointerSuffix = "";
            else
                pointerSuffix = JavaConversion.PointerSuffix(typeName, false);
            string declaredPointerSuffix = pointerSuffix;

            // From here line is rebuilt from its indentation; everything needed from the original
            // text now lives in the parsed locals.
            line = StringHelper.GetLeadingWhitespace(line);

            bool convertedToPointer = false;
            bool usesSharedPtr = false;
            string inferredType, inferredGenerics, inferredBrackets;
            // With auto, type, generics and brackets come from the first initializer when TryGetExpressionType
            // can infer them. The registration at the end then records a concrete type instead of
            // "var".
            if (useAuto && TypeLookup.TryGetExpressionType(initializers[0], out inferredType, out inferredGenerics, out inferredBrackets))
            {
                rawType = inferredType;
                typeName = JavaToCPlusTypes.ConvertTypeName(rawType);
                generics = inferredGenerics;
                declaredGenerics = inferredGenerics;
                arrayBrackets = inferredBrackets;
            }

            // Type text is written only for the first declarator or for every separate statement.
            // Other declarators reuse the first declarator's type and only add their name, value
            // and comma.
            for (int index = 0; index < names.Count; index++)
            {
                string brackets;
                // Per-declarator brackets win when any declarator had them; otherwise every name
                // uses the type's brackets.
                if (hasDeclaratorBrackets)
                    brackets = declaratorBrackets[index];
                else
                    brackets = arrayBrackets;

                // A nullptr initializer is dropped for non-String types that start with "std::",
                // or for arrays when UseVectorsForArrays is set.
                if (initializers[index].Length > 0 && initializers[index] == "nullptr" && TypeLookup.GetPrimitiveType(rawType) != PrimitiveType.String)
                    if (StringExtensions.StartsWithOrdinal(typeName, "std::") || (arrayBrackets.Length > 0 && Options.CPlusOptions.UseVectorsForArrays))
                        initializers[index] = "";

                if (index == 0 | separateStatements)
                {
                    // A separate statement starts from the declared type again, not from the stars
                    // and pointer conversion of an earlier array declarator or the shared pointer
                    // of an earlier plain one.
                    if (index > 0)
                    {
                        usesSharedPtr = false;
                        pointerSuffix = declaredPointerSuffix;
                        convertedToPointer = false;
                    }

                    bool isNull = initializers[index] == "nullptr";

                    string assignedValue;
                    if (initializers[index].Length > 0 && !isNull)
                    {
                        assignedValue = initializers[index];
                    }
                    else
                    {
                        // Without a usable initializer, later lines are searched for "name=" or
                        // "name =". The first assignment found then drives the type adjustment in
                        // ConvertIteratorDeclarationType.
                        List<string> searchPatterns = new()
                    {
                        names[index] + "=",
                        names[index] + " ="
                    };

                        if (CodeBlockHelper.FindInBlock(lines, searchPatterns, lineIndex + 1, false, true, out int foundIndex, false))
                        {
                            // assignedValue keeps the '=' itself, so a later line "it =
                            // list.iterator();" yields "= list.iterator();".
                            int equalsIndex = lines[foundIndex].IndexOf('=');
                            assignedValue = lines[foundIndex].Substring(equalsIndex).TrimEnd();
                        }
                        else if (isNull)
                            assignedValue = "nullptr";
                        else
                            assignedValue = "";
                    }

                    // Iterator types are written without a pointer suffix. The suffix was computed
                    // from the type as declared, before ConvertIteratorDeclarationType may replace
                    // typeName and generics.
                    if (JavaTypeInfo.IsIterator(typeName))
                        pointerSuffix = "";

                    HardCodedSolutions.ConvertIteratorDeclarationType(ref typeName, ref generics, assignedValue);

                    // Clearing declaredGenerics keeps stale type arguments out of the symbol table
                    // entry when the adjusted type has none.
                    if (generics.Length == 0)
                        declaredGenerics = "";

                    // The "; " separator opens the second and later separate statements.
                    line = line + (index == 0 ? "" : "; ");

                    if (modifiers.Length > 0)
                        line = line + modifiers + " ";

                    // The else belongs to the inner if. So const declarations without a pointer
                    // suffix, or any when UseSmartPointers is set, get constexpr for non-String,
                    // non-generic, non-array types and const otherwise. Pointer-typed const
                    // declarations without smart pointers get nothing here and are given "* const"
                    // after the type. "final int n = 3;" becomes "constexpr int n = 3;".
                    if (isConst)
                    {
                        if (pointerSuffix.Length == 0 || Options.CPlusOptions.UseSmartPointers)
                            if (TypeLookup.GetPrimitiveType(typeName) != PrimitiveType.String && generics.Length == 0 && arrayBrackets.Length == 0)
                                line = line + "constexpr ";
                            else
                                line = line + "const ";
                    }
                    else if (names.Count == 1 && typeName == "std::vector")
                        if (StringExtensions.StartsWithOrdinal(initializers[index], "Collections.unmodifiableList(") || StringExtensions.StartsWithOrdinal(initializers[index], "java.util.Collections.unmodifiableList("))
                        {
                            int openParenIndex = initializers[index].IndexOf('(');
                            if (BracketHelper.FindClosingBracket(initializers[index], openParenIndex) == initializers[index].Length - 1)
                            {
                                initializers[index] = BracketHelper.GetBracketContents(initializers[index], openParenIndex);
                                line = line + "const ";
                            }
                        }

                    // The type text is auto, a vector type from ArrayTypeName, a pointer base from
                    // ConvertArrayToPointer, a shared_ptr, or the plain type. Dots are turned into
                    // "::", so "java.util.List" is written "java::util::List".
                    if (useAuto)
                        line = line + "auto";
                    else if (brackets.Length > 0)
                    {
                        if (Options.CPlusOptions.UseVectorsForArrays)
                            line = line + JavaConversion.ArrayTypeName(typeName, brackets, generics, pointerSuffix);
                        else
                        {
                            convertedToPointer = true;
                            string initializer = initializers[index];
                            ConvertArrayToPointer(ref line, brackets, typeName, generics, ref initializer, ref pointerSuffix, false);
                            initializers[index] = initializer;
                        }
                    }
                    else if (Options.CPlusOptions.UseSharedPtrFor(pointerSuffix))
                    {
                        line = line + "std::shared_ptr<" + typeName.Replace(".", "::") + generics + ">";
                        usesSharedPtr = true;
                    }
                    else
                        line = line + typeName.Replace(".", "::") + generics;
                }

                // An array not turned into a pointer (vector form or auto) gets a star before its
                // name. Converted arrays fall through to the branches below, where pointerSuffix
                // already holds the stars set by ConvertArrayToPointer.
                if (brackets.Length > 0 && !convertedToPointer)
                    line = line + JavaConversion.PointerSpacing("*") + names[index];
                else if (isConst && (pointerSuffix.Length > 0))
                {
                    if (usesSharedPtr)
                        line = line + " " + names[index];
                    else
                        line = line + " " + pointerSuffix + " " + Keywords.Const + " " + names[index];
                }
                else if (usesSharedPtr)
                    line = line + " " + names[index];
                else
                {
                    string adjustedInitializer;
                    // When IsCopyInitialization accepts the declarator, the name is written with "&". Its
                    // adjusted initializer replaces the current one only if non-empty.
                    if (JavaConversion.IsCopyInitialization(names[index], typeName, generics, arrayBrackets, initializers[index], out adjustedInitializer, lines, lineIndex))
                    {
                        if (adjustedInitializer.Length > 0)
                            initializers[index] = adjustedInitializer;
                        line = line + JavaConversion.PointerSpacing("&") + names[index];
                    }
                    else
                        line = line + JavaConversion.PointerSpacing(pointerSuffix) + names[index];
                }

                // A new Object() value is never written, so such a declarator ends up with no
                // initializer.
                if (initializers[index].Length > 0 && initializers[index] != "new Object()" && initializers[index] != "new java.lang.Object()")
                {
                    // For array initializers with no dimension:
                    if (arrayBrackets.Length > 0 && initializers[index].StartsWith('{'))
                    {
                        int openBraceIndex = initializers[index].IndexOf('{');
                        int closeBraceIndex = BracketHelper.FindClosingBracket(initializers[index], openBraceIndex);
                        if (closeBraceIndex > -1)
                        {
                            string initializer = initializers[index];
                            // Rank counts "][" joins, so "[]" gives 1 and "[][]" gives 2.
                            int rank = 1 + StringHelper.SubstringCount(arrayBrackets, "][");
                            LineConversionHelper.ConvertBraceInitializer(ref initializer, typeName, generics, CollectionKind.ArrayType, rank, openBraceIndex, ref closeBraceIndex);
                            initializers[index] = initializer;
                        }
                    }

                    line = line + " = " + initializers[index];
                }

                // Declarators sharing one statement are joined by commas; separate statements
                // already received "; " above.
                if (index < names.Count - 1 && !separateStatements)
                    line = line + ",";

                // Each declarator is registered at the current block depth. For auto it uses the
                // inferred type when TryGetExpressionType found one, otherwise "var".
                ConversionSymbolTable.Instance.AddVariable(names[index], typeName, currentMethod.OpenBlocks.Count, isConst, declaredGenerics, brackets, convertedToPointer, rawType, false, false, false, false, false);
            }

            // Restores the statement terminator only if the original line had one and no branch
            // has already added it.
            if (endsWithSemicolon && !line.EndsWith(';'))
                line = line + ";";
        }
    }

    /// <summary>
    /// declaringField selects between registering the field on the current class (AddField,
    /// AddFieldDeclaration) and only checking its name for conflicts. keepInitializers writes every
    /// value inline, and isTransient comes straight from ParseDeclaration.
    /// </summary>
    public static void ConvertFieldDeclaration(ref string line, string ownerName, bool declaringField, bool keepInitializers, out bool isTransient)
    {
        // volatile is removed once, before parsing, and a note is recorded.
        int volatileIndex = StringHelper.IndexOfWord(line, "volatile ", 0);
        if (volatileIndex > -1)
        {
            line = line.Remove(volatileIndex, "volatile ".Length);
            ConversionNotes.Add(ConversionIssue.NoEquivalentToVolatileVariables);
        }

        // Normalises modifier order so the access-style keywords always come before final and
        // static. The adjacency replacements further down depend on this order.
        line = StringHelper.ReplaceWord(line, Keywords.Final + " " + Keywords.Public, Keywords.Public + " " + Keywords.Final);
        line = StringHelper.ReplaceWord(line, Keywords.Final + " " + Keywords.Protected, Keywords.Protected + " " + Keywords.Final);
        line = StringHelper.ReplaceWord(line, Keywords.Final + " " + Keywords.Private, Keywords.Private + " " + Keywords.Final);
        line = StringHelper.ReplaceWord(line, Keywords.Static + " " + Keywords.Public, Keywords.Public + " " + Keywords.Static);
        line = StringHelper.ReplaceWord(line, Keywords.Static + " " + Keywords.Protected, Keywords.Protected + " " + Keywords.Static);
        line = StringHelper.ReplaceWord(line, Keywords.Static + " " + Keywords.Private, Keywords.Private + " " + Keywords.Static);

        OtherReplacements.AddDefaultAccessSpecifier(ref line, true);

        bool isStatic = StringHelper.IndexOfWord(line, Keywords.Static, 0) > -1;
        bool isFinal = StringHelper.IndexOfWord(line, Keywords.Final, 0) > -1;
        // staticFinalWithValue looks for '=' anywhere in the line, so "public static final int MAX
        // = 10;" counts as a compile-time constant candidate.
        bool staticFinalWithValue = isStatic & isFinal && line.IndexOf('=') > -1;
        // Puts static in front of final so the later replacements of the exact sequence "static
        // final " can match. Without this, constexpr or const would never be substituted.
        if (isStatic & isFinal)
            line = StringHelper.ReplaceWord(line, Keywords.Final + " " + Keywords.Static, Keywords.Static + " " + Keywords.Final);

        string modifiers, typeName, arrayBrackets;
        List<String> names;
        bool hasInitializer;
        List<String> initializers;
        string declaredGenerics, generics;
        bool isConst;
        List<String> declaratorBrackets;
        bool hasDeclaratorBrackets;
        string rawType;
        bool isVar;
        if (ParseDeclaration(line, true, out modifiers, out typeName, out arrayBrackets, out names, out hasInitializer, out initializers, out declaredGenerics, out generics, out isConst, out isTransient, out declaratorBrackets, out hasDeclaratorBrackets, out rawType, out isVar))
        {
            bool endsWithSemicolon = line.EndsWith(';');
            bool separateStatements = hasDeclaratorBrackets && names.Count > 1;
            string pointerSuffix = JavaConversion.PointerSuffix(typeName, false);
            // Read-only fields are final ones that are not static-final-with-value, e.g. "private
            // final int x;" or an instance final with a value.
            bool isReadOnlyField = isFinal && !staticFinalWithValue;

            if (isReadOnlyField && !declaringField && JavaConversion.IsStdGenericType(typeName, 0 < generics.Length))
            {
                isReadOnlyField = false;
                isFinal = false;
                line = StringHelper.ReplaceWord(line, Keywords.Final + " ", "");
                // A space is appended first so a final at the end of modifiers still matches
                // "final ", and TrimEnd removes what is left over.
                modifiers = StringHelper.ReplaceWord(modifiers + " ", Keywords.Final + " ", "").TrimEnd();
                ConversionNotes.Add(ConversionIssue.ReadOnlyCollection);
            }

            // constPointer marks read-only pointer fields, which are written as "Foo * const name"
            // further down.
            bool constPointer = isReadOnlyField && pointerSuffix.Length > 0;
            // isStaticConstant covers static final, non-array, non-generic types accepted by
            // IsPassByValueType; these always get a value inline, either their own or a default.
            bool isStaticConstant = isStatic & isFinal && arrayBrackets.Length == 0 && generics.Length == 0 && JavaConversion.IsPassByValueType(typeName);
            bool convertedToPointer, usesSharedPtr;

            // A single, non-array, non-generic field typed as Object, with a name accepted by
            // IsClassGenericParameter, is replaced outright by a std::mutex declaration. Only the access modifier
            // and static are kept. The method returns early, so no field registration happens.
            if (!declaringField && arrayBrackets.Length == 0 && declaredGenerics.Length == 0 && Options.CPlusOptions.SynchronizedToMutex && TypeLookup.GetPrimitiveType(typeName) == PrimitiveType.Object && names.Count == 1 && JavaConversion.IsClassGenericParameter(names[0]))
            {
                string accessModifier = MethodHelper.GetAccessModifier(line);
                line = StringHelper.GetLeadingWhitespace(line) + (accessModifier.Length > 0 ? accessModifier + " " : "") + (isStatic ? Keywords.Static + " " : "") + "std::mutex " + names[0] + ";";
                return;
            }

            line = StringHelper.GetLeadingWhitespace(line);
            convertedToPointer = false;
            usesSharedPtr = false;

            for (int index = 0; index < names.Count; index++)
            {
                // Reset for each declarator because a failed constexpr check below clears
                // isConstant for the current declarator only.
                bool isConstant = staticFinalWithValue;
                string brackets;
                if (hasDeclaratorBrackets)
                    brackets = declaratorBrackets[index];
                else
                    brackets = arrayBrackets;

                if (initializers[index].Length > 0 && initializers[index] == "nullptr" && TypeLookup.GetPrimitiveType(rawType) != PrimitiveType.String)
                    if (StringExtensions.StartsWithOrdinal(typeName, "std::") || (arrayBrackets.Length > 0 && Options.CPlusOptions.UseVectorsForArrays))
                        initializers[index] = "";

                bool isConstexpr = false;
                if (index == 0 | separateStatements)
                {
                    // A separate statement starts from the declared type again, not from the stars
                    // and pointer conversion of an earlier array declarator or the shared pointer
                    // of an earlier plain one.
                    if (index > 0)
                    {
                        usesSharedPtr = false;
                        pointerSuffix = JavaConversion.PointerSuffix(typeName, false);
                        convertedToPointer = false;
                    }

                    // Unlike locals, fields adjust iterator types only from their own initializer;
                    // later lines are never searched.
                    if (initializers[index].Length > 0)
                    {
                        HardCodedSolutions.ConvertIteratorDeclarationType(ref typeName, ref generics, initializers[index]);
                        if (generics.Length == 0)
                            declaredGenerics = "";
                    }

                    line = line + (index == 0 ? "" : "; ");

                    if (modifiers.Length > 0)
                    {
                        // Later separate statements repeat the modifiers without the public and
                        // private tokens.
                        if (separateStatements && index > 0)
                        {
                            string repeatedModifiers = modifiers;
                            repeatedModifiers = repeatedModifiers.Replace(Keywords.Public, "");
                            repeatedModifiers = repeatedModifiers.Replace(Keywords.Private, "");
                            StringHelper.NormalizeSpaces(ref repeatedModifiers);
                            if (repeatedModifiers.Length > 0)
                                line = line + repeatedModifiers + " ";
                        }
                        else
                            line = line + modifiers + " ";
                    }

                    // Turns the "static final " sequence into "static constexpr " for non-String,
                    // non-generic, non-array types and into "static const " otherwise. "public
                    // static final int MAX = 10;" becomes "public static constexpr int MAX = 10;".
                    if (isConstant)
                    {
                        if (TypeLookup.GetPrimitiveType(typeName) != PrimitiveType.String && generics.Length == 0 && arrayBrackets.Length == 0)
                        {
                            line = StringHelper.ReplaceWord(line, Keywords.Static + " " + Keywords.Final + " ", Keywords.Static + " constexpr ");
                            isConstexpr = true;
                        }
                        else
                        {
                            line = StringHelper.ReplaceWord(line, Keywords.Static + " " + Keywords.Final + " ", Keywords.Static + " const ");
                            isStatic = true;
                        }
                    }

                    if (brackets.Length > 0)
                    {
                        if (Options.CPlusOptions.UseVectorsForArrays)
                        {
                            // In vector form any final left in the modifiers becomes const.
                            line = StringHelper.ReplaceWord(line, Keywords.Final, Keywords.Const);
                            line = line + JavaConversion.ArrayTypeName(typeName, brackets, generics, pointerSuffix);
                        }
                        else
                        {
                            convertedToPointer = true;
                            string initializer = initializers[index];
                            ConvertArrayToPointer(ref line, brackets, typeName, generics, ref initializer, ref pointerSuffix, true);
                            initializers[index] = initializer;
                        }
                    }
                    else
                    {
                        // Same unmodifiableList unwrapping as for locals, but the const is skipped
                        // when the field is already a static constant, to avoid writing it twice.
                        if (names.Count == 1 && typeName == "std::vector")
                            if (StringExtensions.StartsWithOrdinal(initializers[index], "Collections.unmodifiableList(") || StringExtensions.StartsWithOrdinal(initializers[index], "java.util.Collections.unmodifiableList("))
                            {
                                int openParenIndex = initializers[index].IndexOf('(');
                                if (BracketHelper.FindClosingBracket(initializers[index], openParenIndex) == initializers[index].Length - 1)
                                {
                                    initializers[index] = BracketHelper.GetBracketContents(initializers[index], openParenIndex);
                                    if (!isConstant)
                                        line = line + "const ";
                                }
                            }

                        if (Options.CPlusOptions.UseSharedPtrFor(pointerSuffix))
                        {
                            line = line + "std::shared_ptr<" + typeName.Replace(".", "::") + generics + ">";
                            usesSharedPtr = true;
                        }
                        else
                            line = line + typeName.Replace(".", "::") + generics;
                    }

                    if (isConstant)
                    {
                        // Constexpr is downgraded to const when brackets are present or IsConstantExpression
                        // rejects the initializer. isConstant is then cleared, so later branches
                        // treat the declarator as non-constant.
                        if (brackets.Length > 0 || !ExpressionHelper.IsConstantExpression(initializers[index]))
                        {
                            line = StringHelper.ReplaceWord(line, Keywords.Static + " constexpr", Keywords.Static + " const");
                            isConstant = false;
                            isConstexpr = false;
                        }
                    }
                }

                // Unconverted arrays get a star before the name; shared pointers turn final into
                // const and are written with a plain space before the name.
                if (brackets.Length > 0 && !convertedToPointer)
                    line = line + JavaConversion.PointerSpacing("*") + names[index];
                else if (usesSharedPtr)
                {
                    line = StringHelper.ReplaceWord(line, Keywords.Final, Keywords.Const);
                    line = line + " " + names[index];
                }
                else
                {
                    string adjustedInitializer;
                    // Fields pass no lines and index -1, so IsCopyInitialization cannot look at
                    // the code that follows.
                    if (JavaConversion.IsCopyInitialization(names[index], typeName, generics, arrayBrackets, initializers[index], out adjustedInitializer, null, -1))
                    {
                        if (adjustedInitializer.Length > 0)
                            initializers[index] = adjustedInitializer;
                        line = line + JavaConversion.PointerSpacing("&") + names[index];
                    }
                    else if (constPointer)
                    {
                        // The " final" modifier is removed first because the constness is carried
                        // by "* const" right before the name instead.
                        line = StringHelper.ReplaceWord(line, " " + Keywords.Final, "");
                        line = line + JavaConversion.PointerSpacing(pointerSuffix) + Keywords.Const + " " + names[index];
                    }
                    else
                    {
                        // Any remaining final becomes const in front of the type.
                        line = StringHelper.ReplaceWord(line, Keywords.Final, Keywords.Const);
                        line = line + JavaConversion.PointerSpacing(pointerSuffix) + names[index];
                    }
                }

                if (initializers[index].Length == 0)
                {
                    // With no initializer, static constants and plain instance fields get the
                    // default from GetDefaultValue inline. This applies only to non-pointer, non-array types
                    // accepted by IsSimpleValueType, and ';' is added after the last declarator only.
                    if (isStaticConstant || !isStatic && !isFinal)
                    {
                        if (pointerSuffix.Length == 0 && brackets.Length == 0 && JavaConversion.IsSimpleValueType(typeName))
                        {
                            string defaultValue = JavaConversion.GetDefaultValue(typeName, generics, false);
                            if (defaultValue.Length > 0)
                            {
                                line = line + " = " + defaultValue;
                                if (index == names.Count - 1)
                                    line = line + ";";
                            }
                        }
                    }
                    else if (isStatic)
                    {
                        if (!declaringField)
                        {
                            string defaultValue = JavaConversion.GetDefaultValue(typeName, generics, false);
                            if (defaultValue.Length > 0 && pointerSuffix.Length == 0 && brackets.Length == 0 && JavaConversion.IsSimpleValueType(typeName))
                                line = line.TrimEnd(';') + " = " + defaultValue + ";";
                            // With no initializer, a static field emitted outside the field
                            // declaration becomes "static inline". A default is added only for
                            // non-pointer, non-array types accepted by IsSimpleValueType.
                            line = StringHelper.ReplaceWord(line, "static", "static inline");
                        }
                    }
                    else if (declaringField && !isFinal && pointerSuffix.Length == 0 && brackets.Length == 0)
                    {
                        string defaultValue = JavaConversion.GetDefaultValue(typeName, generics, false);
                        if (defaultValue.Length > 0)
                        {
                            MiscellaneousStatements currentClass = ConversionSymbolTable.Instance.CurrentDataType;
                            if (currentClass != null)
                                currentClass.AddFieldDeclaration(names[index], names[index] + " = " + defaultValue + ";", isReadOnlyField, rawType, declaredGenerics, arrayBrackets);
                        }
                    }
                }
                else if (keepInitializers || StringExtensions.EndsWithOrdinal(initializers[index], "->"))
                    line = line + " = " + initializers[index];
                else
                {
                    // An Object created only for its identity is written as a null pointer.
                    initializers[index] = initializers[index].Replace("new Object()", Keywords.NullPointer);
                    initializers[index] = initializers[index].Replace("new java.lang.Object()", Keywords.NullPointer);

                    // Inline values are written for constexpr, static constants, plain instance
                    // fields, and static constant pass-by-value non-arrays. Other cases are either
                    // deferred to the class or turned into static inline definitions.
                    if (isConstexpr)
                        line = line + " = " + initializers[index];
                    else if (isStaticConstant || !isStatic && !isConstant)
                        line = line + " = " + initializers[index];
                    else if ((isConstant && arrayBrackets.Length == 0) & isStatic && JavaConversion.IsPassByValueType(typeName))
                        line = line + " = " + initializers[index];
                    else if (ownerName.Length > 0 && !isStatic && !isConstant)
                    {
                        // For instance fields of a named owner, the initializer is left off this
                        // line. While the field is being declared, it is recorded on the current
                        // class through AddFieldDeclaration instead.
                        if (index == names.Count - 1)
                            line = line + ";";
                        if (declaringField)
                        {
                            MiscellaneousStatements currentClass = ConversionSymbolTable.Instance.CurrentDataType;
                            if (currentClass != null)
                                currentClass.AddFieldDeclaration(names[index], names[index] + " = " + initializers[index] + ";", isReadOnlyField, rawType, declaredGenerics, arrayBrackets);
                        }
                    }
                    else if (!declaringField)
                    {
                        line = line.TrimEnd(';');
                        line = StringHelper.ReplaceWord(line, "static", "static inline");
                        line = line + " = " + initializers[index];
                    }
                }

                if (index < names.Count - 1 && !separateStatements)
                    line = line + ",";

                // A static final field without a value on its line and no '=' written loses the
                // const keyword, so no const is emitted without an initializer.
                if (isStatic & isFinal && !staticFinalWithValue && line.IndexOf('=') == -1)
                    line = StringHelper.ReplaceWord(line, Keywords.Const + " ", "");

                if (declaringField)
                {
                    // hasAccessModifier is true only when private appears as a word in the rebuilt
                    // line.
                    bool hasAccessModifier = StringHelper.IndexOfWord(line, Keywords.Private + " ", 0) > -1;
                    ConversionSymbolTable.Instance.AddField(names[index], hasAccessModifier, ownerName, typeName, isConstexpr, isStatic, isReadOnlyField, declaredGenerics, brackets, convertedToPointer, rawType);
                    // Static fields are also recorded on the current class through
                    // AddImplementedSpecifier, together with whether they are arrays, since their
                    // storage is handled separately from the class body.
                    if (isStatic)
                    {
                        MiscellaneousStatements currentClass = ConversionSymbolTable.Instance.CurrentDataType;
                        if (currentClass != null)
                            currentClass.AddImplementedSpecifier(names[index], (brackets.Length > 0), CodeOrigin.UserCode, hasAccessModifier);
                    }
                }
                else
                {
                    // When the field is not being declared, only a name already known as a field
                    // alias with a conflict kind other than None is reported.
                    string knownType;
                    NameConflictKind knownKind;
                    if (ConversionSymbolTable.Instance.TryGetFieldAlias(names[index], out knownType, out knownKind) && knownKind != NameConflictKind.None)
                        ConversionSymbolTable.Instance.ReportNameConflict(names[index], knownKind);
                }
            }

            // Restores the terminator only if the original line had one and no branch already
            // added it.
            if (endsWithSemicolon && !line.EndsWith(';'))
                line = line + ";";
        }
    }

    /// <summary>
    /// pointerSuffix gets rank stars, or rank plus one when IsValueType does not treat typeName as a
    /// pointer type. A brace initializer is prefixed with "new type generics brackets ". Only the
    /// type text is appended to line; callers add the name.
    /// </summary>
    private static void ConvertArrayToPointer(ref string line, string brackets, string typeName, string generics, ref string initializer, ref string pointerSuffix, bool isField)
    {
        bool isPointerType = JavaToCPlusTypes.IsValueType(typeName);
        // Rank is the number of square-bracket groups: "[][]" gives 2, so pointerSuffix is "**"
        // when IsValueType returns true and "***" otherwise.
        int rank = BracketHelper.BracketGroupCount(brackets, BracketType.Square);
        if (isPointerType)
            pointerSuffix = StringHelper.Repeat(rank, "*");
        else
            pointerSuffix = StringHelper.Repeat(rank + 1, "*");

        // A brace initializer becomes an allocation, e.g. typeName "int", brackets "[]" and "{1,
        // 2}" give "new int[] {1, 2}"; other initializers are left unchanged.
        if (initializer.Length > 0 && initializer.StartsWith('{'))
            initializer = "new " + typeName + generics + brackets + " " + initializer;

        line = line + typeName.Replace(".", "::") + generics;

        // The array note is recorded only for locals, and only when NoArrayPointerNotes is not set.
        if (!isField && !Options.CPlusOptions.NoArrayPointerNotes)
            ConversionNotes.Add(ConversionIssue.ArrayConvertedToPointer);
    }

    // The name AnonymousInnerClassConverter uses for ConvertFieldDeclaration.
    public static void ConvertField(ref string line, string ownerName, bool declaringField, bool keepInitializers, out bool isTransient) => ConvertFieldDeclaration(ref line, ownerName, declaringField, keepInitializers, out isTransient);
}
