/*
 * Tracks where a parser stands in the source: a stack of enclosing class scopes, the namespace,
 * and the current method's type parameters and bounds. The class stack keeps the innermost class
 * on top, and each scope holds its name, kind, type parameters, bounds and collected names. From
 * these it caches derived strings: the dotted class path with and without type parameters, the
 * path of the directly enclosing class, the namespace, and qualified names. These caches change
 * only when the Rebuild methods run. Most type-parameter queries look at the current method first,
 * then the innermost class, and Reset clears everything and sets Flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class ScopeTracker
{
    /// <summary>
    /// Set only through Reset and read back as SkipBaseTypeMembers.
    /// </summary>
    public bool Flag { get; private set; }

    /// <summary>
    /// Method type parameters become null rather than an empty list, which the null checks
    /// throughout the class rely on.
    /// </summary>
    protected void Reset(bool flag)
    {
        classPath = "";
        classPathWithTypeParameters = "";
        outerClassPath = "";
        OuterClassTypeParameters.Clear();
        currentNamespace = "";
        qualifiedClassName = "";
        qualifiedOuterClassName = "";
        namespaceStack.Clear();
        ClassStack.Clear();
        methodTypeParameters = null;
        methodTypeParameterBounds = null;
        Flag = flag;
    }

    public void ClearMethodTypeParameters()
    {
        methodTypeParameters = null;
        methodTypeParameterBounds = null;
    }

    /// <summary>
    /// Looks only at the innermost class's bounds for typeParameter, accepting an exact string
    /// match or one TypeLookup.NamesMatch accepts. Returns false when there is no class or no bound
    /// list for that parameter.
    /// </summary>
    public bool HasClassTypeParameterBound(string typeParameter, string bound)
    {
        List<string> bounds;
        if (ClassStack.Count > 0 && ClassStack.Peek().TypeParameterBounds != null && ClassStack.Peek().TypeParameterBounds.TryGetValue(typeParameter, out bounds))
        {
            foreach (string existing in bounds)
            {
                if (existing == bound)
                    return true;
                if (TypeLookup.NamesMatch(existing, bound))
                    return true;
            }
        }

        return false;
    }

    private Stack<string> namespaceStack = new Stack<string>();

    private string qualifiedClassName = "";
    private string qualifiedOuterClassName = "";
    private string currentNamespace = "";
    private string classPath = "";
    private string classPathWithTypeParameters = "";
    private string outerClassPath = "";
    private List<string> methodTypeParameters;
    private Dictionary<string, string> methodTypeParameterBounds;

    /// <summary>
    /// The cached paths and qualified names change only when RebuildClassPaths and then
    /// RebuildQualifiedNames run, in that order, since the latter reads ClassPath and
    /// OuterClassPath. Any change to the stack needs both, as PopClass does.
    /// </summary>
    protected Stack<ClassScope> ClassStack { get; private set; } = new Stack<ClassScope>();

    /// <summary>
    /// Holds the type parameters of the scope directly around the innermost class only, refilled by
    /// RebuildClassPaths.
    /// </summary>
    protected List<string> OuterClassTypeParameters { get; private set; } = new List<string>();

    public IReadOnlyList<string> MethodTypeParameters => methodTypeParameters;

    /// <summary>
    /// Searches text for each type parameter as a whole word, method parameters first and then the
    /// innermost class's. With T declared, "List&lt;T&gt;" matches but "Type" does not.
    /// </summary>
    public bool ContainsTypeParameter(string text)
    {
        if (methodTypeParameters != null)
        {
            foreach (string parameter in methodTypeParameters)
            {
                if (StringHelper.IndexOfWord(text, parameter, 0, true) > -1)
                    return true;
            }
        }

        IReadOnlyList<string> classParameters = ClassTypeParameters;
        if (classParameters != null)
        {
            foreach (string parameter in classParameters)
            {
                if (StringHelper.IndexOfWord(text, parameter, 0, true) > -1)
                    return true;
            }
        }

        return false;
    }

    public void AddMethodTypeParameter(string typeParameter)
    {
        if (methodTypeParameters == null)
            methodTypeParameters = new List<string>();
        methodTypeParameters.Add(typeParameter);
    }

    /// <summary>
    /// Matches the exact name against the method's type parameters, then only the innermost
    /// class's; IsAnyClassTypeParameter checks every enclosing class instead.
    /// </summary>
    public bool IsTypeParameter(string name)
    {
        if (methodTypeParameters != null)
        {
            foreach (string parameter in methodTypeParameters)
            {
                if (parameter == name)
                    return true;
            }
        }

        IReadOnlyList<string> classParameters = ClassTypeParameters;
        if (classParameters != null)
        {
            foreach (string parameter in classParameters)
            {
                if (parameter == name)
                    return true;
            }
        }

        return false;
    }

    public int MethodTypeParameterCount => methodTypeParameters != null ? methodTypeParameters.Count : 0;

    public bool HasMethodTypeParameters => methodTypeParameters != null && methodTypeParameters.Count > 0;

    public bool IsMethodTypeParameter(string name)
    {
        return methodTypeParameters != null && methodTypeParameters.Contains(name);
    }

    public bool TryLocateMethodTypeParameter(string text, string name, out int start, out int end)
    {
        if (TypeArgumentLogic.TryLocateTypeParameter(methodTypeParameters, text, name, out start, out end))
            return true;
        return false;
    }

    public bool IsAnyClassTypeParameter(string name)
    {
        if (ClassStack != null && ClassStack.Count > 0)
        {
            foreach (ClassScope scope in ClassStack.ToArray())
            {
                if (scope.TypeParameters != null && scope.TypeParameters.Contains(name))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// start and end stay -1 when there is no class scope or it has no type parameters.
    /// </summary>
    public bool TryLocateClassTypeParameter(string text, string name, out int start, out int end)
    {
        start = -1;
        end = -1;
        if (ClassStack != null && ClassStack.Count > 0 && ClassStack.Peek().TypeParameters != null && TypeArgumentLogic.TryLocateTypeParameter(ClassStack.Peek().TypeParameters, text, name, out start, out end))
            return true;
        return false;
    }

    public bool HasClassTypeParameters => ClassStack != null && ClassStack.Count > 0 && ClassStack.Peek().TypeParameters != null && ClassStack.Peek().TypeParameters.Count > 0;

    public IReadOnlyList<string> ClassTypeParameters
    {
        get
        {
            if (ClassStack != null && ClassStack.Count > 0 && ClassStack.Peek().TypeParameters != null)
                return ClassStack.Peek().TypeParameters;
            return null;
        }
    }

    public int ClassTypeParameterCount => ClassStack != null && ClassStack.Count > 0 && ClassStack.Peek().TypeParameters != null ? ClassStack.Peek().TypeParameters.Count : 0;

    public int ClassDepth => ClassStack.Count;

    public TypeKind CurrentClassKind
    {
        get
        {
            if (ClassStack != null && ClassStack.Count > 0)
                return ClassStack.Peek().Kind;
            return TypeKind.None;
        }
    }

    /// <summary>
    /// Null when outside any class; otherwise a new list, possibly empty, of each scope's collected
    /// names. The innermost class comes first, since Stack.ToArray lists from the top.
    /// </summary>
    public IReadOnlyList<string> AllCollectedNames
    {
        get
        {
            if (ClassStack.Count > 0)
            {
                List<string> names = new List<string>();
                foreach (ClassScope scope in ClassStack.ToArray())
                {
                    if (scope.CollectedNames != null && scope.CollectedNames.Count > 0)
                        names.AddRange(scope.CollectedNames);
                }
                return names;
            }

            return null;
        }
    }

    /// <summary>
    /// Popping an empty stack is ignored, but the caches are rebuilt either way.
    /// </summary>
    public void PopClass()
    {
        if (ClassStack.Count > 0)
            ClassStack.Pop();
        RebuildClassPaths();
        RebuildQualifiedNames();
    }

    public int NamespaceDepth => namespaceStack.Count;

    /// <summary>
    /// The stack never holds more than one entry: the same name as the top is ignored, and any
    /// other name replaces the whole stack. Example: SetNamespace("a") then SetNamespace("b")
    /// leaves only "b" and NamespaceDepth 1.
    /// </summary>
    public void SetNamespace(string name)
    {
        if (namespaceStack.Count > 0)
        {
            if (namespaceStack.Peek() == name)
                return;
            namespaceStack.Clear();
            namespaceStack.Push(name);
        }
        else
        {
            namespaceStack.Push(name);
        }
        RebuildNamespace();
        RebuildQualifiedNames();
    }

    /// <summary>
    /// Returns "" on an empty stack, without rebuilding.
    /// </summary>
    public string PopNamespace()
    {
        if (namespaceStack.Count > 0)
        {
            string name = namespaceStack.Pop();
            RebuildNamespace();
            RebuildQualifiedNames();
            return name;
        }

        return "";
    }

    public string OutermostNamespace
    {
        get
        {
            if (namespaceStack.Count > 0)
            {
                // Stack.ToArray lists the top first, so the last element is the earliest pushed
                // entry.
                string[] names = namespaceStack.ToArray();
                return names[names.Length - 1];
            }
            return "";
        }
    }

    public string CurrentClassName()
    {
        if (ClassStack == null || ClassStack.Count == 0)
            return "";
        return ClassStack.Peek().Name;
    }

    public string ClassPath => classPath;

    public string ClassPathWithTypeParameters => classPathWithTypeParameters;

    public string OuterClassPath => outerClassPath;

    /// <summary>
    /// CopyTo orders the scopes top first, so walking down from the last index builds paths
    /// outermost to innermost. Scopes with an empty name add nothing but still count as a level,
    /// and at level 1 the path so far becomes the outer path. Example: Outer&lt;T&gt;, Mid,
    /// Inner&lt;U&gt; with Inner on top give "Outer.Mid.Inner",
    /// "Outer&lt;T&gt;.Mid.Inner&lt;U&gt;", OuterClassPath "Outer.Mid" and no outer type
    /// parameters, since Mid has none. With a single class, OuterClassPath stays "".
    /// </summary>
    protected void RebuildClassPaths()
    {
        classPath = "";
        classPathWithTypeParameters = "";
        outerClassPath = "";
        OuterClassTypeParameters.Clear();
        if (ClassStack != null && ClassStack.Count > 0)
        {
            ClassScope[] scopes = new ClassScope[ClassStack.Count];
            ClassStack.CopyTo(scopes, 0);
            for (int level = scopes.Length - 1; level > -1; level--)
            {
                if (scopes[level].Name.Length > 0)
                {
                    if (classPath.Length > 0)
                        classPath += ".";
                    classPath += scopes[level].Name;
                    if (classPathWithTypeParameters.Length > 0)
                        classPathWithTypeParameters += ".";
                    classPathWithTypeParameters += scopes[level].Name;
                    if (scopes[level].TypeParameters != null && scopes[level].TypeParameters.Count > 0)
                    {
                        classPathWithTypeParameters += "<";
                        for (int index = 0; index < scopes[level].TypeParameters.Count; index++)
                        {
                            if (index > 0)
                                classPathWithTypeParameters += ", ";
                            classPathWithTypeParameters += scopes[level].TypeParameters[index];
                        }

                        classPathWithTypeParameters += ">";
                    }
                }

                if (level == 1)
                {
                    outerClassPath = classPath;
                    if (scopes[level].TypeParameters != null)
                    {
                        foreach (string parameter in scopes[level].TypeParameters)
                            OuterClassTypeParameters.Add(parameter);
                    }
                }
            }
        }
    }

    public string CurrentNamespaceEntry()
    {
        if (namespaceStack.Count > 0)
            return namespaceStack.Peek();
        return "";
    }

    public string Namespace => currentNamespace;

    private void RebuildNamespace()
    {
        if (namespaceStack == null || namespaceStack.Count == 0)
            currentNamespace = "";
        else
            currentNamespace = ExpressionHelper.JoinNames(namespaceStack);
    }

    /// <summary>
    /// Lists the outer class path and each shorter dotted prefix, each qualified by the namespace
    /// when there is one. Example: namespace "ns" and OuterClassPath "A.B.C" give "ns.A.B.C",
    /// "ns.A.B", "ns.A", while an empty outer path gives an empty list.
    /// </summary>
    public IReadOnlyList<string> OuterClassCandidates
    {
        get
        {
            List<string> candidates = new List<string>();
            if (OuterClassPath.Length > 0)
            {
                string outerPath = OuterClassPath;
                if (Namespace.Length > 0)
                    candidates.Add(Namespace + "." + outerPath);
                else
                    candidates.Add(outerPath);
                int dotIndex = outerPath.Length;
                while ((dotIndex = outerPath.LastIndexOf('.', dotIndex - 1)) > -1)
                {
                    if (Namespace.Length > 0)
                        candidates.Add(Namespace + "." + outerPath.Substring(0, dotIndex));
                    else
                        candidates.Add(outerPath.Substring(0, dotIndex));
                }
            }
            return candidates;
        }
    }

    public string QualifiedClassName => qualifiedClassName;

    public string QualifiedOuterClassName => qualifiedOuterClassName;

    /// <summary>
    /// Prefixes the class path, and separately the outer path, with the namespace and a dot. When a
    /// path is empty, its qualified name is just the namespace. Example: "ns" and "A.B" give
    /// "ns.A.B".
    /// </summary>
    protected void RebuildQualifiedNames()
    {
        string namespaceName = Namespace;
        string path = ClassPath;
        if (path.Length > 0)
            qualifiedClassName = (namespaceName.Length > 0 ? namespaceName + "." : "") + path;
        else
            qualifiedClassName = namespaceName;
        string outerPath = OuterClassPath;
        if (outerPath.Length > 0)
            qualifiedOuterClassName = (namespaceName.Length > 0 ? namespaceName + "." : "") + outerPath;
        else
            qualifiedOuterClassName = namespaceName;
    }

    public bool IsOutsideClass => ClassDepth == 0;

    /// <summary>
    /// Replaces any previous method type parameters with those parsed from declaration and keeps
    /// only the first bound of each: a parameter bounded by A and B is stored with A.
    /// </summary>
    public void SetMethodTypeParameters(string declaration)
    {
        List<string> parameters;
        Dictionary<string, List<string>> bounds;
        MethodHelper.ParseParameters(declaration, out parameters, out bounds);
        methodTypeParameters = parameters;
        if (bounds == null)
        {
            methodTypeParameterBounds = null;
            return;
        }

        methodTypeParameterBounds = new Dictionary<string, string>();
        foreach (string parameter in bounds.Keys)
            methodTypeParameterBounds.Add(parameter, bounds[parameter][0]);
    }

    /// <summary>
    /// A method type parameter's bound shadows a class one of the same name. Otherwise the
    /// innermost class's first bound is used, and "" means no bound was found.
    /// </summary>
    public string GetTypeParameterBound(string typeParameter)
    {
        string bound;
        if (MethodTypeParameterCount > 0 && methodTypeParameterBounds != null && methodTypeParameterBounds.TryGetValue(typeParameter, out bound))
            return bound;

        if (ClassStack.Count > 0 && ClassTypeParameterCount > 0)
        {
            IReadOnlyDictionary<string, List<string>> classBounds = ClassStack.Peek().TypeParameterBounds;
            List<string> bounds;
            if (classBounds != null && classBounds.TryGetValue(typeParameter, out bounds))
                return bounds[0];
        }

        return "";
    }

    protected class ClassScope
    {
        public string Name { get; }

        public TypeKind Kind { get; }

        public List<string> CollectedNames { get; private set; } = new List<string>();

        public IReadOnlyList<string> TypeParameters { get; private set; }

        public IReadOnlyDictionary<string, List<string>> TypeParameterBounds { get; private set; }

        public ClassScope(string name, IReadOnlyList<string> typeParameters, TypeKind kind, IReadOnlyDictionary<string, List<string>> typeParameterBounds)
        {
            Name = name;
            TypeParameters = typeParameters;
            Kind = kind;
            TypeParameterBounds = typeParameterBounds;
        }
    }

    // Names the enclosing-types tracker uses for the members above.
    protected Stack<ClassScope> TypeStack => ClassStack;

    /// <summary>
    /// Rebuilds only the class paths; the qualified names stay stale until
    /// RefreshGenericParameters, which rebuilds them, also runs.
    /// </summary>
    protected void RefreshLookups() => RebuildClassPaths();

    protected void RefreshGenericParameters() => RebuildQualifiedNames();

    public bool SkipBaseTypeMembers => Flag;

    // Names the method signature conversion uses through ClassScope.Current.
    public void AddTypeParameter(string typeParameter) => AddMethodTypeParameter(typeParameter);

    /// <summary>
    /// True when the declaration line already carries the override specifier.
    /// </summary>
    public bool IsOverrideDeclared(string line) => StringHelper.FindIdentifier(line, Keywords.Override, 0, true) > -1;
}
