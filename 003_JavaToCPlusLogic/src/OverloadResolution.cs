/*
 * Works out whether a list of call arguments fits one overload's parameters, while keeping a call
 * from matching a weaker overload. MarkMethodParameterChanges and MarkSignatureParameterChanges
 * scan same-named entries with overlapping argument ranges, note where parameters differ, and fill
 * each parameter's PossibleTypes with the primitive kinds its rivals take. ArgumentsMismatch then
 * checks the argument count against FindLength and ReplacementIndexInSource and passes each
 * argument to ArgumentMatchesParameter. That method compares the argument's expression type with
 * the parameter and uses PossibleTypes, through the Contains helpers and IsBestIntegralConversion,
 * to refuse conversions a rival takes more directly. The marking passes must run before matching,
 * or PossibleTypes is empty and no ranking applies.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Decides whether call arguments fit method parameters. A conversion is refused when another
/// overload, named in the parameter's PossibleTypes set, would take the argument more directly.
/// </summary>
static class OverloadResolution
{
    /// <summary>
    /// An empty typeName means the current type's QualifiedClassName is used. Null or empty parameter lists are
    /// ignored. Only same-named entries whose [FindLength, ReplacementIndexInSource] ranges overlap are compared; for
    /// example, [1,3] and [2,4] overlap, but [1,2] and [3,4] do not.
    /// </summary>
    public static void MarkMethodParameterChanges(ClassesInterfacesAnd_Enums method, IReadOnlyDictionary<string, List<ClassesInterfacesAnd_Enums>> methodsByType, string typeName = "")
    {
        // A method with no parameters is never compared, so neither it nor any rival is marked.
        if (method.Parameters != null && method.Parameters.Count > 0)
        {
            string typeFullName;
            if (typeName.Length == 0)
            {
                typeFullName = EnclosingTypes.Instance.QualifiedClassName;
            }
            else
            {
                typeFullName = typeName;
            }

            // A type absent from methodsByType leaves everything unchanged.
            if (methodsByType.TryGetValue(typeFullName, out var list))
            {
                foreach (var methodInfo in list)
                {
                    // The method itself may be in the list, but comparing it with itself finds no
                    // difference and marks nothing. For example, a method with range [2,3] and an
                    // entry with range [3,5] are compared, because 5 >= 2 and 3 <= 3.
                    if (methodInfo.Parameters != null && methodInfo.Parameters.Count > 0 && methodInfo.Signature.ReplacementIndexInSource >= method.Signature.FindLength && methodInfo.Signature.FindLength <= method.Signature.ReplacementIndexInSource && methodInfo.Signature.FullFind == method.Signature.FullFind)
                    {
                        bool paramChanged = false;

                        // Positions past the shorter list are not compared: with 3 parameters
                        // against 2, only positions 0 and 1 are checked.
                        for (int i = 0; i < method.Parameters.Count; i++)
                        {
                            if (i == methodInfo.Parameters.Count)
                            {
                                break;
                            }
                            // A Postfix difference alone marks both entries as changed but adds
                            // nothing to PossibleTypes.
                            if (method.Parameters[i].Postfix != methodInfo.Parameters[i].Postfix)
                            {
                                paramChanged = true;
                            }
                            if (method.Parameters[i].TypeName != methodInfo.Parameters[i].TypeName)
                            {
                                paramChanged = true;
                                // Each side records the other's type kind. These are the PossibleTypes
                                // sets that ArgumentMatchesParameter consults later to refuse a
                                // weaker conversion.
                                if (method.Parameters[i].TypeInfo.Primitive != methodInfo.Parameters[i].TypeInfo.Primitive)
                                {
                                    method.Parameters[i].PossibleTypes.Add(methodInfo.Parameters[i].TypeInfo.Primitive);
                                    methodInfo.Parameters[i].PossibleTypes.Add(method.Parameters[i].TypeInfo.Primitive);
                                }
                            }
                        }

                        // Both sides are marked, and an entry that differs from several rivals is
                        // marked once per rival.
                        if (paramChanged)
                        {
                            method.MarkParametersComplete();
                            methodInfo.MarkParametersComplete();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same rule as MarkMethodParameterChanges, applied to signatures and always keyed by the
    /// current type's QualifiedClassName.
    /// </summary>
    public static void MarkSignatureParameterChanges(MethodCallContext signature, IReadOnlyDictionary<string, List<MethodCallContext>> signaturesByType)
    {
        // Runs the same scan as MarkMethodParameterChanges, with Variables in place of Parameters
        // and Method in place of Signature. Differences are recorded on both sides, and both are
        // then marked with MarkInConstructor.
        if (signature.Variables != null && signature.Variables.Count > 0)
        {
            string typeFullName = EnclosingTypes.Instance.QualifiedClassName;

            if (signaturesByType.TryGetValue(typeFullName, out var list))
            {
                foreach (var methodInfo in list)
                {
                    if (methodInfo.Variables != null && methodInfo.Variables.Count > 0 && methodInfo.Method.ReplacementIndexInSource >= signature.Method.FindLength && methodInfo.Method.FindLength <= signature.Method.ReplacementIndexInSource && methodInfo.Method.FullFind == signature.Method.FullFind)
                    {
                        bool paramChanged = false;

                        // Positions past the shorter Variables list are not compared.
                        for (int i = 0; i < signature.Variables.Count; i++)
                        {
                            if (i == methodInfo.Variables.Count)
                            {
                                break;
                            }
                            if (signature.Variables[i].Postfix != methodInfo.Variables[i].Postfix)
                            {
                                paramChanged = true;
                            }
                            if (signature.Variables[i].TypeName != methodInfo.Variables[i].TypeName)
                            {
                                paramChanged = true;
                                if (signature.Variables[i].TypeInfo.Primitive != methodInfo.Variables[i].TypeInfo.Primitive)
                                {
                                    signature.Variables[i].PossibleTypes.Add(methodInfo.Variables[i].TypeInfo.Primitive);
                                    methodInfo.Variables[i].PossibleTypes.Add(signature.Variables[i].TypeInfo.Primitive);
                                }
                            }
                        }

                        if (paramChanged)
                        {
                            signature.MarkInConstructor();
                            methodInfo.MarkInConstructor();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when argument can be passed to parameter, and false for an empty argument or an empty
    /// parameter TypeName. The argument's type comes from TypeLookup.TryGetExpressionType. Its
    /// leftNameNoNamespaces, leftNamespace and firstArgNoNamespaces must line up with the
    /// parameter's TypeName, TemplateArguments and Postfix. After that, either both sides have a
    /// primitive kind and the ranking below applies, or the argument has none and names and type
    /// hierarchy are compared.
    /// </summary>
    static bool ArgumentMatchesParameter(string argument, Identifier parameter)
    {
        if (argument.Length == 0 || parameter.TypeName.Length == 0)
        {
            return false;
        }

        // This argument matches every parameter except one that has no TemplateArguments or ArraySuffix text, has a
        // known kind, and is Boolean, Char, IntPtr, UIntPtr, Date or a kind accepted by IsNumericType.
        if (argument == Keywords.Null)
        {
            if (parameter.TemplateArguments.Length == 0 && parameter.Postfix.Length == 0 && parameter.TypeInfo.Primitive != PrimitiveType.None)
            {
                if (parameter.TypeInfo.Primitive == PrimitiveType.Boolean)
                {
                    return false;
                }
                if (parameter.TypeInfo.Primitive == PrimitiveType.Char)
                {
                    return false;
                }
                if (parameter.TypeInfo.Primitive == PrimitiveType.IntPtr)
                {
                    return false;
                }
                if (parameter.TypeInfo.Primitive == PrimitiveType.UIntPtr)
                {
                    return false;
                }
                if (parameter.TypeInfo.Primitive == PrimitiveType.Date)
                {
                    return false;
                }
                if (TypeLookup.IsNumericType(parameter.TypeInfo.Primitive))
                {
                    return false;
                }
            }

            return true;
        }

        TypeLookup.TryGetExpressionType(argument, out var leftNameNoNamespaces, out string leftNamespace, out var firstArgNoNamespaces, false, false);

        // An argument whose expression type cannot be resolved matches only an Object parameter.
        if (leftNameNoNamespaces.Length == 0)
        {
            if (parameter.TypeInfo.Primitive == PrimitiveType.Object)
            {
                return true;
            }
            return false;
        }

        // The argument and the parameter must agree on whether each extra part is present. IsFinal
        // lets a parameter with ArraySuffix accept an argument lacking it.
        if (firstArgNoNamespaces.Length == 0 && parameter.Postfix.Length > 0 && !parameter.IsFinal)
        {
            return false;
        }
        if (firstArgNoNamespaces.Length > 0 && parameter.Postfix.Length == 0)
        {
            return false;
        }

        // The presence of leftNamespace must mirror the presence of TemplateArguments, with no
        // IsFinal exception. For example, an argument with a namespace part never matches a
        // parameter with empty TemplateArguments.
        if (leftNamespace.Length == 0 && parameter.TemplateArguments.Length > 0)
        {
            return false;
        }
        if (leftNamespace.Length > 0 && parameter.TemplateArguments.Length == 0)
        {
            return false;
        }

        var firstType = parameter.TypeInfo.Primitive;

        PrimitiveType secondType;

        // An argument carrying either extra part is treated as having no primitive kind, so it can
        // match only an Object parameter or through the name comparison below.
        if (firstArgNoNamespaces.Length > 0 || leftNamespace.Length > 0)
        {
            secondType = PrimitiveType.None;
        }
        else
        {
            secondType = TypeLookup.GetPrimitiveType(leftNameNoNamespaces);
        }

        // Each wider target defers to narrower candidates in PossibleTypes, in the order integral, Float,
        // Double, Object. For example, an int argument to a double parameter is refused when
        // another overload takes float.
        if (secondType != PrimitiveType.None && firstType != PrimitiveType.None)
        {
            // Equal kinds always match, whatever PossibleTypes holds.
            if (secondType == firstType)
            {
                return true;
            }

            if (TypeLookup.IsIntegralType(firstType))
            {
                if (TypeLookup.IsIntegralType(secondType))
                {
                    // Integral to integral goes through IsBestIntegralConversion, so a pair that
                    // IsWideningConversion rejects is refused outright.
                    return IsBestIntegralConversion(secondType, firstType, parameter.PossibleTypes);
                }

                // For integral targets, Char is tested as UnsignedShort and refused if any rival
                // takes Char. Other source kinds, such as Float into an integral parameter, leave
                // this chain and end at false.
                if (secondType == PrimitiveType.Char && !ContainsType(PrimitiveType.Char, parameter.PossibleTypes) && IsBestIntegralConversion(PrimitiveType.UnsignedShort, firstType, parameter.PossibleTypes))
                {
                    return true;
                }
            }
            else if (firstType == PrimitiveType.Float)
            {
                // Any integral source is accepted for Float unless a rival integral type in
                // PossibleTypes also receives it by widening. IsWideningConversion is not
                // consulted for Float itself.
                if (TypeLookup.IsIntegralType(secondType))
                {
                    if (!ContainsIntegralWidening(secondType, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Char && !ContainsType(PrimitiveType.Char, parameter.PossibleTypes) && !ContainsCharWideningType(parameter.PossibleTypes))
                {
                    return true;
                }
            }
            else if (firstType == PrimitiveType.Double)
            {
                if (TypeLookup.IsIntegralType(secondType))
                {
                    if (!ContainsIntegralWidening(secondType, parameter.PossibleTypes) && !ContainsType(PrimitiveType.Float, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Float)
                {
                    if (!ContainsType(PrimitiveType.Float, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Char && !ContainsType(PrimitiveType.Char, parameter.PossibleTypes) && !ContainsCharWideningType(parameter.PossibleTypes) && !ContainsType(PrimitiveType.Float, parameter.PossibleTypes))
                {
                    return true;
                }
            }
            else if (firstType == PrimitiveType.Object)
            {
                // Object is the last resort in the ranking. A kind not handled above, such as
                // Boolean, is accepted unless PossibleTypes names that same kind.
                if (TypeLookup.IsIntegralType(secondType))
                {
                    if (!ContainsIntegralWidening(secondType, parameter.PossibleTypes) && !ContainsType(PrimitiveType.Float, parameter.PossibleTypes) && !ContainsType(PrimitiveType.Double, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Float)
                {
                    if (!ContainsType(PrimitiveType.Float, parameter.PossibleTypes) && !ContainsType(PrimitiveType.Double, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Double)
                {
                    if (!ContainsType(PrimitiveType.Double, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (secondType == PrimitiveType.Char)
                {
                    if (!ContainsType(PrimitiveType.Char, parameter.PossibleTypes) && !ContainsCharWideningType(parameter.PossibleTypes) && !ContainsType(PrimitiveType.Float, parameter.PossibleTypes) && !ContainsType(PrimitiveType.Double, parameter.PossibleTypes))
                    {
                        return true;
                    }
                }
                else if (!ContainsType(secondType, parameter.PossibleTypes))
                {
                    return true;
                }
            }
        }
        else if (secondType == PrimitiveType.None)
        {
            if (firstType == PrimitiveType.Object)
            {
                return true;
            }
            if (firstType == PrimitiveType.None)
            {
                // Names are compared first. Equal lengths need an exact match. Otherwise
                // NamesMatch is tried with the shorter name first, and a dotted longer name also
                // matches when its GetSimpleTypeName equals the shorter one. For example, argument
                // Node matches parameter Outer.Node if GetSimpleTypeName yields Node.
                if (leftNameNoNamespaces.Length == parameter.TypeName.Length)
                {
                    if (leftNameNoNamespaces == parameter.TypeName)
                    {
                        return true;
                    }
                }
                else if (leftNameNoNamespaces.Length < parameter.TypeName.Length)
                {
                    if (TypeLookup.NamesMatch(leftNameNoNamespaces, parameter.TypeName))
                    {
                        return true;
                    }
                    if (parameter.TypeName.IndexOf('.') > -1 && ExpressionHelper.GetSimpleTypeName(parameter.TypeName) == leftNameNoNamespaces)
                    {
                        return true;
                    }
                }
                else if (leftNameNoNamespaces.Length > parameter.TypeName.Length)
                {
                    if (TypeLookup.NamesMatch(parameter.TypeName, leftNameNoNamespaces))
                    {
                        return true;
                    }
                    if (leftNameNoNamespaces.IndexOf('.') > -1 && ExpressionHelper.GetSimpleTypeName(leftNameNoNamespaces) == parameter.TypeName)
                    {
                        return true;
                    }
                }

                // Arities come from CountArguments, with 0 for empty text, so each type is looked
                // up with its own generic count.
                int leftArity = leftNamespace.Length > 0 ? TypeArgumentLogic.CountArguments(leftNamespace) : 0;
                int firstIdentArity = parameter.TemplateArguments.Length > 0 ? TypeArgumentLogic.CountArguments(parameter.TemplateArguments) : 0;

                // If either type is not found, control falls through to the final false.
                if (ConversionSymbolTable.Instance.FindDataType(leftNameNoNamespaces, leftArity) is MiscellaneousStatements leftType)
                {
                    if (ConversionSymbolTable.Instance.FindDataType(parameter.TypeName, firstIdentArity) is MiscellaneousStatements firstIdentType)
                    {
                        if (leftType.TypeName == firstIdentType.TypeName)
                        {
                            return true;
                        }

                        // The hierarchy check is one level deep. The argument type's BaseType
                        // name, its base type's ConstructorArguments and its own
                        // ConstructorArguments are compared by name with the parameter type;
                        // nothing further up is checked.
                        if (leftType.BaseType != null)
                        {
                            if (leftType.BaseType.Name == firstIdentType.TypeName)
                            {
                                return true;
                            }
                            else if (ConversionSymbolTable.Instance.FindDataType(leftType.BaseType.Name, leftType.BaseType.GenericCount) is MiscellaneousStatements leftBaseType && leftBaseType.ConstructorArguments != null)
                            {
                                foreach (var interfaceInfo in leftBaseType.ConstructorArguments)
                                {
                                    if (interfaceInfo.Name == firstIdentType.TypeName)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        if (leftType.ConstructorArguments != null)
                        {
                            foreach (var interfaceInfo in leftType.ConstructorArguments)
                            {
                                if (interfaceInfo.Name == firstIdentType.TypeName)
                                {
                                    return true;
                                }
                            }
                        }

                        // Once both types are found, no further test follows.
                        return false;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search; a null set contains nothing.
    /// </summary>
    static bool ContainsType(PrimitiveType typeToFind, HashSet<PrimitiveType> types)
    {
        if (types != null)
        {
            foreach (var type in types)
            {
                if (type == typeToFind)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tests for UnsignedShort, Int, UnsignedInt, Long and UnsignedLong. Callers use it so that a
    /// rival taking any of them outranks Float, Double or Object for a Char argument. A null set
    /// yields false.
    /// </summary>
    static bool ContainsCharWideningType(HashSet<PrimitiveType> types)
    {
        if (types != null)
        {
            foreach (var type in types)
            {
                if (type == PrimitiveType.UnsignedShort || type == PrimitiveType.Int || type == PrimitiveType.UnsignedInt || type == PrimitiveType.Long || type == PrimitiveType.UnsignedLong)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when another overload's integral type also receives sourceType through IsWideningConversion, which
    /// makes the current target a weaker choice.
    /// </summary>
    static bool ContainsIntegralWidening(PrimitiveType sourceType, HashSet<PrimitiveType> types)
    {
        // A null set means no rival, so the result is false.
        if (types != null)
        {
            foreach (var type in types)
            {
                if (TypeLookup.IsIntegralType(type) && TypeLookup.IsWideningConversion(sourceType, type))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// False when sourceType does not reach targetType through IsWideningConversion. Otherwise it is false only
    /// if another integral type in otherTypes also receives sourceType and GetWiderType of that type and
    /// targetType yields targetType.
    /// </summary>
    static bool IsBestIntegralConversion(PrimitiveType sourceType, PrimitiveType targetType, HashSet<PrimitiveType> otherTypes)
    {
        // For example, IsBestIntegralConversion(Short, Long, {Int}) returns false if Short widens
        // to Int and GetWiderType(Int, Long) yields Long, because the Int rival lies between them.
        if (TypeLookup.IsWideningConversion(sourceType, targetType))
        {
            if (otherTypes != null)
            {
                foreach (var type in otherTypes)
                {
                    if (TypeLookup.IsIntegralType(type) && TypeLookup.GetWiderType(type, targetType) == targetType && TypeLookup.IsWideningConversion(sourceType, type))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the arguments cannot fit these parameters; false means every checked argument
    /// matched. Without MatchInStringLiterals, the count must lie between FindLength and
    /// ReplacementIndexInSource inclusive. For example, FindLength 2 and ReplacementIndexInSource 3
    /// accept 2 or 3 arguments and reject 1 or 4.
    /// </summary>
    public static bool ArgumentsMismatch(List<string> arguments, FindEntry signature, IReadOnlyList<Identifier> parameters)
    {
        int count = arguments.Count;

        // With MatchInStringLiterals set there is no upper bound on the count. Arguments from position ReplacementIndexInSource on
        // are not checked, so with FindLength = 1, ReplacementIndexInSource = 2 and 5 arguments, only the first 2 are
        // compared.
        if (signature.MatchInStringLiterals)
        {
            if (count < signature.FindLength)
            {
                return true;
            }
        }
        else
        {
            if (count > signature.ReplacementIndexInSource)
            {
                return true;
            }
            if (count < signature.FindLength)
            {
                return true;
            }
        }

        for (int arg = 0; arg < count; arg++)
        {
            if (signature.MatchInStringLiterals && arg >= signature.ReplacementIndexInSource)
            {
                break;
            }

            // Arguments are trimmed, and one that is empty after trimming is skipped and counts as
            // a match. parameters is indexed by argument position, so it needs an entry for each
            // argument checked.
            string argStr = arguments[arg].Trim();

            if (argStr.Length > 0 && !ArgumentMatchesParameter(argStr, parameters[arg]))
            {
                return true;
            }
        }

        return false;
    }
}
