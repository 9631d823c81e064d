using System.Collections.Generic;

namespace Copyright.LorriVik.JavaToCPlusLogic;

/// <summary>
/// Specifiers are appended in call order with no duplicate check, so callers use ContainsSpecifier
/// first when that matters.
/// </summary>
internal abstract class ContainerInfo : ContainerRecord
{
    /// <summary>
    /// The access specifiers recorded for this container.
    /// </summary>
    public List<NestedTypeReference> AccessSpecifiers { get; } = new();

    public string FullName { get; }

    public TypeKind Kind { get; }

    public IReadOnlyList<string> GenericTypes { get; }

    public int GenericCount { get; }

    public string TypeName { get; }

    protected ContainerInfo(string fullname, string type, TypeKind kind, IReadOnlyList<string> genericTypes)
    {
        FullName = fullname;

        TypeName = type;

        this.Kind = kind;

        GenericTypes = genericTypes;

        // A null list gives GenericCount 0, so callers can read the count without a null check.
        if (GenericTypes != null)
        {
            GenericCount = GenericTypes.Count;
        }
        else
        {
            GenericCount = 0;
        }
    }

    ///<summary>
    /// Returns whether an access specifier with this name was already recorded.
    ///</summary>
    public bool ContainsSpecifier(string temp)
    {
        foreach (var qualificationTemp in AccessSpecifiers)
        {
            // Compares Name with ordinal, case-sensitive equality.
            if (qualificationTemp.Name == temp)
            {
                return true;
            }
        }

        return false;
    }

    ///<summary>
    /// Set an access specifier.
    ///</summary>

    public void AddSpecifier(string name, bool isMember, int line, int column, bool isPackage, CodeOrigin isProtected, bool isPrivate, bool manage)
    {
        AccessSpecifiers.Add(new NestedTypeReference(name, false, false, isMember, line, column, isPrivate, isPackage, isProtected, manage));
    }

    ///<summary>
    /// Set an access specifier.
    ///</summary>
    public void AddImplementedSpecifier(string name, bool isPackage, CodeOrigin isProtected, bool isPrivate)
    {
        // Implemented and interface entries carry no position (0, 0) and manage false. They differ
        // only in which of the two leading flags is true.
        AccessSpecifiers.Add(new NestedTypeReference(name, false, true, false, 0, 0, isPrivate, isPackage, isProtected, false));
    }

    ///<summary>
    /// Set an access specifier.
    ///</summary>
    public void AddInterfaceSpecifier(string name, bool isPackage, CodeOrigin isProtected, bool isPrivate)
    {
        AccessSpecifiers.Add(new NestedTypeReference(name, true, false, false, 0, 0, isPrivate, isPackage, isProtected, false));
    }

    public int TypeArgumentCount => GenericCount;

    /// <summary>
    /// The last part of FullName, without namespace or outer types.
    /// </summary>
    public string Name => FullName.Substring(FullName.LastIndexOf('.') + 1);

    /// <summary>
    /// The part of FullName before its last dot, "" for an unqualified name.
    /// </summary>
    public string Namespace => FullName.LastIndexOf('.') > -1 ? FullName.Substring(0, FullName.LastIndexOf('.')) : "";

    public string QualifiedName => TypeName;

    public IReadOnlyList<string> GenericParameters => GenericTypes;
}
