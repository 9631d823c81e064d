using System.Collections.Generic;

namespace Copyright.LorriVik.JavaToCPlusLogic;

/// <summary>
/// Current-scope queries read the top of ClassStack, and most return "" or 0 when no scope is pushed.
/// </summary>
internal abstract class ScopeTracker : global::ScopeTracker
{
    public string CurrentName { get; private set; }

    public void SetName(bool value, string fullName)
    {
        // The base call runs before CurrentName is stored.
        base.Reset(value);

        CurrentName = fullName;
    }

    /// <summary>
    /// Sets the parent name and generic list of the current scope.
    /// </summary>
    public virtual void SetScopeParent(string parentName, string genericText)
    {
        // Does nothing before the first push. PushScope pushes ScopeEntry instances, and the cast
        // throws for any other entry type on top.
        if (ClassStack != null && ClassStack.Count > 0)
        {
            ((ScopeEntry)ClassStack.Peek()).SetParent(parentName, genericText);
        }
    }

    /// <summary>
    /// Returns the parent name of the current scope.
    /// </summary>
    public string ScopeParentName => ClassStack != null && ClassStack.Count > 0 ? ((ScopeEntry)ClassStack.Peek()).ParentName : "";

    /// <summary>
    /// Returns the fully qualified name of the current scope.
    /// </summary>
    public string ScopeFullName
    {
        get
        {
            // Stays "" after a push until SetScopeParent runs, because the ScopeEntry constructor
            // clears it.
            if (ClassStack.Count > 0)
            {
                return ((ScopeEntry)ClassStack.Peek()).FullName;
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Returns the name of the current scope only.
    /// </summary>

    public string ScopeShortName
    {
        get
        {
            if (ClassStack.Count > 0)
            {
                return ((ScopeEntry)ClassStack.Peek()).ShortName;
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Returns the count of generic types of the current scope.
    /// </summary>

    public int ScopeGenericCount
    {
        get
        {
            // Generics is null when the parent was set with empty generic text, which reads as 0
            // here.
            if (ClassStack != null && ClassStack.Count > 0 && ((ScopeEntry)ClassStack.Peek()).Generics != null)
            {
                return ((ScopeEntry)ClassStack.Peek()).Generics.Count;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Returns the generic type of the current scope at the indicated index.
    /// </summary>
    public string GetScopeGeneric(int index)
    {
        if (ClassStack != null && ClassStack.Count > 0)
        {
            var genericTypes = ((ScopeEntry)ClassStack.Peek()).Generics;

            // An index at or past the count returns "". A negative index passes this check and
            // throws from the indexer.
            if (genericTypes != null && genericTypes.Count > index)
            {
                return genericTypes[index];
            }
        }

        return "";
    }

    /// <summary>
    /// Returns the generic names of the current scope as a bracketed list.
    /// </summary>
    public string GenericParameterList
    {
        // Built from ClassTypeParameters, not from the scope's Generics. For example ["K", "V"] gives "<K, V>",
        // and an empty list gives "".
        get
        {
            var generics = "";
            var genericTypes = ClassTypeParameters;
            if (genericTypes != null && genericTypes.Count > 0)
            {
                foreach (var type in genericTypes)
                {
                    if (generics.Length > 0)
                    {
                        generics += ", ";
                    }
                    generics += type;
                }
            }

            if (generics.Length > 0)
            {
                return "<" + generics + ">";
            }

            return "";
        }
    }

    /// <summary>
    /// Return a list of the usings added to this scope.
    /// </summary>

    public string UsingList
    {
        // Same "<a, b>" format as GenericParameterList, applied to OuterClassTypeParameters.
        get
        {
            var generics = "";
            var usings = OuterClassTypeParameters;
            if (usings.Count > 0)
            {
                foreach (var type in usings)
                {
                    if (generics.Length > 0)
                    {
                        generics += ", ";
                    }
                    generics += type;
                }
            }

            if (generics.Length > 0)
            {
                return "<" + generics + ">";
            }

            return "";
        }
    }

    /// <summary>
    /// Adds the given generic types as return types of the current scope.
    /// </summary>
    public void AddGenericReturnTypes(IReadOnlyList<string> genericTypes)
    {
        if (ClassStack.Count > 0 && genericTypes != null && genericTypes.Count > 0)
        {
            foreach (var type in genericTypes)
            {
                // Each entry is split into a base type and modifiers. A match adds the resolved
                // name plus whatever CollectInterfaceNames appends to the same list, and a miss adds the bare
                // base type.
                ExpressionHelper.SplitGenericType(type, out var baseType, out var modifiers);

                var match = ConversionSymbolTable.Instance.FindDataType(baseType, TypeArgumentLogic.CountArguments(modifiers), out var resolvedName);

                if (match != null)
                {
                    ClassStack.Peek().CollectedNames.Add(resolvedName);
                    ConversionSymbolTable.Instance.CollectInterfaceNames(match.ConstructorArguments, ClassStack.Peek().CollectedNames);
                }
                else
                {
                    //Just add it, and move on
                    ClassStack.Peek().CollectedNames.Add(baseType);
                }
            }
        }
    }

    /// <summary>
    ///  Pushes a new scope for the given name, unless it is already the current scope.
    /// </summary>
    /// <param name="fullname"></param>
    public void PushScope(string fullname, IReadOnlyList<string> genericTypes, IReadOnlyDictionary<string, System.Collections.Generic.List<string>> strings, TypeKind kind)
    {
        //We could already be in this scope, so don't add it again
        if (ClassStack.Count > 0 && ClassStack.Peek().Name == fullname)
        {
            return;
        }

        //Push this scope on the stack
        var currentScope = new ScopeEntry(fullname, genericTypes, kind, strings);

        ClassStack.Push(currentScope);

        RebuildClassPaths();

        RebuildQualifiedNames();
    }

    /// <summary>
    ///  Pass in a type name to add it and its related types as return types of the current scope.
    /// </summary>

    public void AddReturnType(string typeName, int arrayCount)
    {
        if (ClassStack.Count > 0 && typeName.Length > 0)
        {
            // Collected locally so the scope list is appended once, and not at all when the lookup
            // finds nothing.
            List<string> scopeReturns = new();

            var type = ConversionSymbolTable.Instance.FindDataType(typeName, arrayCount);

            if (type != null)
            {
                scopeReturns.Add(type.TypeName);

                ConversionSymbolTable.Instance.CollectInterfaceNames(type.ConstructorArguments, scopeReturns);

                foreach (var childType in ConversionSymbolTable.Instance.GetBaseTypes(type))
                {
                    scopeReturns.Add(childType.TypeName);

                    ConversionSymbolTable.Instance.CollectInterfaceNames(childType.ConstructorArguments, scopeReturns);
                }
            }

            if (scopeReturns.Count > 0)
            {
                ClassStack.Peek().CollectedNames.AddRange(scopeReturns);
            }
        }
    }

    protected ScopeTracker()
    {
    }

    /// <summary>
    /// The scope will contain all related information to this scope.
    /// </summary>
    protected class ScopeEntry : global::ScopeTracker.ClassScope
    {
        ///<summary>
        /// The generic types of the parent of this scope.
        ///</summary>
        public IReadOnlyList<string> Generics { get; private set; }

        ///<summary>
        /// This holds the scope name including all ancestor classes and namespaces (like MyNamespace.MyClass.MyAttribute)
        ///</summary>
        public string FullName { get; private set; } = "";

        public string ParentName { get; private set; } = "";

        /// <summary>
        /// This holds the scope name of this only (like MyAttribute).
        /// </summary>
        public string ShortName { get; private set; } = "";

        public ScopeEntry(string fullName, IReadOnlyList<string> genericTypes, TypeKind kind, IReadOnlyDictionary<string, System.Collections.Generic.List<string>> strings)
            : base(fullName, genericTypes, kind, strings)
        {
            // These are cleared whatever the base constructor did, and they stay empty until
            // SetParent runs.
            FullName = "";

            ParentName = "";

            ShortName = "";

            Generics = null;
        }

        public void SetParent(string parentName, string genericText)
        {
            ParentName = parentName;

            // Empty genericText leaves Generics null. The generic count is then passed to FindDataType
            // alongside the name.
            Generics = genericText.Length == 0 ? null : TypeArgumentLogic.GetTypeArguments(genericText);

            var count = Generics != null ? Generics.Count : 0;

            var arrayType = ConversionSymbolTable.Instance.FindDataType(parentName, count);

            if (arrayType != null)
            {
                FullName = arrayType.FullName;

                ShortName = arrayType.TypeName;
            }
            else
            {
                // Without a match, the short name is the parent name exactly as given.
                FullName = ExpressionHelper.GetSimpleTypeName(parentName);

                ShortName = parentName;
            }
        }

        public string BaseTypeName => FullName;
    }

    /// <summary>
    /// Sets the base type of the current scope. Overrides run before the scope parent is set.
    /// </summary>
    public virtual void SetBaseType(string baseType, string templateArguments) => SetScopeParent(baseType, templateArguments);

    public string GetGenericArgument(int index) => GetScopeGeneric(index);

    /// <summary>
    /// The scope entry under the name the enclosing-types tracker derives from.
    /// </summary>
    protected class TypeScope : ScopeEntry
    {
        public TypeScope(string fullName, IReadOnlyList<string> genericTypes, TypeKind kind, IReadOnlyDictionary<string, List<string>> strings)
            : base(fullName, genericTypes, kind, strings)
        {
        }
    }

    // The names the anonymous-class conversion uses for the members above.
    public void EnterClass(string name, IReadOnlyList<string> genericTypes, IReadOnlyDictionary<string, List<string>> bounds, TypeKind kind) => PushScope(name, genericTypes, bounds, kind);

    public void ExitClass() => PopClass();

    public string CurrentClassPath => ClassPath;

    public string GetOuterClassName() => ClassPath;

    public string CurrentPackage => Namespace;

    public string CurrentFile => ConversionContext.Current.FileName;
}
