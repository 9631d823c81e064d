/*
 * Rewrites expression strings according to the declared type of an identifier, producing C++ forms
 * such as std::nullopt, .value() calls, filled-in template arguments and lambda wrappers.
 * IdentifierType reads a type name, template arguments and postfix once, in its constructor, and
 * sets a handful of flags. ConvertValue then tries its rewrites in a fixed order and stops at the
 * first one that reports a change. Identifier keeps a variable's written and resolved types and
 * rebuilds its IdentifierType whenever ResolveGenericType or Reset changes them. EnclosingTypes is
 * a single shared stack of the types being translated, whose top is the current type.
 * MethodCallContext uses UpcastResolver and ParentMethodConverter to rewrite calls made through
 * this, base or a qualifier.
 */
using System.Collections.Generic;
using JavaToCPlusTranslator;
using LorriVik;
using Parameters = IdentifierHelper;

namespace JavaToCPlusLogic;
/// <summary>
/// Holds no mutable state: every field is readonly and both properties are get-only, so an instance
/// can be shared freely, as Identifier.Clone does.
/// </summary>
internal sealed class IdentifierType
{
    /// <summary>
    /// _typeName and _templateArguments can differ from the constructor arguments: an optional that
    /// wraps a primitive is stored as the primitive itself.
    /// </summary>
    private readonly string _typeName;
    private readonly string _postfix;
    private readonly string _templateArguments;
    private readonly bool _isVector;
    private readonly bool _isMap;
    private readonly bool _isString;
    private readonly bool _isFunctionalInterface;
    /// <summary>
    /// _lambdaParameters is the functional interface's parameter list as given, and
    /// _lambdaArguments is the list of parameter names used to forward a call; both are set only
    /// for functional interfaces.
    /// </summary>
    private readonly string _lambdaParameters;
    private readonly string _lambdaArguments;
    private readonly bool _isOptional;

    /// <summary>
    /// None whenever there is a postfix or template arguments, or the name itself ends in '&gt;' or
    /// ']'; for an optional of a primitive it is the wrapped primitive.
    /// </summary>
    public PrimitiveType Primitive { get; }

    /// <summary>
    /// Set only for functional interfaces and null otherwise; ConvertValue reads its Length only
    /// after it has checked _isFunctionalInterface.
    /// </summary>
    public string ReturnType { get; }

    public IdentifierType(string typeName, string templateArguments, string postfix)
    {
        _typeName = typeName;
        _templateArguments = templateArguments;
        _postfix = postfix;

        // Arrays, templated types and names that carry their own brackets skip the primitive
        // lookup completely.
        if (_postfix.Length > 0 || _templateArguments.Length > 0 || _typeName.EndsWith('>') ||
            _typeName.EndsWith(']'))
        {
            Primitive = PrimitiveType.None;
        }
        else
        {
            Primitive = TypeClassifier.GetPrimitiveType(_typeName);
        }

        // std::optional is recognised only when its arguments are passed separately, for example
        // as the name "std::optional" with the arguments "<int>".
        if (_postfix.Length == 0 && Primitive is PrimitiveType.None && _templateArguments.Length > 0)
        {
            _isOptional = _typeName == "std::optional";
        }

        if (_isOptional)
        {
            // Suppose the first argument is a primitive, as "int" in "<int>" is expected to be.
            // The stored type then becomes that primitive with no template arguments, while
            // _isOptional stays true. Otherwise Primitive falls back to None and the names are
            // kept as they are.
            var optionalValueType = Templates.GetFirstArgument(_templateArguments);
            Primitive = TypeClassifier.GetPrimitiveType(optionalValueType);
            if (Primitive != PrimitiveType.None)
            {
                _typeName = optionalValueType;
                _templateArguments = "";
            }
        }

        // A postfix stops classification here, so an array type never gets the vector, map, string
        // or functional-interface flag.
        if (_postfix.Length > 0)
        {
            return;
        }

        if (Primitive == PrimitiveType.None)
        {
            if (_templateArguments.Length > 0)
            {
                // Template arguments are required, so a bare "std::vector" sets neither the vector
                // flag nor the map flag.
                if (_typeName == "std::vector")
                {
                    _isVector = true;
                }
                else if (_typeName == "std::map" ||
                         _typeName == "std::unordered_map")
                {
                    _isMap = true;
                }
            }

            // Checked only when the conversion option is on and JavaTypeInfo knows the name; the
            // out values supply the lambda's return type and parameter list.
            if (Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && JavaTypeInfo.IsFunctionalInterface(
                    _typeName, out _, out var returnType, out var parameterList))
            {
                _isFunctionalInterface = true;
                ReturnType = returnType;
                _lambdaParameters = parameterList;
                if (string.IsNullOrWhiteSpace(parameterList))
                {
                    _lambdaArguments = "";
                }
                else
                {
                    // The names are collected in parameter order: each part of the split list is
                    // trimmed, passed through GetName, and the results are joined with ", ".
                    var argsInIndexOrder = "";
                    var arguments = TextUtils.SplitTopLevel(parameterList, ',', false);
                    for (var i = 0; i < arguments.Count; i++)
                    {
                        if (i > 0)
                        {
                            argsInIndexOrder += ", ";
                        }

                        var arg = Parameters.GetName(arguments[i].Trim(), -1);
                        argsInIndexOrder += arg;
                    }

                    _lambdaArguments = argsInIndexOrder;
                }
            }
        }
        else if (Primitive == PrimitiveType.String)
        {
            // Only a primitive String sets this flag; an optional that wraps a string reaches it
            // through the optional unwrapping above.
            _isString = true;
        }
    }

    /// <summary>
    /// The order of the steps matters because each one returns as soon as it succeeds. Operand
    /// rewrites come first, then null handling, then stripping optional from casts, then appending
    /// .value(), then filling "&lt;&gt;", and last the collection and lambda rewrites. When
    /// isReference is true, null is not turned into std::nullopt or a default-constructed std type.
    /// </summary>
    public bool ConvertValue(ref string expression, bool isReference)
    {
        if (ConvertOperands(ref expression))
        {
            return true;
        }

        // When this type is a string, null becomes the default string value. When it is an
        // optional or an std:: type held by value, null becomes std::nullopt or a default
        // construction; for example "std::vector" with "<int>" gives "std::vector<int>()". In any
        // other case null falls through to the later steps.
        if (expression == Keywords.Null)
        {
            if (_isOptional && !isReference)
            {
                expression = "std::nullopt";
                return true;
            }

            if (_isString)
            {
                expression = TypeMapper.GetDefaultValue(PrimitiveType.String);
                return true;
            }

            if (!isReference &&
                StringSearch.StartsWith(_typeName, "std::"))
            {
                expression = _typeName + _templateArguments + "()";
                return true;
            }
        }

        // Only for types without template arguments. With the type "int",
        // "static_cast<std::optional<int>>(x)" gives "static_cast<int>(x)": the first ">>" closes
        // the cast, and the text after it, "(x)", is kept.
        if (_templateArguments.Length == 0)
        {
            var casteOne = "static_cast<std::optional<" + _typeName + ">>";
            if (StringSearch.StartsWith(expression, casteOne))
            {
                var index = StringSearch.IndexOf(expression, ">>");
                expression = "static_cast<" + _typeName + ">" +
                      expression.Substring(index + (">>").Length);
                return true;
            }

            // Uses the same first-">>" slicing as above, but for std::any_cast.
            var anycast = "std::any_cast<std::optional<" + _typeName + ">>";
            if (StringSearch.StartsWith(expression, anycast))
            {
                var index = StringSearch.IndexOf(expression, ">>");
                expression = "std::any_cast<" + _typeName + ">" +
                      expression.Substring(index + (">>").Length);
                return true;
            }
        }

        // Skipped when this type is itself an optional, because then an optional value needs no
        // unwrapping. AppendOptionalValue also declines when Primitive is None.
        if (!_isOptional && AppendOptionalValue(ref expression, Primitive))
        {
            return true;
        }

        // Fills an empty "<>". With the type "std::vector", the arguments "<int>" and the
        // expression "std::vector <>()", the space is removed first. If the first "<>" token is
        // then not inside round brackets, every "<>" is replaced, giving "std::vector<int>()"
        // after spacing is normalised.
        if (_templateArguments.Length > 0 && expression.IndexOf('<') > -1)
        {
            expression = TextUtils.Replace(expression, _typeName + " <>", _typeName + "<>", true, true);
            var startIndex = TextUtils.IndexOfToken(expression, "<>", 0, true);
            if (startIndex > -1 && !Brackets.IsInside(expression, startIndex, BracketType.Round))
            {
                expression = TextUtils.Replace(expression, "<>", _templateArguments, true, true);
                TemplateSpacing.Normalize(ref expression);
                return true;
            }
        }

        // The vector and map flags exclude each other, so at most one collection rewrite is tried.
        if (_isVector)
        {
            if (CollectionInitializers.ConvertVector(ref expression, _typeName, _templateArguments))
            {
                return true;
            }
        }
        else if (_isMap)
        {
            if (CollectionInitializers.ConvertMap(ref expression, _typeName, _templateArguments))
            {
                return true;
            }
        }
        else if (_isFunctionalInterface && !StringSearch.StartsWith(expression,"(") && !StringSearch.StartsWith(expression, "["))
        {
            if (ReturnType.Length > 0)
            {
                expression = "[&] (" + _lambdaParameters + ") { return " + expression + "(" + _lambdaArguments + "); }";
            }
            else
            {
                expression = "[&] (" + _lambdaParameters + ") { " + expression + "(" + _lambdaArguments + "); }";
            }

            return true;
        }

        // False means no step reported a change. The space removed around "<>" above can still
        // have altered the text.
        return false;
    }

    /// <summary>
    /// Recurses into ConvertValue for each side of a binary expression, treating each side as a
    /// value and not a reference. The right side is replaced first, so a length change there leaves
    /// startIndex, the left operand's position, still correct.
    /// </summary>
    private bool ConvertOperands(ref string expression)
    {
        if (ExpressionParser.TrySplitBinary(expression, out var startIndex, out var leftOperand,
                out var rightStart, out var rightOperand))
        {
            var changedRight = false;
            // Simple operands are never rewritten. The length is saved first because ConvertValue
            // replaces the operand string in place.
            if (!ExpressionParser.IsSimple(rightOperand))
            {
                var rightLength = rightOperand.Length;
                if (ConvertValue(ref rightOperand, false))
                {
                    changedRight = true;
                    expression = StringSearch.ReplaceRange(expression, rightStart, rightLength,
                        rightOperand);
                }
            }

            var changedLeft = false;
            if (!ExpressionParser.IsSimple(leftOperand))
            {
                var leftLength = leftOperand.Length;
                if (ConvertValue(ref leftOperand, false))
                {
                    changedLeft = true;
                    expression = StringSearch.ReplaceRange(expression, startIndex, leftLength, leftOperand);
                }
            }

            // Returns true if either side changed; unchanged operands leave the whole expression
            // to the caller's later steps.
            if (changedLeft || changedRight)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles two cases. The first is a declaration whose type is found after endIndex; its
    /// initializer is converted. The second is an assignment whose target is found before
    /// startIndex. Nothing happens when the last non-space character before startIndex is ')'.
    /// </summary>
    public void ConvertAssignedValue(ref string line, ref int startIndex, ref int endIndex)
    {
        if (startIndex > 0 && TextUtils.PreviousNonSpaceChar(line, startIndex - 1) == ')')
        {
            return;
        }

        if (endIndex < line.Length)
        {
            var variableType = ExpressionParser.GetDeclaredType(line, endIndex, out var isReferenceType);
            if (variableType.Length > 0)
            {
                // Takes the position just past the first occurrence of the type text at or after
                // endIndex. The expression is read from one character before that position.
                var equalsSignIndex = StringSearch.IndexOf(line, variableType, endIndex) + variableType.Length;
                var expression = ExpressionParser.GetExpressionAfter(line, equalsSignIndex - 1, ExpressionStop.None).Trim();
                var expressionLength = expression.Length;
                if (expressionLength == 0)
                {
                    return;
                }
                // Trimming loses the expression's offset, so it is found again as the first match
                // at or after that position.
                var expressionIndex = StringSearch.IndexOf(line, expression, equalsSignIndex);
                if (ConvertValue(ref expression, isReferenceType))
                {
                    line = StringSearch.ReplaceRange(line, expressionIndex, expressionLength, expression);
                }

                // The declaration case returns even when nothing was converted, so the assignment
                // case is never tried for the same line.
                return;
            }
        }

        if (startIndex > 0)
        {
            // A '.' after the identifier means a member access, so no assigned value is converted.
            if (endIndex < line.Length && TextUtils.NextNonSpaceChar(line, endIndex) == '.')
            {
                return;
            }

            var variableType = ExpressionParser.GetAssignedVariableType(line, startIndex);
            if (variableType.Length > 0)
            {
                // Starts from the last occurrence of the type text before startIndex. The value is
                // converted as a reference, so null is not turned into std::nullopt or a default
                // construction.
                var expressionIndex = StringSearch.LastIndexOf(line, variableType, startIndex - 1);
                var expression = ExpressionParser.GetExpressionAt(line, expressionIndex, ExpressionStop.None).Trim();
                var expressionLength = expression.Length;
                if (expressionLength == 0)
                {
                    return;
                }
                var expressionIndexTemp = StringSearch.LastIndexOf(line, expression, expressionIndex);
                if (ConvertValue(ref expression, true))
                {
                    line = StringSearch.ReplaceRange(line, expressionIndexTemp, expressionLength,
                        expression);
                    // The replaced text starts before startIndex, so both indices shift by the
                    // change in length; for example, a 5-character value rewritten to 13
                    // characters moves both by 8.
                    startIndex += expression.Length - expressionLength;
                    endIndex += expression.Length - expressionLength;
                }
            }
        }
    }

    /// <summary>
    /// Appends .value() when the expression splits as a std::optional type with template arguments
    /// and no postfix, and a primitive target is given. A numeric wrapped type must widen to the
    /// target; any other wrapped type must match it exactly. For example, a long target with
    /// std::optional&lt;int&gt; gives "expr.value()", or "(expr).value()" when NeedsParentheses
    /// says so.
    /// </summary>
    public static bool AppendOptionalValue(ref string expression, PrimitiveType targetType)
    {
        if (targetType is not PrimitiveType.None &&
            TypeClassifier.TrySplitType(expression.TrimStart(), out var identifier, out var templatedArg, out var postfix,
                false, false) && templatedArg.Length > 0 && postfix.Length == 0 && identifier == "std::optional")
        {
            var optionalValueType = Templates.GetFirstArgument(templatedArg);
            var optionalValuePrimitiveType = TypeClassifier.GetPrimitiveType(optionalValueType);
            // Numeric types never use the exact-match branch below. A numeric type that does not
            // widen simply returns false.
            if (TypeClassifier.IsNumeric(optionalValuePrimitiveType))
            {
                if (TypeClassifier.IsWideningConversion(optionalValuePrimitiveType, targetType))
                {
                    if (ExpressionParser.NeedsParentheses(expression))
                    {
                        expression = "(" + expression + ").value()";
                    }
                    else
                    {
                        expression = expression + ".value()";
                    }

                    return true;
                }
            }
            else if (TypeClassifier.GetPrimitiveType(optionalValueType) == targetType)
            {
                if (ExpressionParser.NeedsParentheses(expression))
                {
                    expression = "(" + expression + ").value()";
                }
                else
                {
                    expression = expression + ".value()";
                }

                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// A variable or parameter. TypeName is the registry's full name when the registry knows the type,
/// while DeclaredType keeps the name exactly as written.
/// </summary>
internal sealed class Identifier
{
    public string Name { get; }

    public bool IsFinal { get; }

    public TypeReference DeclaredType { get; private set; }

    public string TypeName { get; private set; }

    public string TemplateArguments { get; private set; }

    public string Postfix { get; private set; }

    public IdentifierType TypeInfo { get; private set; }

    /// <summary>
    /// Starts empty. Clone replaces the reference it shares after MemberwiseClone with the result
    /// of CollectionCloner.Clone.
    /// </summary>
    public HashSet<PrimitiveType> PossibleTypes { get; private set; } = [];

    public Identifier(string name, string typeName, string postfix, string templateArguments, bool isFinal)
    {
        // The argument count is part of the registry lookup and is 0 when there are no template
        // arguments; without a match the written name is kept.
        var templateCount = templateArguments.Length > 0 ? Templates.CountArguments(templateArguments) : 0;
        if (TypeRegistry.Instance.TryGetType(typeName, templateCount, out var type))
        {
            TypeName = type.FullName;
        }
        else
        {
            TypeName = typeName;
        }

        Postfix = postfix;
        declaredPostfix = postfix;
        TemplateArguments = templateArguments;
        DeclaredType = new TypeReference(typeName, templateArguments);
        Name = name;
        IsFinal = isFinal;

        // Runs last, because it reads TypeName, TemplateArguments and Postfix, which are all set
        // above.
        UpdateTypeInfo();
    }

    /// <summary>
    /// MemberwiseClone is shallow. PossibleTypes and DeclaredType are replaced afterwards, while
    /// TypeInfo stays shared; it is never altered, only replaced by UpdateTypeInfo.
    /// </summary>
    public Identifier Clone
    {
        get
        {
            var clone = (Identifier)MemberwiseClone();
            if (PossibleTypes != null)
            {
                clone.PossibleTypes = CollectionCloner.Clone<PrimitiveType>(PossibleTypes,
                    null);
            }

            if (DeclaredType != null)
            {
                clone.DeclaredType = DeclaredType.Clone;
            }

            return clone;
        }
    }

    /// <summary>
    /// Acts only when the declared type is a generic parameter (index greater than -1) and the
    /// enclosing types supply a non-empty argument. The parameter mark is then cleared, and the
    /// argument is split into name, template arguments and postfix.
    /// </summary>
    public void ResolveGenericType()
    {
        if (DeclaredType.GenericParameterIndex > -1)
        {
            var refVariable = EnclosingTypes.Instance.GetGenericArgument(DeclaredType.GenericParameterIndex);
            if (refVariable.Length > 0)
            {
                DeclaredType.ClearGenericParameter();
                ExpressionParser.SplitTypeName(refVariable, out var type, out var templateArg,
                    out var postfixName);
                TypeName = type;
                TemplateArguments = templateArg;
                Postfix = postfixName;
                UpdateTypeInfo();
            }
        }
    }

    /// <summary>
    /// Works on local copies, so the identifier's own TypeName and Postfix keep their values. When
    /// the vectors-for-arrays option is on, a postfix is converted into the type and template
    /// arguments instead.
    /// </summary>
    private void UpdateTypeInfo()
    {
        var postfixToHandle = Postfix;
        var types = TypeName;
        var template = TemplateArguments;

        if (Options.CPlusOptions.UseVectorsForArrays)
        {
            if (postfixToHandle.Length > 0)
            {
                TypeMapper.ConvertArrayPostfix(ref postfixToHandle, ref types,
                    ref template);
            }
        }

        TypeInfo = new IdentifierType(types, template, postfixToHandle);
    }

    /// <summary>
    /// Returns the same kind of copy as Clone.
    /// </summary>
    public Identifier ClonedCopy => Clone;

    /// <summary>
    /// Set only in the constructor. Reset copies it back after ResolveGenericType has overwritten
    /// Postfix.
    /// </summary>
    private string declaredPostfix;

    /// <summary>
    /// Undoes ResolveGenericType: the declared type, type arguments and postfix come back. A type
    /// parameter is no registered type, so its TypeName was its written name.
    /// </summary>
    public void Reset()
    {
        // A false result from RestoreGenericParameter leaves all fields unchanged.
        if (!DeclaredType.RestoreGenericParameter())
        {
            return;
        }

        TypeName = DeclaredType.Name;
        TemplateArguments = DeclaredType.TypeArguments;
        Postfix = declaredPostfix;
        UpdateTypeInfo();
    }
}

/// <summary>
/// Reachable only through Instance. Most members read the top entry and return false, "", an empty
/// list or null when the stack is empty, so callers of BaseTypeMembers and DeferredStatements must
/// expect null.
/// </summary>
internal sealed class EnclosingTypes : TypeScopeStack
{
    private EnclosingTypes()
    {
    }

    public static EnclosingTypes Instance { get; } = new();

    public void EnterType(string name, IReadOnlyList<string> baseTypes,
        IReadOnlyDictionary<string, List<string>> importedNames, TypeKind kind, string templateDeclaration, bool isInterface, bool isStatic,
        bool isAbstract, IReadOnlyList<string> genericParameters)
    {
        // Entering the type that is already on top does nothing, so a repeated entry adds no
        // duplicate level.
        if (TypeStack.Count > 0 && TypeStack.Peek().Name == name)
        {
            return;
        }

        EnclosingType item = new(name, baseTypes, kind, templateDeclaration, isInterface,
            isStatic, isAbstract, genericParameters, importedNames);
        TypeStack.Push(item);

        // The refreshes run after the push, so the new top entry is already in place when they
        // run.
        RefreshLookups();
        RefreshGenericParameters();
    }

    public bool CurrentTypeExtendsStdType
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).ExtendsStdType; }
    }

    public string CurrentTemplateDeclaration
    {
        get
        {
            if (TypeStack.Count > 0)
            {
                return ((EnclosingType)TypeStack.Peek()).TemplateDeclaration;
            }

            return "";
        }
    }

    public bool CurrentTypeFlagged
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).Flagged; }
    }

    public void FlagCurrentType()
    {
        if (TypeStack.Count > 0)
        {
            ((EnclosingType)TypeStack.Peek()).Flagged = true;
        }
    }

    /// <summary>
    /// Checks every level of the stack, not just the current type.
    /// </summary>
    public bool AnyEnclosingTypeIsTemplate
    {
        get
        {
            if (TypeStack == null || TypeStack.Count == 0)
            {
                return false;
            }

            foreach (EnclosingType type in TypeStack.ToArray())
            {
                if (type.TemplateDeclaration.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// CopyTo puts the innermost type first, so walking the array backwards builds the prefix from
    /// the outermost type inwards. For example, "Outer" containing "Inner" declared as "template
    /// &lt;typename T&gt;" gives "Outer::Inner&lt;T&gt;::". Levels with empty names are skipped,
    /// and an empty result falls back to the global namespace.
    /// </summary>
    public string QualifiedTypePrefix
    {
        get
        {
            var qualifiedTypeString = "";

            if (TypeStack != null && TypeStack.Count > 0)
            {
                var enclosingTypes = new EnclosingType[TypeStack.Count];
                TypeStack.CopyTo(enclosingTypes, 0);

                for (var i = enclosingTypes.Length - 1; i > -1; i--)
                {
                    if (enclosingTypes[i].Name.Length > 0)
                    {
                        qualifiedTypeString += enclosingTypes[i].Name;

                        if (enclosingTypes[i].TemplateDeclaration.Length > 0)
                        {
                            var templateStart = enclosingTypes[i].TemplateDeclaration.IndexOf('<');
                            if (templateStart > -1)
                            {
                                var templateEnd = Brackets.FindClosingAngle(enclosingTypes[i].TemplateDeclaration, templateStart);
                                if (templateEnd > -1)
                                {
                                    var templateArgs = enclosingTypes[i].TemplateDeclaration.Substring(templateStart, 1 + templateEnd - templateStart);
                                    templateArgs = TextUtils.Replace(templateArgs, "typename ", "", true, true);
                                    qualifiedTypeString += templateArgs;
                                }
                            }
                        }

                        qualifiedTypeString += "::";
                    }
                }
            }

            if (qualifiedTypeString.Length == 0)
            {
                return TypeMapper.GlobalNamespace + "::";
            }

            return qualifiedTypeString;
        }
    }

    public bool CurrentTypeIsStatic
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).IsStatic; }
    }

    /// <summary>
    /// Does nothing when no type is open. Base members are loaded right after the base type is set,
    /// unless SkipBaseTypeMembers is on.
    /// </summary>
    public override void SetBaseType(string baseType, string templateArguments)
    {
        if (TypeStack.Count > 0)
        {
            base.SetBaseType(baseType, templateArguments);

            if (!SkipBaseTypeMembers)
            {
                ((EnclosingType)TypeStack.Peek()).LoadBaseTypeMembers();
            }
        }
    }

    public IReadOnlyList<TypeMember> BaseTypeMembers
    {
        get
        {
            if (TypeStack.Count > 0)
            {
                return ((EnclosingType)TypeStack.Peek()).BaseTypeMembers;
            }

            return null;
        }
    }

    public bool CurrentTypeHandled
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).Handled; }
    }

    public void MarkCurrentTypeHandled()
    {
        if (TypeStack.Count > 0)
        {
            ((EnclosingType)TypeStack.Peek()).Handled = true;
        }
    }

    public bool CurrentTypeIsAbstract
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).IsAbstract; }
    }

    public IReadOnlyList<string> CurrentGenericParameters
    {
        get
        {
            if (TypeStack.Count > 0)
            {
                return ((EnclosingType)TypeStack.Peek()).GenericParameters;
            }

            return [];
        }
    }

    public bool CurrentTypeIsInterface
    {
        get { return TypeStack.Count > 0 && ((EnclosingType)TypeStack.Peek()).IsInterface; }
    }

    public IReadOnlyList<DeferredStatement> DeferredStatements
    {
        get
        {
            if (TypeStack.Count > 0)
            {
                return ((EnclosingType)TypeStack.Peek()).DeferredStatements;
            }

            return null;
        }
    }

    /// <summary>
    /// Needs an open type: unlike the getters, it peeks without checking the count.
    /// </summary>
    public void AddDeferredStatements(IReadOnlyList<DeferredStatement> statements)
    {
        ((EnclosingType)TypeStack.Peek()).DeferredStatements.AddRange(statements);
    }

    /// <summary>
    /// Because Count must be above 1, the first part reduces to the current type not being static.
    /// The result is true for a non-static type nested at least two levels deep.
    /// </summary>
    public bool IsNestedNonStaticType
    {
        get { return (TypeStack.Count <= 0 || !CurrentTypeIsStatic) && TypeStack.Count > 1; }
    }

    /// <summary>
    /// A per-type record. Flagged and Handled are public mutable markers that are changed only
    /// through the outer class's Flag and Mark methods.
    /// </summary>
    private sealed class EnclosingType : TypeScope
    {
        public bool Flagged;
        public bool Handled;

        public EnclosingType(string name,
            IReadOnlyList<string> baseTypes, TypeKind kind, string templateDeclaration, bool isInterface, bool isStatic,
            bool isAbstract, IReadOnlyList<string> genericParameters,
            IReadOnlyDictionary<string, List<string>> importedNames) : base(name, baseTypes, kind, importedNames)
        {
            Flagged = false;
            TemplateDeclaration = templateDeclaration;
            IsInterface = isInterface;
            IsStatic = isStatic;
            IsAbstract = isAbstract;
            GenericParameters = genericParameters;
        }

        public string TemplateDeclaration { get; }
        public bool IsInterface { get; }
        public bool IsStatic { get; }
        public bool IsAbstract { get; }

        public IReadOnlyList<string> GenericParameters { get; private set; }

        public bool ExtendsStdType { get; private set; }

        public IReadOnlyList<TypeMember> BaseTypeMembers { get; private set; }

        public List<DeferredStatement> DeferredStatements { get; private set; } = [];

        /// <summary>
        /// With no base type name, BaseTypeMembers and ExtendsStdType keep their previous values.
        /// Otherwise the members come from the registry, and a base that starts with "std::" sets
        /// ExtendsStdType.
        /// </summary>
        public void LoadBaseTypeMembers()
        {
            if (BaseTypeName.Length > 0)
            {
                BaseTypeMembers = TypeRegistry.Instance.GetMembers(BaseTypeName);
                ExtendsStdType = StringSearch.StartsWith(TypeNames.GetBaseType(BaseTypeName), "std::");
            }
        }
    }
}

internal sealed class MethodCallContext
{
    private readonly string _baseClassName;
    /// <summary>
    /// Set by MarkInConstructor and never cleared; it is passed to UpcastResolver on every call
    /// conversion.
    /// </summary>
    private bool _inConstructor;

    public IReadOnlyList<Identifier> Variables { get; }

    public bool IsStatic { get; }
    public MethodContext Method { get; }

    public MethodCallContext(string methodName, string baseClassName, bool isStatic, int startLine, int endLine,
        IReadOnlyList<Identifier> variables)
    {
        Variables = variables;
        // Only the method name and the start and end values vary; every other flag is fixed.
        Method = new MethodContext(methodName, false, true, false, startLine, endLine, false, false, false);
        IsStatic = isStatic;
        _baseClassName = baseClassName;
    }

    public void MarkInConstructor()
    {
        _inConstructor = true;
    }

    /// <summary>
    /// The rewrite happens only if UpcastResolver succeeds. After that, ConvertParentCall returns
    /// false only when it finds no member-access dot.
    /// </summary>
    public bool ConvertThisCall(ref string line, int index, bool isStaticContext)
    {
        return UpcastResolver.TryResolve(line, Keywords.This, index, out var upcastClass,
                   out var beforeIndex, out var afterIndex, isStaticContext, Method, Variables, _inConstructor, false) &&
               ConvertParentCall(ref line, Keywords.This, upcastClass, index);
    }

    public bool ConvertBaseCall(ref string line, string qualifier, bool isStaticContext, int index)
    {
        // The name check comes first, so UpcastResolver is not called for a qualifier that is not
        // the stored base class.
        return _baseClassName == qualifier &&
               UpcastResolver.TryResolve(line, "base", index, out var upcastClass, out var beforeIndex,
                   out var afterIndex,
                   isStaticContext, Method, Variables, _inConstructor, false) && ConvertParentCall(ref line, "base", upcastClass, index);
    }

    public bool ConvertQualifiedCall(ref string line, string qualifier, int searchStart, bool isStaticContext)
    {
        var startIndex = StringSearch.IndexOf(line, qualifier, searchStart);
        return UpcastResolver.TryResolve(line, qualifier, startIndex, out var upcastClass, out var beforeIndex,
                   out var afterIndex, isStaticContext, Method, Variables, _inConstructor, false) &&
               ConvertParentCall(ref line, qualifier, upcastClass, startIndex);
    }

    /// <summary>
    /// Returns true even when nothing is replaced, for example for a stub with no variables, an
    /// empty argument list or no closing parenthesis. In "this.foo(a)", with the dot at 4 and ')'
    /// at 10, the 5 characters "foo(a" are replaced and ')' is kept.
    /// </summary>
    private bool ConvertParentCall(ref string line, string qualifier, string upcastClass, int index)
    {
        if (Variables != null && index < line.Length && TextUtils.IsTokenAt(line, index, qualifier, false, true))
        {
            var dotIndex = ExpressionParser.FindMemberAccessDot(line, index, qualifier, out var actualClassToken);
            if (dotIndex == -1)
            {
                return false;
            }

            var argList = Brackets.GetArguments(line, dotIndex);

            if (argList.Length > 0)
            {
                var processedMethodInParent = ParentMethodConverter.Convert(argList, Method, Variables, upcastClass, actualClassToken,
                    out var called);
                if (called)
                {
                    var rParenIndex = Brackets.FindClosingParen(line, dotIndex);
                    if (rParenIndex > -1)
                    {
                        line = StringSearch.ReplaceRange(line, dotIndex + 1, rParenIndex - dotIndex - 1, processedMethodInParent);
                    }
                }
            }
        }

        return true;
    }

    public string Name => Method.Name;

    /// <summary>
    /// A context without a parameter list only holds a place.
    /// </summary>
    public bool IsStub => Variables == null;

    /// <summary>
    /// Set by MarkInherited and never cleared.
    /// </summary>
    public bool IsInherited { get; private set; }

    public void MarkInherited()
    {
        IsInherited = true;
    }

    /// <summary>
    /// source as inherited by className (a constructor is named after its class), with the same
    /// static flag, parameter counts (total, required) and parameters. lineIndex and
    /// classFullName are not kept.
    /// </summary>
    public static MethodCallContext CreateInherited(MethodCallContext source, string className, int lineIndex, string classFullName, string baseClassName) => new MethodCallContext(className, baseClassName, source.IsStatic, source.Method.ReplacementIndexInSource, source.Method.FindLength, source.Variables);
}
