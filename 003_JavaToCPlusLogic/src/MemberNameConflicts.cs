#pragma warning disable RCS1036 // Remove unnecessary blank line.

using System;
using System.Collections.Generic;

/// <summary>
/// Decides whether renaming a member would clash with an enclosing type, a field, a method or an
/// inherited interface member. Some cases return the clash in the out values; others record it on
/// the other member.
/// </summary>
static class MemberNameConflicts
{
    static bool IsEnclosingTypeName(string name)
    {
        string clsFullName = _g2419._g2420._g1505();
        if (clsFullName.Length == 0)
        {
            return false;
        }

        _g975._g1015(clsFullName, out string nmspace);

        // When the value split off into nmspace is non-empty, only that value is compared; the
        // whole full name is used only when it is empty.
        if (nmspace.Length > 0 && name.TrimStart('@') == nmspace.TrimStart('@')) { return true; }
        if (nmspace.Length == 0 && name.TrimStart('@') == clsFullName.TrimStart('@')) { return true; }

        // Each outer enclosing name is tested with the same two rules, and the first match wins.
        if (ElvaLin_g2456._g2420._g1630 is _g2503 outerEncType && outerEncType._g494(out var outerEncFullNamesList))
        {
            foreach (string outerEncFullName in outerEncFullNamesList)
            {
                _g975._g1015(outerEncFullName, out string outerEncNmspace);
                if (outerEncNmspace.Length > 0 && name.TrimStart('@') == outerEncNmspace.TrimStart('@')) { return true; }
                if (outerEncNmspace.Length == 0 && name.TrimStart('@') == outerEncFullName.TrimStart('@')) { return true; }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true at once when alreadyMatched is set. Otherwise it searches the methods of the
    /// type found by _g465, then those of every interface gathered below. A method counts only if
    /// its name is equal and _g1643 accepts the parameter lists.
    /// </summary>
    public static bool HasMatchingInheritedMethod(string methodName, IReadOnlyList<_g2414> parameters, bool alreadyMatched)
    {
        if (alreadyMatched)
        {
            return true;
        }

        // With an empty _g465 the type lookup is skipped and only the interface methods are
        // searched.
        if (_g2419._g2420._g465.Length > 0)
        {
            if (ElvaLin_g2456._g2420._g1632(_g2419._g2420._g465) is _g2503 enclosingOrThisType)
            {
                if (ElvaLin_g2456._g2420._g1677(enclosingOrThisType._g478) is IReadOnlyList<_g2485> list)
                {
                    foreach (var methodInfo in list)
                    {
                        if (methodInfo._g1058._g164 == methodName && ElvaLin_g2456._g2420._g1643(parameters, methodInfo._g2449))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Filled by _g1640; the set means each interface is searched at most once.
        HashSet<_g179> prevInterfaceFullNames = new();
        ElvaLin_g2456._g2420._g1640(_g2419._g2420._g1514, _g2419._g2420.ElvaLin_g1496, prevInterfaceFullNames);

        foreach (var interfaceFullName in prevInterfaceFullNames)
        {
            if (ElvaLin_g2456._g2420._g1194(interfaceFullName._g182) is IReadOnlyList<_g2485> list)
            {
                foreach (var methodInfo in list)
                {
                    if (methodInfo._g1058._g164 == methodName && ElvaLin_g2456._g2420._g1643(parameters, methodInfo._g2449))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// conflictKind is always None here, and an empty newName never conflicts. Every branch sets
    /// the same flag, so the order of the checks changes only which lookups run.
    /// </summary>
    public static void CheckRenameConflict(string memberName, string newName, out _g2455 conflictKind, out bool hasConflict)
    {
        hasConflict = false;
        conflictKind = _g2455.None;

        if (newName.Length > 0)
        {
            if (ElvaLin_g2456._g2420._g1655(newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420._g1657(memberName, newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420.ElvaLin_g1661(newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420._g1660(newName))
            {
                hasConflict = true;
            }
        }
    }

    /// <summary>
    /// With skip set, this reports no conflict and marks nothing. For a non-empty newName, a clash
    /// sets hasConflict or marks the other member. For an empty newName, hasConflict stays false
    /// and only conflictKind or a mark on the other member records the clash.
    /// </summary>
    public static void CheckMethodRenameConflict(string memberName, string newName, bool isStatic, bool isOverride, bool isVirtual, bool isAbstract, bool skip,
        IReadOnlyList<_g2414> parameters, out _g2455 conflictKind, out bool hasConflict)
    {
        conflictKind = _g2455.None;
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
            else if (ElvaLin_g2456._g2420._g1673(newName, out _g2485 method))
            {
                if (ElvaLin_g2456._g2420._g1643(parameters, method._g2449))
                {
                    // A static rename always conflicts. An override, virtual or abstract rename
                    // marks the other method instead, unless that method has any of its three
                    // flags set, in which case nothing is recorded.
                    if (isStatic)
                    {
                        hasConflict = true;
                    }
                    else if (isOverride || isVirtual || isAbstract)
                    {
                        if (!method.ElvaLin_g2486 && !method._g2487 && !method._g2488)
                        {
                            method._g2497(_g2455.MethodSameNameAsChangedMethodName, isStatic);
                        }
                    }
                    else
                    {
                        hasConflict = true;
                    }
                }
            }
            else if (ElvaLin_g2456._g2420.ElvaLin_g1661(newName, out _g2514 field))
            {
                if (isStatic)
                {
                    hasConflict = true;
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    field._g2497(_g2455.FieldSameNameAsClassMethod, isStatic);
                }
                else
                {
                    hasConflict = true;
                }
            }
            else if (ElvaLin_g2456._g2420._g1660(newName, out field))
            {
                // A static rename conflicts with this field unless the field's _g324 is set; every
                // other case marks the field instead.
                if (isStatic && !field._g324)
                {
                    hasConflict = true;
                }
                else
                {
                    field.ElvaLin_g2496();
                }
            }
            else if (ElvaLin_g2456._g2420._g1674(newName, out method) && memberName != method._g1058._g164 && ElvaLin_g2456._g2420._g1643(parameters, method._g2449))
            {
                if (isStatic)
                {
                    hasConflict = true;
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    if (!method.ElvaLin_g2486 && !method._g2487 && !method._g2488)
                    {
                        method.ElvaLin_g2496();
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
            // The name is unchanged, so only conflictKind is set or the clashing member is marked;
            // hasConflict stays false.
            if (IsEnclosingTypeName(memberName))
            {
                conflictKind = _g2455.MemberSameNameAsEnclosingType;
            }
            else if (ElvaLin_g2456._g2420.ElvaLin_g1661(memberName, out _g2514 field))
            {
                field._g2497(_g2455.FieldSameNameAsClassMethod, isStatic);
            }
            else if (ElvaLin_g2456._g2420._g1660(memberName, out field))
            {
                field.ElvaLin_g2496();
            }
            else if (ElvaLin_g2456._g2420._g1674(memberName, out _g2485 method) && ElvaLin_g2456._g2420._g1643(parameters, method._g2449))
            {
                if (method._g324)
                {
                    method.ElvaLin_g2496();
                }
                else if (isOverride || isVirtual || isAbstract)
                {
                    if (!method.ElvaLin_g2486 && !method._g2487 && !method._g2488)
                    {
                        method.ElvaLin_g2496();
                    }
                }
                else if (method.ElvaLin_g2486 || method._g2487 || method._g2488)
                {
                    conflictKind = _g2455.MethodSameNameAsChangedMethodName;
                }
                else
                {
                    method.ElvaLin_g2496();
                }
            }
        }
    }

    public static void CheckFieldRenameConflict(string memberName, string newName, bool isStatic, out _g2455 conflictKind, out bool hasConflict)
    {
        conflictKind = _g2455.None;
        hasConflict = false;

        if (newName.Length > 0)
        {
            if (IsEnclosingTypeName(newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420.ElvaLin_g1661(newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420._g1673(newName))
            {
                hasConflict = true;
            }
            else if (ElvaLin_g2456._g2420._g1660(newName, out _g2514 field))
            {
                // The only tolerated clash with this kind of field is a non-static rename against
                // a field whose _g324 is set. All other combinations conflict.
                if (!isStatic && field._g324)
                {
                    field.ElvaLin_g2496();
                }
                else
                {
                    hasConflict = true;
                }
            }
            else if (ElvaLin_g2456._g2420._g1674(newName))
            {
                hasConflict = true;
            }
        }
        else
        {
            if (IsEnclosingTypeName(memberName))
            {
                conflictKind = _g2455.MemberSameNameAsEnclosingType;
            }
            else if (ElvaLin_g2456._g2420._g1673(memberName))
            {
                conflictKind = _g2455.FieldSameNameAsClassMethod;
            }
            else if (ElvaLin_g2456._g2420._g1660(memberName, out _g2514 field))
            {
                field.ElvaLin_g2496();
            }
            else if (ElvaLin_g2456._g2420._g1674(memberName, out _g2485 method))
            {
                // A method with any of the three flags cannot be marked, so the clash is reported
                // back through conflictKind.
                if (method.ElvaLin_g2486 || method._g2487 || method._g2488)
                {
                    conflictKind = _g2455.FieldSameNameAsClassMethod;
                }
                else
                {
                    method.ElvaLin_g2496();
                }
            }
        }
    }
}
