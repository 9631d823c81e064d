/*
 * Converts Java method headers and parameter lists into C++ text, rewriting the header string in
 * place. ConvertMethodHeader drops strictfp, synchronized and the throws clause, lifts generic
 * type parameters into a template declaration, and rebuilds the header with a C++ return type. It
 * hands the parenthesised text to ConvertParameterList, which calls ParseParameter for each
 * top-level comma piece and may add wildcard-derived names to that same template declaration.
 * ConvertParameterList also fills parameterTypes. ConvertMethodHeader then uses that list to look
 * for a matching method in known base types and, on a match, appends override. Both methods read
 * shared state: Options, Notes, ClassScope.Current, SymbolTable.Current and
 * AppCore.CancelRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JavaToCPlusLogic;
using System.Runtime.InteropServices;


internal static class MethodSignatureConverter
{
    /// <summary>
    /// Splits one Java parameter declaration into its parts and rewrites declaration in place, with
    /// annotations and final removed and the text trimmed. The varargs path always returns true.
    /// The other path returns false only when no identifier follows the type.
    /// </summary>
    public static bool ParseParameter(
        ref string declaration,
        out string name,
        out string type,
        out string arraySuffix,
        out string typeArguments,
        out string convertedTypeArguments,
        out string rawType,
        out bool isVarargs,
        out bool isFinal
    )
    {
        // Only these four outputs start with defaults, because the varargs branch sets
        // typeArguments and convertedTypeArguments only when it finds a closed '<...>' group.
        convertedTypeArguments = "";
        isVarargs = false;
        isFinal = false;
        typeArguments = "";
        string annotations;
        bool hasAnnotations;
        bool annotationFlag;
        // Annotations are removed before the final test, so "@A final int x" still yields isFinal.
        // The annotation outputs are not used here.
        SignatureHelper.StripAnnotations(ref declaration, out annotations, out hasAnnotations, out annotationFlag);
        if (StringSearch.IndexOfWord(declaration, Keywords.Final, 0, true) > -1)
        {
            isFinal = true;
            // Removing final leaves only the type and the name, which both parsing paths below
            // expect.
            declaration = StringSearch.ReplaceWord(declaration, Keywords.Final, "", false, true);
        }
        declaration = declaration.Trim();
        // Varargs case, e.g. "String... args": typePart is "String", name is "args" and
        // arraySuffix is "[]". The extra "[]" stands for the ellipsis itself.
        if (declaration.Contains("..."))
        {
            int ellipsisIndex = TextSearch.IndexOf(declaration, "...");
            string typePart = declaration.Substring(0, ellipsisIndex).Trim();
            name = declaration.Substring(ellipsisIndex + "...".Length).Trim();
            isVarargs = true;
            string typeWithoutArrays = "";
            if (typePart.EndsWith(']'))
            {
                // For "int[]... a", the bracket group found by Brackets.FindOpening from the last
                // ']' is kept. arraySuffix becomes "[]" plus that group, and typeWithoutArrays
                // becomes "int".
                int arrayStart = Brackets.FindOpening(typePart, typePart.Length - 1);
                string arrays = typePart.Substring(arrayStart);
                typeWithoutArrays = typePart.Substring(0, arrayStart).TrimEnd();
                arraySuffix = "[]" + arrays;
            }
            else
            {
                arraySuffix = "[]";
                typeWithoutArrays = typePart;
            }
            int angleIndex = typePart.IndexOf('<');
            if (angleIndex > -1)
            {
                // For a generic element type such as "List<String>...", rawType is "List".
                // typeArguments keeps its angle brackets, giving "<String>".
                rawType = typePart.Substring(0, angleIndex).TrimEnd();
                int closingIndex = Brackets.FindClosingAngle(typePart, angleIndex);
                if (closingIndex > -1)
                {
                    typeArguments = typePart.Substring(angleIndex, 1 + closingIndex - angleIndex);
                    convertedTypeArguments = SignatureHelper.ConvertTypeArguments(typeArguments);
                }
            }
            else
            {
                rawType = typeWithoutArrays;
            }
            // type is the C++ name of rawType, while rawType stays in Java form for signature
            // building.
            type = TypeNames.ToCpp(rawType);
            return true;
        }
        // SplitDeclaration supplies the type parts. Its remainder should begin with the parameter
        // name.
        TypeNames.SplitDeclaration(declaration, out rawType, out type, out typeArguments, out convertedTypeArguments, out arraySuffix, out string remainder);
        remainder = remainder.Trim();
        name = Identifiers.ReadIdentifier(remainder, 0);
        if (name.Length == 0)
        {
            return false;
        }
        // afterName holds whatever follows the name. It catches C-style brackets such as "int
        // a[]", which replace any arraySuffix set by SplitDeclaration.
        string afterName = remainder.Trim().Substring(name.Length);
        if (StringSearch.NextNonSpaceIs(afterName, 0, '[', true))
        {
            afterName = afterName.TrimStart();
            // Only the text up to the bracket that Brackets.FindClosing pairs with the first '['
            // becomes arraySuffix. If no match is found, the suffix from SplitDeclaration stays.
            int closingIndex = Brackets.FindClosing(afterName, 0);
            if (closingIndex > -1)
            {
                arraySuffix = afterName.Substring(0, closingIndex + 1);
            }
        }
        return true;
    }

    /// <summary>
    /// Rewrites line from a Java method, constructor or finalizer header into a C++ header.
    /// returnType stays null unless a non-void, non-constructor header with '(' is rebuilt.
    /// Template declarations go to templateLines, not into line. A cancellation during the
    /// type-parameter search returns early and leaves line partly rewritten.
    /// </summary>
    public static void ConvertMethodHeader(
        ref string line,
        List<string> classTypeParameters,
        int position,
        string className,
        bool isAbstract,
        bool isDeclarationOnly,
        StringBuilder templateLines,
        bool registerParameters,
        out string templateDeclaration,
        bool isOverride,
        out bool isSynchronized,
        out int parameterCount,
        bool isConstructor,
        out ReturnTypeInfo returnType,
        IReadOnlyList<string> baseTypes,
        FileConversion conversion,
        bool isFinalizer
    )
    {
        parameterCount = 0;
        returnType = null;
        string exceptionSpec = "";
        // strictfp has no C++ form, so it is dropped and a note is recorded. Constructors skip
        // this check.
        if (!isConstructor && StringSearch.IndexOfWord(line, "strictfp ", 0, true) > -1)
        {
            line = StringSearch.ReplaceWord(line, "strictfp ", "", false, true);
            Notes.Add(NoteKind.Strictfp);
        }
        // The keyword is detected as a whole word but removed together with its trailing space.
        // The caller receives the flag through isSynchronized.
        if (!isConstructor && StringSearch.IndexOfWord(line, "synchronized", 0, true) > -1)
        {
            line = StringSearch.ReplaceWord(line, "synchronized ", "", false, true);
            isSynchronized = true;
        }
        else
        {
            isSynchronized = false;
        }
        // For example, "void f() throws IOException;" gives exceptionSpec " " + Throw keyword +
        // "(IOException)" and line "void f();". The semicolon is taken off first so it does not
        // enter the exception list, then put back.
        int throwsIndex = StringSearch.IndexOfCode(line, Keywords.Throws, 0, true);
        if (throwsIndex > -1)
        {
            bool endsWithSemicolon = line.EndsWith(';');
            if (endsWithSemicolon)
            {
                line = line.TrimEnd(';');
            }
            string exceptions = line.Substring(throwsIndex + Keywords.Throws.Length).Trim();
            exceptionSpec = " " + Keywords.Throw + "(" + exceptions + ")";
            line = line.Substring(0, throwsIndex).TrimEnd();
            if (endsWithSemicolon)
            {
                line = line + ";";
            }
        }
        // Only whether exceptionSpec is empty matters below, for noexcept(false). Clearing it
        // keeps that suffix off declarations and abstract methods.
        if (isDeclarationOnly | isAbstract)
        {
            exceptionSpec = "";
        }
        // ConvertParameterList fills this list. The base-type matching at the end of this method
        // reads it.
        List<string> parameterTypes = new List<string>();
        int parenIndex = StringSearch.IndexOfCode(line, '(', 0);
        int angleIndex = line.IndexOf('<');
        // Java writes method type parameters before the return type, as in "public <T> T get(".
        // When only modifiers precede '<', the group is moved in front of '(' so the line becomes
        // "public T get<T>(", and the extraction below can handle it.
        if (angleIndex > -1 && angleIndex < parenIndex)
        {
            int closingIndex = Brackets.FindClosingAngle(line, angleIndex);
            if (closingIndex > -1 && Modifiers.AreAllModifiers(line.Substring(0, angleIndex).Trim()))
            {
                // When nothing separates the group from what precedes it, e.g. "<T> T get(" at
                // column 0, the space after '>' is dropped first. parenIndex is then shifted down
                // by one so the insertion lands right before '('.
                if (line[closingIndex + 1] == ' ' && ((angleIndex > 0 && line[angleIndex - 1] != ' ') || angleIndex <= 0))
                {
                    line = line.Remove(closingIndex + 1, 1);
                    parenIndex--;
                }
                string movedTypeParameters = line.Substring(angleIndex, 1 + closingIndex - angleIndex);
                // The insertion comes before the removal because '(' lies after the group.
                // Inserting there leaves angleIndex valid for the Remove call.
                line = line.Insert(parenIndex, movedTypeParameters);
                line = line.Remove(angleIndex, movedTypeParameters.Length);
                if (line[angleIndex] == ' ')
                {
                    line = line.Remove(angleIndex, 1);
                }
                if (angleIndex > 0 && line[angleIndex - 1] != ' ')
                {
                    line = line.Insert(angleIndex, " ");
                }
                StringSearch.CollapseSpaces(ref line);
                // The moved group now sits before '(', so the old parenIndex no longer applies and
                // is found again.
                parenIndex = line.IndexOf('(');
            }
        }
        templateDeclaration = "";
        int typeParameterIndex;
        if (parenIndex == -1)
        {
            // The search starts at the last '<' before '(' or, when there is no '(', the last '<'
            // on the line.
            typeParameterIndex = StringSearch.LastIndexOfCode(line, '<', -1);
        }
        else
        {
            typeParameterIndex = StringSearch.LastIndexOfCode(line, '<', parenIndex);
        }
        if (typeParameterIndex > 0)
        {
            // While that '<' lies inside another angle pair, the loop steps back to an earlier
            // '<', ending at the outermost group. Starting from index 0 skips the loop.
            while (Brackets.IsInside(line, typeParameterIndex, BracketKind.Angle))
            {
                if (AppCore.CancelRequested)
                {
                    return;
                }
                int previousIndex = StringSearch.LastIndexOfCode(line, '<', typeParameterIndex - 1);
                if (previousIndex <= -1)
                {
                    break;
                }
                typeParameterIndex = previousIndex;
            }
        }
        if (typeParameterIndex > -1)
        {
            int closingIndex = Brackets.FindClosingAngle(line, typeParameterIndex);
            if (closingIndex > -1)
            {
                // The group counts as the method's type parameters only if its '>' sits directly
                // or one character before '(', or ends a line that has no '('. For example, "T
                // get<T>(" gives "<T>", line "T get(", and a template declaration built with the
                // class type parameters and position.
                if ((parenIndex == -1 && closingIndex == line.Length - 1) || (parenIndex > -1 && (closingIndex == parenIndex - 1 || closingIndex == parenIndex - 2)))
                {
                    string typeParameters = line.Substring(typeParameterIndex, 1 + closingIndex - typeParameterIndex);
                    if (closingIndex != line.Length - 1)
                    {
                        line = line.Substring(0, typeParameterIndex) + line.Substring(closingIndex + 1);
                    }
                    else
                    {
                        line = line.Substring(0, typeParameterIndex);
                    }
                    templateDeclaration = SignatureHelper.ToTemplateDeclaration(typeParameters, classTypeParameters, position);
                }
                else if (closingIndex + 1 < line.Length && line[closingIndex + 1] != ' ' && line[closingIndex + 1] != '.')
                {
                    line = line.Insert(closingIndex + 1, " ");
                }
            }
        }
        // The same spacing rule is applied to the first angle group on the line, e.g.
        // "Map<K,V>name" becomes "Map<K,V> name".
        if (line.IndexOf('<') > 0)
        {
            int firstAngle = line.IndexOf('<');
            int firstClosing = Brackets.FindClosingAngle(line, firstAngle);
            if (firstClosing > -1 && firstClosing + 1 < line.Length && line[firstClosing + 1] != ' ' && line[firstClosing + 1] != '.')
            {
                line = line.Insert(firstClosing + 1, " ");
            }
        }
        if (Options.CPlusOptions.FinalizeToDestructor)
        {
            // With the option on, a finalizer header is replaced whole by "public [virtual
            // ]~Name()", where virtual is left out if final was present. The early return skips
            // parameters, templates and override handling.
            if (isFinalizer)
            {
                bool isFinal = StringSearch.IndexOfWord(line, Keywords.Final, 0, true) > -1;
                if (className.Length > 0)
                {
                    line = StringSearch.GetIndentation(line) + Keywords.Public + " " + ((!isFinal) ? (Keywords.Virtual + " ") : "") + "~" + className + "()";
                    return;
                }
                Notes.Add(NoteKind.DestructorOutsideOfClass);
                line = StringSearch.GetIndentation(line) + Keywords.Public + " " + ((!isFinal) ? (Keywords.Virtual + " ") : "") + "~ " + ClassContext.CurrentClassName + "()";
                return;
            }
        }
        if (!isDeclarationOnly)
        {
            bool addVoid;
            // addVoid is true only when GetReturnType finds nothing, except for a constructor
            // whose line names its class.
            if (Modifiers.GetReturnType(line).Length == 0)
            {
                if (isConstructor && StringSearch.IndexOfWord(line, className, 0, true) > -1)
                {
                    addVoid = false;
                }
                else
                {
                    addVoid = true;
                }
            }
            else
            {
                addVoid = false;
            }
            SignatureHelper.AddVoidReturnType(ref line, addVoid);
        }
        // The indentation is captured after any void insertion. It is reused for every rebuilt
        // header below.
        string indent = StringSearch.GetIndentation(line);
        if (isAbstract)
        {
            // abstract has no C++ keyword. The pure specifier " = 0" is appended further down
            // instead.
            line = StringSearch.ReplaceWord(line, Keywords.Abstract + " ", "", false, true);
        }
        if (isConstructor && className.Length == 0)
        {
            Notes.Add(NoteKind.ConstructorOutsideOfClass);
        }
        string returnBaseType = "";
        string returnTypeArguments = "";
        string returnArrays = "";
        string methodName = "";
        // Without a '(' the header is not rebuilt. Only the final and override handling below
        // still applies.
        int openParen = StringSearch.IndexOfCode(line, '(', 0);
        if (openParen > -1)
        {
            string beforeParen = line.Substring(0, openParen).Trim();
            // For example, "public static int[] sum" gives methodName "sum", javaReturnType
            // "int[]" and modifiers "public static". For constructors, everything before the name
            // counts as modifiers.
            methodName = Identifiers.ReadLastIdentifier(beforeParen, -1);
            string beforeName = beforeParen.Substring(0, beforeParen.Length - methodName.Length).Trim();
            string modifiers;
            string javaReturnType;
            if (isConstructor)
            {
                javaReturnType = "";
                modifiers = beforeName.Substring(0, beforeName.Length).Trim();
            }
            else
            {
                javaReturnType = TypeText.GetTrailingType(beforeName);
                modifiers = beforeName.Substring(0, beforeName.Length - javaReturnType.Length).Trim();
                SignatureHelper.ConvertTypeArgumentsInPlace(ref javaReturnType);
            }
            if (modifiers.Length == 0 && !isDeclarationOnly)
            {
                // Members without modifiers default to public, except in declaration-only headers.
                modifiers = Keywords.Public;
            }
            string parameterText = Brackets.GetParenthesizedContents(line, openParen);
            string convertedParameters = "";
            if (parameterText.Length > 0)
            {
                // This call can add wildcard template parameters to templateDeclaration. That is
                // why the template lines are emitted only after it.
                convertedParameters = ConvertParameterList(parameterText, out parameterCount, isAbstract, isDeclarationOnly, className, ref templateDeclaration, registerParameters, false, -1, isConstructor, parameterTypes);
            }
            if (Templates.IsTemplate(templateDeclaration))
            {
                conversion.MarkTemplatesUsed();
            }
            if (isConstructor)
            {
                if (templateDeclaration.Length > 0)
                {
                    templateLines.Append("\r\n" + indent + templateDeclaration);
                }
                line = indent + ((modifiers.Length > 0) ? (modifiers + " ") : "") + methodName + "(" + convertedParameters + ")";
            }
            else if (javaReturnType == Keywords.Void)
            {
                if (templateDeclaration.Length > 0)
                {
                    templateLines.Append("\r\n" + indent + templateDeclaration);
                }
                line = indent + ((modifiers.Length > 0) ? (modifiers + " ") : "") + Keywords.Void + " " + methodName + "(" + convertedParameters + ")";
                if (isAbstract)
                {
                    // C++ does not allow member function templates to be virtual, so virtual is
                    // added only to non-template abstract methods that lack it. Then " = 0" marks
                    // them pure.
                    if (templateDeclaration.Length == 0 && StringSearch.IndexOfWord(line, Keywords.Virtual, 0, true) == -1)
                    {
                        line = indent + Keywords.Virtual + " " + line.Trim();
                    }
                    line += " = 0";
                }
            }
            else
            {
                // For example, "String[]" splits into base "String" and arrays "[]". An array
                // return becomes the mapped array type plus a formatted "*". Any other type is
                // either wrapped in std::shared_ptr or given its pointer symbol, and Java '.'
                // qualifiers become "::".
                TypeParser.Split(javaReturnType, out returnBaseType, out returnTypeArguments, out returnArrays);
                string cppType = TypeNames.ToCpp(returnBaseType);
                string pointerSymbol = TypeMapping.GetPointerSymbol(cppType, false);
                returnType = new ReturnTypeInfo(cppType, returnTypeArguments, returnArrays);
                string cppReturnType;
                if (returnArrays.Length > 0)
                {
                    cppReturnType = TypeMapping.GetArrayType(cppType, returnArrays, returnTypeArguments, pointerSymbol) + TypeMapping.FormatSymbol("*");
                }
                else
                {
                    string fullType = cppType + returnTypeArguments;
                    cppReturnType = ((!Options.CPlusOptions.UseSharedPtrFor(pointerSymbol)) ? (fullType.Replace(".", "::") + TypeMapping.FormatSymbol(pointerSymbol)) : ("std::shared_ptr<" + fullType.Replace(".", "::") + "> "));
                }
                if (templateDeclaration.Length > 0)
                {
                    templateLines.Append("\r\n" + indent + templateDeclaration);
                }
                // A return type containing ">::" names a member of a template instantiation. C++
                // needs typename in front of such a dependent name.
                if (cppReturnType.Contains(">::"))
                {
                    line = indent + ((modifiers.Length > 0) ? (modifiers + " ") : "") + "typename " + cppReturnType + methodName + "(" + convertedParameters + ")";
                }
                else
                {
                    line = indent + ((modifiers.Length > 0) ? (modifiers + " ") : "") + cppReturnType + methodName + "(" + convertedParameters + ")";
                }
                if (isAbstract)
                {
                    if (templateDeclaration.Length == 0 && StringSearch.IndexOfWord(line, Keywords.Virtual, 0, true) == -1)
                    {
                        line = indent + Keywords.Virtual + " " + line.Trim();
                    }
                    line += " = 0";
                }
            }
            // A throws clause maps to noexcept(false) only under the NoExcept setting and only
            // when exceptionSpec survived the clearing above.
            if (exceptionSpec.Length > 0 && Options.JavaToCSharpConversionOptions.ThrowsConversion == LorriVik.ExceptionSpecificationHandling.NoExcept)
            {
                line += " noexcept(false)";
            }
            // Abstract and declaration-only methods end with ';'. Constructors are excluded here.
            if (!isConstructor && (isAbstract | isDeclarationOnly))
            {
                line += ";";
            }
        }
        // A Java final method becomes a C++ trailing final specifier, e.g. "public final void f()"
        // becomes "public void f() final". This also runs on lines without '('.
        if (StringSearch.IndexOfWord(line, Keywords.Final, 0, true) > -1)
        {
            line = StringSearch.ReplaceWord(line, Keywords.Final + " ", "", false, true);
            line = line + " " + Keywords.Final;
        }
        // override is added when the caller asks for it, unless TypeMapping.SkipsOverride applies
        // or the class scope reports it already declared.
        if (isOverride && !TypeMapping.SkipsOverride(line, methodName) && !ClassScope.Current.IsOverrideDeclared(line))
        {
            line = AddOverrideSpecifier(line);
        }
        // Looks for the method in each known base type and stops at the first match. A match adds
        // override when the caller did not request it, so it cannot be added twice.
        if (!isConstructor && baseTypes != null && parameterTypes != null)
        {
            bool overridesBaseMethod = false;
            foreach (string baseType in baseTypes)
            {
                bool isGenericBase;
                string baseTypeArguments;
                string baseTypeArgument;
                string baseTypeName;
                string parameterSignature;
                string returnSignature;
                if (baseType.EndsWith('>'))
                {
                    isGenericBase = true;
                    int baseAngleIndex = baseType.IndexOf('<');
                    baseTypeArguments = baseType.Substring(baseAngleIndex);
                    baseTypeName = baseType.Substring(0, baseAngleIndex).TrimEnd();
                }
                else
                {
                    isGenericBase = false;
                    baseTypeArguments = "";
                    baseTypeName = baseType;
                }
                if (isGenericBase)
                {
                    // For a generic base such as "Comparable<Foo>", the argument text between the
                    // brackets is split and its base type is mapped to C++. This gives
                    // baseTypeArgument "Foo".
                    TypeParser.Split(TypeArguments.StripBrackets(baseTypeArguments), out string argumentType, out string argumentGenerics, out string argumentArrays);
                    baseTypeArgument = TypeNames.ToCpp(argumentType) + argumentGenerics + argumentArrays;
                }
                else
                {
                    baseTypeArgument = "";
                }
                parameterSignature = "";
                // The signature concatenates the raw parameter type strings. A type equal to the
                // base's type argument, or one that the argument ends with as ".Type", is written
                // as "T". So a parameter of type Foo against Comparable<Foo> gives "T".
                foreach (string parameterType in parameterTypes)
                {
                    if (isGenericBase && baseTypeArgument.Length > 0)
                    {
                        if (parameterType == baseTypeArgument || TextSearch.EndsWith(baseTypeArgument, "." + parameterType))
                        {
                            parameterSignature += "T";
                        }
                        else
                        {
                            parameterSignature += parameterType;
                        }
                    }
                    else
                    {
                        parameterSignature += parameterType;
                    }
                }
                // The return signature uses the same form as parameterTypes: base type plus
                // arrays, and "`" when generic. It is "void" when no return base type was split
                // out.
                if (returnBaseType.Length > 0)
                {
                    returnSignature = returnBaseType + returnArrays;
                    if (returnTypeArguments.Length > 0)
                    {
                        returnSignature += "`";
                    }
                }
                else
                {
                    returnSignature = "void";
                }
                if (SymbolTable.Current.IsKnownBaseType(baseTypeName))
                {
                    // The base type's generic argument count is passed along with the name,
                    // parameter count and both signatures to find a matching method.
                    int typeArgumentCount = (baseTypeArguments.Length > 0) ? TypeArguments.Count(baseTypeArguments) : 0;
                    if (SymbolTable.Current.HasMatchingMethod(baseTypeName, typeArgumentCount, methodName, parameterCount, parameterSignature, returnSignature, false))
                    {
                        overridesBaseMethod = true;
                        break;
                    }
                }
            }
            if (overridesBaseMethod && !isOverride)
            {
                line = line + " " + Keywords.Override;
            }
        }
    }

    /// <summary>
    /// Adds the override specifier where C++ takes it: before a pure specifier and the closing ';' of
    /// a declaration, else at the end.
    /// </summary>
    internal static string AddOverrideSpecifier(string line)
    {
        // For "virtual void f() = 0;" the insert point is before " = 0;", giving "virtual void f()
        // override = 0;". For "void f();" it is before ';'. Otherwise it is at the end.
        int specifierIndex = line.EndsWith(" = 0;") ? line.Length - 5 : line.EndsWith(';') ? line.Length - 1 : line.Length;
        return line.Insert(specifierIndex, " " + Keywords.Override);
    }

    /// <summary>
    /// Returns the comma-joined C++ parameter text. parameterCount is the number of top-level comma
    /// pieces, including any that ParseParameter rejects; those are emitted as the stripped,
    /// trimmed text it left. A cancellation during wildcard handling returns an empty string.
    /// </summary>
    public static string ConvertParameterList(
        string parameterList,
        out int parameterCount,
        bool isAbstract,
        bool isDeclarationOnly,
        string className,
        ref string templateDeclaration,
        bool registerParameters,
        bool useScopeLevel,
        int scopeLevel,
        bool isConstructor,
        List<string> parameterTypes
    )
    {
        if (parameterList.Length == 0)
        {
            parameterCount = 0;
            return "";
        }
        string result = "";
        // The counter lives for the whole list, so wildcard names T1, T2 and so on are unique
        // within one call.
        int wildcardCount = 0;
        List<string> parameters = StringSearch.SplitTopLevel(parameterList, ',', false);
        parameterCount = parameters.Count;
        for (int index = 0; index < parameterCount; index++)
        {
            string parameter = parameters[index].Trim();
            if (ParseParameter(ref parameter, out string name, out string type, out string arraySuffix, out string typeArguments, out string convertedTypeArguments, out string rawType, out bool isVarargs, out bool isFinal))
            {
                // Entries look like "int[]" or "List`", and "String... s" gives "String[]".
                // ConvertMethodHeader compares these with base-class method signatures.
                parameterTypes?.Add(rawType + arraySuffix + ((typeArguments.Length > 0) ? "`" : ""));
                if (isVarargs)
                {
                    // Varargs pieces add their own separator, because continue skips the shared
                    // join at the bottom of the loop.
                    if (index > 0)
                    {
                        result += ", ";
                    }
                    // A wrapper element type without type arguments is turned into its primitive.
                    if (Wrappers.IsWrapperType(type) && convertedTypeArguments.Length == 0)
                    {
                        type = Wrappers.ToPrimitive(type);
                    }
                    if (Options.CPlusOptions.VarargsAsVector)
                    {
                        int depth = Brackets.Count(arraySuffix, BracketKind.Square);
                        // Each square bracket level counted in arraySuffix adds one std::vector
                        // layer, and the result is passed by reference. For example, "int... xs"
                        // gives one std::vector<int> named xs. Without this option the parameter
                        // keeps the form "type name[]".
                        result = result + StringSearch.Repeat(depth, "std::vector<") + type + convertedTypeArguments + StringSearch.Repeat(depth, ">") + " &" + name;
                        continue;
                    }
                    result = result + type + convertedTypeArguments + " " + name + arraySuffix;
                    continue;
                }
                bool passByReference = false;
                // isString compares the already converted C++ type, and only for non-array
                // parameters.
                bool isString = type == "std::wstring" && arraySuffix.Length == 0;
                if (convertedTypeArguments.Length > 0)
                {
                    if (convertedTypeArguments.IndexOf('?') > -1)
                    {
                        // In constructors, "? extends " is dropped with a note first, so "<?
                        // extends Foo>" becomes "<Foo>" and leaves no wildcard to replace.
                        if (isConstructor && TextSearch.IndexOf(convertedTypeArguments, "? extends ") > -1)
                        {
                            Notes.Add(NoteKind.WildcardGenericsInConstructorParametersSimplified);
                            convertedTypeArguments = convertedTypeArguments.Replace(" ? extends ", "");
                            convertedTypeArguments = convertedTypeArguments.Replace("? extends ", "");
                        }
                        string wildcardNames = "";
                        int wildcardIndex = -1;
                        // Each remaining '?' becomes a fresh template parameter registered in the
                        // class scope. With "List<?>", the template is built from "<T1>". Later
                        // ones are inserted before the closing '>' of the existing declaration as
                        // ", typename Tn". Any "where" clause is appended.
                        while ((wildcardIndex = convertedTypeArguments.IndexOf('?', wildcardIndex + 1)) > -1)
                        {
                            if (AppCore.CancelRequested)
                            {
                                return "";
                            }
                            wildcardCount++;
                            string wildcardName = "T" + wildcardCount;
                            ClassScope.Current.AddTypeParameter(wildcardName);
                            string wildcardTemplate = SignatureHelper.ToTemplateDeclaration(TextSearch.ReplaceAt(convertedTypeArguments, wildcardIndex, "?".Length, wildcardName), null, -1);
                            if (templateDeclaration.Length == 0)
                            {
                                templateDeclaration = wildcardTemplate;
                            }
                            else
                            {
                                int templateAngle = templateDeclaration.IndexOf('<');
                                int templateClosing = Brackets.FindClosingAngle(templateDeclaration, templateAngle);
                                templateDeclaration = templateDeclaration.Insert(templateClosing, ", typename " + wildcardName);
                                int whereIndex = StringSearch.IndexOfWord(wildcardTemplate, "where", 0, true);
                                if (whereIndex > -1)
                                {
                                    templateDeclaration = templateDeclaration + " " + wildcardTemplate.Substring(whereIndex);
                                }
                            }
                            if (wildcardNames.Length > 0)
                            {
                                wildcardNames += ", ";
                            }
                            wildcardNames += wildcardName;
                        }
                        if (wildcardNames.Length > 0)
                        {
                            // The type arguments are replaced by the list of generated names, e.g.
                            // "<T1, T2>".
                            convertedTypeArguments = "<" + wildcardNames + ">";
                        }
                    }
                    else
                    {
                        SignatureHelper.ConvertTypeArgumentsInPlace(ref convertedTypeArguments);
                        // Generic parameters without wildcards are passed by reference when
                        // TypeMapping.IsPassedByReference says so.
                        if (TypeMapping.IsPassedByReference(type, convertedTypeArguments.Length > 0))
                        {
                            passByReference = true;
                        }
                    }
                }
                string pointerSymbol;
                // The first matching rule sets the symbol: a by-reference generic, a string under
                // the const-reference option, or a collection under the collections option.
                // Otherwise TypeMapping chooses.
                if (passByReference)
                {
                    pointerSymbol = "&";
                }
                else if (isString && Options.CPlusOptions.PassStringsByConstReference)
                {
                    pointerSymbol = "&";
                }
                else if (CollectionTypes.IsCollectionType(type) && Options.CPlusOptions.PassCollectionsByReference)
                {
                    pointerSymbol = "&";
                }
                else
                {
                    pointerSymbol = TypeMapping.GetPointerSymbol(type, false);
                }
                parameter = "";
                bool isCopyConstructor = false;
                // Arrays become the mapped array type plus '*'. For final, const goes after the
                // '*', making the pointer const. Prototypes without names leave the name out.
                if (arraySuffix.Length > 0)
                {
                    parameter += TypeMapping.GetArrayType(type, arraySuffix, convertedTypeArguments, pointerSymbol);
                    if ((isDeclarationOnly | isAbstract) && !Options.CPlusOptions.ParameterNamesInPrototypes)
                    {
                        parameter = parameter + "*" + (isFinal ? "const" : "");
                    }
                    else
                    {
                        parameter = parameter + TypeMapping.FormatSymbol("*") + (isFinal ? "const " : "") + name;
                    }
                }
                else
                {
                    if (passByReference & isFinal)
                    {
                        // A final parameter passed by reference gets a note. The reference itself
                        // cannot express that the object must not change.
                        Notes.Add(NoteKind.ReadOnlyCollection);
                    }
                    if (Options.CPlusOptions.UseSharedPtrFor(pointerSymbol, type))
                    {
                        parameter = "std::shared_ptr<" + type.Replace(".", "::") + convertedTypeArguments + "> " + name;
                    }
                    else
                    {
                        // A copy constructor is a constructor whose only parameter has the class's
                        // own type. This changes how GetParameterPassing chooses const and
                        // reference.
                        isCopyConstructor = isConstructor && parameterCount == 1 && className == type;
                        TypeMapping.GetParameterPassing(type, isString, passByReference, false, false, false, isCopyConstructor, out bool addConst, out bool byReference);
                        if (addConst)
                        {
                            parameter = parameter + Keywords.Const + " ";
                        }
                        parameter = parameter + type.Replace(".", "::") + convertedTypeArguments;
                        if ((isDeclarationOnly | isAbstract) && !Options.CPlusOptions.ParameterNamesInPrototypes)
                        {
                            if (byReference)
                            {
                                parameter += "&";
                            }
                            else
                            {
                                parameter += pointerSymbol;
                                // const follows the pointer symbol, as in "Foo*const", so a final
                                // parameter keeps its pointer fixed. References get no such const.
                                if (isFinal && pointerSymbol != "&")
                                {
                                    parameter += "const";
                                }
                            }
                        }
                        else
                        {
                            if (byReference)
                            {
                                parameter += TypeMapping.FormatSymbol("&");
                            }
                            else
                            {
                                parameter += TypeMapping.FormatSymbol(pointerSymbol);
                                if (isFinal && pointerSymbol != "&")
                                {
                                    parameter += "const ";
                                }
                            }
                            parameter += name;
                        }
                    }
                }
                if (registerParameters)
                {
                    // Registered parameters go to scopeLevel or to level 0. When the symbol table
                    // gives a new name, for instance for a keyword, the name is replaced as a
                    // whole word in the emitted text. Declaration-only headers also get a comment
                    // saying so.
                    VariableInfo variable = SymbolTable.Current.AddVariable(name, type, useScopeLevel ? scopeLevel : 0, false, typeArguments, arraySuffix, false, rawType, false, false, false, true, isCopyConstructor);
                    if (isDeclarationOnly && variable != null && variable.NewName != name)
                    {
                        Notes.AddComment("The parameter " + name + " was renamed since it is a keyword");
                    }
                    if (variable != null && variable.NewName.Length > 0)
                    {
                        parameter = StringSearch.ReplaceWord(parameter, name, variable.NewName, false, true);
                    }
                }
            }
            // Ordinary and unparsed pieces are joined here with ", ".
            if (index > 0)
            {
                result += ", ";
            }
            result += parameter;
        }
        return result;
    }

    /// <summary>
    /// Forwards every argument unchanged to ConvertParameterList and returns its result.
    /// </summary>
    public static string ConvertParameters(string parameterList, out int parameterCount, bool isAbstract, bool isDeclarationOnly, string className, ref string templateDeclaration, bool registerParameters, bool useScopeLevel, int scopeLevel, bool isConstructor, List<string> parameterTypes) => ConvertParameterList(parameterList, out parameterCount, isAbstract, isDeclarationOnly, className, ref templateDeclaration, registerParameters, useScopeLevel, scopeLevel, isConstructor, parameterTypes);
}
