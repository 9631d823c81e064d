/*
 * Keeps the signature tables of a Java conversion (methods, constructors, fields and types, all
 * keyed by type name and held by the TypeSignatureCache base) and rewrites single source lines
 * with them. It adds a set of registered nested type names, and it copies members from base types
 * and imported types into the entry of the type being converted, which is always named by
 * ConversionState.Current.CurrentTypeName. Its line rewriters apply or undo type renames, replace
 * "X.this" with chains of outerInstance, and turn "obj.new Inner(...)" or a plain "new Inner(...)"
 * into a call that passes the outer object as the first argument. Initialize runs before each file
 * and drops the per-file locals and caches; the type tables and registered names are dropped only
 * when asked, or by Reset. Long loops check AppCore.IsCancelled and return part way, which can
 * leave a line partly rewritten.
 */
using System.Collections.Generic;
using TypeMap = TypeLookup;

/// <summary>
/// The class is abstract, so it is only used through a subclass; every table apart from
/// registeredTypeNames is inherited.
/// </summary>
internal abstract class ProjectSignatureCache : TypeSignatureCache
{
    /// <summary>
    /// Holds the names given to RegisterTypeName, prefixed with the type current at that moment.
    /// Only IsRegisteredTypeReference reads it. Being a set, repeated registrations of one name
    /// collapse into a single entry.
    /// </summary>
    private readonly HashSet<string> registeredTypeNames = new HashSet<string>();

    protected ProjectSignatureCache()
        : base()
    {
    }

    public override void Reset()
    {
        // Clears the local set as well as the base tables, so one Reset call leaves no type
        // information behind.
        this.registeredTypeNames.Clear();

        base.Reset();
    }

    /// <summary>
    /// Hands back the stored list itself, or null when the type has no entry. An empty table skips
    /// the lookup and also gives null, which differs from the Get…Signatures methods below that
    /// return an empty list.
    /// </summary>
    public IReadOnlyList<MethodReference> GetMethodReferences(string typeName)
    {
        if (this.MethodReferences.Count > 0 && this.MethodReferences.TryGetValue(typeName, out List<MethodReference> methods))
            return methods;

        return null;
    }

    /// <summary>
    /// Returns a new list that gathers the non-stub methods under every key that NamesMatch pairs
    /// with the name. Several keys can therefore add to one result, and the result is empty, never
    /// null, when nothing matches.
    /// </summary>
    public IReadOnlyList<MethodSignature> GetMethodSignatures(string typeName)
    {
        string name;

        // When type arguments are present, only the name that NameReader.ReadTypeName reads from
        // the start of the string is compared against the keys.
        if (typeName.IndexOf('<') > -1)
            name = NameReader.ReadTypeName(typeName, 0);
        else
            name = typeName;

        var methods = new List<MethodSignature>();

        foreach (var key in this.MethodSignatures.Keys)
        {
            if (TypeMatching.NamesMatch(name, key))
                foreach (var methodSignature in this.MethodSignatures[key])
                    if (!methodSignature.IsStub)
                        methods.Add(methodSignature);
        }

        return methods;
    }

    /// <summary>
    /// Works like GetMethodSignatures, but on the constructor table: non-stub constructors from
    /// every matching key go into a fresh list, which may be empty.
    /// </summary>
    public IReadOnlyList<ConstructorSignature> GetConstructorSignatures(string typeName)
    {
        string name;

        if (typeName.IndexOf('<') > -1)
            name = NameReader.ReadTypeName(typeName, 0);
        else
            name = typeName;

        var constructors = new List<ConstructorSignature>();

        foreach (string key in this.ConstructorSignatures.Keys)
        {
            if (TypeMatching.NamesMatch(name, key))
                foreach (var constructorSignature in this.ConstructorSignatures[key])
                    if (!constructorSignature.IsStub)
                        constructors.Add(constructorSignature);
        }

        return constructors;
    }

    /// <summary>
    /// The order of checks decides the answer: a found constructor answers with its own IsStatic
    /// flag; failing that, a dotted name that extends a registered type by one segment counts as
    /// static; anything else is false.
    /// </summary>
    public bool IsStaticReference(string typeName)
    {
        var constructorSignature = this.FindConstructor(typeName, out bool minDelegateWithDifferentParamCount, out bool convertedToLambda);
        if (minDelegateWithDifferentParamCount || convertedToLambda)
            return false;

        if (constructorSignature != null)
            return constructorSignature.IsStatic;

        if (this.IsRegisteredTypeReference(typeName))
            return true;

        return false;
    }

    /// <summary>
    /// Qualifies the name with the current type. For example, with current type "Outer" and
    /// typeName "Inner" the entry is "Outer.Inner"; when no type is current the bare name is
    /// stored.
    /// </summary>
    public void RegisterTypeName(string typeName)
    {
        string currentNamespace = ConversionState.Current.CurrentTypeName;
        if (currentNamespace.Length > 0)
        {
            this.registeredTypeNames.Add(currentNamespace + "." + typeName);
            return;
        }
        this.registeredTypeNames.Add(typeName);
    }

    /// <summary>
    /// Needs a dotted name that is not a known type and that NameReader calls qualified. The name
    /// must contain a registered name followed by a dot, with its last dot directly after that
    /// registered name. If normalising leaves "Outer.Inner" unchanged, "Outer.Inner.VALUE" matches:
    /// "Outer.Inner." is found at 0, length 11, and the last dot is at 11. "Outer.Inner.X.y" fails,
    /// because its last dot is at 13.
    /// </summary>
    public bool IsRegisteredTypeReference(string typeName)
    {
        if (typeName.IndexOf('.') == -1)
            return false;

        if (this.IsKnownType(typeName))
            return false;

        if (NameReader.IsQualified(typeName))
        {
            foreach (var value in this.registeredTypeNames)
            {
                string namespaceName = CodeParser.NormalizeName(value);
                // Only the first occurrence of the registered prefix in typeName is tested, at the
                // position this search returns.
                int index = TextSearch.IndexOfText(typeName, namespaceName + ".", 0, true);
                if (index > -1)
                {
                    if (typeName.LastIndexOf('.') == index + namespaceName.Length)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Renames maps old name to new name. Enum lines are left alone. On a class or interface
    /// declaration, the keyword and the declared name are kept as they are and only the text after
    /// the name is renamed. Any other line has every whole-word occurrence of each key replaced,
    /// unless the occurrence is a member access.
    /// </summary>
    public void ApplyTypeRenames(ref string line, IReadOnlyDictionary<string, string> renames)
    {
        if (renames.Count == 0)
            return;

        if (TextSearch.IndexOfWord(line, "enum", 0, true) > -1)
            return;

        string kind = "";
        int index = TextSearch.IndexOfWord(line, "class", 0, true);
        if (index > -1)
        {
            kind = "class";
        }
        else
        {
            index = TextSearch.IndexOfWord(line, "interface", 0, true);
            if (index > -1)
                kind = "interface";
        }

        if (index > -1)
        {
            // The type name is read from just past the keyword, so "class" itself is never taken
            // as the name.
            int startIndex = index + kind.Length;
            if (startIndex < line.Length)
            {
                string className = NameReader.ReadTypeName(line, startIndex);
                if (className.Length > 0)
                {
                    // For example, in "class Foo extends Bar {" with Bar→Baz, the prefix is "class
                    // Foo" and the suffix " extends Bar {" becomes " extends Baz {". When the name
                    // ends the line, there is no suffix and nothing changes.
                    int modifyStartIndex = TextPosition.IndexOfFrom(line, className, startIndex) + className.Length;
                    if (modifyStartIndex < line.Length)
                    {
                        string prefixToPreserve = line.Substring(0, modifyStartIndex);
                        string suffixToModify = line.Substring(modifyStartIndex);
                        foreach (var key in renames.Keys)
                            suffixToModify = TextSearch.ReplaceWord(suffixToModify, key, renames[key], true, true);
                        line = prefixToPreserve + suffixToModify;
                    }
                }
            }
            // Declaration lines return here even when no name could be read, so they never reach
            // the general replacement below.
            return;
        }

        foreach (var key in renames.Keys)
        {
            int keyIndex = -1;
            // The search restarts one character past each hit on the line as it is now, so a
            // replacement longer than its key shifts later hits but none is skipped.
            while ((keyIndex = TextSearch.IndexOfWord(line, key, keyIndex + 1, true)) > -1)
            {
                // The last argument is passed as false. An occurrence that IsMemberAccessAt
                // reports as a member access is left unrenamed.
                if (!TypeMatching.IsMemberAccessAt(line, keyIndex, key, false))
                    line = TextPosition.ReplaceAt(line, keyIndex, key.Length, renames[key]);
            }
        }
    }

    /// <summary>
    /// Does the inverse of ApplyTypeRenames: each new name is turned back into its key. With a
    /// scope-resolution target, the "::" spelling of the new name is reverted as well. Unlike the
    /// forward pass, it has no member-access check, and it also skips namespace lines and treats
    /// struct declarations like classes, but only when the target has namespaces.
    /// </summary>
    public void RevertTypeRenames(ref string line, IReadOnlyDictionary<string, string> renames)
    {
        if (renames.Count == 0)
            return;

        if (TargetOptions.HasNamespaces && TextSearch.IndexOfWord(line, "namespace", 0, true) > -1)
            return;

        if (TextSearch.IndexOfWord(line, "enum", 0, true) > -1)
            return;

        string kind = "";
        int index = TextSearch.IndexOfWord(line, "class", 0, true);
        if (index > -1)
        {
            kind = "class";
        }
        else
        {
            index = TextSearch.IndexOfWord(line, "interface", 0, true);
            if (index > -1)
            {
                kind = "interface";
            }
            else if (TargetOptions.HasNamespaces)
            {
                index = TextSearch.IndexOfWord(line, "struct", 0, true);
                if (index > -1)
                    kind = "struct";
            }
        }

        if (index > -1)
        {
            int startIndex = index + kind.Length;
            if (startIndex < line.Length)
            {
                string className = NameReader.ReadTypeName(line, startIndex);
                if (className.Length > 0)
                {
                    int modifyStartIndex = TextPosition.IndexOfFrom(line, className, startIndex) + className.Length;
                    if (modifyStartIndex < line.Length)
                    {
                        string prefixToPreserve = line.Substring(0, modifyStartIndex);
                        string suffixToModify = line.Substring(modifyStartIndex);
                        foreach (var key in renames.Keys)
                        {
                            // For example, with "a.B"→"C" in renames, "a.B" and also "a::B" in the
                            // suffix both become "C".
                            suffixToModify = TextSearch.ReplaceWord(suffixToModify, renames[key], key, true, true);
                            if (TargetOptions.UsesScopeResolution)
                                suffixToModify = TextSearch.ReplaceWord(suffixToModify, renames[key].Replace(".", "::"), key, true, true);
                        }
                        line = prefixToPreserve + suffixToModify;
                    }
                }
            }
            return;
        }

        foreach (var key in renames.Keys)
        {
            // Outside declarations, every whole-word occurrence of the new name is reverted on the
            // whole line, with no prefix kept.
            line = TextSearch.ReplaceWord(line, renames[key], key, true, true);
            if (TargetOptions.UsesScopeResolution)
                line = TextSearch.ReplaceWord(line, renames[key].Replace(".", "::"), key, true, true);
        }
    }

    /// <summary>
    /// Replaces each "X.this" whose X occurs, followed by a dot, in the current type path with a
    /// chain of outerInstance. The number of dots from X to the end of the path gives the chain
    /// length. For example, with path "p.Outer.Mid.Inner" and "Outer.this.x", there are two dots,
    /// so the result is "outerInstance.outerInstance.x", with one more link inside an inner
    /// constructor. An X not found in the path is left as written.
    /// </summary>
    public void ReplaceOuterThis(ref string line, bool isInnerConstructor)
    {
        int index = -1;
        while ((index = TextSearch.IndexOfText(line, ".this", index + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            string objectName = CodeParser.GetPrecedingObject(line, index, ObjectSearchOptions.None).Trim();
            // The replaced span runs from the start of the object name to the end of ".this".
            // replaceLength is an end position, so the length is what remains once
            // objectStartIndex is subtracted.
            int objectStartIndex = TextPosition.StartOfBefore(line, objectName, index);

            var currentNamespace = ConversionState.Current.CurrentTypePath;
            int indexOfObject = TextSearch.IndexOfText(currentNamespace, objectName + ".", 0, true);
            if (indexOfObject > -1)
            {
                int dotCount = TextSearch.CountOf(currentNamespace.Substring(indexOfObject), '.');
                if (dotCount > 0)
                {
                    int replaceLength = index + ".this".Length;

                    string outerInstancePrefix;
                    // With one level, a plain method gets one outerInstance and an inner
                    // constructor gets two. Deeper levels follow the same rule: dotCount links,
                    // plus one inside an inner constructor.
                    if (dotCount == 1)
                    {
                        if (isInnerConstructor)
                            outerInstancePrefix = "outerInstance.outerInstance";
                        else
                            outerInstancePrefix = "outerInstance";
                    }
                    else
                    {
                        if (isInnerConstructor)
                            outerInstancePrefix = TextSearch.Repeat(dotCount + 1, "outerInstance.").TrimEnd('.');
                        else
                            outerInstancePrefix = TextSearch.Repeat(dotCount, "outerInstance.").TrimEnd('.');
                    }

                    line = TextPosition.ReplaceAt(line, objectStartIndex, replaceLength - objectStartIndex, outerInstancePrefix);
                }
            }
        }
    }

    /// <summary>
    /// Works in two phases. The first walks outward from the current type, giving dotCount 1 to the
    /// type itself and one more to each enclosing type, and inserts outer-instance arguments into
    /// creations of their inner types and of their base types' inner types. It stops at an unknown
    /// type, at a type that is not nested, or when no dot is left. The second phase rewrites each
    /// "obj.new T(args)" as "new ObjType.T(obj, args)".
    /// </summary>
    public void AddOuterInstanceArguments(ref string line, bool isInnerConstructor)
    {
        string currentNamespace = ConversionState.Current.CurrentTypeName;
        int dotCount = 1;
        while (currentNamespace.Length > 0)
        {
            if (AppCore.IsCancelled)
                return;

            var currentType = this.FindType(currentNamespace);
            if (currentType == null)
                break;

            this.AddOuterInstanceArgument(ref line, currentNamespace, dotCount, isInnerConstructor);

            foreach (var namespaceSignature in this.GetBaseTypeSignatures(currentType))
                this.AddOuterInstanceArgument(ref line, namespaceSignature.FullName, dotCount, isInnerConstructor);

            if (!currentType.IsNested)
                break;

            int index = currentNamespace.LastIndexOf('.');
            if (index <= -1)
                break;

            currentNamespace = currentNamespace.Substring(0, index);
            dotCount++;
        }

        int newIndex = -1;
        while ((newIndex = TextSearch.IndexOfText(line, ".new", newIndex + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return;

            // Inside an inner constructor, an object whose declared type cannot be found is
            // skipped and keeps its ".new" form.
            string objectName = CodeParser.GetPrecedingObject(line, newIndex, ObjectSearchOptions.None).Trim();
            string objectType = TypeMatching.GetDeclaredType(objectName, false);

            if (isInnerConstructor && objectType.Length == 0)
                continue;

            int objectStartIndex = TextPosition.StartOfBefore(line, objectName, newIndex);

            // A copy is kept so that the whole rewrite can be undone when no argument list follows
            // the type.
            string lineBeforeRemoval = line;
            // Removes the object name and the one character after it, which is the dot of ".new";
            // "new" then starts where the object did.
            line = line.Remove(objectStartIndex, objectName.Length + 1);
            bool objectInserted = false;

            int typeIndex = TextPosition.IndexOfFrom(line, "new", objectStartIndex);
            string type = NameReader.ReadTypeName(line, typeIndex + "new".Length);
            if (type.Length > 0)
            {
                int typeStartIndex = TextPosition.IndexOfFrom(line, type, typeIndex + "new".Length);
                int afterTypeIndex = typeStartIndex + type.Length;

                int openIndex = -1;
                char nextChar = TextSearch.NextNonBlank(line, afterTypeIndex);
                // A type written with type arguments is looked up past its closing angle bracket;
                // if no "(" follows there, openIndex stays -1 and the line is restored.
                if (nextChar == '<')
                {
                    int leftAngle = line.IndexOf('<', afterTypeIndex);
                    int rightAngle = Brackets.FindClosingAngle(line, leftAngle);
                    if (rightAngle > -1 && TextSearch.NextNonBlank(line, rightAngle + 1) == '(')
                        openIndex = line.IndexOf('(', rightAngle + 1);
                }
                else if (nextChar == '(')
                {
                    openIndex = line.IndexOf('(', afterTypeIndex);
                }

                if (openIndex > -1)
                {
                    int closeIndex = Brackets.FindClosingParenthesis(line, openIndex);
                    if (closeIndex > -1)
                    {
                        objectInserted = true;
                        // For example, "a.new B()" with a declared as A first becomes "new B()",
                        // then "new B(a)", and finally "new A.B(a)"; with existing arguments, "a,
                        // " is put before them.
                        if (Brackets.GetContents(line, openIndex, closeIndex).Length == 0)
                            line = line.Insert(openIndex + 1, objectName);
                        else
                            line = line.Insert(openIndex + 1, objectName + ", ");
                    }

                    // The type prefix goes in after the argument, and the type starts before the
                    // parenthesis, so the earlier insertion does not move typeStartIndex. A type
                    // that already has a dot, or that starts with the object's type, gets no
                    // prefix.
                    if (type.IndexOf('.') == -1 && !TextPosition.StartsWithText(type, objectType))
                    {
                        if (TargetOptions.UsesScopeResolution)
                            line = line.Insert(typeStartIndex, objectType + "::");
                        else
                            line = line.Insert(typeStartIndex, objectType + ".");
                    }
                }
            }

            // When no closing parenthesis was found, the removal and any prefix are thrown away
            // and the original text comes back.
            if (!objectInserted)
                line = lineBeforeRemoval;
        }
    }

    /// <summary>
    /// Looks for each "new" creating typeName.InnerName. When its first argument is not already
    /// outerInstance, the outer object goes first: at level 1 it is "this", or "outerInstance"
    /// inside an inner constructor; at level n it is n-1 links, or n links inside an inner
    /// constructor. For example, level 3 outside a constructor gives "outerInstance.outerInstance".
    /// The existing-argument check keeps a second pass from adding it twice.
    /// </summary>
    private void AddOuterInstanceArgument(ref string line, string typeName, int nestingLevel, bool isInnerConstructor)
    {
        var currentType = this.FindTypeByName(typeName);
        if (currentType == null)
            return;

        foreach (var innerTypeName in currentType.InnerTypeNames)
        {
            int newIndex = -1;
            while ((newIndex = TextSearch.IndexOfWord(line, JavaTokens.NewKeyword, newIndex + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                    return;

                int typeIndex = newIndex + JavaTokens.NewKeyword.Length;

                string type = NameReader.ReadTypeName(line, typeIndex);
                // The position after the type is found by searching for the type text from the
                // "new" keyword onward; a type that ends the line stops the scan for this inner
                // name.
                int afterTypeIndex = TextPosition.IndexOfFrom(line, type, newIndex) + type.Length;
                if (afterTypeIndex == line.Length)
                    break;

                if (TypeMatching.NamesMatch(type, typeName + "." + innerTypeName))
                {
                    char nextChar = TextSearch.NextNonBlank(line, afterTypeIndex);
                    if (nextChar == '<')
                    {
                        int leftAngle = line.IndexOf('<', afterTypeIndex);
                        int rightAngle = Brackets.FindClosingAngle(line, leftAngle);
                        // An unclosed type-argument list, or one that ends the line, leaves no
                        // room for an argument list, so scanning for this inner name ends here.
                        if (rightAngle == -1 || rightAngle == line.Length - 1)
                            break;

                        afterTypeIndex = rightAngle + 1;
                        nextChar = TextSearch.NextNonBlank(line, rightAngle + 1);
                    }

                    if (nextChar == '(')
                    {
                        int openIndex = line.IndexOf('(', afterTypeIndex);
                        string newFirstArgument;
                        if (!TextSearch.HasArgumentAt(line.Substring(openIndex), 1, "outerInstance", true, true))
                        {
                            if (nestingLevel == 1)
                            {
                                if (isInnerConstructor)
                                    newFirstArgument = "outerInstance";
                                else
                                    newFirstArgument = JavaTokens.ThisKeyword;
                            }
                            else
                            {
                                if (isInnerConstructor)
                                    newFirstArgument = TextSearch.Repeat(nestingLevel, "outerInstance.").TrimEnd('.');
                                else
                                    newFirstArgument = TextSearch.Repeat(nestingLevel - 1, "outerInstance.").TrimEnd('.');
                            }

                            // An empty argument list gets the argument alone, and a non-empty one
                            // gets it followed by ", ".
                            if (Brackets.GetContents(line, openIndex).Length == 0)
                                line = line.Insert(openIndex + 1, newFirstArgument);
                            else
                                line = line.Insert(openIndex + 1, newFirstArgument + ", ");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests the same creations that AddOuterInstanceArguments rewrites, but changes nothing the
    /// caller can see: line is a by-value copy, so the removal further down only alters the local.
    /// It is true for "new Current.Inner", for "new Inner" followed by "(" once any type arguments
    /// are passed, and for "obj.new T(...)" with a closed argument list.
    /// </summary>
    public bool HasInnerTypeCreation(string line)
    {
        var currentType = this.CurrentType;
        if (currentType != null)
        {
            foreach (var innerTypeName in currentType.InnerTypeNames)
            {
                if (TextSearch.IndexOfText(line, JavaTokens.NewKeyword + " " + ConversionState.Current.CurrentTypeName + "." + innerTypeName, 0, true) > -1)
                    return true;

                int newIndex = -1;
                while ((newIndex = TextSearch.IndexOfWord(line, JavaTokens.NewKeyword + " " + innerTypeName, newIndex + 1, true)) > -1)
                {
                    if (AppCore.IsCancelled)
                        return false;

                    // The position is worked out from the matched text, which has exactly one
                    // space between "new" and the name.
                    int afterTypeIndex = newIndex + JavaTokens.NewKeyword.Length + " ".Length + innerTypeName.Length;
                    if (afterTypeIndex == line.Length)
                        break;

                    char nextChar = TextSearch.NextNonBlank(line, afterTypeIndex);
                    if (nextChar == '<')
                    {
                        int leftAngle = line.IndexOf('<', afterTypeIndex);
                        int rightAngle = Brackets.FindClosingAngle(line, leftAngle);
                        if (rightAngle == -1 || rightAngle == line.Length - 1)
                            break;

                        afterTypeIndex = rightAngle + 1;
                        nextChar = TextSearch.NextNonBlank(line, rightAngle + 1);
                    }

                    if (nextChar == '(')
                        return true;
                }
            }
        }

        int index = -1;
        while ((index = TextSearch.IndexOfText(line, ".new", index + 1, true)) > -1)
        {
            if (AppCore.IsCancelled)
                return false;

            string objectName = CodeParser.GetPrecedingObject(line, index, ObjectSearchOptions.None).Trim();

            int objectStartIndex = TextPosition.StartOfBefore(line, objectName, index);
            // Taking the object and its dot out of the local copy lets the search for "new" start
            // right at objectStartIndex, as in AddOuterInstanceArguments.
            line = line.Remove(objectStartIndex, objectName.Length + 1);

            int typeIndex = TextPosition.IndexOfFrom(line, "new", objectStartIndex);
            string type = NameReader.ReadTypeName(line, typeIndex + "new".Length);
            if (type.Length > 0)
            {
                int typeStartIndex = TextPosition.IndexOfFrom(line, type, typeIndex + "new".Length);
                int afterTypeIndex = typeStartIndex + type.Length;

                int openIndex = -1;
                char nextChar = TextSearch.NextNonBlank(line, afterTypeIndex);
                if (nextChar == '<')
                {
                    int leftAngle = line.IndexOf('<', afterTypeIndex);
                    int rightAngle = Brackets.FindClosingAngle(line, leftAngle);
                    if (rightAngle > -1 && TextSearch.NextNonBlank(line, rightAngle + 1) == '(')
                        openIndex = line.IndexOf('(', rightAngle + 1);
                }
                else if (nextChar == '(')
                {
                    openIndex = line.IndexOf('(', afterTypeIndex);
                }

                if (openIndex > -1 && Brackets.FindClosingParenthesis(line, openIndex) > -1)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An unknown type and a type whose base-type list is null are both reported as having no base
    /// types.
    /// </summary>
    public bool HasBaseTypes(string typeName)
    {
        var currentType = this.FindType(typeName);
        if (currentType is null)
            return false;
        if (currentType.BaseTypeNames is null)
            return false;
        return currentType.BaseTypeNames.Count > 0;
    }

    /// <summary>
    /// For each tracked constructor, scans lines from startIndex, skipping blank lines and lines
    /// that start with a line comment, and tests only the first whole-word hit of its name in each
    /// line. The first hit qualified by a non-keyword word, by a subscript or by a generic
    /// expression ends the scan for that constructor. A hit that ReferenceAnalyzer accepts adds the
    /// constructor once and also ends the scan. The result counts entries the caller passed in as
    /// well.
    /// </summary>
    public bool FindReferencedConstructors(List<string> lines, int startIndex, List<ConstructorSignature> referencedConstructors)
    {
        foreach (var item in this.TrackedConstructors)
        {
            for (int i = startIndex; i < lines.Count; i++)
            {
                string s = lines[i].Trim();
                if (s.Length == 0)
                    continue;

                if (TextPosition.StartsWithText(s, CommentTokens.LineComment))
                    continue;

                int index = TextSearch.IndexOfWord(s, item.Name, 0, true);
                if (index > -1)
                {
                    // A hit at the very start of the line has nothing before it, so only the
                    // reference test applies.
                    if (index > 0)
                    {
                        char previousChar = TextSearch.PreviousNonBlank(s, index - 1);
                        if (previousChar == ']')
                        {
                            // We don't accept this here, e.g., referencing a field within a subscripted object.
                            break;
                        }
                        else if (previousChar == '>')
                        {
                            int leftAngle = s.LastIndexOf('>', index - 1);
                            int rightAngle = Brackets.FindOpeningAngle(s, leftAngle);
                            if (rightAngle > 0)
                            {
                                string previousWord = NameReader.ReadWord(s.Substring(0, rightAngle), -1);
                                if (previousWord.Length > 0 && !JavaTokens.IsKeyword(previousWord))
                                {
                                    // We don't accept this here, e.g., referencing a field within a generic subscripted object.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Reads the word ending just before the name; a keyword there is
                            // allowed, while any other word means the name belongs to another
                            // object.
                            string previousObject = NameReader.ReadWord(s.Substring(0, index), -1);
                            if (previousObject.Length > 0 && !JavaTokens.IsKeyword(previousObject))
                            {
                                // We don't accept this here, e.g., referencing a field, or method, within another object.
                                break;
                            }
                        }
                    }

                    if (ReferenceAnalyzer.IsReferenceAt(s, item.Name, index, false, false))
                    {
                        referencedConstructors.Add(item);
                        break;
                    }
                }
            }
        }

        return referencedConstructors.Count > 0;
    }

    /// <summary>
    /// Does nothing unless a type is current and the parameter-start token occurs as a word outside
    /// angle brackets. The rest of the line is split on commas outside brackets, and each part
    /// becomes a local of the current type with a name, a normalised name, a type and a default
    /// value chosen from the mapped type.
    /// </summary>
    public void AddParameterLocals(string line)
    {
        var type = this.CurrentType;
        if (type is null)
            return;

        int index = TextSearch.IndexOfWord(line, DeclarationTokens.ParameterStart, 0, true);
        if (index > -1 && !Brackets.IsWithin(line, index, BracketType.Angle))
        {
            // We match param declarations such as "int x" but also class declarations such as "Inner inner".
            foreach (var parameterDeclaration in TextSearch.SplitOutsideBrackets(line.Substring((index + DeclarationTokens.ParameterStart.Length)).Trim(), ',', false))
            {
                CodeParser.SplitDeclaration(parameterDeclaration.Trim(), out string parameterName, out string parameterType);
                _ = CodeParser.NormalizeName(parameterName);

                string parameterDefaultValue = TypeMatching.GetDefaultValue(parameterName, TypeMap.Map(parameterType));

                var methodBodyLocalTypeInfo = new LocalVariableInfo(CodeParser.NormalizeName(parameterName), parameterName, parameterDefaultValue, parameterType);
                type.AddLocalVariable(methodBodyLocalTypeInfo);
            }
        }
    }

    /// <summary>
    /// Looks the type up by the given name but reads its methods under its full name. It returns
    /// that stored list, stubs included, or null when the type is unknown, is not an interface, or
    /// has no methods.
    /// </summary>
    public IReadOnlyList<MethodSignature> GetInterfaceMethodSignatures(string typeName)
    {
        if (this.TryGetType(typeName, out TypeSignature typeSignature) && typeSignature.Kind == TypeKind.InterfaceType && this.MethodSignatures.ContainsKey(typeSignature.FullName))
            return this.MethodSignatures[typeSignature.FullName];

        return null;
    }

    /// <summary>
    /// Copies a base type's constructors and methods into the entry of the current type, whatever
    /// className says. The base type is looked up with as many parameters as typeArguments has,
    /// zero when it is null, and an unknown base type copies nothing. Stubs, private methods and
    /// imported methods are not copied.
    /// </summary>
    public void InheritMembers(string baseTypeName, IReadOnlyList<string> typeArguments, string className, int lineIndex, string outerClassName, string packageName)
    {
        int parameterCount = typeArguments == null ? 0 : typeArguments.Count;
        if (!this.TryGetType(baseTypeName, parameterCount))
            return;

        string currentNamespace = ConversionState.Current.CurrentTypeName;

        if (this.ConstructorSignatures.TryGetValue(baseTypeName, out List<ConstructorSignature> currentTypeConstructorSignatures))
        {
            foreach (var constructorSignature in currentTypeConstructorSignatures)
            {
                // For example, package "p", outer "O" and class "C" give "p.O.C"; an empty package
                // or outer name drops out together with its dot, leaving "C".
                string fullyQualifiedClassName = (packageName.Length > 0 ? packageName + "." : "") + (outerClassName.Length > 0 ? outerClassName + "." : "") + className;
                var newConstructorSignature = ConstructorSignature.CreateInherited(constructorSignature, className, lineIndex, fullyQualifiedClassName, baseTypeName);
                if (!constructorSignature.IsStub)
                {
                    newConstructorSignature.MarkInherited();

                    // We know that newConstructorSignature is a constructor and is therefore added to only the 'constructorSignatures' class member.
                    this.ConstructorSignatures.TryAdd(currentNamespace, new List<ConstructorSignature>());

                    // A partial class can have constructors for both partial classes being compared, so add only if not already added.
                    if (!this.ConstructorSignatures[currentNamespace].Contains(newConstructorSignature))
                        this.ConstructorSignatures[currentNamespace].Add(newConstructorSignature);
                }
            }
        }

        List<MethodSignature> currentNamespaceMethodSignatures;
        if (this.MethodSignatures.TryGetValue(currentNamespace, out List<MethodSignature> currentNamespaceMethodSignaturesValue))
            currentNamespaceMethodSignatures = new List<MethodSignature>(currentNamespaceMethodSignaturesValue);
        else
            currentNamespaceMethodSignatures = null;

        if (this.MethodSignatures.TryGetValue(baseTypeName, out List<MethodSignature> currentTypeMethodSignatures))
        {
            foreach (var methodSignature in currentTypeMethodSignatures)
            {
                // Find a method signature in any other files within the same partial class, and add any callee(s) that aren't already added.
                if (!methodSignature.Member.IsPrivate && !methodSignature.IsStub && !methodSignature.IsImported)
                {
                    if (currentNamespaceMethodSignatures != null)
                    {
                        bool foundSamePartialClassMethod = false;
                        foreach (var projectMethodSignature in currentNamespaceMethodSignatures)
                        {
                            // A method with the same kind, name and parameters already in the
                            // current type is not copied again; the base type is recorded once
                            // among its callers instead.
                            if (projectMethodSignature.Member.MemberKind == methodSignature.Member.MemberKind && projectMethodSignature.Member.Name == methodSignature.Member.Name && this.ParametersMatch(projectMethodSignature.Parameters, methodSignature.Parameters))
                            {
                                foundSamePartialClassMethod = true;
                                if (projectMethodSignature.Callers.Contains(baseTypeName))
                                    break; // Already added this caller.
                                projectMethodSignature.Callers.Add(baseTypeName);
                                break;
                            }
                        }
                        if (foundSamePartialClassMethod)
                            continue;
                    }

                    string fullyQualifiedClassName = (packageName.Length > 0 ? packageName + "." : "") + (outerClassName.Length > 0 ? outerClassName + "." : "") + className;
                    var newMethodSignature = MethodSignature.CreateInherited(methodSignature, className, lineIndex, fullyQualifiedClassName, baseTypeName);

                    // Ignore a method ref that points to a stub.
                    if (!methodSignature.IsStub)
                    {
                        // Every copy is marked copied, and abstract ones are also marked
                        // inherited.
                        if (newMethodSignature.Member.IsAbstract)
                            newMethodSignature.MarkInherited();

                        newMethodSignature.MarkCopied();

                        if (this.MethodSignatures.TryGetValue(currentNamespace, out List<MethodSignature> projectMethodSignaturesValue))
                        {
                            if (!projectMethodSignaturesValue.Contains(newMethodSignature))
                                projectMethodSignaturesValue.Add(newMethodSignature);
                        }
                        else
                        {
                            this.MethodSignatures.TryAdd(currentNamespace, new List<MethodSignature>());
                            this.MethodSignatures[currentNamespace].Add(newMethodSignature);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each import that resolves to a type with methods, adds a clone of each of those methods,
    /// with its references cleared, to the current type. A method with the same name and parameters
    /// as one already there is skipped. Member kind is not compared here, and stubs and private
    /// methods are not filtered.
    /// </summary>
    public void AddImportedMethods(List<string> importNames)
    {
        List<MethodSignature> currentNamespaceMethodSignatures;
        // This is the live list, not a copy, so a method added for an earlier import is found by
        // the duplicate check for later imports. When the current type has no list on entry this
        // starts as null and refers to the new list once the first method is added.
        if (this.MethodSignatures.ContainsKey(ConversionState.Current.CurrentTypeName))
            currentNamespaceMethodSignatures = this.MethodSignatures[ConversionState.Current.CurrentTypeName];
        else
            currentNamespaceMethodSignatures = null;

        foreach (string importName in importNames)
        {
            if (this.TryGetType(importName, out TypeSignature typeSignature) && this.MethodSignatures.ContainsKey(typeSignature.FullName))
            {
                foreach (var methodSignature in this.MethodSignatures[typeSignature.FullName])
                {
                    bool methodAlreadyAdded = false;
                    if (currentNamespaceMethodSignatures != null)
                    {
                        foreach (var projectMethodSignature in currentNamespaceMethodSignatures)
                        {
                            if (projectMethodSignature.Member.Name == methodSignature.Member.Name && this.ParametersMatch(projectMethodSignature.Parameters, methodSignature.Parameters))
                            {
                                // We already added this method, i.e., it may have already been added if was cross-referenced in hierarchy traversal.
                                methodAlreadyAdded = true;
                                break;
                            }
                        }
                    }

                    if (!methodAlreadyAdded)
                    {
                        // Need to remove reference to method that was previously added.
                        var clonedMethodSignature = methodSignature.Clone;
                        clonedMethodSignature.ClearReferences();

                        // Add the current namespace to the key, then add the calling method info to the current namespace.
                        string currentNamespace = ConversionState.Current.CurrentTypeName;
                        this.MethodSignatures.TryAdd(currentNamespace, new List<MethodSignature>());
                        this.MethodSignatures[currentNamespace].Add(clonedMethodSignature);
                        currentNamespaceMethodSignatures = this.MethodSignatures[currentNamespace];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every constructor signature in the store, in key order.
    /// </summary>
    public IEnumerable<ConstructorSignature> TrackedConstructors
    {
        // The iterator is deferred, so each enumeration reads the tables as they are at that
        // point; they must not be changed while it is running.
        get
        {
            foreach (var key in this.ConstructorSignatures.Keys)
                foreach (var constructorSignature in this.ConstructorSignatures[key])
                    yield return constructorSignature;
        }
    }

    /// <summary>
    /// The first constructor signature, stubs left out, stored under a name matching typeName, or
    /// null. The store records constructors only in their declared form, so neither flag is set.
    /// </summary>
    public ConstructorSignature FindConstructor(string typeName, out bool minDelegateWithDifferentParamCount, out bool convertedToLambda)
    {
        minDelegateWithDifferentParamCount = false;
        convertedToLambda = false;

        // The same rule as GetConstructorSignatures: only the name read from the start is matched
        // when type arguments are present, and the first key in table order that matches and has a
        // non-stub constructor wins.
        string name = typeName.IndexOf('<') > -1 ? NameReader.ReadTypeName(typeName, 0) : typeName;
        foreach (var key in this.ConstructorSignatures.Keys)
        {
            if (TypeMatching.NamesMatch(name, key))
                foreach (var constructorSignature in this.ConstructorSignatures[key])
                    if (!constructorSignature.IsStub)
                        return constructorSignature;
        }

        return null;
    }

    /// <summary>
    /// Copies into the current type the members the named class gets from each of its base types,
    /// so names in a class body that extends it resolve against them. fileName is the file being
    /// converted; the members are found by type name whatever file declared them.
    /// </summary>
    public void RegisterBaseClassMembers(string className, string qualifiedName, IReadOnlyList<string> typeParameters, IReadOnlyList<TypeReference> baseTypes, string packageName, string fileName)
    {
        // The outer class is everything before the last dot of qualifiedName, so "Outer.Inner"
        // gives "Outer" and "Inner" gives an empty string. The value passed as the line index is
        // the current class depth.
        int dot = qualifiedName.LastIndexOf('.');
        string outerClassName = dot > -1 ? qualifiedName.Substring(0, dot) : "";
        foreach (var baseType in baseTypes)
        {
            // A base type written without type arguments passes null, which InheritMembers counts
            // as zero parameters when it chooses the type.
            var typeArguments = baseType.TypeArguments.Length > 0 ? TypeArgumentLogic.GetTypeArguments(baseType.TypeArguments) : null;
            this.InheritMembers(baseType.Name, typeArguments, className, EnclosingTypes.Instance.ClassDepth, outerClassName, packageName);
        }
    }

    /// <summary>
    /// Collects the locals in scope whose type is an interface and that the class body from
    /// firstIndex on refers to; the nested class made from the body receives them as fields. True
    /// when any was found.
    /// </summary>
    public bool CollectInnerInterfaces(List<string> body, int firstIndex, List<InnerInterfaceInfo> innerInterfaces)
    {
        foreach (var local in this.LocalVariables)
        {
            // Locals with no type are skipped, and so is a name already in the list, so repeated
            // calls with one list add each name once.
            if (local.Type == null || innerInterfaces.Exists(found => found.Name == local.Name))
                continue;

            // A local counts as an interface when its type is flagged as functional, or when it
            // names a registered type whose kind is interface.
            bool isInterface = local.Type.IsFunctionalInterface || (this.TryGetType(local.Type.JavaTypeName, out TypeSignature typeSignature) && typeSignature.Kind == TypeKind.InterfaceType);
            if (!isInterface)
                continue;

            for (int i = firstIndex; i < body.Count; i++)
            {
                // The first body line that uses the name is enough; the remaining lines are not
                // searched for that local.
                if (StringHelper.FindIdentifier(body[i], local.Name, 0, true) > -1)
                {
                    innerInterfaces.Add(new InnerInterfaceInfo(local.Name, local.Type.JavaTypeName, local.Type.JavaTypeArguments, local.Type.ArraySuffix, local.Type.ConvertedType));
                    break;
                }
            }
        }

        return innerInterfaces.Count > 0;
    }

    /// <summary>
    /// The field a "Type.member" name refers to, looked up in every registered type whose name
    /// matches. ambiguous reports fields of that name in more than one type; inherited reports a
    /// field copied into its type from a base type. A name without a dot is a field of the current
    /// type.
    /// </summary>
    public Local_ FindField(string name, out bool ambiguous, out bool inherited)
    {
        // The name is split at its last dot, so "a.b.c" looks for field "c" in types matching
        // "a.b". A name whose first dot is at the start, such as ".x", goes whole to the
        // single-argument lookup.
        ambiguous = false;
        Local_ found = null;
        int dot = name.LastIndexOf('.');
        if (dot < 1)
        {
            found = this.FindField(name);
        }
        else
        {
            string typeName = name.Substring(0, dot);
            string memberName = name.Substring(dot + 1);
            foreach (var key in this.Fields.Keys)
            {
                if (!TypeMatching.NamesMatch(typeName, key))
                    continue;
                foreach (var field in this.Fields[key])
                {
                    if (field.Name != memberName)
                        continue;
                    // The first field found is returned. A later field of the same name that
                    // differs from it, under the same or another matching key, sets ambiguous,
                    // while one equal to it does not.
                    if (found == null)
                        found = field;
                    else if (found != field)
                        ambiguous = true;
                }
            }
        }

        // A field counts as inherited when it lists any derived class names; nothing found gives
        // false.
        inherited = found != null && found.DerivedClassNames.Count > 0;
        return found;
    }

    /// <summary>
    /// The method a call expression refers to, as FindMethodCall finds it. ambiguous reports more
    /// than one method of that name and parameter count in the method's type; inherited reports a
    /// method copied into its type from a base type.
    /// </summary>
    public MethodSignature FindMethod(string expression, bool matchArgumentCount, out bool ambiguous, out bool inherited)
    {
        // The count covers methods under the found method's own type whose name and parameter
        // count match its own, itself included, so ambiguity needs at least two. A type with no
        // entry in Methods leaves ambiguous false.
        ambiguous = false;
        inherited = false;
        var method = this.FindMethodCall(expression, matchArgumentCount);
        if (method == null)
            return null;

        inherited = method.DerivedClassNames.Count > 0;
        if (this.Methods.TryGetValue(method.ClassFullName, out List<MethodSignature> methods))
        {
            int count = 0;
            foreach (var candidate in methods)
            {
                if (candidate.Name == method.Name && candidate.ParameterCount == method.ParameterCount)
                    count++;
            }
            ambiguous = count > 1;
        }
        return method;
    }

    /// <summary>
    /// Prepares the tables for converting one file: the locals and the lookup caches left by the
    /// previous file are dropped, and the registered types and members too when clearTypes is set.
    /// The tables are keyed by type name, so the file path selects nothing here.
    /// </summary>
    public void Initialize(bool clearTypes, string filePath)
    {
        // Locals and caches are always dropped. Types and registered names survive from earlier
        // files unless clearTypes is set, so a later file can still resolve names registered by an
        // earlier one.
        this.ClearLocalVariables();
        this.ClearMemberCaches();
        this.ClearResolutionCaches();
        if (clearTypes)
        {
            this.registeredTypeNames.Clear();
            this.ClearTypeInformation();
        }
    }
}
