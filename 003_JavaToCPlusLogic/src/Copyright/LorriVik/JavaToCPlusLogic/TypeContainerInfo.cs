using System;
using System.Collections.Generic;
using System.Linq;

namespace Copyright.LorriVik.JavaToCPlusLogic;

internal abstract class TypeContainerInfo : ContainerInfo
{
    /// <summary>
    /// The variable names added to this result
    /// </summary>
    private readonly List<string> variableNames = new();

    public List<string> Names { get; } = new();

    /// <summary>
    /// The arguments taken from the annotation of this container
    /// </summary>
    public List<TypeReference> ConstructorArguments { get; private set; }

    public TypeReference BaseType { get; private set; }

    public bool HasContainedMembers { get; private set; }

    public bool RequiresQualification { get; }

    private bool findDefaultConstructor;
    private string defaultConstructorName = "", defaultConstructorReturn = "", defaultConstructorParameters = "";

    protected TypeContainerInfo(string name, string type, TypeKind kind, IReadOnlyList<string> genericTypes, bool variableOnly, bool findingConstructor) : base(name, type, kind, genericTypes)
    {
        // Qualification is needed only when the container is not variable-only, kind equals 0 and
        // ClassDepth exceeds 1.
        RequiresQualification = (!variableOnly && kind == 0 && EnclosingTypes.Instance.ClassDepth > 1);

        findDefaultConstructor = findingConstructor;
    }

    ///<summary>
    /// Add another variable name to this result, in case it is a multi-variable
    ///</summary>
    public void AddVariableName(string temp)
    {
        variableNames.Add(temp);
    }

    ///<summary>
    /// Return the variable names of this result
    ///</summary>
    public bool TryGetVariableNames(out List<string> result)
    {
        // The live list is handed out, so changes made by the caller affect this container. It is
        // assigned even when empty.
        result = variableNames;

        return variableNames.Count > 0;
    }

    /// <summary>
    /// Adds an argument to the constructor arguments
    /// </summary>
    public void AddConstructorArgument(TypeReference argument)
    {
        // ConstructorArguments stays null until the first argument arrives.
        ConstructorArguments ??= new();

        ConstructorArguments.Add(argument);
    }

    /// <summary>
    /// Copies the access specifiers of the base type, if it is a known type.
    /// </summary>
    public void InheritAccessSpecifiers()
    {
        if (BaseType != null)
        {
            var parentInterfaceJToken = ConversionSymbolTable.Instance.FindDataTypeExact(BaseType.Name, BaseType.GenericCount);
            if (parentInterfaceJToken != null)
            {
                foreach (var managed in parentInterfaceJToken.AccessSpecifiers)
                {
                    // Entries with IsFlagged set are skipped. The rest are appended without a
                    // duplicate check.
                    if (!managed.IsFlagged)
                    {
                        AccessSpecifiers.Add(managed.Copy);
                    }
                }
            }
        }
    }

    ///<summary>
    /// Return whether this container has a default constructor, and if so, return its name, return type and parameters
    ///</summary>
    public bool TryGetDefaultConstructor(out string fullName, out string returnType, out string parameters)
    {
        // Returns true while the flag is still set, even before ResolveContainedMembers ran, in
        // which case all three outputs are "".
        if (findDefaultConstructor)
        {
            fullName = defaultConstructorName;

            returnType = defaultConstructorReturn;

            parameters = defaultConstructorParameters;

            return true;
        }

        fullName = "";

        returnType = "";

        parameters = "";

        return false;
    }

    ///<summary>
    /// Records whether this container has contained members, and finds its default constructor if needed.
    ///</summary>
    public void ResolveContainedMembers()
    {
        var containedMethods = ConversionSymbolTable.Instance.GetMethodReferences(TypeName);

        // A null lookup leaves HasContainedMembers unchanged.
        if (containedMethods != null)
        {
            HasContainedMembers = containedMethods.Count > 0;
        }

        if (findDefaultConstructor)
        {
            //Retrieve the default constructor if there is one
            var containedConstructors = ConversionSymbolTable.Instance.GetMethods(TypeName);

            if (containedConstructors != null)
            {
                // More than one constructor turns the default-constructor result off for good.
                // Exactly one becomes the default.
                if (containedConstructors.Count > 1)
                {
                    findDefaultConstructor = false;
                }
                else
                {
                    var constructorJToken = containedConstructors[0];

                    defaultConstructorName = constructorJToken.Signature.FullFind;

                    // The return text is only built when HasReturnType is set, as the three name parts
                    // joined.
                    if (!constructorJToken.HasReturnType)
                    {
                        defaultConstructorReturn = "";
                    }
                    else
                    {
                        defaultConstructorReturn = constructorJToken.ReturnType.ConvertedType + constructorJToken.ReturnType.TypeArguments + constructorJToken.ReturnType.ArraySuffix;
                    }

                    var parameters = "";

                    if (constructorJToken.Parameters != null)
                    {
                        // Two parameters give "TypeA a, TypeB b". Each type is three joined name
                        // parts, then a space, then Name.
                        for (var j = 0; j < constructorJToken.Parameters.Count; j++)
                        {
                            if (j > 0)
                            {
                                parameters += ", ";
                            }

                            parameters += constructorJToken.Parameters[j].TypeName + constructorJToken.Parameters[j].TemplateArguments + constructorJToken.Parameters[j].Postfix + " " + constructorJToken.Parameters[j].Name;
                        }
                    }

                    defaultConstructorParameters = parameters;
                }
            }
        }
    }

    ///<summary>
    /// If the line appears to be a constructor still, check that it is not one of the excluded forms.
    ///</summary>
    public bool ValidateConstructor(string line, List<string> strings, int index)
    {
        // Any of the three checks turns off default-constructor discovery for the rest of this
        // instance's life.
        if (MethodHelper.IsDefaultMethod(line, strings, index) || MethodHelper.IsStaticInitializer(line, strings, index) || MethodHelper.IsInstanceInitializer(line, strings, index))
        {
            //Don't set it to a default constructor anymore
            findDefaultConstructor = false;

            return false;
        }

        return true;
    }

    /// <summary>
    /// Records the base type and extracts the annotation arguments from the line.
    /// </summary>
    public void ParseAnnotation(string line, string result, string modifiers)
    {
        // An empty result keeps the previous BaseType.
        if (result.Length > 0)
        {
            var type = TypeLookup.ResolveTypeName(result, TypeArgumentLogic.CountArguments(modifiers));
            BaseType = new TypeReference(ExpressionHelper.GetSimpleTypeName(result), result, type, modifiers);
        }

        var attributeStart = StringHelper.IndexOfWord(line, Keywords.Implements, 0, true);

        // A hit from IsInsideBrackets with Angle cancels the start, so no arguments are parsed.
        if (BracketHelper.IsInsideBrackets(line, attributeStart, BracketType.Angle))
        {
            attributeStart = -1;
        }

        if (attributeStart > -1)
        {
            // The text after the marker is split on commas. Each trimmed piece becomes a
            // constructor argument, in order.
            var attributeParameters = StringHelper.SplitTopLevel(line.Substring(attributeStart + Keywords.Implements.Length).Trim(), ',', false);
            for (var j = 0; j < attributeParameters.Count; j++)
            {
                ExpressionHelper.SplitGenericType(attributeParameters[j].Trim(), out var type, out var kw);
                var fullName = ExpressionHelper.GetSimpleTypeName(type);
                var suffix = TypeLookup.ResolveTypeName(type, TypeArgumentLogic.CountArguments(kw));
                AddConstructorArgument(new TypeReference(fullName, type, suffix, kw));
            }
        }
    }

    // Views of this container under the names the signature cache uses.
    public bool IsNested => RequiresQualification;

    /// <summary>
    /// The names of the base type and of the implemented interfaces, base type first.
    /// </summary>
    public IReadOnlyList<string> BaseTypeNames
    {
        get
        {
            var names = new List<string>();
            if (BaseType != null)
                names.Add(BaseType.Name);
            if (ConstructorArguments != null)
            {
                foreach (var implemented in ConstructorArguments)
                    names.Add(implemented.Name);
            }
            return names;
        }
    }

    /// <summary>
    /// The simple names of the inner types declared directly inside this one: the nested classes that
    /// are not static (IsNested), whose creation takes an outer instance.
    /// </summary>
    public IReadOnlyList<string> InnerTypeNames
    {
        get
        {
            var names = new List<string>();
            string prefix = TypeName + ".";
            foreach (var dataType in ConversionSymbolTable.Instance.AllDataTypes)
            {
                if (dataType.IsNested && dataType.TypeName.StartsWith(prefix, StringComparison.Ordinal) && dataType.TypeName.IndexOf('.', prefix.Length) == -1)
                    names.Add(dataType.TypeName.Substring(prefix.Length));
            }
            return names;
        }
    }
}
