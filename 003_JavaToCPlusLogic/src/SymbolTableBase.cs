/*
 * Holds the symbol tables of a conversion pass and answers lookups against them. It keeps
 * registered types in simple-name buckets and in an exact name-plus-count index, fields and
 * methods grouped by owning type name, and the locals in scope. Type queries walk interface and
 * base references through FindDataType or FindDataTypeExact, and stop early when
 * AppCore.CancellationRequested is set. Expression queries split text with ReferenceFinder,
 * resolve any qualifier through ResolveQualifier, and search locals, the current type from
 * EnclosingTypes.Instance, or the qualifier's bucket. Results are memoised, so tables must be
 * filled before lookups and the matching Clear method run when tables or scope change.
 */
using System;
using System.Collections.Generic;

abstract class SymbolTableBase
{
    /// <summary>
    /// Only the in-scope locals are dropped. The resolution caches keep their entries, so text that
    /// once resolved to a removed local can still return that stored result until
    /// ClearResolutionCaches runs.
    /// </summary>
    public void ClearLocalVariables()
    {
        LocalVariables.Clear();
    }

    /// <summary>
    /// Empties both type indexes, the member tables and ExtraMembers in one step, so the bucket
    /// index and the exact index stay in agreement. It is virtual, so a subclass can clear its own
    /// tables as well. The member and resolution caches are not touched here and can still hold
    /// members from the cleared tables.
    /// </summary>
    public virtual void ClearTypeInformation()
    {
        DataTypes.Clear();
        dataTypesByKey.Clear();
        Fields.Clear();
        Methods.Clear();
        ExtraMembers.Clear();
    }

    /// <summary>
    /// Clears the name-keyed memos of FindField and FindMethod, cached misses included. Run it
    /// after adding fields or methods, because a cached null would otherwise keep reporting a newly
    /// added member as missing.
    /// </summary>
    public virtual void ClearMemberCaches()
    {
        fieldCache.Clear();
        methodCache.Clear();
    }

    /// <summary>
    /// Clears the expression-keyed results of FindVariable and FindMethodCall. Their keys are the
    /// raw expression text with no current type or local scope in them, so the same text met in
    /// another type or scope returns the stored result until this runs.
    /// </summary>
    public void ClearResolutionCaches()
    {
        variableResolutionCache.Clear();
        methodResolutionCache.Clear();
    }

    /// <summary>
    /// Empties every table and cache, so a new run starts with no types, members or lookups.
    /// </summary>
    public virtual void Reset()
    {
        ClearLocalVariables();
        ClearTypeInformation();
        ClearMemberCaches();
        ClearResolutionCaches();
        // libraryReferences only remembers expressions IsLibraryReference already accepted.
        // Clearing it drops that memo, and the prefix test adds them again on their next use.
        libraryReferences.Clear();
    }

    /// <summary>
    /// Flattens every bucket into a new list, rebuilt on each read. Order follows the dictionary's
    /// key enumeration, then registration order within a bucket. A type added under two keys
    /// appears twice.
    /// </summary>
    public IReadOnlyList<MiscellaneousStatements> AllDataTypes
    {
        get
        {
            var items = new List<MiscellaneousStatements>();
            foreach (var key in DataTypes.Keys)
                foreach (var dataType in DataTypes[key])
                    items.Add(dataType);
            return items;
        }
    }

    /// <summary>
    /// Finds the current type through the exact index. Example: QualifiedClassName "a.Box" with
    /// ClassTypeParameterCount 1 gives key "a.Box1", which matches a type registered with TypeName
    /// "a.Box" and GenericCount 1. It returns null when no types are registered or the current name
    /// is empty.
    /// </summary>
    public MiscellaneousStatements CurrentDataType
    {
        get
        {
            if (DataTypes.Count == 0) {
                return null;
            }
            string nameSpace = EnclosingTypes.Instance.QualifiedClassName;
            if (nameSpace.Length == 0) {
                return null;
            }
            MiscellaneousStatements dataType;
            if (dataTypesByKey.TryGetValue(nameSpace + EnclosingTypes.Instance.ClassTypeParameterCount, out dataType)) {
                return dataType;
            }
            return null;
        }
    }

    /// <summary>
    /// Registers a type in two indexes. It is appended to the bucket for key, which FindDataType
    /// reaches through ExpressionHelper.GetSimpleTypeName. It is also stored under TypeName plus
    /// GenericCount for exact lookups. A second type with the same TypeName and GenericCount joins
    /// its bucket, but the exact index keeps the first one because TryAdd does not overwrite.
    /// </summary>
    public void AddDataType(string key, MiscellaneousStatements dataType)
    {
        List<MiscellaneousStatements> dataTypesToModify;
        if (DataTypes.TryGetValue(key, out dataTypesToModify))
            dataTypesToModify.Add(dataType);
        else
            DataTypes.TryAdd(key, [dataType]);

        // String plus int concatenation: TypeName "Map" with GenericCount 2 gives "Map2", the same
        // form CurrentDataType and FindDataTypeExact build.
        var typeKey = dataType.TypeName + dataType.GenericCount;
        dataTypesByKey.TryAdd(typeKey, dataType);
    }

    public MiscellaneousStatements FindDataType(string typeName)
    {
        // Passes -1 as the argument count. The exact lookup treats -1 as any count, while here
        // TypeLookup.SelectDataType receives it unchanged and decides what it selects.
        return FindDataType(typeName, -1);
    }

    public MiscellaneousStatements FindDataType(string typeName, int typeArgumentCount)
    {
        string nameSpace;
        return FindDataType(typeName, typeArgumentCount, out nameSpace);
    }

    /// <summary>
    /// The bucket key comes from typeName through ExpressionHelper.GetSimpleTypeName, and TypeLookup.SelectDataType picks one entry
    /// from the bucket using the argument count as given. nameSpace reports the chosen type's
    /// TypeName, and it is "" whenever null is returned.
    /// </summary>
    public MiscellaneousStatements FindDataType(string typeName, int typeArgumentCount, out string nameSpace)
    {
        // Set before the empty check so every return path leaves the out parameter assigned, as C#
        // requires.
        nameSpace = "";
        if (DataTypes.Count == 0) {
            return null;
        }
        // The bucket is chosen by the simple name, while the unreduced typeName goes on to
        // SelectDataType. Types that share a simple name therefore land in one bucket and are told
        // apart there.
        string key = ExpressionHelper.GetSimpleTypeName(typeName);
        List<MiscellaneousStatements> dataTypes;
        if (DataTypes.TryGetValue(key, out dataTypes)) {
            var dataType = TypeLookup.SelectDataType(typeName, typeArgumentCount, dataTypes);
            if (dataType != null) {
                nameSpace = dataType.TypeName;
                return dataType;
            }
        }
        nameSpace = "";
        return null;
    }

    public MiscellaneousStatements FindDataTypeExact(string typeName)
    {
        return FindDataTypeExact(typeName, -1);
    }

    public MiscellaneousStatements FindDataTypeExact(string typeName, int typeArgumentCount)
    {
        // With -1 the bucket is scanned for a type whose TypeName equals typeName exactly, and the
        // first in registration order wins. Any other count looks up the name-plus-count key
        // directly.
        if (typeArgumentCount == -1) {
            // This empty check belongs only to the scanning branch. The counted branch goes
            // straight to the exact index, where an empty dictionary simply misses.
            if (DataTypes.Count == 0) {
                return null;
            }
            string key = ExpressionHelper.GetSimpleTypeName(typeName);
            List<MiscellaneousStatements> dataTypes;
            if (DataTypes.TryGetValue(key, out dataTypes)) {
                foreach (var dataType in dataTypes) {
                    if ((typeArgumentCount == -1 || dataType.GenericCount == typeArgumentCount) &&
                        dataType.TypeName == typeName) {
                        return dataType;
                    }
                }
            }
        }
        else {
            MiscellaneousStatements dataType;
            // Example: typeName "a.Box" with count 1 looks up "a.Box1", the key AddDataType built.
            // typeName must therefore be the full TypeName as registered, not a simple or
            // differently qualified name.
            if (dataTypesByKey.TryGetValue(typeName + typeArgumentCount.ToString(), out dataType))
                return dataType;
        }
        return null;
    }

    public bool IsDataType(string typeName)
    {
        return FindDataType(typeName) != null;
    }

    /// <summary>
    /// The IsDataType overloads only test FindDataType for null, and the out forms hand back the
    /// same object that FindDataType found.
    /// </summary>
    public bool IsDataType(string typeName, out MiscellaneousStatements dataType)
    {
        dataType = FindDataType(typeName);
        return dataType != null;
    }

    public bool IsDataType(string typeName, int typeArgumentCount)
    {
        return FindDataType(typeName, typeArgumentCount) != null;
    }

    public bool IsDataType(string typeName, int typeArgumentCount, out MiscellaneousStatements dataType)
    {
        dataType = FindDataType(typeName, typeArgumentCount);
        return dataType != null;
    }

    /// <summary>
    /// With a count other than -1 this is a single dictionary lookup on name plus count. With -1 it
    /// scans the bucket for an equal TypeName.
    /// </summary>
    public bool IsDataTypeExact(string typeName, int typeArgumentCount)
    {
        return FindDataTypeExact(typeName, typeArgumentCount) != null;
    }

    /// <summary>
    /// Returns the found type's ConstructorArguments, the same list CollectInterfaceNames and
    /// ImplementsType walk as interfaces. The result is null when the type is unknown, and can also
    /// be null for a known type that has no such list.
    /// </summary>
    public IReadOnlyList<TypeReference> GetInterfaces(string typeName, int typeArgumentCount)
    {
        var dataType = FindDataType(typeName, typeArgumentCount);
        if (dataType != null) {
            return dataType.ConstructorArguments;
        }
        return null;
    }

    /// <summary>
    /// names doubles as the visited set. A resolved interface is walked only when its TypeName was not
    /// already in names, which stops the walk on cycles. Unresolved interfaces add their raw name
    /// and are not walked. names must not be null.
    /// </summary>
    public void CollectInterfaceNames(List<TypeReference> interfaces, List<string> names)
    {
        // A null list ends this branch of the recursion quietly. This matters because the
        // recursive call passes ConstructorArguments, which may be null.
        if (interfaces == null) {
            return;
        }
        foreach (var dataTypeFrom in interfaces) {
            // The entry added is the resolved TypeName, not the declared name, so two spellings
            // that resolve to one type count once and stop the walk on the second.
            var dataType = FindDataType(dataTypeFrom.DeclaredName, dataTypeFrom.GenericCount, out var nameSpace);
            if (dataType != null) {
                if (!names.Contains(nameSpace)) {
                    names.Add(nameSpace);
                    // When AppCore.CancellationRequested is set the walk stops at once, and names keeps whatever
                    // was gathered so far.
                    if (AppCore.CancellationRequested) return;
                    CollectInterfaceNames(dataType.ConstructorArguments, names);
                }
            }
            else {
                // Unresolved names are added without a Contains check, so the same unresolved name
                // can appear in names more than once.
                names.Add(dataTypeFrom.DeclaredName);
            }
        }
    }

    /// <summary>
    /// A type is never reported as implementing itself. Depth first, it searches the interface list
    /// (what GetInterfaces returns) and the base reference (what GetBaseType returns). At each
    /// interface, TypeLookup.NamesMatch is tried with its arguments in both orders.
    /// </summary>
    public bool ImplementsType(string typeName, int typeArgumentCount, string otherTypeName)
    {
        // Equal names return false at once, including on recursion. When the walk reaches
        // otherTypeName itself, only the NamesMatch test at the level above can report it.
        if (typeName == otherTypeName) {
            return false;
        }
        var dataType = FindDataType(typeName, typeArgumentCount);
        if (dataType != null) {
            if (dataType.ConstructorArguments != null) {
                foreach (var dataTypeFrom in dataType.ConstructorArguments) {
                    // NamesMatch is tried both ways round, so a match holds whichever of the two
                    // names carries the qualification.
                    if (TypeLookup.NamesMatch(otherTypeName, dataTypeFrom.Name) || TypeLookup.NamesMatch(dataTypeFrom.Name, otherTypeName)) {
                        return true;
                    }
                    else if (dataTypeFrom.DeclaredName != typeName) {
                        if (AppCore.CancellationRequested) return false;
                        // Recursion is skipped when the entry's SimpleName equals the type's FullName. It
                        // is also skipped when an interface carries the type's own name.
                        if (dataTypeFrom.SimpleName != dataType.FullName) {
                            if (ImplementsType(dataTypeFrom.Name, dataTypeFrom.GenericCount, otherTypeName))
                                return true;
                        }
                    }
                }
            }
            // The base is searched only after every interface has failed, so a match through an
            // interface is found first. Cancellation returns false, not a partial answer.
            if (dataType.BaseType != null) {
                if (AppCore.CancellationRequested) return false;
                if (dataType.BaseType.SimpleName != dataType.FullName) {
                    if (ImplementsType(dataType.BaseType.Name, dataType.BaseType.GenericCount, otherTypeName))
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds each interface reference reachable from the type, depth first, resolving each step with
    /// FindDataType. Each ConstructorArguments entry is added before it is walked. Base references
    /// are walked for their interfaces but are not added themselves. Duplicates are folded by the
    /// HashSet according to TypeReference equality.
    /// </summary>
    public void CollectBaseTypes(string typeName, int typeArgumentCount, HashSet<TypeReference> baseTypes)
    {
        var dataType = FindDataType(typeName, typeArgumentCount);
        if (dataType != null) {
            if (dataType.ConstructorArguments != null) {
                foreach (var dataTypeFrom in dataType.ConstructorArguments) {
                    baseTypes.Add(dataTypeFrom);
                    if (AppCore.CancellationRequested) return;
                    if (dataTypeFrom.SimpleName != dataType.FullName) {
                        CollectBaseTypes(dataTypeFrom.Name, dataTypeFrom.GenericCount, baseTypes);
                    }
                }
            }
            if (dataType.BaseType != null) {
                if (AppCore.CancellationRequested) return;
                if (dataType.BaseType.SimpleName != dataType.FullName) {
                    CollectBaseTypes(dataType.BaseType.Name, dataType.BaseType.GenericCount, baseTypes);
                }
            }
        }
    }

    /// <summary>
    /// Same walk as CollectBaseTypes, but each step uses FindDataTypeExact. A reference whose Name
    /// plus GenericCount is not in the exact index therefore ends that branch instead of going
    /// through bucket selection.
    /// </summary>
    public void CollectBaseTypesExact(string typeName, int typeArgumentCount, HashSet<TypeReference> baseTypes)
    {
        var dataType = FindDataTypeExact(typeName, typeArgumentCount);
        if (dataType != null) {
            if (dataType.ConstructorArguments != null) {
                foreach (var dataTypeFrom in dataType.ConstructorArguments) {
                    baseTypes.Add(dataTypeFrom);
                    if (AppCore.CancellationRequested) return;
                    if (dataTypeFrom.SimpleName != dataType.FullName) {
                        CollectBaseTypesExact(dataTypeFrom.Name, dataTypeFrom.GenericCount, baseTypes);
                    }
                }
            }
            if (dataType.BaseType != null) {
                if (AppCore.CancellationRequested) return;
                if (dataType.BaseType.SimpleName != dataType.FullName) {
                    CollectBaseTypesExact(dataType.BaseType.Name, dataType.BaseType.GenericCount, baseTypes);
                }
            }
        }
    }

    /// <summary>
    /// Only the first step uses the bucket lookup. Deeper levels go through InheritsFromExact, so
    /// from the first base onward a type must be registered under its exact name and count.
    /// Interfaces are not considered, only the BaseType chain.
    /// </summary>
    public bool InheritsFrom(string typeName, int typeArgumentCount, string baseTypeName, int baseTypeArgumentCount)
    {
        if (typeName == baseTypeName) {
            return false;
        }
        var dataType = FindDataType(typeName, typeArgumentCount);
        // Both counts must agree at this level. Example: Box with GenericCount 1 extending Base
        // with GenericCount 0 matches InheritsFrom("Box", 1, "Base", 0), but passing 2 for the
        // first count fails even when the bucket lookup still returns Box.
        if (dataType != null && dataType.BaseType != null && dataType.GenericCount == typeArgumentCount && dataType.BaseType.GenericCount == baseTypeArgumentCount) {
            if (TypeLookup.NamesMatch(baseTypeName, dataType.BaseType.Name) || TypeLookup.NamesMatch(dataType.BaseType.Name, baseTypeName)) {
                return true;
            }
            else if (dataType.BaseType.DeclaredName != typeName) {
                if (AppCore.CancellationRequested) return false;
                return InheritsFromExact(dataType.BaseType.Name, dataType.BaseType.GenericCount, baseTypeName, baseTypeArgumentCount);
            }
        }
        return false;
    }

    /// <summary>
    /// baseTypeArgumentCount is passed down unchanged, so each intermediate base on the chain must
    /// also have that GenericCount for the walk to continue. A chain through a base with a
    /// different count returns false.
    /// </summary>
    public bool InheritsFromExact(string typeName, int typeArgumentCount, string baseTypeName, int baseTypeArgumentCount)
    {
        // Reaching a type with the target's own name returns false. A match is only recognised one
        // level up, through the NamesMatch test on the base reference.
        if (typeName == baseTypeName) {
            return false;
        }
        var dataType = FindDataTypeExact(typeName, typeArgumentCount);
        if (dataType != null && dataType.BaseType != null && dataType.GenericCount == typeArgumentCount && dataType.BaseType.GenericCount == baseTypeArgumentCount) {
            if (TypeLookup.NamesMatch(baseTypeName, dataType.BaseType.Name) || TypeLookup.NamesMatch(dataType.BaseType.Name, baseTypeName)) {
                return true;
            }
            else if (dataType.BaseType.DeclaredName != typeName) {
                if (AppCore.CancellationRequested) return false;
                return InheritsFromExact(dataType.BaseType.Name, dataType.BaseType.GenericCount, baseTypeName, baseTypeArgumentCount);
            }
        }
        return false;
    }

    /// <summary>
    /// Lists match when both are null, or when their counts are equal and each pair passes three
    /// checks in order. First, the ArraySuffix strings must be equal. Second, differing TemplateArguments strings
    /// must both be non-empty, and their comma-split parts must match pairwise through
    /// TypeNamesMatch. Third, differing type names must differ in length, and the shorter must pass
    /// TypeLookup.NamesMatch against the longer. Two empty lists match.
    /// </summary>
    public bool ParametersMatch(IReadOnlyList<Identifier> parameters1, IReadOnlyList<Identifier> parameters2)
    {
        if (parameters1 == null && parameters2 == null) {
            return true;
        }
        if (parameters1 == null || parameters2 == null) {
            return false;
        }
        if (parameters1.Count == parameters2.Count) {
            if (parameters1.Count > 0) {
                for (int index = 0; index < parameters1.Count; index++) {
                    // Postfix strings are compared by plain string equality with no normalising,
                    // so any textual difference fails the pair.
                    if (parameters1[index].Postfix != parameters2[index].Postfix) {
                        return false;
                    }
                    if (parameters1[index].TemplateArguments != parameters2[index].TemplateArguments) {
                        // Equal TemplateArguments, including both empty, skip this block. If only
                        // one side has arguments, the pair fails.
                        if (parameters1[index].TemplateArguments.Length == 0 || parameters2[index].TemplateArguments.Length == 0) {
                            return false;
                        }
                        string typeArguments1 = TypeArgumentLogic.StripBrackets(parameters1[index].TemplateArguments);
                        string typeArguments2 = TypeArgumentLogic.StripBrackets(parameters2[index].TemplateArguments);
                        // The stripped argument text is split at top-level commas, so a nested
                        // argument list such as "List<A, B>" stays one part. The parts must agree
                        // in number before each trimmed pair goes through TypeNamesMatch.
                        var typeArgumentList1 = StringHelper.SplitTopLevel(typeArguments1, ',');
                        var typeArgumentList2 = StringHelper.SplitTopLevel(typeArguments2, ',');
                        if (typeArgumentList1.Count != typeArgumentList2.Count) {
                            return false;
                        }
                        for (int argIndex = 0; argIndex < typeArgumentList1.Count; argIndex++) {
                            if (!TypeNamesMatch(typeArgumentList1[argIndex].Trim(), typeArgumentList2[argIndex].Trim())) {
                                return false;
                            }
                        }
                    }
                    if (parameters1[index].TypeName != parameters2[index].TypeName) {
                        // Example: for "Foo" against "a.Foo" the longer is "a.Foo", so
                        // TypeLookup.NamesMatch("Foo", "a.Foo") decides. Two different names of the same
                        // length are rejected.
                        if (parameters1[index].TypeName.Length > parameters2[index].TypeName.Length) {
                            if (!TypeLookup.NamesMatch(parameters2[index].TypeName, parameters1[index].TypeName)) {
                                return false;
                            }
                        }
                        else if (parameters2[index].TypeName.Length > parameters1[index].TypeName.Length) {
                            if (!TypeLookup.NamesMatch(parameters1[index].TypeName, parameters2[index].TypeName)) {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                }
            }
            // Reached when every pair has passed, which includes two empty lists of equal count.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits each name into name, type arguments and array ranks, then compares the parts. Ranks
    /// must be equal. Type arguments are compared part by part through recursion. Differing names
    /// are checked shorter against longer with TypeLookup.NamesMatch.
    /// </summary>
    private bool TypeNamesMatch(string typeName1, string typeName2)
    {
        // Works on a full type string, such as one type argument taken from a parameter, which may
        // carry its own type arguments and array ranks.
        string nameOnly1, typeArguments1, arrayRanks1;
        ExpressionHelper.SplitTypeName(typeName1, out nameOnly1, out typeArguments1, out arrayRanks1);
        string nameOnly2, typeArguments2, arrayRanks2;
        ExpressionHelper.SplitTypeName(typeName2, out nameOnly2, out typeArguments2, out arrayRanks2);
        // Ranks are compared as strings first, so a name match can never hide an array versus
        // non-array difference.
        if (arrayRanks1 != arrayRanks2) {
            return false;
        }
        // Nesting is handled by recursion. "List<Map<K, V>>" against the identical text is equal
        // at once, while against "List<a.Map<K, V>>" the inner parts are compared by a nested
        // call.
        if (typeArguments1 != typeArguments2) {
            if (typeArguments1.Length == 0 || typeArguments2.Length == 0) {
                return false;
            }
            string args1 = TypeArgumentLogic.StripBrackets(typeArguments1);
            string args2 = TypeArgumentLogic.StripBrackets(typeArguments2);
            var argList1 = StringHelper.SplitTopLevel(args1, ',');
            var argList2 = StringHelper.SplitTopLevel(args2, ',');
            if (argList1.Count != argList2.Count) {
                return false;
            }
            for (int index = 0; index < argList1.Count; index++) {
                if (!TypeNamesMatch(argList1[index].Trim(), argList2[index].Trim())) {
                    return false;
                }
            }
        }
        // Names of equal length that differ cannot be one a qualified form of the other, so they
        // fail without calling NamesMatch.
        if (nameOnly1 != nameOnly2) {
            if (nameOnly1.Length > nameOnly2.Length) {
                if (!TypeLookup.NamesMatch(nameOnly2, nameOnly1)) {
                    return false;
                }
            }
            else if (nameOnly2.Length > nameOnly1.Length) {
                if (!TypeLookup.NamesMatch(nameOnly1, nameOnly2)) {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the reference, not the registered type. Resolve it with FindDataType or
    /// FindDataTypeExact using its Name and GenericCount, as the walks in this class do.
    /// </summary>
    public TypeReference GetBaseType(string typeName, int typeArgumentCount)
    {
        var dataType = FindDataType(typeName, typeArgumentCount);
        if (dataType != null) {
            return dataType.BaseType;
        }
        return null;
    }

    /// <summary>
    /// Uses the bucket lookup with no count, and counts the type as an enum only through its Kind.
    /// </summary>
    public bool IsEnumType(string typeName)
    {
        return IsDataType(typeName, out var dataType) && dataType.Kind == TypeKind.EnumType;
    }

    /// <summary>
    /// The out form reports the registered TypeName, which IsEnumConstant uses as the key into
    /// Fields.
    /// </summary>
    public bool IsEnumType(string typeName, out string nameSpace)
    {
        if (IsDataType(typeName, out var dataType) && dataType.Kind == TypeKind.EnumType) {
            nameSpace = dataType.TypeName;
            return true;
        }
        nameSpace = "";
        return false;
    }

    /// <summary>
    /// A library reference yields "" with no further lookup. Text that is not a call tries variable
    /// lookup first, then any text tries the method return type. The name is in source form:
    /// ConvertedType or the replacement helper's result.
    /// </summary>
    public string GetExpressionTypeName(string expression)
    {
        if (IsLibraryReference(expression)) {
            return "";
        }
        if (!IsMethodCallExpression(expression)) {
            string variableType = GetVariableTypeName(expression);
            if (variableType.Length > 0) {
                return variableType;
            }
        }
        string returnType = GetMethodReturnTypeName(expression);
        if (returnType.Length > 0) {
            return returnType;
        }
        return "";
    }

    /// <summary>
    /// Text counts only when it contains a dot, starts with one of the two package prefixes and is
    /// longer than that prefix, so "java.lang." on its own does not count. Hits are remembered in
    /// libraryReferences so later calls answer from the set, while misses are tested again each
    /// time.
    /// </summary>
    public bool IsLibraryReference(string expression)
    {
        if (libraryReferences.Contains(expression)) {
            return true;
        }
        if (expression.IndexOf('.') > -1) {
            if (expression.Length > "java.lang.".Length && StringExtensions.StartsWithOrdinal(expression, "java.lang.")) {
                libraryReferences.Add(expression);
                return true;
            }
            else if (expression.Length > "java.util.".Length && StringExtensions.StartsWithOrdinal(expression, "java.util.")) {
                libraryReferences.Add(expression);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Splits the source-form type of an expression into name, type arguments and array ranks,
    /// using the same order of tests as GetExpressionTypeName. Every failure path leaves the three
    /// outputs as empty strings.
    /// </summary>
    public bool TryGetExpressionType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        if (IsLibraryReference(expression)) {
            typeName = "";
            typeArguments = "";
            arrayRanks = "";
            return false;
        }
        if (!IsMethodCallExpression(expression) && TryGetVariableType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return true;
        }
        if (TryGetMethodReturnType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return true;
        }
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        return false;
    }

    /// <summary>
    /// Mirror of TryGetExpressionType for the target form. It reports JavaTypeName and
    /// JavaTypeArguments, or the replacement helper's result when true is passed as its last
    /// argument.
    /// </summary>
    public bool TryGetTargetExpressionType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        if (IsLibraryReference(expression)) {
            typeName = "";
            typeArguments = "";
            arrayRanks = "";
            return false;
        }
        if (!IsMethodCallExpression(expression) && TryGetTargetVariableType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return true;
        }
        if (TryGetTargetMethodReturnType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts as a call when the text ends in ')' and BracketHelper.FindOpeningBracket finds the matching '('. The
    /// exception is when StringHelper.EndsWithAt matches ".get" at the position before that '('. Such text
    /// still goes through variable lookup.
    /// </summary>
    private bool IsMethodCallExpression(string expression)
    {
        // Examples: "list.size()" is a call. "obj.get()" is not, because ".get" ends just before
        // its '('. "obj.getName()" is a call. "a[0]" is not, as it does not end in ')'. An
        // unmatched ')' also gives false.
        if (expression.EndsWith(')')) {
            int startingParenPosition = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
            if (startingParenPosition > -1) {
                if (!StringHelper.EndsWithAt(expression, startingParenPosition - 1, ".get", false, true))
                    return true;
            }
        }
        return false;
    }

    private Local_ FindLocalVariable(string name)
    {
        if (LocalVariables.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            for (int variableIndex = 0; variableIndex < LocalVariables.Count; variableIndex++) {
                if (LocalVariables[variableIndex].Name.TrimStart('@') == name.TrimStart('@') ||
                    LocalVariables[variableIndex].ReplacementName.TrimStart('@') == name.TrimStart('@')) {
                    return LocalVariables[variableIndex];
                }
            }
        }
        return null;
    }

    public bool IsLocalVariable(string name)
    {
        var variable = FindLocalVariable(name);
        if (variable != null) {
            return true;
        }
        else {
            return false;
        }
    }

    public bool IsLocalArrayVariable(string name)
    {
        var variable = FindLocalVariable(name);
        // Type.ArraySuffix is what TryGetVariableType reports as arrayRanks. Non-empty means the local
        // has array ranks.
        return variable != null && variable.Type.ArraySuffix.Length > 0;
    }

    /// <summary>
    /// Matches by declared name only, and only locals with no ReplacementName. A renamed local is
    /// not reported even when name is its old name.
    /// </summary>
    public bool IsLocalVariableWithoutAlias(string name)
    {
        if (LocalVariables.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            for (int variableIndex = 0; variableIndex < LocalVariables.Count; variableIndex++) {
                if (LocalVariables[variableIndex].ReplacementName.Length == 0 &&
                    LocalVariables[variableIndex].Name.TrimStart('@') == name.TrimStart('@')) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Compares against ReplacementName only, ignoring a leading '@'. Declared names are not
    /// considered.
    /// </summary>
    public bool IsLocalVariableAlias(string alias)
    {
        if (LocalVariables.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            for (int variableIndex = 0; variableIndex < LocalVariables.Count; variableIndex++) {
                if (LocalVariables[variableIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when some other local, one with a different declared name, already carries this alias.
    /// The local that owns the alias does not count. Example: with local a renamed b and an
    /// unrenamed local c, ("c", "b") gives true and ("a", "b") gives false.
    /// </summary>
    public bool IsAliasOfOtherLocalVariable(string name, string alias)
    {
        if (LocalVariables.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            for (int variableIndex = 0; variableIndex < LocalVariables.Count; variableIndex++) {
                if (LocalVariables[variableIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@') &&
                    LocalVariables[variableIndex].Name.TrimStart('@') != name.TrimStart('@')) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Misses are cached as null too. A name cached as missing stays null until ClearMemberCaches
    /// runs. The key is the name as passed, qualifier included, and not the current type. When the
    /// flag on EnclosingTypes.Instance tested here is set, the cache is neither read nor written.
    /// </summary>
    public Local_ FindField(string name)
    {
        Local_ variable;
        // A cached null is returned too, since TryGetValue succeeds for a stored null entry.
        if (!EnclosingTypes.Instance.Flag && fieldCache.TryGetValue(name, out variable)) {
            return variable;
        }
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            // Only the current type's own fields are searched here. Fields of enclosing types need
            // FindFieldInEnclosingTypes.
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variables)) {
                string compareVariableName;
                // Drops one of the two qualifier words and its dot. ResolveQualifier maps these
                // words to the current type and to ScopeShortName. With such a word Q, "Q.count" is
                // compared as "count", while the cache key keeps "Q.count".
                if (StringExtensions.StartsWithOrdinal(name, Keywords.ThisKeyword + ".")) {
                    compareVariableName = name.Substring(Keywords.ThisKeyword.Length + 1);
                }
                else if (StringExtensions.StartsWithOrdinal(name, Keywords.BaseName + ".")) {
                    compareVariableName = name.Substring(Keywords.BaseName.Length + 1);
                }
                else {
                    compareVariableName = name;
                }
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].Name.TrimStart('@') == compareVariableName.TrimStart('@') ||
                        variables[variableIndex].ReplacementName.TrimStart('@') == compareVariableName.TrimStart('@')) {
                        if (!EnclosingTypes.Instance.Flag) {
                            fieldCache.TryAdd(name, variables[variableIndex]);
                        }
                        return variables[variableIndex];
                    }
                }
            }
        }
        if (!EnclosingTypes.Instance.Flag) {
            // The cast gives TryAdd a typed null. Storing the miss lets repeated lookups of the
            // same text skip the scan.
            fieldCache.TryAdd(name, (Local_)null);
        }
        return null;
    }

    /// <summary>
    /// isStatic is false both for an instance field and for a miss, so check the return value
    /// first.
    /// </summary>
    public bool IsField(string name, out bool isStatic)
    {
        var variable = FindField(name);
        if (variable != null) {
            isStatic = variable.IsStatic;
            return true;
        }
        else {
            isStatic = false;
            return false;
        }
    }

    public bool IsField(string name)
    {
        var variable = FindField(name);
        if (variable != null) {
            return true;
        }
        else {
            return false;
        }
    }

    public bool IsField(string name, out Local_ field)
    {
        field = FindField(name);
        if (field != null) {
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Uncached, unlike FindField. It is limited to the current type's fields and matches
    /// ReplacementName only.
    /// </summary>
    public bool IsFieldAlias(string alias)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variables)) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsFieldAlias(string alias, out Local_ field)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variables)) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        field = variables[variableIndex];
                        return true;
                    }
                }
            }
        }
        field = null;
        return false;
    }

    /// <summary>
    /// Declared-name match restricted to fields with no ReplacementName. Unlike FindField, no
    /// qualifier word is stripped from name first.
    /// </summary>
    public bool IsFieldWithoutAlias(string name)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variables)) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].ReplacementName.Length == 0 &&
                        variables[variableIndex].Name.TrimStart('@') == name.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsFieldWithoutAlias(string name, out Local_ field)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variables)) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].ReplacementName.Length == 0 &&
                        variables[variableIndex].Name.TrimStart('@') == name.TrimStart('@')) {
                        field = variables[variableIndex];
                        return true;
                    }
                }
            }
        }
        field = null;
        return false;
    }

    /// <summary>
    /// Looks in the bucket named by typeName rather than the current type, and considers static
    /// fields only.
    /// </summary>
    public bool IsStaticFieldAlias(string typeName, string alias)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            if (Fields.TryGetValue(typeName, out var variables)) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (variables[variableIndex].IsStatic && variables[variableIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsFieldInEnclosingTypes(string name)
    {
        return FindFieldInEnclosingTypes(name) != null;
    }

    /// <summary>
    /// Searches the type names in EnclosingTypes.Instance.OuterClassCandidates in their listed order and returns the first
    /// match. Results are not cached.
    /// </summary>
    private Local_ FindFieldInEnclosingTypes(string name)
    {
        if (Fields.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            foreach (string namespaceName in EnclosingTypes.Instance.OuterClassCandidates) {
                if (Fields.TryGetValue(namespaceName, out var variables)) {
                    for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                        // Declared name or alias, with a leading '@' ignored, the same rule
                        // FindLocalVariable uses.
                        if (variables[variableIndex].Name.TrimStart('@') == name.TrimStart('@') ||
                            variables[variableIndex].ReplacementName.TrimStart('@') == name.TrimStart('@')) {
                            return variables[variableIndex];
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first method of the current type whose NamespaceName equals ConversionSettings.CurrentStatement after trimming. An
    /// empty NamespaceName never matches.
    /// </summary>
    public ClassesInterfacesAnd_Enums CurrentMethod
    {
        get
        {
            if (Methods.Count > 0) {
                string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
                if (Methods.TryGetValue(namespaceName, out var methods)) {
                    for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                        if (methods[methodIndex].NamespaceName.Length > 0 &&
                            methods[methodIndex].NamespaceName == ConversionSettings.CurrentStatement.Trim()) {
                            return methods[methodIndex];
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Returns false both when no current method is found and when it has no alias. In the second
    /// case alias is the method's empty ReplacementName.
    /// </summary>
    public bool TryGetCurrentMethodAlias(out string alias)
    {
        var method = CurrentMethod;
        if (method != null) {
            alias = method.ReplacementName;
            return alias.Length > 0;
        }
        else {
            alias = "";
            return false;
        }
    }

    /// <summary>
    /// Unlike the first overload, a method without an alias yields NameConflictKind.None rather
    /// than the method's ReplacementKind.
    /// </summary>
    public bool TryGetCurrentMethodAlias(out string alias, out NameConflictKind aliasKind)
    {
        var method = CurrentMethod;
        if (method != null && method.ReplacementName.Length > 0) {
            alias = method.ReplacementName;
            aliasKind = method.ReplacementKind;
            return true;
        }
        else {
            alias = "";
            aliasKind = NameConflictKind.None;
            return false;
        }
    }

    /// <summary>
    /// Goes through FindField, so its cache and qualifier stripping apply. aliasKind is copied even
    /// when the field has no alias, so it only means something when the result is true.
    /// </summary>
    public bool TryGetFieldAlias(string name, out string alias, out NameConflictKind aliasKind)
    {
        var variable = FindField(name);
        if (variable != null) {
            aliasKind = variable.ReplacementKind;
            alias = variable.ReplacementName;
            return alias.Length > 0;
        }
        else {
            aliasKind = NameConflictKind.None;
            alias = "";
            return false;
        }
    }

    /// <summary>
    /// Signature.PostConversion is the flag IsStaticMethodCall reports as static. Only such methods
    /// in typeName's bucket, not the current type's, are considered.
    /// </summary>
    public bool IsStaticMethodAlias(string typeName, string alias)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            if (Methods.TryGetValue(typeName, out var methods)) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (methods[methodIndex].Signature.PostConversion && methods[methodIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the current type's methods matched by FullFind or alias, with '@' ignored. Example:
    /// two overloads named "add" give 2. Unlike FindMethod, methods with MatchWholeWord are counted
    /// and no qualifier word is stripped.
    /// </summary>
    public int CountMethods(string name)
    {
        if (Methods.Count == 0) {
            return 0;
        }
        string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
        int numberOfMethods = 0;
        if (Methods.TryGetValue(namespaceName, out var methods)) {
            for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                if (methods[methodIndex].Signature.FullFind.TrimStart('@') == name.TrimStart('@') ||
                    methods[methodIndex].ReplacementName.TrimStart('@') == name.TrimStart('@')) {
                    numberOfMethods++;
                }
            }
        }
        return numberOfMethods;
    }

    /// <summary>
    /// Same cache rules as FindField, keyed by the name as passed. Methods flagged on Signature as
    /// tested in the loop are never returned.
    /// </summary>
    public ClassesInterfacesAnd_Enums FindMethod(string name)
    {
        ClassesInterfacesAnd_Enums method;
        if (!EnclosingTypes.Instance.Flag && methodCache.TryGetValue(name, out method)) {
            return method;
        }
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methods)) {
                string compareMethodName;
                if (StringExtensions.StartsWithOrdinal(name, Keywords.ThisKeyword + ".")) {
                    compareMethodName = name.Substring(Keywords.ThisKeyword.Length + 1);
                }
                else if (StringExtensions.StartsWithOrdinal(name, Keywords.BaseName + ".")) {
                    compareMethodName = name.Substring(Keywords.BaseName.Length + 1);
                }
                else {
                    compareMethodName = name;
                }
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (!methods[methodIndex].Signature.MatchWholeWord) {
                        if (methods[methodIndex].Signature.FullFind.TrimStart('@') == compareMethodName.TrimStart('@') ||
                            methods[methodIndex].ReplacementName.TrimStart('@') == compareMethodName.TrimStart('@')) {
                            if (!EnclosingTypes.Instance.Flag) {
                                methodCache.TryAdd(name, methods[methodIndex]);
                            }
                            return methods[methodIndex];
                        }
                    }
                }
            }
        }
        if (!EnclosingTypes.Instance.Flag) {
            methodCache.TryAdd(name, (ClassesInterfacesAnd_Enums)null);
        }
        return null;
    }

    public bool IsMethod(string name)
    {
        return FindMethod(name) != null;
    }

    /// <summary>
    /// Uncached and without the MatchWholeWord filter, so a flagged method with no alias still
    /// counts here although FindMethod would skip it.
    /// </summary>
    public bool IsMethodWithoutAlias(string name)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methods)) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (methods[methodIndex].ReplacementName.Length == 0 &&
                        methods[methodIndex].Signature.FullFind.TrimStart('@') == name.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsMethodWithoutAlias(string name, out ClassesInterfacesAnd_Enums method)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methods)) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (methods[methodIndex].ReplacementName.Length == 0 &&
                        methods[methodIndex].Signature.FullFind.TrimStart('@') == name.TrimStart('@')) {
                        method = methods[methodIndex];
                        return true;
                    }
                }
            }
        }
        method = null;
        return false;
    }

    /// <summary>
    /// Matches by ReplacementName alone, and includes MatchWholeWord methods, which FindMethod
    /// skips.
    /// </summary>
    public bool IsMethodAlias(string alias)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methods)) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (methods[methodIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsMethodAlias(string alias, out ClassesInterfacesAnd_Enums method)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(alias)) {
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methods)) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    if (methods[methodIndex].ReplacementName.TrimStart('@') == alias.TrimStart('@')) {
                        method = methods[methodIndex];
                        return true;
                    }
                }
            }
        }
        method = null;
        return false;
    }

    public bool IsMethodInEnclosingTypes(string name)
    {
        return FindMethodInEnclosingTypes(name) != null;
    }

    /// <summary>
    /// Skips the same flagged methods as FindMethod. The first enclosing type in OuterClassCandidates order that
    /// has a match wins.
    /// </summary>
    private ClassesInterfacesAnd_Enums FindMethodInEnclosingTypes(string name)
    {
        if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(name)) {
            foreach (string namespaceName in EnclosingTypes.Instance.OuterClassCandidates) {
                if (Methods.TryGetValue(namespaceName, out var methods)) {
                    for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                        if (!methods[methodIndex].Signature.MatchWholeWord) {
                            if (methods[methodIndex].Signature.FullFind.TrimStart('@') == name.TrimStart('@') ||
                                methods[methodIndex].ReplacementName.TrimStart('@') == name.TrimStart('@')) {
                                return methods[methodIndex];
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the stored list itself behind a read-only interface, so later registrations in that
    /// bucket show up in it. The result is null for an unknown type.
    /// </summary>
    public IReadOnlyList<ClassesInterfacesAnd_Enums> GetMethods(string typeName)
    {
        if (Methods.Count > 0 && Methods.TryGetValue(typeName, out var methodsList)) {
            return methodsList;
        }
        return null;
    }

    /// <summary>
    /// Same as GetMethods, for the Fields table.
    /// </summary>
    public IReadOnlyList<Local_> GetFields(string typeName)
    {
        if (Fields.Count > 0 && Fields.TryGetValue(typeName, out var variablesList)) {
            return variablesList;
        }
        return null;
    }

    /// <summary>
    /// Returns null both when the type is unknown and when no field qualifies, never an empty list.
    /// Static fields and fields with IsField are left out.
    /// </summary>
    public IReadOnlyList<string> GetInstanceFieldNames(string typeName)
    {
        if (Fields.Count > 0 && Fields.TryGetValue(typeName, out var variablesList)) {
            List<string> variables = null;
            for (int variableIndex = 0; variableIndex < variablesList.Count; variableIndex++) {
                if (!variablesList[variableIndex].IsStatic && !variablesList[variableIndex].IsField) {
                    if (variables == null) {
                        variables = new List<string>();
                    }
                    // Declared names are listed, not aliases.
                    variables.Add(variablesList[variableIndex].Name);
                }
            }
            return variables;
        }
        return null;
    }

    /// <summary>
    /// Null rather than an empty list when no static field without IsField exists.
    /// </summary>
    public IReadOnlyList<string> GetStaticFieldNames(string typeName)
    {
        if (Fields.Count > 0 && Fields.TryGetValue(typeName, out var variablesList)) {
            List<string> variables = null;
            for (int variableIndex = 0; variableIndex < variablesList.Count; variableIndex++) {
                if (variablesList[variableIndex].IsStatic && !variablesList[variableIndex].IsField) {
                    if (variables == null) {
                        variables = new List<string>();
                    }
                    variables.Add(variablesList[variableIndex].Name);
                }
            }
            return variables;
        }
        return null;
    }

    /// <summary>
    /// Lists only methods with MatchCase set that are not static and not flagged as FindMethod skips.
    /// Null when none qualify.
    /// </summary>
    public IReadOnlyList<string> GetInstanceMethodNames(string typeName)
    {
        if (Methods.Count > 0 && Methods.TryGetValue(typeName, out var methodsList)) {
            List<string> methods = null;
            for (int methodIndex = 0; methodIndex < methodsList.Count; methodIndex++) {
                if (!methodsList[methodIndex].Signature.MatchWholeWord && methodsList[methodIndex].Signature.MatchCase &&
                    !methodsList[methodIndex].Signature.PostConversion) {
                    if (methods == null) {
                        methods = new List<string>();
                    }
                    // FullFind is the name listed, so a method with several qualifying overloads
                    // appears once per overload.
                    methods.Add(methodsList[methodIndex].Signature.FullFind);
                }
            }
            return methods;
        }
        return null;
    }

#nullable enable
    /// <summary>
    /// An element or indexer access does not refer to the variable as a whole, so it gives false
    /// even when FindVariable found the variable.
    /// </summary>
    public bool IsVariableReference(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var variable = FindVariable(expression, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        if (variable != null)
            return true;
        return false;
    }

    /// <summary>
    /// False for an indexed access, and otherwise true only for a method with MatchCase set.
    /// </summary>
    public bool IsMethodReference(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        // Passes true, so the argument count in the text is checked against the count taken from
        // Signature.ReplacementIndexInSource.
        var method = FindMethodCall(expression, true, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        if (method != null && method.Signature.MatchCase)
            return true;
        return false;
    }

    /// <summary>
    /// Source-form lookup without the library and call checks of TryGetExpressionType: variable
    /// first, then method return type. The type arguments found are handed to
    /// TypeArgumentLogic.GetTypeArgument with index, and "" comes back on a miss.
    /// </summary>
    public string GetTypeArgument(string expression, int index)
    {
        if (expression.Length == 0) {
            return "";
        }
        string typeName, typeArguments, arrayRanks;
        if (TryGetVariableType(expression, out typeName, out typeArguments, out arrayRanks) || TryGetMethodReturnType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return TypeArgumentLogic.GetTypeArgument(typeArguments, index);
        }
        return "";
    }

    /// <summary>
    /// Target-form version. Unlike GetTypeArgument it also returns "" for a library reference
    /// before any lookup.
    /// </summary>
    public string GetTargetTypeArgument(string expression, int index)
    {
        if (expression.Length == 0) {
            return "";
        }
        if (IsLibraryReference(expression)) {
            return "";
        }
        string typeName, typeArguments, arrayRanks;
        if (TryGetTargetVariableType(expression, out typeName, out typeArguments, out arrayRanks) || TryGetTargetMethodReturnType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return TypeArgumentLogic.GetTypeArgument(typeArguments, index);
        }
        return "";
    }

    public string GetTypeArguments(string expression)
    {
        if (expression.Length == 0) {
            return "";
        }
        string typeName, typeArguments, arrayRanks;
        if (TryGetVariableType(expression, out typeName, out typeArguments, out arrayRanks) || TryGetMethodReturnType(expression, out typeName, out typeArguments, out arrayRanks)) {
            return typeArguments;
        }
        return "";
    }

    /// <summary>
    /// True whenever a method with a return type (HasReturnType) is found, even if the helper cannot work
    /// out the type. The declared strings of Type are then used unchanged. The trailing false
    /// selects the source form, and the Target variant passes true.
    /// </summary>
    public bool TryGetMethodReturnType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        bool isArrayAccess, isIndexerAccess;
        ClassesInterfacesAnd_Enums? method = FindMethodCall(expression, true, out isArrayAccess, out isIndexerAccess);
        if (method != null && method.HasReturnType) {
            // Element and indexer accesses ask TryGetPreviousReplacement and pass isIndexerAccess.
            // Plain calls ask TryGetImportedReplacement. Unlike TryGetVariableType, the fallback
            // makes no string-indexing adjustment, so an indexed call returning a string keeps the
            // string type name.
            if (isArrayAccess || isIndexerAccess) {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetPreviousReplacement(method.ReturnType, expression, isIndexerAccess, out d1, out d2, out d3, false))
                {
                    typeName = d1; typeArguments = d2; arrayRanks = d3;
                }
                else { typeName = method.ReturnType.ConvertedType; typeArguments = method.ReturnType.TypeArguments; arrayRanks = method.ReturnType.ArraySuffix; }
            }
            else {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetImportedReplacement(method.ReturnType, expression, out d1, out d2, out d3, false))
                {
                    typeName = d1; typeArguments = d2; arrayRanks = d3;
                }
                else { typeName = method.ReturnType.ConvertedType; typeArguments = method.ReturnType.TypeArguments; arrayRanks = method.ReturnType.ArraySuffix; }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same steps as TryGetMethodReturnType, but true is passed to the replacement helpers and
    /// JavaTypeName and JavaTypeArguments are the fallback. ArraySuffix is shared by both forms.
    /// </summary>
    public bool TryGetTargetMethodReturnType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        bool isArrayAccess, isIndexerAccess;
        ClassesInterfacesAnd_Enums? method = FindMethodCall(expression, true, out isArrayAccess, out isIndexerAccess);
        if (method != null && method.HasReturnType) {
            if (isArrayAccess || isIndexerAccess) {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetPreviousReplacement(method.ReturnType, expression, isIndexerAccess, out d1, out d2, out d3, true))
                {
                    typeName = d1; typeArguments = d2; arrayRanks = d3;
                }
                else { typeName = method.ReturnType.JavaTypeName; typeArguments = method.ReturnType.JavaTypeArguments; arrayRanks = method.ReturnType.ArraySuffix; }
            }
            else {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetImportedReplacement(method.ReturnType, expression, out d1, out d2, out d3, true))
                {
                    typeName = d1; typeArguments = d2; arrayRanks = d3;
                }
                else { typeName = method.ReturnType.JavaTypeName; typeArguments = method.ReturnType.JavaTypeArguments; arrayRanks = method.ReturnType.ArraySuffix; }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True whenever FindVariable finds a local or field, element access included. The reported
    /// type then comes from the replacement helper, or from the declared type adjusted by
    /// AdjustIndexedStringType. All three outputs are "" when false is returned.
    /// </summary>
    public bool TryGetVariableType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        bool isArrayAccess, isIndexerAccess;
        Local_? variable = FindVariable(expression, out isArrayAccess, out isIndexerAccess);
        if (variable != null) {
            if (isArrayAccess || isIndexerAccess) {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetPreviousReplacement(variable.Type, expression, isIndexerAccess, out d1, out d2, out d3, false))
                    { typeName = d1; typeArguments = d2; arrayRanks = d3; }
                else
                {
                    typeName = variable.Type.ConvertedType; typeArguments = variable.Type.TypeArguments; arrayRanks = variable.Type.ArraySuffix;
                    // Only this fallback path adjusts a string indexed without array ranks. A
                    // replacement found by the helper is used as it is.
                    AdjustIndexedStringType(ref typeName, arrayRanks, expression, isIndexerAccess);
                }
            }
            else {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetImportedReplacement(variable.Type, expression, out d1, out d2, out d3, false))
                    { typeName = d1; typeArguments = d2; arrayRanks = d3; }
                else { typeName = variable.Type.ConvertedType; typeArguments = variable.Type.TypeArguments; arrayRanks = variable.Type.ArraySuffix; }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Target-form counterpart of TryGetVariableType. It passes true to the helpers, falls back to
    /// JavaTypeName and JavaTypeArguments, and asks AdjustIndexedStringType for the target form.
    /// </summary>
    public bool TryGetTargetVariableType(string expression, out string typeName, out string typeArguments, out string arrayRanks)
    {
        typeName = "";
        typeArguments = "";
        arrayRanks = "";
        bool isArrayAccess, isIndexerAccess;
        Local_? variable = FindVariable(expression, out isArrayAccess, out isIndexerAccess);
        if (variable != null) {
            if (isArrayAccess || isIndexerAccess) {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetPreviousReplacement(variable.Type, expression, isIndexerAccess, out d1, out d2, out d3, true))
                    { typeName = d1; typeArguments = d2; arrayRanks = d3; }
                else
                {
                    typeName = variable.Type.JavaTypeName; typeArguments = variable.Type.JavaTypeArguments; arrayRanks = variable.Type.ArraySuffix;
                    AdjustIndexedStringType(ref typeName, arrayRanks, expression, isIndexerAccess, targetType: true);
                }
            }
            else {
                string d1, d2, d3;
                if (TypeReplacementLookup.TryGetImportedReplacement(variable.Type, expression, out d1, out d2, out d3, true))
                    { typeName = d1; typeArguments = d2; arrayRanks = d3; }
                else { typeName = variable.Type.JavaTypeName; typeArguments = variable.Type.JavaTypeArguments; arrayRanks = variable.Type.ArraySuffix; }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Indexing a non-array string yields a character. The target form gets the literal "char", and
    /// the source form gets what TypeLookup.CppTypeName returns for PrimitiveType.Char. Other types are left as they
    /// are. This runs only when the helper lookup has failed.
    /// </summary>
    private void AdjustIndexedStringType(ref string typeName, string arrayRanks, string expression, bool isIndexerAccess, bool targetType = false)
    {
        // Example: a String variable used as an indexer access with an empty ArraySuffix becomes a
        // character type. A String array keeps its name, because arrayRanks is not empty.
        if (isIndexerAccess && arrayRanks.Length == 0 && TypeLookup.GetPrimitiveType(typeName) == PrimitiveType.String) {
            if (targetType) {
                typeName = "char";
                return;
            }
            typeName = TypeLookup.CppTypeName(PrimitiveType.Char);
        }
    }

    /// <summary>
    /// Passes false, so there is no argument count check, and unlike IsMethodCall it does not
    /// reject element or indexer accesses.
    /// </summary>
    public bool IsInstanceMethodCall(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var method = FindMethodCall(expression, false, out isArrayAccess, out isIndexerAccess);
        return method != null && !method.Signature.PostConversion;
    }
#nullable disable

    public string GetMethodReturnTypeName(string expression)
    {
        // Drops the type arguments and ranks and returns only the name part, or "" on a miss.
        if (TryGetMethodReturnType(expression, out var returnType, out var _, out var _)) {
            return returnType;
        }
        return "";
    }

    public string GetVariableTypeName(string expression)
    {
        if (TryGetVariableType(expression, out var variableType, out var _, out var _)) {
            return variableType;
        }
        return "";
    }

    /// <summary>
    /// Argument counts are checked. True only for a found method whose HasReturnType is false, and
    /// never for element or indexer access.
    /// </summary>
    public bool IsMethodCallWithoutReturnType(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var method = FindMethodCall(expression, true, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        return method != null && !method.HasReturnType;
    }

    /// <summary>
    /// No argument count check, so any overload with the name can match. Element and indexer
    /// accesses give false even when a method was found.
    /// </summary>
    public bool IsMethodCall(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var method = FindMethodCall(expression, false, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        if (method != null)
            return true;
        return false;
    }

    public bool IsMethodCall(string expression, out ClassesInterfacesAnd_Enums method)
    {
        bool isArrayAccess, isIndexerAccess;
        // method is still set when false comes back for an element or indexer access, so test the
        // return value rather than method.
        method = FindMethodCall(expression, false, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        if (method != null)
            return true;
        return false;
    }

    /// <summary>
    /// PostConversion on the signature is the static flag, and indexed accesses are rejected first.
    /// </summary>
    public bool IsStaticMethodCall(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var method = FindMethodCall(expression, false, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return false;
        }
        return method != null && method.Signature.PostConversion;
    }

    public bool IsEnumExpression(string expression)
    {
        // When the operand from ExpressionHelper.GetRightOperand stops before the end of the text,
        // the next non-space character must be '|', '&' or '^'. For example, operand "a" in "a +
        // b" gives false, while in "a | b" the answer depends on a.
        string operand = ExpressionHelper.GetRightOperand(expression, -1, OperatorPrecedence.None).Trim();
        if (operand.Length == 0) {
            return false;
        }
        if (operand.Length < expression.Length) {
            int nidx = operand.Length;
            char NEXTc = StringHelper.NextNonSpaceChar(expression, nidx);
            if (NEXTc != '|' && NEXTc != '&' && NEXTc != '^') {
                return false;
            }
        }
        // A cast such as "(Color) x" counts when the parenthesised text is a single identifier
        // naming a registered enum. The closing ')' must not be the last character, so a bare
        // "(Color)" is not taken as a cast.
        if (operand.StartsWith('(')) {
            int endingParenIndex = BracketHelper.FindClosingBracket(operand, 0);
            if (endingParenIndex > -1 && endingParenIndex != operand.Length - 1) {
                string castExpression = BracketHelper.GetBracketContents(operand, 0, endingParenIndex);
                if (IdentifierHelper.IsIdentifier(castExpression) && IsEnumType(castExpression)) {
                    return true;
                }
            }
        }
        // Otherwise the operand is resolved as a variable, then as a call with argument counts
        // checked. isArrayAccess from whichever lookup succeeded chooses the element flag.
        bool isArrayAccess, isIndexerAccess;
        var variable = FindVariable(operand, out isArrayAccess, out isIndexerAccess);
        if (variable != null) {
            // For an element access, the element flag HasEnumElements decides, otherwise IsEnum.
            if (isArrayAccess) {
                return variable.Type.HasEnumElements;
            }
            return variable.Type.IsEnum;
        }
        var method = FindMethodCall(operand, true, out isArrayAccess, out isIndexerAccess);
        if (method != null && method.HasReturnType) {
            if (isArrayAccess) {
                return method.ReturnType.HasEnumElements;
            }
            return method.ReturnType.IsEnum;
        }
        return false;
    }

    /// <summary>
    /// Turns the qualifier before a member into where to search. useMember true sends callers to
    /// the current type and OuterClassPath buckets, and they then ignore classType. useMember false
    /// with classType set sends them to classType's bucket. isTypeName true marks a type-name
    /// qualifier, which limits that bucket search to static members. Defaults mean unresolved.
    /// </summary>
    private void ResolveQualifier(string qualifier, out string classType, out string typeArguments, out string arrayRanks, out bool useMember, out bool isTypeName)
    {
        classType = "";
        typeArguments = "";
        arrayRanks = "";
        useMember = false;
        isTypeName = false;
        if (qualifier == Keywords.ThisKeyword) {
            useMember = true;
            classType = EnclosingTypes.Instance.QualifiedClassName;
            return;
        }
        // The BaseName word maps to ScopeShortName, not to any registered base type.
        if (qualifier == Keywords.BaseName) {
            useMember = true;
            classType = EnclosingTypes.Instance.ScopeShortName;
            return;
        }
        string dataType1, dataType2;
        int numberOfTypeArguments;
        // Example: "Map<K, V>" splits at the first '<' into "Map" and "<K, V>", and TypeArgumentLogic.CountArguments
        // counts the type arguments from the second part. A trailing '>' with no '<' leaves every
        // output at its default.
        if (qualifier.EndsWith('>')) {
            int lengthToOpenAngle = qualifier.IndexOf('<');
            if (lengthToOpenAngle == -1) {
                return;
            }
            dataType1 = qualifier.Substring(0, lengthToOpenAngle).TrimEnd();
            dataType2 = qualifier.Substring(lengthToOpenAngle);
            numberOfTypeArguments = TypeArgumentLogic.CountArguments(dataType2);
        }
        else {
            dataType1 = qualifier;
            dataType2 = "";
            numberOfTypeArguments = 0;
        }

        // Checked in order: current type, outer class name, type registry, general parse. Example:
        // with QualifiedClassName "a.Outer.Inner", the qualifiers "a.Outer.Inner", "Outer.Inner"
        // and "Inner" all match here.
        if (IsCurrentTypeName(dataType1)) {
            useMember = true;
            classType = EnclosingTypes.Instance.QualifiedClassName;
            isTypeName = true;
            return;
        }
        // A match against QualifiedOuterClassName also searches through the current scope, and
        // isTypeName marks the qualifier as a type name.
        if (IsCurrentBaseTypeName(dataType1)) {
            useMember = true;
            classType = EnclosingTypes.Instance.QualifiedOuterClassName;
            isTypeName = true;
            return;
        }
        // A registered type is searched in its own bucket under its TypeName. typeArguments is
        // carried on for the generic check in FindMethodCall.
        if (IsDataType(dataType1, numberOfTypeArguments, out var dataType)) {
            isTypeName = true;
            classType = dataType.TypeName;
            typeArguments = dataType2;
            return;
        }
        // Last resort: TypeLookup.TryGetExpressionType parses the qualifier and TypeLookup.ResolveTypeName adjusts the name by
        // its type argument count. If the result is neither the current type nor one that encloses
        // it, classType stays set but useMember stays false. Lookup then goes to classType's own
        // bucket, and instance members are included.
        if (TypeLookup.TryGetExpressionType(qualifier, out classType, out typeArguments, out arrayRanks, false, false)) {
            int numTypeArgs = TypeArgumentLogic.CountArguments(typeArguments);
            classType = TypeLookup.ResolveTypeName(classType, numTypeArgs);
            string currNameSpace = EnclosingTypes.Instance.QualifiedClassName;
            if (classType == currNameSpace) {
                useMember = true;
                return;
            }
            // Example: current "a.Outer.Inner" and resolved "a.Outer" pass this prefix test, so
            // the enclosing type's members are searched through the current scope.
            if (currNameSpace.IndexOf('.') > -1) {
                if (StringExtensions.StartsWithOrdinal(currNameSpace, classType + ".")) {
                    useMember = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Equal to the qualified current name, or to a trailing dotted part of it. For "p.A.B", the
    /// names "B" and "A.B" match but "p.A" does not.
    /// </summary>
    private bool IsCurrentTypeName(string typeName)
    {
        string currentTypeName = EnclosingTypes.Instance.QualifiedClassName;
        return typeName == currentTypeName || currentTypeName.IndexOf('.') > -1 && StringExtensions.EndsWithOrdinal(currentTypeName, "." + typeName);
    }

    /// <summary>
    /// Same suffix rule, applied to QualifiedOuterClassName.
    /// </summary>
    private bool IsCurrentBaseTypeName(string typeName)
    {
        string currentBaseTypeName = EnclosingTypes.Instance.QualifiedOuterClassName;
        return typeName == currentBaseTypeName || currentBaseTypeName.IndexOf('.') > -1 && StringExtensions.EndsWithOrdinal(currentBaseTypeName, "." + typeName);
    }

    public ClassesInterfacesAnd_Enums FindMethodCall(string expression)
    {
        return FindMethodCall(expression, false);
    }

    public ClassesInterfacesAnd_Enums FindMethodCall(string expression, bool matchArgumentCount)
    {
        bool isArrayAccess, isIndexerAccess;
        return FindMethodCall(expression, matchArgumentCount, out isArrayAccess, out isIndexerAccess);
    }

    /// <summary>
    /// Order: cache by raw text, library check, split into member name and qualifier,
    /// ResolveQualifier, then a search of either the current type plus the OuterClassPath bucket or
    /// the qualifier's bucket. The first candidate passing the access, name, static and overload
    /// checks is cached and returned. Misses are not cached and are recomputed on each call.
    /// </summary>
    public ClassesInterfacesAnd_Enums FindMethodCall(string expression, bool matchArgumentCount, out bool isArrayAccess, out bool isIndexerAccess)
    {
        isArrayAccess = false;
        isIndexerAccess = false;
        // Returns before the cache is read when no methods are registered, leaving both flags
        // false.
        if (Methods.Count == 0) {
            return null;
        }
        if (expression.Length == 0) {
            return null;
        }
        // A hit restores both flags as they were when the entry was stored.
        if (methodResolutionCache.TryGetValue(expression, out var result)) {
            isArrayAccess = result.IsArrayAccess;
            isIndexerAccess = result.IsIndexerAccess;
            return result.Method;
        }
        if (IsLibraryReference(expression)) {
            return null;
        }
        // The key is saved first because SplitMemberExpression takes expression by ref and may
        // rewrite it.
        string methodCallForCaching = expression;
        bool typeIdentifierParsed = false;
        ReferenceFinder.SplitMemberExpression(ref expression, out var methodName, out var dataType, out typeIdentifierParsed, out isArrayAccess);
        if (methodName.Length == 0) {
            return null;
        }
        string classType = null;
        string typeArguments = null;
        string arrayRanks = null;
        bool useMethod = false;
        bool isTypeName = false;
        if (typeIdentifierParsed) {
            ResolveQualifier(dataType, out classType, out typeArguments, out arrayRanks, out useMethod, out isTypeName);
        }
        else {
            // Without a qualifier classType stays null, and the qualified branch below is never
            // reached.
            useMethod = true;
        }
        if (useMethod) {
            bool foundMethodCall = false;
            List<ClassesInterfacesAnd_Enums> methods = null;
            // Candidates are the current type's methods followed by the bucket at OuterClassPath,
            // prefixed with Namespace and a dot when NamespaceDepth is not 0. Example: Namespace
            // "app" and OuterClassPath "Outer" give "app.Outer". Earlier entries are tried first,
            // so the current type's method wins over an outer one.
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Methods.TryGetValue(namespaceName, out var methodsList)) {
                if (methods == null) {
                    methods = new List<ClassesInterfacesAnd_Enums>();
                }
                methods.AddRange(methodsList);
            }
            string globalNamespace = EnclosingTypes.Instance.OuterClassPath;
            if (globalNamespace.Length > 0) {
                if (EnclosingTypes.Instance.NamespaceDepth == 0) {
                    namespaceName = globalNamespace;
                }
                else {
                    namespaceName = EnclosingTypes.Instance.Namespace + "." + globalNamespace;
                }
                if (Methods.TryGetValue(namespaceName, out var methodsList2)) {
                    if (methods == null) {
                        methods = new List<ClassesInterfacesAnd_Enums>();
                    }
                    methods.AddRange(methodsList2);
                }
            }
            if (methods != null) {
                for (int methodIndex = 0; methodIndex < methods.Count; methodIndex++) {
                    // Only with matchArgumentCount true does this set isIndexerAccess from the
                    // text. With false it stays false for the whole search, so the indexer filters
                    // then never reject.
                    if (matchArgumentCount == false || ReferenceFinder.HasArgumentCountInRange(expression, methods[methodIndex].Signature.ReplacementIndexInSource, methods[methodIndex].Signature.ReplacementIndexInSource, false, out isIndexerAccess)) {
                        // For element access the return type must have an element type. Methods
                        // without a return type pass both this filter and the indexer one.
                        if (isArrayAccess == false || methods[methodIndex].HasReturnType == false || methods[methodIndex].ReturnType.HasElementType) {
                            if (isIndexerAccess == false || methods[methodIndex].HasReturnType == false || methods[methodIndex].ReturnType.IsIndexedCollection) {
                                bool compareMethodName = methods[methodIndex].Signature.FullFind == methodName;
                                if (!compareMethodName && methods[methodIndex].ReplacementName.Length > 0) {
                                    compareMethodName = methods[methodIndex].ReplacementName == methodName; // e.g. public override string Method() { Method(); base.Method(); }
                                }
                                if (compareMethodName) {
                                    if (foundMethodCall == false || methods[methodIndex].Signature.PostConversion == true) {
                                        // A static method reached through a qualifier is accepted
                                        // only when the qualifier names the current type or the
                                        // outer class. Instance methods pass whatever the
                                        // qualifier is.
                                        if (methods[methodIndex].Signature.PostConversion == false || typeIdentifierParsed == false || IsCurrentTypeName(dataType) || IsCurrentBaseTypeName(dataType)) {
                                            if (methods[methodIndex].Signature.ReplacementIndexInSource > 0 && methods[methodIndex].Parameters != null) {
                                                // The argument text is taken from the call
                                                // parenthesis found for FullFind. When that cannot
                                                // be found or the text is empty, the method is
                                                // accepted without an overload check.
                                                int openParenIndex = ExpressionHelper.FindCallParenthesis(expression, 0, methods[methodIndex].Signature.FullFind);
                                                if (openParenIndex > -1) {
                                                    string arguments = BracketHelper.GetBracketContents(expression, openParenIndex);
                                                    if (arguments.Length > 0) {
                                                        if (methods[methodIndex].ParametersComplete) {
                                                            var argumentList = StringHelper.SplitTopLevel(arguments, ',');
                                                            // A true result from OverloadResolution.ArgumentsMismatch rejects this
                                                            // overload and moves on to the next candidate. Among
                                                            // methods with the same name, the first whose
                                                            // arguments pass wins. The test only runs when the
                                                            // method has parameters, Parameters is set and ParametersComplete is
                                                            // true.
                                                            if (OverloadResolution.ArgumentsMismatch(argumentList, methods[methodIndex].Signature, methods[methodIndex].Parameters)) {
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Only hits are cached, with the flags in effect at
                                            // this point.
                                            methodResolutionCache.TryAdd(methodCallForCaching, new MethodLookupResult(methods[methodIndex], isArrayAccess, isIndexerAccess));
                                            return methods[methodIndex];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (typeIdentifierParsed) {
            // Qualified but unresolved: ResolveQualifier left classType empty, or that type has no
            // methods.
            if (classType.Length == 0) {
                return null;
            }
            if (!Methods.ContainsKey(classType)) {
                return null;
            }
            foreach (var method in Methods[classType]) {
                // A type-name qualifier admits only static methods, and an instance qualifier
                // admits all of them.
                if (isTypeName == false || method.Signature.PostConversion == true) {
                    if (isArrayAccess == false || method.HasReturnType == false || method.ReturnType.HasElementType) {
                        bool isMethodNameEqual = methodName == method.Signature.FullFind;
                        if (!isMethodNameEqual && method.ReplacementName.Length > 0) {
                            isMethodNameEqual = method.ReplacementName == methodName; // e.g. public override void Method() { base.Method(); }
                        }
                        if (isMethodNameEqual) {
                            if (matchArgumentCount == false || ReferenceFinder.HasArgumentCountInRange(expression, method.Signature.ReplacementIndexInSource, method.Signature.ReplacementIndexInSource, false, out isIndexerAccess)) {
                                if (isIndexerAccess == false || method.HasReturnType == false || method.ReturnType.IsIndexedCollection) {
                                    // Non-static methods must agree with the qualifier on
                                    // generics. If ClassLevel is above 0 the qualifier must carry type
                                    // arguments, and if ClassLevel is 0 it must carry none. Static
                                    // methods skip this test.
                                    if (method.Signature.PostConversion == true || classType.Length == 0 || (!(method.ClassLevel > 0 && typeArguments.Length == 0) && !(method.ClassLevel == 0 && typeArguments.Length > 0))) {
                                        if (method.Signature.ReplacementIndexInSource > 0 && method.Parameters != null) {
                                            // Arrows and double colons become dots so the call can
                                            // be found as qualifier, dot and method name. The
                                            // rewritten text stays in use for later candidates,
                                            // while the cache key keeps the text as passed.
                                            expression = expression.Replace("->", ".").Replace("::", ".");
                                            int openParenIndex = ExpressionHelper.FindCallParenthesis(expression, 0, dataType + "." + method.Signature.FullFind);
                                            if (openParenIndex > -1) {
                                                string arguments = BracketHelper.GetBracketContents(expression, openParenIndex);
                                                if (arguments.Length > 0) {
                                                    if (method.ParametersComplete) {
                                                        var argumentList = StringHelper.SplitTopLevel(arguments, ',');
                                                        if (OverloadResolution.ArgumentsMismatch(argumentList, method.Signature, method.Parameters)) {
                                                            continue;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        methodResolutionCache.TryAdd(methodCallForCaching, new MethodLookupResult(method, isArrayAccess, isIndexerAccess));
                                        return method;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Immutable cache entry that pairs a found local or field, or null for a miss, with the access
    /// flags computed for the same text.
    /// </summary>
    private sealed class VariableLookupResult
    {
        public Local_ Variable { get; }
        public bool IsArrayAccess { get; }
        public bool IsIndexerAccess { get; }

        public VariableLookupResult(Local_ variable, bool isArrayAccess, bool isIndexerAccess)
        {
            Variable = variable;
            IsArrayAccess = isArrayAccess;
            IsIndexerAccess = isIndexerAccess;
        }
    }

#nullable enable
    /// <summary>
    /// Rejects element and indexer accesses, so it returns only a variable that is named as a
    /// whole.
    /// </summary>
    public Local_? FindVariable(string expression)
    {
        bool isArrayAccess, isIndexerAccess;
        var variable = FindVariable(expression, out isArrayAccess, out isIndexerAccess);
        if (isArrayAccess || isIndexerAccess) {
            return null;
        }
        if (variable != null)
            return variable;
        return null;
    }

    public bool IsVariable(string expression)
    {
        return FindVariable(expression) != null;
    }

    /// <summary>
    /// True when the expression names a local or field declared as a constant.
    /// </summary>
    public bool IsConstant(string expression)
    {
        var variable = FindVariable(expression);
        return variable != null && variable.IsConstant;
    }

    /// <summary>
    /// Resolves text to a local or field. Unqualified text tries locals before fields, so a
    /// parameter hides a field of the same name. Qualified text goes through ResolveQualifier as in
    /// FindMethodCall. Unlike FindMethodCall, most misses are cached as null together with their
    /// flags.
    /// </summary>
    public Local_? FindVariable(string expression, out bool isArrayAccess, out bool isIndexerAccess)
    {
        isArrayAccess = false;
        isIndexerAccess = false;
        if (expression.Length == 0) {
            return null;
        }
        if (variableResolutionCache.TryGetValue(expression, out var result)) {
            isArrayAccess = result.IsArrayAccess;
            isIndexerAccess = result.IsIndexerAccess;
            return result.Variable;
        }
        if (IsLibraryReference(expression)) {
            // The library miss is cached with both flags still false.
            variableResolutionCache.TryAdd(expression, new VariableLookupResult(null, isArrayAccess, isIndexerAccess));
            return null;
        }
        string variableIdentifierForCaching = expression;
        bool typeIdentifierParsed = false;
        ReferenceFinder.SplitMemberExpression(ref expression, out var variableName, out var dataType, out typeIdentifierParsed, out isArrayAccess);
        if (variableName.Length == 0) {
            variableResolutionCache.TryAdd(variableIdentifierForCaching, new VariableLookupResult(null, isArrayAccess, isIndexerAccess));
            return null;
        }
        // IsNonCallExpression sets isIndexerAccess. When it fails, null is returned without a cache entry,
        // unlike the other misses in this method.
        if (!ReferenceFinder.IsNonCallExpression(expression, out isIndexerAccess)) {
            return null;
        }
        if (!typeIdentifierParsed) {
            if (LocalVariables != null) {
                for (int variableIndex = 0; variableIndex < LocalVariables.Count; variableIndex++) {
                    // Locals are matched here by exact Name or ReplacementName, without the '@'
                    // trimming FindLocalVariable applies.
                    if (isArrayAccess == false || LocalVariables[variableIndex].Type.HasElementType) {
                        if (isIndexerAccess == false || LocalVariables[variableIndex].Type.IsIndexedCollection) {
                            if (LocalVariables[variableIndex].Name == variableName || LocalVariables[variableIndex].ReplacementName == variableName) { // if field and parameter have the same name, the parameter gets precedence. e.g. public X(string loc) { loc = loc; }
                                variableResolutionCache.TryAdd(variableIdentifierForCaching, new VariableLookupResult(LocalVariables[variableIndex], isArrayAccess, isIndexerAccess));
                                return LocalVariables[variableIndex];
                            }
                        }
                    }
                }
            }
        }
        string classType = null;
        string typeArguments = null;
        string arrayRanks = null;
        bool useVariable = false;
        bool isTypeName = false;
        if (typeIdentifierParsed) {
            ResolveQualifier(dataType, out classType, out typeArguments, out arrayRanks, out useVariable, out isTypeName);
        }
        else {
            useVariable = true;
        }
        if (useVariable) {
            List<Local_>? variables = null;
            bool foundVariable = false;
            // Same candidate order as FindMethodCall: the current type's fields, then the
            // OuterClassPath bucket built the same way.
            string namespaceName = EnclosingTypes.Instance.QualifiedClassName;
            if (Fields.TryGetValue(namespaceName, out var variablesList)) {
                if (variables == null) {
                    variables = new List<Local_>();
                }
                variables.AddRange(variablesList);
            }
            string globalNamespace = EnclosingTypes.Instance.OuterClassPath;
            if (globalNamespace.Length > 0) {
                if (EnclosingTypes.Instance.NamespaceDepth == 0) {
                    namespaceName = globalNamespace;
                }
                else {
                    namespaceName = EnclosingTypes.Instance.Namespace + "." + globalNamespace;
                }
                if (Fields.TryGetValue(namespaceName, out var variablesList2)) {
                    if (variables == null) {
                        variables = new List<Local_>();
                    }
                    variables.AddRange(variablesList2);
                }
            }
            if (variables != null) {
                for (int variableIndex = 0; variableIndex < variables.Count; variableIndex++) {
                    if (isArrayAccess == false || variables[variableIndex].Type.HasElementType) {
                        if (isIndexerAccess == false || variables[variableIndex].Type.IsIndexedCollection) {
                            if (variables[variableIndex].Name == variableName || variables[variableIndex].ReplacementName == variableName) {
                                if (foundVariable == false || variables[variableIndex].IsStatic == true) {
                                    // Instance fields without IsField match whatever the qualifier.
                                    // Static fields and fields with IsField match only when there
                                    // is no qualifier, or when it names the current type or its
                                    // base type.
                                    if ((variables[variableIndex].IsStatic == false && variables[variableIndex].IsField == false) || (typeIdentifierParsed == false || IsCurrentTypeName(dataType) || IsCurrentBaseTypeName(dataType))) {
                                        variableResolutionCache.TryAdd(variableIdentifierForCaching, new VariableLookupResult(variables[variableIndex], isArrayAccess, isIndexerAccess));
                                        return variables[variableIndex];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (typeIdentifierParsed) {
            // These early misses return without a cache entry, so they are worked out again next
            // time.
            if (Fields.Count == 0) {
                return null;
            }
            if (classType.Length == 0) {
                return null;
            }
            if (!Fields.ContainsKey(classType)) {
                return null;
            }
            foreach (var variable in Fields[classType]) {
                // A type-name qualifier admits only static fields, while an instance qualifier
                // admits any field in classType's bucket.
                if (isTypeName == false || variable.IsStatic == true) {
                    if (isArrayAccess == false || variable.Type.HasElementType) {
                        if (isIndexerAccess == false || variable.Type.IsIndexedCollection) {
                            if (variableName == variable.Name || variableName == variable.ReplacementName) {
                                variableResolutionCache.TryAdd(variableIdentifierForCaching, new VariableLookupResult(variable, isArrayAccess, isIndexerAccess));
                                return variable;
                            }
                        }
                    }
                }
            }
        }
        variableResolutionCache.TryAdd(variableIdentifierForCaching, new VariableLookupResult(null, isArrayAccess, isIndexerAccess));
        return null;
    }
#nullable disable

    /// <summary>
    /// Walks the single base chain with exact lookups and returns the bases nearest first, without
    /// dataType itself. Example: for C : B : A with all three registered, C gives [B, A]. The walk
    /// stops at a type naming itself as base, at an unregistered base, or when AppCore.CancellationRequested is set.
    /// A null input gives an empty list, not null.
    /// </summary>
    public IReadOnlyList<MiscellaneousStatements> GetBaseTypes(MiscellaneousStatements dataType)
    {
        var baseTypes = new List<MiscellaneousStatements>();
        if (dataType == null) {
            return baseTypes;
        }
        MiscellaneousStatements baseType = dataType;
        while (baseType.BaseType != null) {
            if (AppCore.CancellationRequested) return baseTypes;
            // Stops where a type names itself as its base, compared by TypeName against the
            // reference's Name.
            if (baseType.TypeName == baseType.BaseType.Name) {
                return baseTypes;
            }
            baseType = FindDataTypeExact(baseType.BaseType.Name, baseType.BaseType.GenericCount);
            if (baseType == null) {
                break;
            }
            baseTypes.Add(baseType);
        }
        return baseTypes;
    }

    /// <summary>
    /// Locals and parameters in scope, in the order they were added. Lookups scan from the front,
    /// so an earlier entry wins on a duplicate name.
    /// </summary>
    protected List<Local_> LocalVariables
    {
        get;
    } = new List<Local_>();

    /// <summary>
    /// Buckets keyed by the key given to AddDataType, each list in registration order, which
    /// SelectDataType and FindDataTypeExact see as given.
    /// </summary>
    protected Dictionary<string, List<MiscellaneousStatements>> DataTypes
    {
        get;
    } = new Dictionary<string, List<MiscellaneousStatements>>();

    /// <summary>
    /// Exact index keyed by TypeName followed by GenericCount digits. The first registration of a
    /// key wins.
    /// </summary>
    private readonly Dictionary<string, MiscellaneousStatements> dataTypesByKey = new Dictionary<string, MiscellaneousStatements>();

    /// <summary>
    /// Keyed by the owning type's name, the same string that EnclosingTypes.Instance.QualifiedClassName holds for the
    /// current type.
    /// </summary>
    protected Dictionary<string, List<Local_>> Fields
    {
        get;
    } = new Dictionary<string, List<Local_>>();

    /// <summary>
    /// Keyed by owning type name, like Fields. List order decides which overload FindMethodCall
    /// tries first.
    /// </summary>
    protected Dictionary<string, List<ClassesInterfacesAnd_Enums>> Methods
    {
        get;
    } = new Dictionary<string, List<ClassesInterfacesAnd_Enums>>();

    /// <summary>
    /// Only cleared in this class, and exposed again as ConstructorSignatures.
    /// </summary>
    protected Dictionary<string, List<MethodCallContext>> ExtraMembers
    {
        get;
    } = new Dictionary<string, List<MethodCallContext>>();

    /// <summary>
    /// Expressions IsLibraryReference has accepted, kept so it can answer them without the prefix
    /// tests.
    /// </summary>
    private readonly HashSet<string> libraryReferences = new HashSet<string>();
    /// <summary>
    /// Name-keyed memo for FindField, where a null value marks a remembered miss.
    /// </summary>
    private readonly Dictionary<string, Local_> fieldCache = new Dictionary<string, Local_>();
    /// <summary>
    /// Name-keyed memo for FindMethod, where a null value marks a remembered miss.
    /// </summary>
    private readonly Dictionary<string, ClassesInterfacesAnd_Enums> methodCache = new Dictionary<string, ClassesInterfacesAnd_Enums>();
    /// <summary>
    /// Keyed by the raw expression text passed to FindVariable, and emptied by
    /// ClearResolutionCaches.
    /// </summary>
    private readonly Dictionary<string, VariableLookupResult> variableResolutionCache = new Dictionary<string, VariableLookupResult>();

    /// <summary>
    /// Cache entry for FindMethodCall. Entries are created only for found methods.
    /// </summary>
    private sealed class MethodLookupResult
    {
        public ClassesInterfacesAnd_Enums Method { get; }
        public bool IsArrayAccess { get; }
        public bool IsIndexerAccess { get; }

        public MethodLookupResult(ClassesInterfacesAnd_Enums method, bool isArrayAccess, bool isIndexerAccess)
        {
            Method = method;
            IsArrayAccess = isArrayAccess;
            IsIndexerAccess = isIndexerAccess;
        }
    }

    private readonly Dictionary<string, MethodLookupResult> methodResolutionCache = new Dictionary<string, MethodLookupResult>();

    // The names other passes use for the members above.
    protected Dictionary<string, List<ClassesInterfacesAnd_Enums>> MethodSignatures => Methods;

    protected Dictionary<string, List<MethodCallContext>> ConstructorSignatures => ExtraMembers;

    protected Dictionary<string, List<Local_>> MethodReferences => Fields;

    public MiscellaneousStatements CurrentType => CurrentDataType;

    /// <summary>
    /// FindType goes through the bucket and SelectDataType, while FindTypeByName below needs the
    /// full registered TypeName.
    /// </summary>
    public MiscellaneousStatements FindType(string typeName) => FindDataType(typeName);

    public bool IsKnownType(string typeName) => IsDataType(typeName);

    public bool TryGetType(string typeName, out MiscellaneousStatements dataType) => IsDataType(typeName, out dataType);

    public bool TryGetType(string typeName, int typeArgumentCount) => IsDataType(typeName, typeArgumentCount);

    public bool TryGetType(string typeName, int typeArgumentCount, out MiscellaneousStatements dataType) => IsDataType(typeName, typeArgumentCount, out dataType);

    /// <summary>
    /// Same lookup as TryGetType. Nothing checks that the type found is a class.
    /// </summary>
    public bool TryGetClass(string typeName, int typeArgumentCount, out MiscellaneousStatements dataType) => IsDataType(typeName, typeArgumentCount, out dataType);

    public IReadOnlyList<ClassesInterfacesAnd_Enums> GetMembers(string typeName) => GetMethods(typeName);

    public IReadOnlyList<MiscellaneousStatements> GetBaseTypeSignatures(MiscellaneousStatements dataType) => GetBaseTypes(dataType);

    /// <summary>
    /// CollectInterfaces walks with bucket lookups, CollectSuperTypes with exact ones.
    /// </summary>
    public void CollectInterfaces(string typeName, int typeArgumentCount, HashSet<TypeReference> interfaces) => CollectBaseTypes(typeName, typeArgumentCount, interfaces);

    public void CollectSuperTypes(string typeName, int typeArgumentCount, HashSet<TypeReference> superTypes) => CollectBaseTypesExact(typeName, typeArgumentCount, superTypes);

    public string GetExpressionType(string expression) => GetExpressionTypeName(expression);

    public IReadOnlyList<MiscellaneousStatements> Types => AllDataTypes;

    // Questions the member records ask about the names in scope.
    public bool IsParameter(string name)
    {
        // Exact Name only, with no '@' trimming and no alias, and the local must have IsParameter
        // set.
        foreach (var local in LocalVariables) {
            if (local.Name == name && local.IsParameter)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when a local of that name holds a function (its type is a functional interface), so a
    /// call by that name does not reach a method.
    /// </summary>
    public bool IsLocalFunction(string name)
    {
        foreach (var local in LocalVariables) {
            // Locals with a null Type are skipped rather than dereferenced.
            if (local.Name == name && local.Type != null && local.Type.IsFunctionalInterface)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when the name is reserved in C++, so a member renamed to it needs a qualifier.
    /// </summary>
    public bool IsReservedName(string name) => Keywords.IsCppKeyword(name);

    /// <summary>
    /// True when a local or parameter named like the member's new name hides the renamed member.
    /// </summary>
    public bool IsHiddenBy(string name, string replacementName) => name != replacementName && IsLocalVariable(replacementName);

    /// <summary>
    /// True when a local or parameter of the same name hides the field, so this-> or Class:: must
    /// qualify it.
    /// </summary>
    public bool RequiresQualifier(string name) => IsLocalVariable(name);

    /// <summary>
    /// Called by Local_ and ClassesInterfacesAnd_Enums.ReplaceReferences for a class-level reference
    /// whose name is still at position after their ConvertReference. That step has already put
    /// "outerInstance->" in front of an instance member of an enclosing type, once per level (the
    /// position moves past it); what it leaves bare is a member of the current type or a static
    /// member, which a nested class reaches by its name. So no qualifier is added here.
    /// </summary>
    public void QualifyWithOuterInstance(ref string text, int position, string qualifier, bool isStatement)
    {
    }

    /// <summary>
    /// Same bucket lookup as FindType, and nothing restricts the result to classes.
    /// </summary>
    public MiscellaneousStatements FindClass(string typeName) => FindDataType(typeName);

    public void AddClass(string key, MiscellaneousStatements dataType) => AddDataType(key, dataType);

    public MiscellaneousStatements FindTypeByName(string typeName) => FindDataTypeExact(typeName);

    /// <summary>
    /// True for "Type.CONSTANT" where Type is a registered enum and CONSTANT one of its constants.
    /// </summary>
    public bool IsEnumConstant(string expression)
    {
        // Splits at the last dot: "a.Color.RED" gives type text "a.Color" and constant "RED". No
        // dot, or a dot at index 0, returns false.
        int dot = expression.LastIndexOf('.');
        if (dot < 1 || !IsEnumType(expression.Substring(0, dot), out string enumTypeName))
            return false;
        string constantName = expression.Substring(dot + 1);
        // Fields is keyed by the TypeName returned by IsEnumType, and only entries with IsConstant
        // set count as constants.
        return Fields.TryGetValue(enumTypeName, out var constants) && constants.Exists(constant => constant.Name == constantName && constant.IsConstant);
    }

    /// <summary>
    /// The names of the locals and parameters in scope whose type is a string type.
    /// </summary>
    public IEnumerable<string> StringVariableNames
    {
        get
        {
            // Enumerated lazily over the live list, so adding or removing locals while iterating
            // makes the List enumerator throw. Either the converted or the declared type name can
            // mark a string.
            foreach (var local in LocalVariables) {
                if (local.Type != null && (TypeLookup.GetPrimitiveType(local.Type.ConvertedType) == PrimitiveType.String || TypeLookup.GetPrimitiveType(local.Type.JavaTypeName) == PrimitiveType.String))
                    yield return local.Name;
            }
        }
    }
}
