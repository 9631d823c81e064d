global using ApplicationClassInfo = TypeReference;

/// <summary>
/// A type named in a declaration (a base type, an interface or a parameter type): the name as
/// written, its resolved name and its type arguments.
/// </summary>
internal sealed class TypeReference
{
    /// <summary>
    /// The written name without type arguments.
    /// </summary>
    public string SimpleName { get; }

    /// <summary>
    /// The name exactly as written in the declaration.
    /// </summary>
    public string DeclaredName { get; }

    /// <summary>
    /// The resolved name, used to look the type up.
    /// </summary>
    public string Name { get; }

    public string TypeArguments { get; }

    public int GenericCount { get; }

    /// <summary>
    /// The position of the name among the current class's type parameters when it was declared, or
    /// -1 when it is not a type parameter.
    /// </summary>
    public int GenericParameterIndex { get; private set; } = -1;

    public TypeReference(string simpleName, string declaredName, string name, string typeArguments)
    {
        SimpleName = simpleName;
        DeclaredName = declaredName;
        Name = name;
        TypeArguments = typeArguments;
        GenericCount = typeArguments.Length > 0 ? TypeArgumentLogic.CountArguments(typeArguments) : 0;
    }

    public TypeReference(string name, string typeArguments)
        : this(ExpressionHelper.GetSimpleTypeName(name), name + typeArguments, name, typeArguments)
    {
        // Only a bare name can stand for a type parameter of the enclosing class.
        if (typeArguments.Length == 0)
        {
            IReadOnlyList<string> typeParameters = EnclosingTypes.Instance.ClassTypeParameters;
            if (typeParameters != null)
            {
                for (int index = 0; index < typeParameters.Count; index++)
                {
                    if (typeParameters[index] == name)
                    {
                        GenericParameterIndex = index;
                        break;
                    }
                }
            }
        }
    }

    public TypeReference Clone => (TypeReference)MemberwiseClone();

    private int clearedGenericParameterIndex = -1;

    public void ClearGenericParameter()
    {
        if (GenericParameterIndex > -1)
            clearedGenericParameterIndex = GenericParameterIndex;
        GenericParameterIndex = -1;
    }

    /// <summary>
    /// Undoes ClearGenericParameter. False when the index was not cleared.
    /// </summary>
    public bool RestoreGenericParameter()
    {
        if (clearedGenericParameterIndex == -1)
            return false;
        GenericParameterIndex = clearedGenericParameterIndex;
        clearedGenericParameterIndex = -1;
        return true;
    }

    public int TypeArgumentCount => GenericCount;

    // The names the method-mangling rules use: the resolved name, and the name with its type
    // arguments.
    public string Qualifier => Name;

    public string Key => Name + TypeArguments;

    public int Index => GenericParameterIndex;
}
