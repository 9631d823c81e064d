/*
 * Models one declared Java type for the C++ conversion and rewrites each later use of a variable
 * of that type in source text. The constructor settles the names through custom mappings, raw
 * generics, registered classes, imports and vector-backed arrays. It then sorts the type into
 * categories by setting flags, and for arrays and indexed collections it builds element Types
 * recursively. ConvertUsage starts at the variable, uses NextLevel to step through indexing or
 * element access, converts the type name at each spot and applies at most one category rewrite per
 * level, chosen by those flags. Start and end go by reference throughout, so each edit keeps the
 * variable's span valid in the changed source.
 */
namespace Copyright_LorriVik;

// The kind of collection a type iterates over (the values are those of CollectionTypeKind).
using TypeKind = LorriVik.CollectionTypeKind;

/// <summary>
/// Instances are filled in by the constructor. Afterward only IteratorSource and the lazily made
/// TypeParameter change. The constructor recurses through ArrayElementType and the collection
/// element type, so an indexed collection of arrays yields a small tree of Type objects that
/// ConvertUsage walks one level at a time.
/// </summary>
internal sealed class Type
{
    /// <summary>
    /// Built at the very end of the constructor from the final converted name, arguments and
    /// suffix; ConvertUsage calls ConvertAt on it at every level, and push_back arguments are
    /// converted through the element type's copy of it.
    /// </summary>
    private readonly FullTypeName fullTypeName;
    /// <summary>
    /// When set, a ".length" after an array variable is left as it is and the loop moves on to the
    /// next level instead of returning.
    /// </summary>
    private readonly bool skipArrayLength;
    /// <summary>
    /// Looked up from the Java name, arguments and base type; when ConvertStringLogic.TryApply
    /// succeeds with it, that usage is finished and no category rewrite runs.
    /// </summary>
    private readonly IReadOnlyList<ConvertString>? memberReplacements;
    private readonly bool isString;
    private readonly bool isStringBuilder;
    private readonly bool isObject;
    private readonly bool isTypeInfo;
    private readonly bool isVectorArray;
    /// <summary>
    /// Number of '[' in the suffix, so "[][]" gives 2; NextLevel descends only when exactly this
    /// many indexes follow the variable, and it is reset to 0 once an array becomes a vector.
    /// </summary>
    private readonly int arrayRank;
    /// <summary>
    /// Counted from the converted arguments before the class lookup, because the registries are
    /// keyed on name plus argument count; forced to 1 for vector arrays.
    /// </summary>
    private readonly int typeArgumentCount;
    /// <summary>
    /// These flags are set only by CheckTypeName and are never cleared. Because that runs for the
    /// type, its base classes, interfaces and super types, several can be true at once, and then
    /// the fixed order of the if/else chain in ConvertUsage decides which rewrite runs.
    /// </summary>
    private bool isOptional;
    private bool isCloseable;
    private bool isMappedLibraryType;
    private bool isMap;
    private bool isVector;
    private bool isList;
    private bool isStack;
    private bool isSet;
    private bool isUnorderedSet;
    /// <summary>
    /// Set only by ResolveCollectionElementType for indexed collections; HasEnumElements, NextLevel
    /// and the push_back argument conversion all depend on it being non-null.
    /// </summary>
    private Type? collectionElementType;
    /// <summary>
    /// Stays false unless the FunctionalInterfacesToFunctionPointers option is on during
    /// construction.
    /// </summary>
    public bool IsFunctionalInterface { get; }
    /// <summary>
    /// Computed only for non-array types: false when the caller forces a value type, for registered
    /// enums and for primitive converted names.
    /// </summary>
    public bool RequiresPointer { get; }
    /// <summary>
    /// Set only for registered enum classes; otherwise these two stay null, and ConvertUsage reads
    /// them only when IsEnum is true.
    /// </summary>
    public string EnumName { get; }
    public string EnumFullName { get; }
    /// <summary>
    /// True when the caller says so or when the converted name ends in "::const_iterator"; only the
    /// caller's flag also triggers the base-type checks.
    /// </summary>
    public bool IsIterator { get; }
    public bool IsEnum { get; }
    /// <summary>
    /// Created from the converted name as passed in, before custom mapping or class lookup can
    /// replace it; vector arrays later mark it through MarkAsVector.
    /// </summary>
    public TypeUsage Usage { get; }
    /// <summary>
    /// The same type without its array suffix, made with forceValueType false, so an array element
    /// may still require a pointer.
    /// </summary>
    public Type? ArrayElementType { get; }
    /// <summary>
    /// Its final value is IsIndexedCollection, set on the constructor's last line, so it is true
    /// only when an element type was resolved.
    /// </summary>
    public bool HasElementType { get; private set; }
    public bool IsIndexedCollection { get; private set; }
    /// <summary>
    /// Empty when the interface has no known method; ConvertUsage then tries each name in
    /// JavaTypeLogic.FunctionalMethodNames instead.
    /// </summary>
    private readonly string functionalMethodName = string.Empty;
    /// <summary>
    /// Stays OtherType for every non-iterator and for iterators that match none of the dictionary
    /// cases.
    /// </summary>
    public TypeKind TypeKind { get; } = TypeKind.OtherType;
    public string ArraySuffix { get; } = string.Empty;
    /// <summary>
    /// Passed into and back out of TryConvertIterator, so state from one iterator usage carries
    /// over to the next usage of the same Type.
    /// </summary>
    public string IteratorSource { get; private set; } = string.Empty;
    public string ConvertedType { get; private set; } = string.Empty;
    public string JavaTypeName { get; private set; } = string.Empty;
    public string TypeArguments { get; private set; } = string.Empty;
    public string JavaTypeArguments { get; private set; } = string.Empty;

    /// <summary>
    /// The steps run in a fixed order. Custom mapping comes first, then the raw-generic default,
    /// argument conversion, array rank, class or import lookup, functional-interface detection,
    /// member replacements, vector conversion and referenced-type registration, then the
    /// classification flags, and last the element types. Later steps read the ConvertedType and
    /// TypeArguments that earlier steps left behind.
    /// </summary>
    public Type(string javaTypeName, string convertedType, string javaTypeArguments, string arraySuffix, bool skipArrayLength, bool isIterator, bool iteratesKeys, bool iteratesValues, bool forceValueType)
    {
        Usage = new TypeUsage(convertedType, javaTypeArguments);
        bool customMapped;
        string customType, customTypeArguments;
        // An empty customType or customTypeArguments leaves the passed value in place, so a
        // mapping can replace just the name or just the arguments.
        customMapped = CustomTypeMappings.TryGetReplacement(javaTypeName, javaTypeArguments, out customType, out customTypeArguments);
        if (customMapped)
        {
            if (customType.Length > 0)
                convertedType = customType;
            if (customTypeArguments.Length > 0)
                TypeArguments = customTypeArguments;
        }
        // A raw generic such as "List" with no arguments is treated as "List<Object>", so the
        // later steps see one type argument.
        if (javaTypeArguments.Length == 0 && JavaTypeLogic.IsRawGenericType(javaTypeName))
            javaTypeArguments = "<Object>";

        ConvertedType = convertedType;
        JavaTypeName = javaTypeName;
        JavaTypeArguments = javaTypeArguments;

        ClassInfo? classInfo;
        TypeReference? baseType;
        bool isLibraryType;
        if (javaTypeArguments.Length > 0)
        {
            // A custom mapping's arguments are kept as they are, even when empty, and only the
            // count is taken from them.
            if (!customMapped)
            {
                string convertedArguments = JavaTypeArguments;
                TypeArgumentConverter.Convert(ref convertedArguments);
                TypeArguments = convertedArguments;
            }
            typeArgumentCount = TypeArgumentLogic.Count(TypeArguments);
        }

        if (arraySuffix.Length > 0)
        {
            // Counts brackets only, so "[][]" gives rank 2; a suffix written with commas would
            // count as 1.
            arrayRank = CodeScanner.CountChar(arraySuffix, '[');
            ArraySuffix = arraySuffix;
        }

        classInfo = null;
        // Custom-mapped types skip the registry and import lookup, so classInfo stays null and
        // their base types are never checked.
        if (!customMapped)
            LookupClass(out classInfo);

        if (classInfo != null)
            baseType = classInfo.BaseType;
        else
            baseType = null;

        if (Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers)
            IsFunctionalInterface = FunctionalInterfaces.IsFunctionalInterface(ConvertedType, out functionalMethodName);

        // Tested after the lookup, so an import or registered class that resolves to a "java." or
        // "std::" name also counts as a library type and skips CheckBaseTypes.
        isLibraryType = StringFunctions.StartsWith(ConvertedType, "java.") || StringFunctions.StartsWith(ConvertedType, "std::");
        memberReplacements = ConvertStrings.ForType(JavaTypeName, JavaTypeArguments, baseType);

        // All five name parts go by reference because ArrayLogic.ConvertToVector may rewrite any
        // of them. Afterward the type is a one-argument template, so the argument count becomes 1
        // and the rank 0.
        if (ArraySuffix.Length > 0 && Options.CPlusOptions.UseVectorsForArrays)
        {
            Usage.MarkAsVector();
            isVectorArray = true;
            isLibraryType = true;
            string suffix = ArraySuffix;
            string converted = ConvertedType;
            string javaName = JavaTypeName;
            string convertedArguments = TypeArguments;
            string javaArguments = JavaTypeArguments;
            ArrayLogic.ConvertToVector(ref suffix, ref converted, ref javaName, ref convertedArguments, ref javaArguments);
            ArraySuffix = suffix;
            ConvertedType = converted;
            JavaTypeName = javaName;
            TypeArguments = convertedArguments;
            JavaTypeArguments = javaArguments;
            typeArgumentCount = 1;
            arrayRank = 0;
        }

        this.skipArrayLength = skipArrayLength;

        // Only types whose usage has no declaration index and that the import registry doesn't
        // know are recorded in the code map, together with their argument count.
        if (Usage.DeclarationIndex == -1 && !ImportRegistry.Instance.IsKnownType(ConvertedType))
            JavaToCPlus.CodeMap.AddReferencedType(ConvertedType, typeArgumentCount);

        if (ArraySuffix.Length == 0)
        {
            // Registered classes are never classified. A generic type is a class type (Other), so
            // its name sets the collection and optional flags; a plain unregistered name can
            // become string, object or Other, and only Other resolves a collection element type
            // below.
            BasicTypeKind basicKind;
            if (classInfo != null)
                basicKind = BasicTypeKind.None;
            else if (TypeArguments.Length > 0)
                basicKind = BasicTypeKind.Other;
            else
                basicKind = BasicTypes.Classify(ConvertedType);

            // Only registered classes of kind EnumType become enums; an unregistered enum name
            // stays an ordinary class type.
            if (classInfo != null && classInfo.Kind == ClassKind.EnumType)
            {
                IsEnum = true;
                EnumName = classInfo.Name;
                EnumFullName = classInfo.FullName;
            }

            RequiresPointer = !forceValueType && !IsEnum && !TypeNameConverter.IsPrimitive(ConvertedType);
            IsIterator = isIterator || StringFunctions.EndsWith(ConvertedType, "::const_iterator");
            // The dictionary cases are tried in order: keys, then values, then Map.Entry (only
            // when the caller flagged an iterator), then a std::map or std::unordered_map prefix.
            if (IsIterator)
            {
                if (iteratesKeys)
                    TypeKind = TypeKind.DictionaryKeyCollectionType;
                else if (iteratesValues)
                    TypeKind = TypeKind.DictionaryValueCollectionType;
                else if (isIterator && ConvertedType == "java.util.Map.Entry")
                    TypeKind = TypeKind.DictionaryType;
                else if (StringFunctions.StartsWith(ConvertedType, "std::map") || StringFunctions.StartsWith(ConvertedType, "std::unordered_map"))
                    TypeKind = TypeKind.DictionaryType;
            }

            // This tests the parameter, not IsIterator. A type that is an iterator only through
            // its "::const_iterator" name takes neither branch, so CheckTypeName never sets its
            // category flags.
            if (isIterator)
            {
                CheckTypeName(ConvertedType);
                if (!isLibraryType)
                    CheckBaseTypes(baseType, ConvertedType, typeArgumentCount, classInfo != null);
            }
            else if (!isVectorArray && !IsIterator)
            {
                if (basicKind == BasicTypeKind.String)
                    isString = true;
                else if (basicKind == BasicTypeKind.Object)
                    isObject = true;
                else if (basicKind == BasicTypeKind.Other)
                {
                    // StringBuilder and std::type_info get dedicated flags and skip CheckTypeName,
                    // so they are never seen as mapped library types or collections.
                    if (ConvertedType == "StringBuilder")
                        isStringBuilder = true;
                    else if (ConvertedType == "std::type_info")
                        isTypeInfo = true;
                    else
                    {
                        CheckTypeName(ConvertedType);
                        if (!isLibraryType)
                            CheckBaseTypes(baseType, ConvertedType, typeArgumentCount, classInfo != null);
                    }
                }
            }

            // Runs for every Other type, iterators included; ResolveCollectionElementType returns
            // at once when there are no Java type arguments.
            if (basicKind == BasicTypeKind.Other)
                ResolveCollectionElementType();
        }

        fullTypeName = new FullTypeName(ConvertedType, TypeArguments, ArraySuffix);
        // Built with an empty suffix, so the element is a single level, while the iterator flags
        // are passed on unchanged.
        if (ArraySuffix.Length > 0)
            ArrayElementType = new Type(JavaTypeName, ConvertedType, JavaTypeArguments, "", skipArrayLength, isIterator, iteratesKeys, iteratesValues, false);

        HasElementType = IsIndexedCollection;
    }

    /// <summary>
    /// True for arrays, strings and resolved indexed collections.
    /// </summary>
    public bool NeedsUsageConversion => ArraySuffix.Length > 0 || isString || HasElementType;

    /// <summary>
    /// classInfo stays null when the registry has no class under this name and argument count; in
    /// that case the import registry may still rewrite the names.
    /// </summary>
    private void LookupClass(out ClassInfo? classInfo)
    {
        if (ClassRegistry.Instance.TryGetClass(ConvertedType, typeArgumentCount, out classInfo))
        {
            ConvertedType = classInfo.FullName;
            return;
        }
        TryResolveImportedType();
    }

    /// <summary>
    /// Reads JavaTypeName and may replace JavaTypeName, ConvertedType and JavaTypeArguments.
    /// TypeArguments is not recomputed here, since the constructor converted it before the lookup.
    /// </summary>
    private bool TryResolveImportedType()
    {
        string import = ImportRegistry.Instance.GetImport(JavaTypeName);
        if (import.Length > 0)
        {
            string importedName, importedArguments, importedArraySuffix;
            TypeSyntax.Split(import, out importedName, out importedArguments, out importedArraySuffix);
            // An import is used unless it has type arguments whose inner text equals the Java name
            // itself; such an import leaves every name untouched.
            if (importedArguments.Length <= 0 || !(JavaTypeName == TypeArgumentLogic.Inner(importedArguments)))
            {
                JavaTypeName = importedName;
                ConvertedType = TypeNameConverter.Convert(JavaTypeName);
                // Arguments from the import replace the Java arguments only when the import has
                // some.
                if (importedArguments.Length > 0)
                    JavaTypeArguments = importedArguments;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks up the base-class chain. At each registered level it checks the base name, then each
    /// interface the base class implements, then recurses into that class's own base. The chain
    /// stops at an unregistered base or at a base whose converted name starts with "System.",
    /// "std::" or "java.".
    /// </summary>
    private void CheckBaseTypes(TypeReference? baseType, string convertedType, int typeArgumentCount, bool hasClassInfo)
    {
        if (baseType != null)
        {
            string convertedBaseName = TypeNameConverter.Convert(baseType.Name);
            CheckTypeName(convertedBaseName);
            ClassInfo baseClass;
            if (!StringFunctions.StartsWith(convertedBaseName, "System.") && !StringFunctions.StartsWith(convertedBaseName, "std::") && !StringFunctions.StartsWith(convertedBaseName, "java.") && ClassRegistry.Instance.TryGetClass(baseType.Name, baseType.TypeArgumentCount, out baseClass))
            {
                HashSet<TypeReference> interfaces = new HashSet<TypeReference>();
                ClassRegistry.Instance.CollectInterfaces(baseClass.FullName, baseClass.TypeArgumentCount, interfaces);
                foreach (TypeReference implemented in interfaces)
                {
                    string convertedInterfaceName = TypeNameConverter.Convert(implemented.Name);
                    CheckTypeName(convertedInterfaceName);
                }
                // In medium conversion the walk stops after the first base's interfaces, and the
                // return also skips this level's super-type check below.
                if (AppCore.isMediumConversion)
                    return;

                CheckBaseTypes(baseClass.BaseType, baseClass.FullName, baseClass.TypeArgumentCount, true);
            }
        }

        // Only registered classes have super types to collect; the recursive calls always pass
        // true.
        if (hasClassInfo)
        {
            HashSet<TypeReference> superTypes = new HashSet<TypeReference>();
            ClassRegistry.Instance.CollectSuperTypes(convertedType, typeArgumentCount, superTypes);
            foreach (TypeReference superType in superTypes)
            {
                string convertedSuperTypeName = TypeNameConverter.Convert(superType.Name);
                CheckTypeName(convertedSuperTypeName);
            }
        }
    }

    private void CheckTypeName(string typeName)
    {
        // Dots become "::", so "java.io.Closeable" matches the "java::io::Closeable" case below.
        typeName = typeName.Replace(".", "::");
        // A mapped library type sets only isMappedLibraryType and returns, so none of the cases
        // below are checked for that name.
        if (LibraryTypes.IsMapped(typeName))
        {
            isMappedLibraryType = true;
            return;
        }

        // Names not listed here set no flag; a type can still gain a flag through one of its base
        // types or interfaces.
        switch (typeName)
        {
            case "Closeable":
            case "java::io::Closeable":
                isCloseable = true;
                return;
            case "std::map":
            case "std::unordered_map":
                isMap = true;
                return;
            case "std::vector":
                isVector = true;
                return;
            case "std::list":
                isList = true;
                return;
            case "std::stack":
                isStack = true;
                return;
            case "std::set":
                isSet = true;
                return;
            case "std::unordered_set":
                isUnorderedSet = true;
                return;
            case "OptionalInt":
            case "std::optional":
            case "java::util::OptionalInt":
            case "OptionalLong":
            case "java::util::OptionalLong":
            case "OptionalDouble":
            case "java::util::OptionalDouble":
                isOptional = true;
                return;
        }
    }

    /// <summary>
    /// True only when the resolved element type is a registered enum.
    /// </summary>
    public bool HasEnumElements => collectionElementType != null && collectionElementType.IsEnum;

    private void ResolveCollectionElementType()
    {
        string javaTypeArguments = JavaTypeArguments;
        if (javaTypeArguments.Length > 0)
        {
            IsIndexedCollection = TypeSyntax.IsIndexedCollection(JavaTypeName);
            if (IsIndexedCollection)
            {
                // For instance, "ArrayList<Integer>" yields "Integer" when the name counts as an
                // indexed collection. An empty inner text undoes the indexed flag, so NextLevel
                // won't try to descend.
                string elementText = TypeArgumentLogic.Inner(javaTypeArguments);
                if (elementText.Length == 0)
                {
                    IsIndexedCollection = false;
                    return;
                }
                HasElementType = true;
                string elementName, elementArguments, elementArraySuffix;
                TypeSyntax.Split(elementText, out elementName, out elementArguments, out elementArraySuffix);
                string convertedElementName = TypeNameConverter.Convert(elementName);
                // Created with every flag false and forceValueType false; an element that is
                // itself a collection resolves its own element type, so nested generics form a
                // chain.
                collectionElementType = new Type(elementName, convertedElementName, elementArguments, elementArraySuffix, false, false, false, false, false);
            }
        }
    }

    /// <summary>
    /// Moves from the current type one level deeper when the text after end indexes into it. It
    /// appends the access text to variable and moves end past it. It returns the deeper Type and
    /// how it was reached, or null when nothing follows.
    /// </summary>
    private Type? NextLevel(ref string source, ref string variable, ref int end, out NextLevelKind kind)
    {
        kind = NextLevelKind.None;
        if (ArraySuffix.Length > 0)
        {
            if (end < source.Length && CodeScanner.NextNonSpaceChar(source, end) == '[')
            {
                int openBracket = source.IndexOf('[', end);
                char afterBracket = CodeScanner.NextNonSpaceChar(source, openBracket + 1);
                // Brackets that are empty or start with ',' or '[' are not an element access, so
                // no descent happens.
                if (afterBracket != ']' && afterBracket != ',' && afterBracket != '[')
                {
                    int indexCount;
                    int accessEnd = Brackets.FindArrayAccessEnd(source, openBracket, arrayRank, out indexCount);
                    if (accessEnd > -1)
                    {
                        end = accessEnd + 1;
                        // With fewer indexes than the rank, for example a[i] on a two-dimensional
                        // array, end still moves past the access but null ends the walk. For
                        // a[i][j] at rank 2 the variable becomes "a[i][j]" and the element type is
                        // returned.
                        if (indexCount == arrayRank)
                        {
                            // The substring starts at the bracket, so spaces between the variable
                            // and '[' are not copied into variable.
                            variable = variable + source.Substring(openBracket, 1 + accessEnd - openBracket);
                            if (ArrayElementType != null)
                            {
                                kind = NextLevelKind.ArrayObjectType;
                                return ArrayElementType;
                            }
                            return null;
                        }
                    }
                }
            }
        }
        else if (IsIndexedCollection)
        {
            if (collectionElementType == null)
                return null;

            if (end < source.Length)
            {
                if (CodeScanner.NextNonSpaceChar(source, end) == '[')
                {
                    int openBracket = source.IndexOf('[', end);
                    int closeBracket = Brackets.FindClosing(source, openBracket);
                    if (closeBracket > -1)
                    {
                        // Unlike the array case, the copied text starts at end, so any space
                        // before '[' or ".get(" becomes part of variable.
                        variable = variable + source.Substring(end, 1 + closeBracket - end);
                        end = closeBracket + 1;
                        kind = NextLevelKind.CollectionElement;
                        return collectionElementType;
                    }
                }
                else if (CodeScanner.NextTextIs(source, end, ".get(", true, true))
                {
                    int openParenthesis = source.IndexOf('(', end);
                    int closeParenthesis = Brackets.FindClosing(source, openParenthesis);
                    if (closeParenthesis > -1)
                    {
                        variable = variable + source.Substring(end, 1 + closeParenthesis - end);
                        end = closeParenthesis + 1;
                        kind = NextLevelKind.CollectionElement;
                        return collectionElementType;
                    }
                }
            }
        }
        return null;
    }

    public bool HasFullTypeName => fullTypeName != null && fullTypeName.FullName.Length > 0;

    /// <summary>
    /// Rewrites one usage of a variable whose text lies in source from start to end, together with
    /// whatever follows it. The method may edit source anywhere and leaves start and end on the
    /// variable's new position.
    /// </summary>
    public static void ConvertUsage(Type type, ref string source, ref int start, ref int end)
    {
        // A variable wrapped in parentheses is handled with the parentheses included. The finally
        // block shrinks the span again on every exit, early returns included.
        bool widened = TypeSyntax.IsWrappedInParentheses(source, start, end);
        if (widened)
        {
            end = end + 1;
            start = start - 1;
        }

        try
        {
            string variable = source.Substring(start, end - start);
            bool elementAccessed = false;
            if (AppCore.isMediumConversion)
                return;

            int enclosingStart, enclosingEnd;
            bool first;
            // An enclosing expression is converted first by a recursive call. If the variable no
            // longer sits at start afterward, the span moves to its new position, or stays put
            // when it can't be found, and this usage is treated as done.
            if (EnclosingExpressions.TryFind(source, start, end, out enclosingStart, out enclosingEnd))
            {
                int afterEnclosing = enclosingEnd + 1;
                ConvertUsage(type, ref source, ref enclosingStart, ref afterEnclosing);
                int relocatedStart = CodeScanner.IndexOfWord(source, variable, start, true);
                if (relocatedStart != start)
                {
                    if (relocatedStart > -1)
                    {
                        start = relocatedStart;
                        end = start + variable.Length;
                    }
                    return;
                }
            }

            first = true;
            // The first pass handles the variable itself. Later passes run only while the current
            // type is an array or an indexed collection, and each takes one NextLevel step; a null
            // result ends the method.
            while (first || (type.IsIndexedCollection || type.ArraySuffix.Length > 0))
            {
                if (first)
                    first = false;
                else
                {
                    NextLevelKind kind;
                    type = type.NextLevel(ref source, ref variable, ref end, out kind);
                    if (type == null)
                        return;

                    if (kind == NextLevelKind.CollectionElement)
                        elementAccessed = true;
                }

                type.fullTypeName.ConvertAt(ref source, ref start, ref end);

                if (type.ArraySuffix.Length > 0)
                {
                    // The continue moves on to the next level when length handling is off or no
                    // ".length" follows.
                    if (type.skipArrayLength || end >= source.Length + 1 || !CodeScanner.NextTextIs(source, end, ".length", false, true))
                        continue;

                    string lengthExpression = ArrayLogic.ConvertLength(variable);
                    // The replaced range runs from the variable through ".length", so for example
                    // "arr.length" becomes whatever ArrayLogic.ConvertLength builds from the full
                    // variable text, which includes any indexes already consumed.
                    source = StringFunctions.ReplaceAt(source, start, end + ".length".Length - start, lengthExpression);
                    // The variable is searched again from its old position, inside the replaced
                    // expression.
                    start = CodeScanner.IndexOfWord(source, variable, start, true);
                    end = start + variable.Length;
                    return;
                }

                if (type.memberReplacements != null && ConvertStringLogic.TryApply(ref source, type.memberReplacements, variable, ref start, ref end, out _))
                    return;

                // After an element access such as list.get(i), a directly following boxing call
                // like ".intValue()" is removed.
                if (elementAccessed && end < source.Length && source[end] == '.')
                {
                    foreach (string unboxingMethod in unboxingMethods)
                    {
                        if (CodeScanner.NextTextIs(source, end, "." + unboxingMethod + "()", false, true))
                        {
                            source = source.Remove(end, ("." + unboxingMethod + "()").Length);
                            break;
                        }
                    }
                }

                // Runs only when an assignment follows: '=' that is not part of "==". Every
                // diamond "<>" after the Java or converted name anywhere in source then gets the
                // construction arguments. The "Name <>" form is first collapsed to "Name<>" so
                // that both spellings are caught.
                if (type.TypeArguments.Length > 0 && end < source.Length && CodeScanner.NextNonSpaceChar(source, end) == '=' && !CodeScanner.NextTextIs(source, end, "==", true, true))
                {
                    string constructionArguments = TypeArgumentConverter.ForConstruction(type.TypeArguments);
                    source = CodeScanner.ReplaceWord(source, type.JavaTypeName + " <>", type.JavaTypeName + "<>", false, true);
                    source = CodeScanner.ReplaceWord(source, type.JavaTypeName + "<>", type.JavaTypeName + constructionArguments, false, true);
                    source = CodeScanner.ReplaceWord(source, type.ConvertedType + " <>", type.ConvertedType + "<>", false, true);
                    source = CodeScanner.ReplaceWord(source, type.ConvertedType + "<>", type.ConvertedType + constructionArguments, false, true);
                }

                // Only the first true flag in this chain takes effect, in this order; a type with
                // both isMap and isVector, for example, is converted only as a map.
                if (type.isOptional)
                    ConvertOptionalUsage(ref source, variable, type.JavaTypeArguments, elementAccessed, ref start, ref end);
                else if (type.IsEnum)
                    ConvertEnumUsage(ref source, type.EnumName, type.EnumFullName, variable, ref start, ref end);
                else if (type.isString)
                    VariableUsageConverter.ConvertString(ref source, variable, ref start, ref end, false);
                else if (type.isStringBuilder)
                {
                    VariableUsageConverter.ConvertStringBuilder(ref source, ref start, ref end);
                    HelperUsage.Add(HelperKind.StringBuilderHelper);
                }
                else if (type.isObject)
                    VariableUsageConverter.ConvertObject(ref source, variable, ref start, ref end);
                else if (type.isTypeInfo)
                    VariableUsageConverter.ConvertTypeInfo(ref source, ref start, ref end);
                else if (type.isMappedLibraryType)
                    VariableUsageConverter.ConvertLibraryType(ref source, ref start, ref end);
                else if (type.isMap)
                    VariableUsageConverter.ConvertMap(ref source, variable, ref start, ref end);
                else if (type.isVectorArray)
                    VariableUsageConverter.ConvertVectorArray(ref source, variable, start, end);
                else if (type.isVector)
                {
                    VariableUsageConverter.ConvertVector(ref source, variable, type.TypeArguments, ref start, ref end);
                    if (end < source.Length && CodeScanner.NextTextIs(source, end, ".push_back(", false, true))
                    {
                        int openParenthesis = source.IndexOf('(', end);
                        int closeParenthesis = Brackets.FindClosing(source, openParenthesis);
                        if (closeParenthesis > -1)
                        {
                            string argument = Brackets.Inner(source, openParenthesis, closeParenthesis);
                            // Only a single argument outside parentheses is converted, and only
                            // when the element type is known; TryConvertArgument reports whether
                            // anything changed.
                            if (argument.Length > 0 && CodeScanner.SplitOutsideParentheses(argument, ',', false).Count == 1 && type.collectionElementType != null)
                            {
                                string convertedArgument = argument;
                                if (convertedArgument.Length > 0 && type.collectionElementType.fullTypeName.TryConvertArgument(ref convertedArgument, false))
                                    source = StringFunctions.ReplaceAt(source, openParenthesis + 1, closeParenthesis - openParenthesis - 1, convertedArgument);
                            }
                        }
                    }
                }
                else if (type.isList)
                    VariableUsageConverter.ConvertList(ref source, variable, ref start, ref end);
                else if (type.isStack)
                    VariableUsageConverter.ConvertStack(ref source, variable, ref start, ref end);
                else if (type.isSet)
                    VariableUsageConverter.ConvertSet(ref source, variable, ref start, ref end);
                else if (type.isUnorderedSet)
                    VariableUsageConverter.ConvertUnorderedSet(ref source, variable, ref start, ref end);
                else if (type.IsIterator)
                {
                    string iteratorSource = type.IteratorSource;
                    // TryConvertIterator is tried first on the current source; the general
                    // ConvertIterator rewrite runs only when it fails, and the updated iterator
                    // state is stored either way.
                    if (!VariableUsageConverter.TryConvertIterator(source, variable, ref iteratorSource, end))
                        VariableUsageConverter.ConvertIterator(ref source, type.TypeKind, ref start, ref end);
                    type.IteratorSource = iteratorSource;
                }
                else if (type.isCloseable)
                    VariableUsageConverter.ConvertCloseable(ref source, variable, ref start, ref end);
                else if (type.IsFunctionalInterface && Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && end < source.Length)
                {
                    if (type.functionalMethodName.Length > 0)
                    {
                        if (CodeScanner.NextTextIs(source, end, "." + type.functionalMethodName + "(", false, true))
                            source = source.Remove(end, 1 + type.functionalMethodName.Length);
                    }
                    else
                    {
                        foreach (string methodName in JavaTypeLogic.FunctionalMethodNames)
                        {
                            if (CodeScanner.NextTextIs(source, end, "." + methodName + "(", false, true))
                            {
                                source = source.Remove(end, 1 + methodName.Length);
                                break;
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            if (widened)
            {
                // Undoes the widening from the top, restoring the caller's span relative to the
                // parentheses even after edits.
                start = start + 1;
                end = end - 1;
            }
        }
    }

    /// <summary>
    /// Maps Java Optional usage to std::optional. Arithmetic or bitwise use unwraps with
    /// ".value()", and null comparisons become truth tests. Accessor calls become value(), value_or
    /// or a comparison. Each branch returns after its edit, except the check of the operator before
    /// the variable, which falls through to the later steps.
    /// </summary>
    private static void ConvertOptionalUsage(ref string source, string variable, string javaTypeArguments, bool elementAccessed, ref int start, ref int end)
    {
        if (end < source.Length)
        {
            char nextChar = CodeScanner.NextNonSpaceChar(source, end);
            switch (nextChar)
            {
                // An operator right after the variable needs the held value, so ".value()" is
                // appended; "||" and "&&" fall through to the check of the operator before the
                // variable.
                case '%':
                case '*':
                case '+':
                case '-':
                case '/':
                case '^':
                    source = source.Insert(end, ".value()");
                    return;
                case '|':
                    if (!CodeScanner.NextTextIs(source, end, "||", true, true))
                    {
                        source = source.Insert(end, ".value()");
                        return;
                    }
                    break;
                case '&':
                    if (!CodeScanner.NextTextIs(source, end, "&&", true, true))
                    {
                        source = source.Insert(end, ".value()");
                        return;
                    }
                    break;
            }

            // Same rule for an operator right before the variable, but without returning, so the
            // null and method rewrites below may still apply.
            switch (CodeScanner.PreviousNonSpaceChar(source, start - 1))
            {
                case '%':
                case '*':
                case '+':
                case '-':
                case '/':
                case '^':
                    source = source.Insert(end, ".value()");
                    break;
                case '|':
                    if (!CodeScanner.PreviousTextIs(source, start - 1, "||", true, true))
                        source = source.Insert(end, ".value()");
                    break;
                case '&':
                    if (!CodeScanner.PreviousTextIs(source, start - 1, "&&", true, true))
                    {
                        int ampersand = source.LastIndexOf('&', start - 1);
                        // A single '&' directly after '>' is left alone; only other single
                        // ampersands make the variable unwrap.
                        if (ampersand > 0 && CodeScanner.PreviousNonSpaceChar(source, ampersand - 1) != '>')
                            source = source.Insert(end, ".value()");
                    }
                    break;
            }

            // For float or double arguments, an isNaN or isInfinite call is renamed to its std::
            // form, and that ends the usage.
            if (javaTypeArguments.Contains("float") || javaTypeArguments.Contains("double"))
            {
                if (MethodCallLogic.ReplaceStaticCall(ref source, "isNaN", "std::isnan"))
                    return;
                if (MethodCallLogic.ReplaceStaticCall(ref source, "isInfinite", "std::isinf"))
                    return;
            }

            if (CodeScanner.NextTextIs(source, end, "== " + CPlusKeywords.Null, true, true))
            {
                int comparisonEnd = StringFunctions.IndexOf(source, "== " + CPlusKeywords.Null, end) + "== ".Length + CPlusKeywords.Null.Length;
                source = source.Remove(end, comparisonEnd - end);
                // "x == null" becomes "!x": the comparison is removed, '!' is put before the
                // variable and the span shifts right by one.
                source = source.Insert(start, "!");
                start = start + 1;
                end = end + 1;
                return;
            }

            if (CodeScanner.NextTextIs(source, end, "!= " + CPlusKeywords.Null, true, true))
            {
                int comparisonEnd = StringFunctions.IndexOf(source, "!= " + CPlusKeywords.Null, end) + "!= ".Length + CPlusKeywords.Null.Length;
                // "x != null" loses the comparison and leaves the optional itself as the test.
                source = source.Remove(end, comparisonEnd - end);
                return;
            }

            if (source[end] == '.')
            {
                foreach (string unboxingMethod in unboxingMethods)
                {
                    if (CodeScanner.NextTextIs(source, end, "." + unboxingMethod + "()", false, true))
                    {
                        int callLength = 1 + unboxingMethod.Length + "()".Length;
                        // After an element access the boxing call is dropped; otherwise it becomes
                        // ".value()".
                        if (elementAccessed)
                        {
                            source = source.Remove(end, callLength);
                            return;
                        }
                        source = StringFunctions.ReplaceAt(source, end, callLength, ".value()");
                        return;
                    }
                }

                if (CodeScanner.NextTextIs(source, end, ".isPresent()", false, true))
                {
                    source = source.Remove(end, ".isPresent()".Length);
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".isEmpty()", false, true))
                {
                    // Replaces the variable and the call together, so "x.isEmpty()" becomes " !
                    // x"; start and end are not moved afterward.
                    source = StringFunctions.ReplaceAt(source, start, variable.Length + ".isEmpty()".Length, " ! " + variable);
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".get()", false, true))
                {
                    source = StringFunctions.ReplaceAt(source, end, ".get()".Length, ".value()");
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".getAsInt()", false, true))
                {
                    source = StringFunctions.ReplaceAt(source, end, ".getAsInt()".Length, ".value()");
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".getAsLong()", false, true))
                {
                    source = StringFunctions.ReplaceAt(source, end, ".getAsLong()".Length, ".value()");
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".getAsDouble()", false, true))
                {
                    source = StringFunctions.ReplaceAt(source, end, ".getAsDouble()".Length, ".value()");
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".orElse(", false, true))
                {
                    source = StringFunctions.ReplaceAt(source, end, ".orElse(".Length, ".value_or(");
                    return;
                }
                if (CodeScanner.NextTextIs(source, end, ".equals(", false, true))
                {
                    int openParenthesis = source.IndexOf('(', end);
                    int closeParenthesis = Brackets.FindClosing(source, openParenthesis);
                    if (closeParenthesis > -1)
                    {
                        // The closing parenthesis is removed first, while its index is still
                        // valid, because replacing ".equals(" earlier in the text changes the
                        // length.
                        source = source.Remove(closeParenthesis, 1);
                        // With '!' before the variable, "!x.equals(y)" becomes "x != y": the '!'
                        // is dropped, spaces are collapsed and the span is found again from the
                        // negation's old position.
                        if (CodeScanner.PreviousNonSpaceChar(source, start - 1) == '!')
                        {
                            source = StringFunctions.ReplaceAt(source, end, ".equals(".Length, " != ");
                            int negation = source.LastIndexOf('!', start - 1);
                            source = source.Remove(negation, 1);
                            CodeScanner.CollapseSpaces(ref source);
                            start = CodeScanner.IndexOfWord(source, variable, negation, true);
                            end = start + variable.Length;
                            return;
                        }
                        source = StringFunctions.ReplaceAt(source, end, ".equals(".Length, " == ");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces name(), toString() and ordinal() calls on an enum variable with calls to its helper
    /// class, put into the enum's namespace. Nothing changes when the variable ends the source.
    /// </summary>
    private static void ConvertEnumUsage(ref string source, string enumName, string enumFullName, string variable, ref int start, ref int end)
    {
        if (end == source.Length)
            return;

        string namespacePrefix;
        int enumNameIndex = StringFunctions.IndexOf(variable, "." + enumName + ".");
        // A qualified use such as "a.b.Color.RED" with enum name "Color" gives the prefix "a.b::".
        // Otherwise the full name is used, so "pkg.Color" gives "pkg::", and a name without dots
        // gives no prefix.
        if (enumNameIndex > -1)
            namespacePrefix = variable.Substring(0, enumNameIndex) + "::";
        else
        {
            int lastDot = enumFullName.LastIndexOf('.');
            if (lastDot > -1)
                namespacePrefix = enumFullName.Substring(0, lastDot) + "::";
            else
                namespacePrefix = "";
        }

        if (CodeScanner.NextTextIs(source, end, ".name()", false, true))
        {
            // name() and toString() produce the same enumName call; the span is found again
            // because the variable now sits inside the call's parentheses.
            source = StringFunctions.ReplaceAt(source, start, (variable + ".name()").Length, namespacePrefix + HelperClasses.EnumHelperClassName(enumName) + "::enumName(" + variable + ")");
            start = CodeScanner.IndexOfWord(source, variable, start, true);
            end = start + variable.Length;
            return;
        }
        if (CodeScanner.NextTextIs(source, end, ".toString()", false, true))
        {
            source = StringFunctions.ReplaceAt(source, start, (variable + ".toString()").Length, namespacePrefix + HelperClasses.EnumHelperClassName(enumName) + "::enumName(" + variable + ")");
            start = CodeScanner.IndexOfWord(source, variable, start, true);
            end = start + variable.Length;
            return;
        }
        if (CodeScanner.NextTextIs(source, end, ".ordinal()", false, true))
        {
            source = StringFunctions.ReplaceAt(source, start, (variable + ".ordinal()").Length, namespacePrefix + HelperClasses.EnumHelperClassName(enumName) + "::ordinal(" + variable + ")");
            start = CodeScanner.IndexOfWord(source, variable, start, true);
            end = start + variable.Length;
            return;
        }
    }

    /// <summary>
    /// Java boxing accessors; a call to one of these is dropped after an element access and turned
    /// into ".value()" on optionals.
    /// </summary>
    private static readonly IReadOnlyList<string> unboxingMethods = ["intValue", "longValue", "shortValue", "byteValue", "booleanValue", "charValue", "doubleValue", "floatValue"];

    // Names HardCodedSolutions (VariableConverter) and the symbol records (TypeDescriptor) use for ConvertUsage.
    public static void ConvertVariable(Type type, ref string source, ref int start, ref int end) => ConvertUsage(type, ref source, ref start, ref end);
    public static void ReplaceInText(Type type, ref string source, ref int start, ref int end) => ConvertUsage(type, ref source, ref start, ref end);

    // Names the symbol records (TypeDescriptor) and JavaConversion use for the parts of the type.
    public string TypeName => ConvertedType;
    public string TypeModifier => JavaTypeArguments;
    public string TypeSuffix => ArraySuffix;
    /// <summary>
    /// ArrayRank returns the suffix text, such as "[][]", not the count kept in arrayRank.
    /// </summary>
    public string ArrayRank => ArraySuffix;
    public string GenericArguments => TypeArguments;
    public bool IsPointer => RequiresPointer;

    /// <summary>
    /// Stays null until TypeParameter is first read; by then the constructor's import and vector
    /// rewrites have already settled JavaTypeName and JavaTypeArguments.
    /// </summary>
    private TypeReference typeParameter;

    /// <summary>
    /// The type parameter of the enclosing class this type names, read the first time it is asked
    /// for (TypeReference.Index is -1 when the type is no type parameter).
    /// </summary>
    public TypeReference TypeParameter => typeParameter ??= new TypeReference(JavaTypeName, JavaTypeArguments);

    /// <summary>
    /// A C++ reference type, as "Foo&amp;".
    /// </summary>
    public bool IsReference => ConvertedType.EndsWith('&');
}
