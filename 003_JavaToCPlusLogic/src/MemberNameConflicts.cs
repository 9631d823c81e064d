/*
 * Decides, during conversion, whether giving a member a name would clash with a name already in
 * scope. Every check reads the current scope from EnclosingTypes.Instance and looks names up in
 * ConversionSymbolTable.Instance, so both must already describe the member's declaring type. The
 * rename checks report a clash through hasConflict when a new name is given and through
 * conflictKind when it is not. Some branches instead call SetReplacement or ClearReplacement on
 * the field or method they found, which changes the table as a side effect.
 * HasMatchingInheritedMethod separately searches the parent scope's type and the collected base
 * types for a method with the same name and parameters.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.

using System;
using System.Collections.Generic;

static class MemberNameConflicts
{
    static bool IsEnclosingTypeName(string name)
    {
        string clsFullName = EnclosingTypes.Instance.CurrentClassName();
        // With no current class there is nothing to clash with, and the outer data type lookup
        // below is skipped as well.
        if (clsFullName.Length == 0)
        {
            return false;
        }

        IdiomaticNaming.TryConvertTypeName(clsFullName, out string nmspace);

        if (nmspace.Length > 0 && name.TrimStart('@') == nmspace.TrimStart('@')) { return true; }
        if (nmspace.Length == 0 && name.TrimStart('@') == clsFullName.TrimStart('@')) { return true; }

        // The names returned by TryGetVariableNames on the current data type are tested with the
        // same two rules, so a member can also clash with any of them.
        if (ConversionSymbolTable.Instance.CurrentDataType is MiscellaneousStatements outerEncType && outerEncType.TryGetVariableNames(out var outerEncFullNamesList))
        {
            foreach (string outerEncFullName in outerEncFullNamesList)
            {
                IdiomaticNaming.TryConvertTypeName(outerEncFullName, out string outerEncNmspace);
                if (outerEncNmspace.Length > 0 && name.TrimStart('@') == outerEncNmspace.TrimStart('@')) { return true; }
                if (outerEncNmspace.Length == 0 && name.TrimStart('@') == outerEncFullName.TrimStart('@')) { return true; }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true at once when alreadyMatched is set. Otherwise it searches the methods of the
    /// type found by ScopeParentName, then those of every interface gathered below. A method counts only if
    /// its name is equal and ParametersMatch accepts the parameter lists.
    /// </summary>
    public static bool HasMatchingInheritedMethod(string methodName, IReadOnlyList<Identifier> parameters, bool alreadyMatched)
    {
        if (alreadyMatched)
        {
            return true;
        }

        // With an empty ScopeParentName the type lookup is skipped and only the interface methods are
        // searched.
        if (EnclosingTypes.Instance.ScopeParentName.Length > 0)
        {
            // Only a MiscellaneousStatements result is searched; any other lookup result leaves
            // just the interface search below.
            if (ConversionSymbolTable.Instance.FindDataType(EnclosingTypes.Instance.ScopeParentName) is MiscellaneousStatements enclosingOrThisType)
            {
                if (ConversionSymbolTable.Instance.GetMethods(enclosingOrThisType.TypeName) is IReadOnlyList<ClassesInterfacesAnd_Enums> list)
                {
                    foreach (var methodInfo in list)
                    {
                        // Both the FullFind name and ParametersMatch must agree, so an overload
                        // with the same name but different parameters does not count.
                        if (methodInfo.Signature.FullFind == methodName && ConversionSymbolTable.Instance.ParametersMatch(parameters, methodInfo.Parameters))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Filled by CollectBaseTypesExact; the set means each interface is searched at most once.
        HashSet<TypeReference> prevInterfaceFullNames = new();
        // Base types are collected for QualifiedClassName, not for ScopeParentName, so the two
        // searches can cover different types.
        ConversionSymbolTable.Instance.CollectBaseTypesExact(EnclosingTypes.Instance.QualifiedClassName, EnclosingTypes.Instance.ClassTypeParameterCount, prevInterfaceFullNames);

        foreach (var interfaceFullName in prevInterfaceFullNames)
        {
            if (ConversionSymbolTable.Instance.GetInterfaceMethodSignatures(interfaceFullName.Name) is IReadOnlyList<ClassesInterfacesAnd_Enums> list)
            {
                foreach (var methodInfo in list)
                {
                    if (methodInfo.Signature.FullFind == methodName && ConversionSymbolTable.Instance.ParametersMatch(parameters, methodInfo.Parameters))
                    {
                        return true;
                    }
                }
            }
        }

        // Reached when neither search found a match; this method never changes the table.
        return false;
    }

    /// <summary>
    /// hasConflict is set when newName is already a local variable, an alias of another local, a
    /// field or a field alias, and conflictKind is always left at None. An empty newName never
    /// conflicts. Because the lookups form an else-if chain, only the first one that succeeds is
    /// acted on.
    /// </summary>
    public static void CheckRenameConflict(string memberName, string newName, out NameConflictKind conflictKind, out bool hasConflict)
    {
        hasConflict = false;
        conflictKind = NameConflictKind.None;

        if (newName.Length > 0)
        {
            if (ConversionSymbolTable.Instance.IsLocalVariableWithoutAlias(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsAliasOfOtherLocalVariable(memberName, newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsFieldWithoutAlias(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsFieldAlias(newName))
            {
                hasConflict = true;
            }
        }
    }

    /// <summary>
    /// With skip set, both outputs stay at None and false. A non-empty newName is tested in order
    /// against enclosing type names, unaliased methods, unaliased fields, field aliases and method
    /// aliases, and only the first lookup that succeeds is acted on. For example, an unaliased
    /// method with different parameters ends the checks with no conflict. An empty newName reports
    /// through conflictKind instead, and hasConflict stays false.
    /// </summary>
    public static void CheckMethodRenameConflict(string memberName, string newName, bool isStatic, bool isOverride, bool isVirtual, bool isAbstract, bool skip,
        IReadOnlyList<Identifier> parameters, out NameConflictKind conflictKind, out bool hasConflict)
    {
        conflictKind = NameConflictKind.None;
        hasConflict = false;

        if (skip)
        {
            return;
        }

        if (newName.Length > 0)
        {
            if (IsEnclosingTypeName(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsMethodWithoutAlias(newName, out ClassesInterfacesAnd_Enums method))
            {
                // A static rename always clashes with a same-parameter method. An override,
                // virtual or abstract rename clashes with none and only marks a plain existing
                // method with SetReplacement, leaving virtual-like ones untouched.
                if (ConversionSymbolTable.Instance.ParametersMatch(parameters, method.Parameters))
                {
                    if (isStatic)
                    {
                        hasConflict = true;
                    }
                    else if (isOverride || isVirtual || isAbstract)
                    {
                        if (!method.IsVirtual && !method.IsAbstract && !method.IsOverride)
                        {
                            method.SetReplacement(NameConflictKind.MethodSameNameAsChangedMethodName, isStatic);
                        }
                    }
                    else
                    {
                        hasConflict = true;
                    }
                }
            }
            else if (ConversionSymbolTable.Instance.IsFieldWithoutAlias(newName, out Local_ field))
            {
                if (isStatic)
                {
                    hasConflict = true;
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    field.SetReplacement(NameConflictKind.FieldSameNameAsClassMethod, isStatic);
                }
                else
                {
                    hasConflict = true;
                }
            }
            else if (ConversionSymbolTable.Instance.IsFieldAlias(newName, out field))
            {
                // A static rename conflicts with this field unless the field's IsPublic is set; every
                // other case marks the field instead.
                if (isStatic && !field.IsPublic)
                {
                    hasConflict = true;
                }
                else
                {
                    field.ClearReplacement();
                }
            }
            else if (ConversionSymbolTable.Instance.IsMethodAlias(newName, out method) && memberName != method.Signature.FullFind && ConversionSymbolTable.Instance.ParametersMatch(parameters, method.Parameters))
            {
                if (isStatic)
                {
                    hasConflict = true;
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    if (!method.IsVirtual && !method.IsAbstract && !method.IsOverride)
                    {
                        method.ClearReplacement();
                    }
                }
                else
                {
                    hasConflict = true;
                }
            }
        }
        else
        {
            // Without a new name, only conflictKind can report a clash. An unaliased field named
            // memberName is marked for replacement whatever the modifiers are, and this branch has
            // no unaliased-method check.
            if (IsEnclosingTypeName(memberName))
            {
                conflictKind = NameConflictKind.MemberSameNameAsEnclosingType;
            }
            else if (ConversionSymbolTable.Instance.IsFieldWithoutAlias(memberName, out Local_ field))
            {
                field.SetReplacement(NameConflictKind.FieldSameNameAsClassMethod, isStatic);
            }
            else if (ConversionSymbolTable.Instance.IsFieldAlias(memberName, out field))
            {
                field.ClearReplacement();
            }
            else if (ConversionSymbolTable.Instance.IsMethodAlias(memberName, out ClassesInterfacesAnd_Enums method) && ConversionSymbolTable.Instance.ParametersMatch(parameters, method.Parameters))
            {
                // A public alias is cleared outright. A non-public one is reported as
                // MethodSameNameAsChangedMethodName only when this member is plain and the alias
                // is virtual, abstract or override.
                if (method.IsPublic)
                {
                    method.ClearReplacement();
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    if (!method.IsVirtual && !method.IsAbstract && !method.IsOverride)
                    {
                        method.ClearReplacement();
                    }
                }
                else if (method.IsVirtual || method.IsAbstract || method.IsOverride)
                {
                    conflictKind = NameConflictKind.MethodSameNameAsChangedMethodName;
                }
                else
                {
                    method.ClearReplacement();
                }
            }
        }
    }

    /// <summary>
    /// Follows the same shape as the method check, but compares no parameter lists, so any
    /// same-named method counts. A given newName sets hasConflict on a clash with enclosing type
    /// names, unaliased fields or methods, method aliases, and field aliases except for the one
    /// tolerated case. With no newName, conflictKind is set when memberName matches an enclosing
    /// type, an unaliased method, or a virtual, abstract or override method alias.
    /// </summary>
    public static void CheckFieldRenameConflict(string memberName, string newName, bool isStatic, out NameConflictKind conflictKind, out bool hasConflict)
    {
        conflictKind = NameConflictKind.None;
        hasConflict = false;

        if (newName.Length > 0)
        {
            if (IsEnclosingTypeName(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsFieldWithoutAlias(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsMethodWithoutAlias(newName))
            {
                hasConflict = true;
            }
            else if (ConversionSymbolTable.Instance.IsFieldAlias(newName, out Local_ field))
            {
                // The only tolerated clash with this kind of field is a non-static rename against
                // a field whose IsPublic is set. All other combinations conflict.
                if (!isStatic && field.IsPublic)
                {
                    field.ClearReplacement();
                }
                else
                {
                    hasConflict = true;
                }
            }
            else if (ConversionSymbolTable.Instance.IsMethodAlias(newName))
            {
                hasConflict = true;
            }
        }
        else
        {
            if (IsEnclosingTypeName(memberName))
            {
                conflictKind = NameConflictKind.MemberSameNameAsEnclosingType;
            }
            else if (ConversionSymbolTable.Instance.IsMethodWithoutAlias(memberName))
            {
                conflictKind = NameConflictKind.FieldSameNameAsClassMethod;
            }
            else if (ConversionSymbolTable.Instance.IsFieldAlias(memberName, out Local_ field))
            {
                field.ClearReplacement();
            }
            else if (ConversionSymbolTable.Instance.IsMethodAlias(memberName, out ClassesInterfacesAnd_Enums method))
            {
                // Only a virtual, abstract or override alias is reported as a clash; a plain one
                // has its replacement cleared instead.
                if (method.IsVirtual || method.IsAbstract || method.IsOverride)
                {
                    conflictKind = NameConflictKind.FieldSameNameAsClassMethod;
                }
                else
                {
                    method.ClearReplacement();
                }
            }
        }
    }
}
