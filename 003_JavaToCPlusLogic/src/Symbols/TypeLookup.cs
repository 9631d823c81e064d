global using TypeClassifier = TypeLookup;
global using TypeInference = TypeLookup;
global using TypeHelper = TypeLookup;
global using TypeMatching = TypeLookup;
global using TypeNames = TypeLookup;
global using BasicTypes = TypeLookup;
global using ValueTypes = TypeLookup;
global using Wrappers = TypeLookup;
global using TypeCategories = TypeLookup;
global using CollectionTypes = TypeLookup;
global using TypeText = TypeLookup;
global using FrameworkTypes = TypeLookup;
using System.Collections.Generic;
using LorriVik;

/// <summary>
/// Classifies type names (Java or converted C++ spellings) into primitive kinds, answers widening
/// questions between kinds, and infers the type of an expression from its literal form or from the
/// symbol table.
/// </summary>
internal sealed class TypeLookup
{
    private TypeLookup()
    {
    }

    /// <summary>
    /// Serves the questions that depend on the variables of the conversion in progress.
    /// </summary>
    public static TypeLookup Instance { get; } = new TypeLookup();

    /// <summary>
    /// Kind of a type name. Wrapper names count as their primitive, "java.lang." is ignored, and a
    /// name that is no built-in type gives None.
    /// </summary>
    public static PrimitiveType GetPrimitiveType(string typeName)
    {
        string name = typeName.Trim();
        if (name.StartsWith("const ", System.StringComparison.Ordinal))
            name = name.Substring("const ".Length).Trim();
        if (name.StartsWith("java.lang.", System.StringComparison.Ordinal))
            name = name.Substring("java.lang.".Length);

        switch (name)
        {
            case "int":
            case "Integer":
            case "int32_t":
                return PrimitiveType.Int;
            case "long":
            case "Long":
            case "long long":
            case "int64_t":
            case "DorbevoCoreTempLong":
                return PrimitiveType.Long;
            case "short":
            case "Short":
            case "int16_t":
                return PrimitiveType.Short;
            case "byte":
            case "Byte":
            case "signed char":
            case "int8_t":
            case "DorbevoCoreTempSignedChar":
                return PrimitiveType.SByte;
            case "unsigned char":
            case "uint8_t":
                return PrimitiveType.Byte;
            case "double":
            case "Double":
                return PrimitiveType.Double;
            case "float":
            case "Float":
                return PrimitiveType.Float;
            case "long double":
            case "BigDecimal":
            case "java.math.BigDecimal":
                return PrimitiveType.Decimal;
            case "char":
            case "Character":
            case "wchar_t":
            case "char8_t":
            case "char16_t":
            case "char32_t":
                return PrimitiveType.Char;
            case "String":
            case "CharSequence":
            case "std::string":
            case "std::wstring":
            case "std::u8string":
            case "std::u16string":
            case "std::u32string":
                return PrimitiveType.String;
            case "boolean":
            case "Boolean":
            case "bool":
                return PrimitiveType.Boolean;
            case "unsigned int":
            case "unsigned":
            case "uint32_t":
                return PrimitiveType.UnsignedInt;
            case "unsigned long":
            case "unsigned long long":
            case "uint64_t":
                return PrimitiveType.UnsignedLong;
            case "unsigned short":
            case "uint16_t":
                return PrimitiveType.UnsignedShort;
            case "intptr_t":
            case "std::intptr_t":
                return PrimitiveType.IntPtr;
            case "uintptr_t":
            case "std::uintptr_t":
            case "size_t":
            case "std::size_t":
                return PrimitiveType.UIntPtr;
            case "Date":
            case "java.util.Date":
                return PrimitiveType.Date;
            case "Object":
            case "std::any":
                return PrimitiveType.Object;
            default:
                return PrimitiveType.None;
        }
    }

    public static bool IsBuiltInType(string typeName)
    {
        return GetPrimitiveType(typeName) != PrimitiveType.None;
    }

    /// <summary>
    /// Signed and unsigned integer kinds. Char is not one of them: it only widens to them.
    /// </summary>
    public static bool IsIntegralType(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Int:
            case PrimitiveType.Long:
            case PrimitiveType.Short:
            case PrimitiveType.Byte:
            case PrimitiveType.SByte:
            case PrimitiveType.UnsignedInt:
            case PrimitiveType.UnsignedLong:
            case PrimitiveType.UnsignedShort:
                return true;
            default:
                return false;
        }
    }

    public static bool IsIntegralType(string typeName)
    {
        return IsIntegralType(GetPrimitiveType(typeName));
    }

    public static bool IsNumericType(PrimitiveType type)
    {
        return IsIntegralType(type) || type == PrimitiveType.Double || type == PrimitiveType.Float || type == PrimitiveType.Decimal;
    }

    public static bool IsNumericType(string typeName)
    {
        return IsNumericType(GetPrimitiveType(typeName));
    }

    /// <summary>
    /// Size in bytes of a numeric or char kind, 0 for any other kind.
    /// </summary>
    private static int SizeOf(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Byte:
            case PrimitiveType.SByte:
                return 1;
            case PrimitiveType.Short:
            case PrimitiveType.UnsignedShort:
            case PrimitiveType.Char:
                return 2;
            case PrimitiveType.Int:
            case PrimitiveType.UnsignedInt:
            case PrimitiveType.Float:
                return 4;
            case PrimitiveType.Long:
            case PrimitiveType.UnsignedLong:
            case PrimitiveType.Double:
                return 8;
            case PrimitiveType.Decimal:
                return 16;
            default:
                return 0;
        }
    }

    private static bool IsUnsigned(PrimitiveType type)
    {
        return type == PrimitiveType.Byte || type == PrimitiveType.UnsignedShort || type == PrimitiveType.UnsignedInt || type == PrimitiveType.UnsignedLong || type == PrimitiveType.Char;
    }

    /// <summary>
    /// True when every value of sourceType fits targetType. An integral target must be larger than
    /// the source, and an unsigned target takes no signed source. A floating target takes any
    /// integral or char source and any smaller floating source.
    /// </summary>
    public static bool IsWideningConversion(PrimitiveType sourceType, PrimitiveType targetType)
    {
        if (sourceType == targetType)
            return true;
        if (!IsNumericType(sourceType) && sourceType != PrimitiveType.Char)
            return false;

        if (IsIntegralType(targetType))
        {
            if (!IsIntegralType(sourceType) && sourceType != PrimitiveType.Char)
                return false;
            if (IsUnsigned(targetType))
                return IsUnsigned(sourceType) && SizeOf(sourceType) <= SizeOf(targetType);
            return IsUnsigned(sourceType) ? SizeOf(sourceType) < SizeOf(targetType) : SizeOf(sourceType) <= SizeOf(targetType);
        }

        if (targetType == PrimitiveType.Float || targetType == PrimitiveType.Double || targetType == PrimitiveType.Decimal)
        {
            if (IsIntegralType(sourceType) || sourceType == PrimitiveType.Char)
                return true;
            return SizeOf(sourceType) < SizeOf(targetType);
        }

        return false;
    }

    /// <summary>
    /// The wider of two kinds: the one the other widens to, or the larger one when neither does.
    /// </summary>
    public static PrimitiveType GetWiderType(PrimitiveType firstType, PrimitiveType secondType)
    {
        if (IsWideningConversion(firstType, secondType))
            return secondType;
        if (IsWideningConversion(secondType, firstType))
            return firstType;
        return SizeOf(firstType) >= SizeOf(secondType) ? firstType : secondType;
    }

    /// <summary>
    /// The C++ spelling of a kind, following the string type and std::any options. Object without
    /// std::any, and None, give "".
    /// </summary>
    public static string CppTypeName(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Int:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::int32_t" : "int";
            case PrimitiveType.Long:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::int64_t" : "long long";
            case PrimitiveType.Short:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::int16_t" : "short";
            case PrimitiveType.SByte:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::int8_t" : "signed char";
            case PrimitiveType.Byte:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::uint8_t" : "unsigned char";
            case PrimitiveType.UnsignedShort:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::uint16_t" : "unsigned short";
            case PrimitiveType.UnsignedInt:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::uint32_t" : "unsigned int";
            case PrimitiveType.UnsignedLong:
                return Options.CPlusOptions.UseFixedWidthIntegers ? "std::uint64_t" : "unsigned long long";
            case PrimitiveType.Double:
                return "double";
            case PrimitiveType.Float:
                return "float";
            case PrimitiveType.Decimal:
                return "long double";
            case PrimitiveType.Boolean:
                return "bool";
            case PrimitiveType.IntPtr:
                return "std::intptr_t";
            case PrimitiveType.UIntPtr:
                return "std::uintptr_t";
            case PrimitiveType.Date:
                return "std::chrono::system_clock::time_point";
            case PrimitiveType.Object:
                return Options.CPlusOptions.UseStdAny ? "std::any" : "";
            case PrimitiveType.Char:
                switch (Options.CPlusOptions.StringType)
                {
                    case CppStringType.StdString:
                        return "char";
                    case CppStringType.StdU8String:
                        return "char8_t";
                    case CppStringType.StdU16String:
                        return "char16_t";
                    case CppStringType.StdU32String:
                        return "char32_t";
                    default:
                        return "wchar_t";
                }
            case PrimitiveType.String:
                switch (Options.CPlusOptions.StringType)
                {
                    case CppStringType.StdString:
                        return "std::string";
                    case CppStringType.StdU8String:
                        return "std::u8string";
                    case CppStringType.StdU16String:
                        return "std::u16string";
                    case CppStringType.StdU32String:
                        return "std::u32string";
                    default:
                        return "std::wstring";
                }
            default:
                return "";
        }
    }

    /// <summary>
    /// True when both names denote the same type: equal, or the second is the first qualified by
    /// namespaces or outer types, for example "Foo" and "a.Foo" or "a::Foo".
    /// </summary>
    public static bool NamesMatch(string name, string qualifiedName)
    {
        if (name == qualifiedName)
            return true;
        if (name.Length == 0 || qualifiedName.Length <= name.Length)
            return false;
        return qualifiedName.EndsWith("." + name, System.StringComparison.Ordinal) || qualifiedName.EndsWith("::" + name, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// The registered name of a type (qualified by namespace and outer types), or the name as given
    /// when the symbol table does not know it.
    /// </summary>
    public static string ResolveTypeName(string typeName, int typeArgumentCount)
    {
        if (ConversionSymbolTable.Instance.FindDataType(typeName, typeArgumentCount, out string registeredName) != null)
            return registeredName;
        return typeName;
    }

    /// <summary>
    /// Picks the type that a name means among those registered under its simple name: an exact
    /// match first, otherwise the qualified match sharing the longest prefix with the current
    /// class. A count of -1 accepts any number of type arguments.
    /// </summary>
    public static MiscellaneousStatements SelectDataType(string typeName, int typeArgumentCount, List<MiscellaneousStatements> dataTypes)
    {
        MiscellaneousStatements best = null;
        int bestPrefix = -1;
        string currentClass = EnclosingTypes.Instance.QualifiedClassName;
        foreach (var dataType in dataTypes)
        {
            if (typeArgumentCount != -1 && dataType.GenericCount != typeArgumentCount)
                continue;
            if (dataType.TypeName == typeName)
                return dataType;
            if (NamesMatch(typeName, dataType.TypeName) || NamesMatch(dataType.TypeName, typeName))
            {
                int prefix = 0;
                while (prefix < currentClass.Length && prefix < dataType.TypeName.Length && currentClass[prefix] == dataType.TypeName[prefix])
                    prefix++;
                if (prefix > bestPrefix)
                {
                    best = dataType;
                    bestPrefix = prefix;
                }
            }
        }
        return best;
    }

    /// <summary>
    /// Splits the type of an expression into name, type arguments and array ranks. Literals and
    /// "new" expressions are read from the text unless symbolsOnly is set; anything else is looked
    /// up in the symbol table, with the Java spelling when targetType is set. All outputs are ""
    /// when false is returned.
    /// </summary>
    public static bool TryGetExpressionType(string expression, out string typeName, out string typeArguments, out string arrayRanks, bool targetType = false, bool symbolsOnly = false)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        string text = expression.Trim();
        if (text.Length == 0)
            return false;

        if (!symbolsOnly)
        {
            PrimitiveType literalType = GetLiteralType(text);
            if (literalType != PrimitiveType.None)
            {
                typeName = targetType ? JavaTypeName(literalType) : CppTypeName(literalType);
                return typeName.Length > 0;
            }

            if (text.StartsWith("new ", System.StringComparison.Ordinal))
            {
                string created = text.Substring("new ".Length).TrimStart();
                int end = 0;
                while (end < created.Length && (char.IsLetterOrDigit(created[end]) || created[end] == '_' || created[end] == '.' || created[end] == ':'))
                    end++;
                if (end > 0)
                {
                    typeName = created.Substring(0, end);
                    string rest = created.Substring(end).TrimStart();
                    if (rest.StartsWith('<'))
                    {
                        int close = BracketHelper.FindClosingBracket(rest, 0);
                        if (close > -1)
                        {
                            typeArguments = rest.Substring(0, close + 1);
                            rest = rest.Substring(close + 1).TrimStart();
                        }
                    }
                    while (rest.StartsWith('['))
                    {
                        int close = rest.IndexOf(']');
                        if (close == -1)
                            break;
                        arrayRanks += "[]";
                        rest = rest.Substring(close + 1).TrimStart();
                    }
                    return true;
                }
            }
        }

        if (targetType)
            return ConversionSymbolTable.Instance.TryGetTargetExpressionType(text, out typeName, out typeArguments, out arrayRanks);
        return ConversionSymbolTable.Instance.TryGetExpressionType(text, out typeName, out typeArguments, out arrayRanks);
    }

    public static string GetExpressionTypeName(string expression, bool targetType)
    {
        TryGetExpressionType(expression, out string typeName, out _, out _, targetType, false);
        return typeName;
    }

    /// <summary>
    /// Kind of the value of an expression; an array or an unknown type gives None.
    /// </summary>
    public static PrimitiveType GetExpressionPrimitiveType(string expression)
    {
        if (TryGetExpressionType(expression, out string typeName, out string typeArguments, out string arrayRanks, false, false) && typeArguments.Length == 0 && arrayRanks.Length == 0)
            return GetPrimitiveType(typeName);
        return PrimitiveType.None;
    }

    public static bool IsStringExpression(string expression)
    {
        return GetExpressionPrimitiveType(expression) == PrimitiveType.String;
    }

    public static bool IsIntegerExpression(string expression)
    {
        return IsIntegralType(GetExpressionPrimitiveType(expression));
    }

    /// <summary>
    /// True when the word at index belongs to a longer qualified name: it follows a '.' or "::",
    /// or, with checkFollowing set, a '.' follows it.
    /// </summary>
    public static bool IsQualifiedNameAt(string line, int index, string word, bool checkFollowing)
    {
        int before = index - 1;
        while (before > -1 && line[before] == ' ')
            before--;
        if (before > -1 && (line[before] == '.' || line[before] == ':'))
            return true;
        if (checkFollowing)
        {
            int after = index + word.Length;
            while (after < line.Length && line[after] == ' ')
                after++;
            if (after < line.Length && line[after] == '.')
                return true;
        }
        return false;
    }

    private static string JavaTypeName(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Int:
                return "int";
            case PrimitiveType.Long:
                return "long";
            case PrimitiveType.Float:
                return "float";
            case PrimitiveType.Double:
                return "double";
            case PrimitiveType.Char:
                return "char";
            case PrimitiveType.Boolean:
                return "boolean";
            case PrimitiveType.String:
                return "String";
            default:
                return "";
        }
    }

    /// <summary>
    /// Kind of a Java literal: string, char, boolean or number (a suffix or a decimal point picks
    /// the number kind). Anything else gives None.
    /// </summary>
    private static PrimitiveType GetLiteralType(string text)
    {
        if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
            return PrimitiveType.String;
        if (text.Length > 2 && text[0] == '\'' && text[text.Length - 1] == '\'')
            return PrimitiveType.Char;
        if (text == "true" || text == "false")
            return PrimitiveType.Boolean;

        string number = text[0] == '-' || text[0] == '+' ? text.Substring(1).TrimStart() : text;
        if (number.Length == 0 || !(char.IsDigit(number[0]) || number[0] == '.' && number.Length > 1 && char.IsDigit(number[1])))
            return PrimitiveType.None;
        foreach (char c in number)
        {
            if (!char.IsLetterOrDigit(c) && c != '.' && c != '_' && c != '+' && c != '-')
                return PrimitiveType.None;
        }

        bool isHex = number.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase) || number.StartsWith("0b", System.StringComparison.OrdinalIgnoreCase);
        char last = char.ToLowerInvariant(number[number.Length - 1]);
        if (last == 'l')
            return PrimitiveType.Long;
        if (!isHex)
        {
            if (last == 'f')
                return PrimitiveType.Float;
            if (last == 'd' || number.IndexOf('.') > -1 || number.IndexOf('e') > -1 || number.IndexOf('E') > -1)
                return PrimitiveType.Double;
        }
        return PrimitiveType.Int;
    }

    // The names other passes use for the members above.
    public static bool IsNumeric(PrimitiveType type) => IsNumericType(type);

    public static PrimitiveType GetBasicType(string typeName) => GetPrimitiveType(typeName);

    public static PrimitiveType InferBasicType(string expression) => GetExpressionPrimitiveType(expression);

    public static bool IsStringArgument(string expression) => IsStringExpression(expression);

    public static bool TrySplitType(string expression, out string typeName, out string typeArguments, out string arrayRanks, bool targetType, bool symbolsOnly) => TryGetExpressionType(expression, out typeName, out typeArguments, out arrayRanks, targetType, symbolsOnly);

    public static bool TryGetVariableType(string expression, out string typeName, out string typeArguments, out string arrayRanks, bool targetType, bool symbolsOnly) => TryGetExpressionType(expression, out typeName, out typeArguments, out arrayRanks, targetType, symbolsOnly);

    public static bool SplitTypeArguments(string expression, out string typeName, out string typeArguments, out string arrayRanks, bool targetType, bool symbolsOnly) => TryGetExpressionType(expression, out typeName, out typeArguments, out arrayRanks, targetType, symbolsOnly);

    public static bool IsMemberAccessAt(string line, int index, string word, bool checkFollowing) => IsQualifiedNameAt(line, index, word, checkFollowing);

    public static string GetDeclaredType(string expression, bool targetType) => GetExpressionTypeName(expression, targetType);

    /// <summary>
    /// True when the expression is a variable whose type is held through a pointer and smart
    /// pointers are on, so it is a std::shared_ptr.
    /// </summary>
    public bool IsSharedPointer(string expression)
    {
        return Options.CPlusOptions.UseSmartPointers && IsPointerVariable(expression);
    }

    /// <summary>
    /// True when the expression is a variable whose type is held through a plain pointer.
    /// </summary>
    public bool IsSimpleReference(string expression)
    {
        return !Options.CPlusOptions.UseSmartPointers && IsPointerVariable(expression);
    }

    private static bool IsPointerVariable(string expression)
    {
        var variable = ConversionSymbolTable.Instance.FindVariable(expression.Trim());
        return variable != null && variable.Type != null && variable.Type.RequiresPointer;
    }

    /// <summary>
    /// True when a written type name can denote a type of that namespace: it is unqualified, or its
    /// qualifier ('.' or "::" separated) is the namespace or ends it.
    /// </summary>
    public static bool Matches(string writtenName, string typeNamespace)
    {
        string name = writtenName.Replace("::", ".");
        int lastDot = name.LastIndexOf('.');
        if (lastDot == -1)
            return true;
        string qualifier = name.Substring(0, lastDot);
        return typeNamespace == qualifier || typeNamespace.EndsWith("." + qualifier, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// True when the name at start is not code to rename: it stands in a string literal, on an
    /// import or package line, or (with checkMemberAccess set) after a member access dot.
    /// </summary>
    public static bool IsExcluded(string line, int start, string writtenName, bool checkMemberAccess)
    {
        if (StringHelper.IsInStringLiteral(line, start))
            return true;
        string trimmed = line.TrimStart();
        if (trimmed.StartsWith("import ", System.StringComparison.Ordinal) || trimmed.StartsWith("package ", System.StringComparison.Ordinal))
            return true;
        return checkMemberAccess && IsQualifiedNameAt(line, start, writtenName, false);
    }

    /// <summary>
    /// The C++ spelling of a Java type name.
    /// </summary>
    public static string Correct(string typeName) => JavaToCPlusTypes.ConvertTypeName(typeName);

    public static string ToCpp(string typeName) => JavaToCPlusTypes.ConvertTypeName(typeName);

    public static string ToCPlusType(string typeName) => JavaToCPlusTypes.ConvertTypeName(typeName);

    /// <summary>
    /// The C++ spelling of a type without its type arguments, for example "std::vector" for
    /// "ArrayList&lt;String&gt;".
    /// </summary>
    public static string GetBaseType(string typeName) => TypeArgumentLogic.GetBaseName(JavaToCPlusTypes.ConvertTypeName(typeName));

    /// <summary>
    /// How a converted type name is used: String for the string types, Object for Object, None for
    /// the value and primitive types, Other for any other class type.
    /// </summary>
    public static BasicTypeKind Classify(string convertedType)
    {
        switch (GetPrimitiveType(convertedType))
        {
            case PrimitiveType.String:
                return BasicTypeKind.String;
            case PrimitiveType.Object:
                return BasicTypeKind.Object;
            case PrimitiveType.None:
                return convertedType.Trim().Length > 0 ? BasicTypeKind.Other : BasicTypeKind.None;
            default:
                return BasicTypeKind.None;
        }
    }

    /// <summary>
    /// NamesMatch in either order: one name is the other, possibly qualified.
    /// </summary>
    public static bool Match(string firstName, string secondName) => NamesMatch(firstName, secondName) || NamesMatch(secondName, firstName);

    public static bool IsValueType(string typeName) => JavaToCPlusTypes.IsValueType(typeName);

    public static string MapTypeName(string typeName) => JavaToCPlusTypes.ConvertTypeName(typeName);

    public static bool IsWrapperType(string typeName) => JavaTypeInfo.IsWrapperType(typeName);

    /// <summary>
    /// The primitive of a wrapper name ("int" for "Integer"), "" for any other name.
    /// </summary>
    public static string ToPrimitive(string typeName) => JavaTypeInfo.GetPrimitiveType(typeName);

    /// <summary>
    /// The declaration split into its Java type name, C++ type name, both type-argument lists, array
    /// suffix and the rest (the declared name and anything after it).
    /// </summary>
    public static bool SplitDeclaration(string declaration, out string typeName, out string convertedTypeName, out string typeArguments, out string convertedTypeArguments, out string arraySuffix, out string remainder) => JavaToCPlusTypes.ParseTypeName(declaration, out typeName, out convertedTypeName, out typeArguments, out convertedTypeArguments, out arraySuffix, out remainder);

    /// <summary>
    /// Type text without white space, so spellings that differ only in spacing compare equal.
    /// </summary>
    public static string Normalize(string typeText)
    {
        var normalized = new System.Text.StringBuilder(typeText.Length);
        foreach (char c in typeText)
            if (!char.IsWhiteSpace(c))
                normalized.Append(c);
        return normalized.ToString();
    }

    /// <summary>
    /// The Java primitive a name spells exactly; wrapper names and every other name give NONE.
    /// </summary>
    public static StrictPrimitiveTypes JavaPrimitiveToken(string typeName)
    {
        switch (typeName.Trim())
        {
            case "boolean":
                return StrictPrimitiveTypes.BOOLEAN;
            case "byte":
                return StrictPrimitiveTypes.BYTE;
            case "char":
                return StrictPrimitiveTypes.CHAR;
            case "short":
                return StrictPrimitiveTypes.SHORT;
            case "int":
                return StrictPrimitiveTypes.INT;
            case "long":
                return StrictPrimitiveTypes.LONG;
            case "float":
                return StrictPrimitiveTypes.FLOAT;
            case "double":
                return StrictPrimitiveTypes.DOUBLE;
            default:
                return StrictPrimitiveTypes.NONE;
        }
    }

    /// <summary>
    /// A value type that is not a primitive: the Optional value types, std types, type parameters,
    /// Map.Entry and the converted code's enums.
    /// </summary>
    public static bool IsStructType(string typeName) => GetPrimitiveType(typeName) == PrimitiveType.None && JavaToCPlusTypes.IsValueType(typeName);

    /// <summary>
    /// A struct type small enough to pass by value: any struct type that is no std container.
    /// </summary>
    public static bool IsSimpleStruct(string typeName) => IsStructType(typeName) && !IsStdContainer(typeName);

    private static readonly HashSet<string> StdContainers = new HashSet<string> { "array", "vector", "deque", "forward_list", "list", "set", "map", "multiset", "multimap", "unordered_set", "unordered_map", "unordered_multiset", "unordered_multimap", "stack", "queue", "priority_queue" };

    /// <summary>
    /// True for a C++ standard container such as "std::vector&lt;int&gt;".
    /// </summary>
    public static bool IsStdContainer(string typeName)
    {
        string name = typeName.Trim();
        if (!name.StartsWith("std::", System.StringComparison.Ordinal))
            return false;
        int angle = name.IndexOf('<');
        return StdContainers.Contains((angle > -1 ? name.Substring(0, angle) : name).Substring("std::".Length).Trim());
    }

    /// <summary>
    /// The qualifiers the parameter type already carries: a leading "const" and a trailing '&amp;'.
    /// </summary>
    public static void Classify(string typeName, out bool isConst, out bool isReference)
    {
        string name = typeName.Trim();
        isConst = name.StartsWith("const ", System.StringComparison.Ordinal);
        isReference = name.EndsWith('&');
    }

    public static string Map(string typeName) => MapTypeName(typeName);

    /// <summary>
    /// The value a variable of the converted type starts with: 0, false, an empty string, nullptr and
    /// so on. The variable's name plays no part.
    /// </summary>
    public static string GetDefaultValue(string variableName, string typeName) => JavaToCPlusTranslator.JavaConversion.GetDefaultValue(typeName, "", false);

    /// <summary>
    /// True for a Java collection type (List, Map, Set, their implementations...), also written
    /// with "::".
    /// </summary>
    public static bool IsCollectionType(string typeName) => ExpressionHelper.IsJavaCollectionType(typeName);

    /// <summary>
    /// The type that ends the text, with its type arguments and array brackets: "List&lt;String&gt;"
    /// for "public static List&lt;String&gt;". It is always the exact end of the text; "" when the
    /// text does not end in a type.
    /// </summary>
    public static string GetTrailingType(string text)
    {
        int i = text.Length - 1;
        while (i > 0 && text[i] == ']')
        {
            int open = text.LastIndexOf('[', i);
            if (open < 0)
                return "";
            i = open - 1;
            while (i >= 0 && char.IsWhiteSpace(text[i]))
                i--;
        }

        if (i >= 0 && text[i] == '>')
        {
            int open = BracketHelper.FindOpeningAngleBracket(text, i);
            if (open < 0)
                return "";
            i = open - 1;
            while (i >= 0 && char.IsWhiteSpace(text[i]))
                i--;
        }

        while (i >= 0 && (IdentifierHelper.IsIdentifierChar(text[i]) || text[i] == '.'))
            i--;

        return text.Substring(i + 1).TrimStart();
    }

    private static readonly HashSet<string> StaticFrameworkClasses = new HashSet<string>
    {
        "Math", "StrictMath", "System", "Runtime", "Thread", "Objects", "Arrays", "Collections", "Collectors",
        "String", "Character", "Boolean", "Byte", "Short", "Integer", "Long", "Float", "Double",
        "Optional", "Stream", "IntStream", "LongStream", "DoubleStream", "Executors", "TimeUnit",
        "Map.Entry", "AbstractMap.SimpleEntry", "AbstractMap.SimpleImmutableEntry", "Thread.State", "Character.UnicodeBlock"
    };

    /// <summary>
    /// True for a Java library class whose members code reaches through the class name, such as
    /// Math or Collections, and for the library's nested classes such as Map.Entry. A "java.lang."
    /// or "java.util." prefix and "::" separators are allowed.
    /// </summary>
    public static bool IsStaticClass(string name)
    {
        string typeName = name.Trim().Replace("::", ".");
        foreach (string package in new[] { "java.lang.", "java.util.stream.", "java.util.concurrent.", "java.util." })
        {
            if (typeName.StartsWith(package, System.StringComparison.Ordinal))
            {
                typeName = typeName.Substring(package.Length);
                break;
            }
        }
        return StaticFrameworkClasses.Contains(typeName);
    }
}
