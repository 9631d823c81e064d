/*
 * Rewrites anonymous class expressions in source lines into named private static nested classes.
 * IsAnonymousClassStart detects a line ending in `new Base(...)` whose next code line opens a
 * brace, and reports the positions that the other methods use. RegisterAnonymousClass records the
 * nested class and its members in TypeRegistry. ConvertAnonymousClass rewrites the line to
 * construct the nested class and builds the class text. Built classes collect in the shared
 * ConvertedClasses list until InsertConvertedClasses splices them into a line list and empties it,
 * while NameCounts numbers repeated base types across every call.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

/// <summary>
/// Holds static state shared by every call: the pending class texts and the per-base-type name
/// counters.
/// </summary>
internal static class AnonymousInnerClassConverter
{
/// <summary>
/// Appended to the base type's simple name, with a counter from the second use on, e.g. Runnable
/// gives RunnableAnonymousInnerClass and then RunnableAnonymousInnerClass2.
/// </summary>
public const string AnonymousClassSuffix = "AnonymousInnerClass";

/// <summary>
/// Each entry is the complete text of one generated class, one string per line;
/// ConvertAnonymousClass adds entries and InsertConvertedClasses drains them.
/// </summary>
private static readonly List<List<string>> ConvertedClasses = new List<List<string>>();
/// <summary>
/// Maps each base type string, exactly as passed, to how many nested names have been made for it;
/// only GetNestedClassName reads or advances it.
/// </summary>
private static readonly Dictionary<string, int> NameCounts = new Dictionary<string, int>();
/// <summary>
/// Characters FindStatementEnd stops at: quotes start literals to skip, a comma ends the statement,
/// closing brackets may pop the open-bracket stack and opening brackets are jumped to their match.
/// </summary>
private static readonly char[] StatementDelimiters = new char[] { '"', '\'', ',', '}', ']', ')', '{', '[', '(' };

/// <summary>
/// Clears pending classes as well as name counts, so any class not yet inserted is discarded.
/// </summary>
public static void Reset()
{
    ConvertedClasses.Clear();
    NameCounts.Clear();
}

/// <summary>
/// Clears only the counters and keeps pending classes; afterwards the next name for each base type
/// again has no number, so a later pass over the same code in the same order reproduces the same
/// names.
/// </summary>
public static void ResetNameCounts()
{
    NameCounts.Clear();
}

/// <summary>
/// Returns true when sourceLine ends with a closing paren and the next code line starts with an
/// opening brace, as in `new Base&lt;Args&gt;(...)` followed by a body block. On success, baseType
/// holds the type after new and genericArguments holds the angle-bracket text including its
/// brackets (or is empty). newIndex is where the word new begins, and the two brace indexes give
/// the block's line range. On failure every output is empty or -1, except openBraceIndex, which
/// stays set once the brace line has been found.
/// </summary>
public static bool IsAnonymousClassStart(string sourceLine, List<string> lines, int lineIndex, out string baseType, out string genericArguments, out int newIndex, out int openBraceIndex, out int closeBraceIndex)
{
    baseType = "";
    genericArguments = "";
    newIndex = -1;
    openBraceIndex = -1;
    closeBraceIndex = -1;

    // When using statements are enabled, a line that begins with using is excluded even if it ends
    // with a paren.
    if (sourceLine.EndsWith(')') && (!ConversionSettings.UsesUsingStatements || !StringHelper.StartsWithAt(sourceLine, 0, "using ", true, true)))
    {
        int startCurlyBracket = CodeLineHelper.NextCodeLineIndex(lines, lineIndex + 1);

        if (startCurlyBracket > -1 && StringHelper.StartsWithAt(lines[startCurlyBracket], 0, '{', true))
        {
            openBraceIndex = startCurlyBracket;

            // Finds the paren that opens the final argument list; for `x = new
            // Comparator<String>(a)` this is the paren just before a.
            int newKeywordIndex = BracketHelper.FindMatchingOpening(sourceLine, sourceLine.Length - 1);

            if (newKeywordIndex > -1)
            {
                string subString; // will not include brackets if they were included
                var noBrackets = sourceLine.Substring(0, newKeywordIndex).TrimEnd();

                // Peels off trailing generic arguments: in that example genericArguments becomes
                // <String> and subString becomes `x = new Comparator`; a '>' with no matching
                // opening rejects the line.
                if (noBrackets.EndsWith('>'))
                {
                    var genericStart = BracketHelper.FindMatchingOpening(noBrackets, noBrackets.Length - 1);

                    if (genericStart == -1)
                        return false;

                    subString = noBrackets.Substring(0, genericStart).TrimEnd();
                    genericArguments = noBrackets.Substring(genericStart);
                }
                else
                    subString = noBrackets;

                string foundClass = TypeNameHelper.GetNewTypeName(subString, -1);

                if (foundClass.Length > 0)
                {
                    // Accepts the line only when the found type immediately follows new at the end
                    // of the text, so a plain method call followed by a brace block is not taken.
                    if (TextHelper.EndsWithText(subString.TrimEnd(), "new " + foundClass))
                    {
                        // Searches backward from the open paren for the last whole word new; this
                        // gives the start of the expression that ConvertAnonymousClass later
                        // replaces.
                        newIndex = StringHelper.LastIndexOfWord(sourceLine, "new ", newKeywordIndex, true);
                        baseType = foundClass;
                        closeBraceIndex = BlockParser.FindBlockEnd(lines, startCurlyBracket);
                        return true;
                    }
                }
            }
        }
    }

    return false;
}

/// <summary>
/// Inserts each pending class after insertIndex, with a blank line before each class, indenting
/// non-blank lines by IndentString and leaving blank lines empty. insertIndex moves past every
/// inserted line, so on return it points at the last one and a caller can keep inserting after it.
/// When nothing is pending, the method returns false and changes nothing; otherwise it empties the
/// pending list.
/// </summary>
public static bool InsertConvertedClasses(List<string> lines, ref int insertIndex)
{
    if (ConvertedClasses.Count > 0)
    {
        foreach (List<string> classInterface in ConvertedClasses)
        {
            insertIndex++;
            lines.Insert(insertIndex, "");

            for (int x = 0; x < classInterface.Count; x++)
            {
                insertIndex++;

                if (string.IsNullOrWhiteSpace(classInterface[x]))
                    lines.Insert(insertIndex, "");
                else
                    lines.Insert(insertIndex, StringHelper.IndentString + classInterface[x]);
            }
        }

        ConvertedClasses.Clear();
        return true;
    }

    return false;
}

/// <summary>
/// Pre-registers the nested class that ConvertAnonymousClass will produce: its name, methods,
/// fields, an outerInstance field and any inner interface fields go into TypeRegistry, and no
/// output text is built. It calls GetNestedClassName, which advances NameCounts, so the later
/// conversion gets the same name only if the counts are reset in between. It also calls
/// ExtractSeparateStatement, which can replace following lines with the ignore marker. It returns
/// false, with nothing registered, when the statement after the block cannot be delimited.
/// </summary>
public static bool RegisterAnonymousClass(string sourceLine, bool isInstanceContext, bool isStaticContext, IReadOnlyDictionary<string, string> typeMappings, IReadOnlyDictionary<string, string> importMappings, string baseType, List<string> lines, int openBraceIndex, int closeBraceIndex)
{
    // A line starting with the delegate keyword followed by '(' counts as delegate access; like a
    // static context, it suppresses member collection and the outerInstance field.
    bool delegateAccess = StringHelper.StartsWithAt(sourceLine, 0, Keywords.DelegateKeyword + "(", true, true);

    ExtractSeparateStatement(sourceLine, lines, closeBraceIndex, out string seperateStatement, out bool invalidSeperateStatement);

    if (invalidSeperateStatement)
        return false;

    // When the base is a registered class rather than an interface, its members are registered as
    // base class members and added as inherited members before the body is scanned.
    if (!InterfaceRegistry.IsKnownInterface(baseType))
    {
        var existingClass = TypeRegistry.Instance.FindClass(baseType);
        if (existingClass != null && existingClass.Kind != TypeKind.InterfaceType)
        {
            TypeRegistry.Instance.RegisterBaseClassMembers(existingClass.Name, existingClass.QualifiedName, existingClass.GenericParameters, existingClass.BaseTypes,
                ClassContext.Instance.CurrentPackage, ClassContext.Instance.CurrentFile);
            MethodHelper.AddInheritedMembers(existingClass);
        }
    }

    var qualifiedBaseType = GetNestedClassName(baseType);
    string qualifiedName;

    if (ClassContext.Instance.CurrentClassPath.Length > 0)
        qualifiedName = ClassContext.Instance.CurrentClassPath + "." + qualifiedBaseType;
    else
        qualifiedName = qualifiedBaseType;

    // Registered under the simple nested name, with a qualified name prefixed by the current class
    // path; for example, path Outer and name RunnableAnonymousInnerClass give
    // Outer.RunnableAnonymousInnerClass.
    TypeRegistry.Instance.AddClass(qualifiedBaseType, new ClassInfo(qualifiedBaseType, qualifiedName, TypeKind.ClassType, null, false, false));

    var anonymousClassBody = new List<string>();
    BlockParser.ExtractBody(lines, openBraceIndex, anonymousClassBody);

    bool addedInnerInterfaces = false;
    var innerInterfaces = new List<InnerInterfaceInfo>();

    if (anonymousClassBody.Count > 0)
    {
        int firstIndex = CodeLineHelper.NextCodeLineIndex(anonymousClassBody, 0);

        if (firstIndex > -1)
        {
            // Inner interfaces are collected only in an instance context; they are registered as
            // fields after the scan.
            if (isInstanceContext)
                addedInnerInterfaces = TypeRegistry.Instance.CollectInnerInterfaces(anonymousClassBody, firstIndex, innerInterfaces);

            if (!isStaticContext && !delegateAccess)
            {
                bool ignoreAdded = false;
                // Depth within the body: 1 is the body's own level, and only lines at that depth
                // are examined as member headers or fields.
                int openBrackets = 1;

                for (int x = firstIndex; x < anonymousClassBody.Count; x++)
                {
                    string line = anonymousClassBody[x].Trim();

                    if (line.Length == 0 || TextHelper.StartsWithText(line, CommentHelper.LineCommentStart))
                        continue;

                    CommentHelper.StripTrailingComment(ref line, out string originalLine);

                    // Only the first initializer block is handled: its lines are extracted and
                    // discarded, and every body line that reads exactly ignore is then removed.
                    if (!ignoreAdded && MethodHelper.IsInitializerBlock(anonymousClassBody, x, false))
                    {
                        var methodToIgnore = new List<string>();
                        BlockHelper.ExtractBlock(anonymousClassBody, x, methodToIgnore);

                        for (int y = 0; y < anonymousClassBody.Count; y++)
                        {
                            if (anonymousClassBody[y] == "ignore")
                            {
                                anonymousClassBody.RemoveAt(y);
                                y--;
                            }
                        }

                        ignoreAdded = true;
                        // The line after the removed block now sits at x, so x is stepped back.
                        x--;
                        continue;
                    }

                    // Depth tracking expects braces on their own lines: a line that is exactly {
                    // or that starts with } changes depth, while braces inside other lines do not.
                    if (line == "{")
                        openBrackets++;
                    else if (line.StartsWith('}'))
                        openBrackets--;
                    else
                    {
                        // Qualification here changes only the local copy; the body list is not
                        // updated in this pass.
                        TypeRegistry.Instance.QualifyOuterFields(ref line, true);
                        TypeRegistry.Instance.QualifyOuterMethods(ref line, true);

                        if (openBrackets == 1)
                        {
                            BlockHelper.ParseMethodHeader(ref line, false, false, out _, out bool hasBody, out bool _, out bool _);
                            bool isDestructor = BlockParser.IsDestructor(line, anonymousClassBody, x);

                            LineType lineType = MethodHelper.GetLineType(line, isDestructor, "");

                            // The nested class is entered before each top-level line and exited
                            // after it, so method and field registration see it as the current
                            // class.
                            ClassContext.Instance.EnterClass(qualifiedBaseType, null, null, TypeKind.ClassType);

                            if (lineType == LineType.StandardMethodHeader || lineType == LineType.ConstructorMethodHeader)
                            {
                                if (MethodHelper.GetMethodName(line).Length > 0)
                                {
                                    MethodHelper.ParseParameters(line, out List<string> modifierList, out Dictionary<string, List<string>> _);
                                    bool constructor = lineType == LineType.ConstructorMethodHeader;
                                    // hasParameter is true whenever ParseParameters produced a
                                    // modifier list, even an empty one.
                                    bool hasParameter = modifierList != null;

                                    TypeRegistry.Instance.AddMethod(line, qualifiedBaseType, constructor, false, hasBody, false,
                                        hasParameter);
                                }
                            }
                            else if (lineType == LineType.FieldDeclaration && MethodHelper.GetFieldName(line).Length > 0)
                            {
                                bool isAssignment = isDestructor &&
                                                    TextHelper.EndsWithText(line, "->");

                                // The field line is converted for registration only; the converted
                                // text is not stored back into the body.
                                FieldConverter.ConvertField(ref line, qualifiedBaseType, true, isAssignment, out bool _);
                            }

                            ClassContext.Instance.ExitClass();
                        }
                    }
                }
            }
        }
    }

    // Instance, non-static, non-delegate contexts give the nested class an outerInstance field
    // typed as the outer class, or as MissingClass when no outer class name is available;
    // ConvertAnonymousClass emits the matching declaration.
    if (isInstanceContext && !isStaticContext && !delegateAccess)
    {
        var outerClass = ClassContext.Instance.GetOuterClassName();

        if (outerClass.Length == 0)
            outerClass = "MissingClass";

        ClassContext.Instance.EnterClass(qualifiedBaseType, null, null, TypeKind.ClassType);
        TypeRegistry.Instance.AddField("outerInstance", true, qualifiedBaseType, outerClass, false, false, true,
            ClassContext.Instance.GenericParameterList, "", false, outerClass);
        ClassContext.Instance.ExitClass();
    }

    // Each collected inner interface is registered as a field of the nested class under its own
    // name and type.
    if (addedInnerInterfaces)
    {
        ClassContext.Instance.EnterClass(qualifiedBaseType, null, null, TypeKind.ClassType);

        foreach (InnerInterfaceInfo innerInterface in innerInterfaces)
            TypeRegistry.Instance.AddField(innerInterface.Name, true, qualifiedBaseType, innerInterface.Type.TypeName, false, false, false,
                innerInterface.Type.GenericArguments, innerInterface.Type.ArraySuffix, false, innerInterface.Type.FullTypeName);

        ClassContext.Instance.ExitClass();
    }

    // Also returns true when the body was empty or was not scanned.
    return true;
}

/// <summary>
/// Rewrites sourceLine from `... new Base&lt;Args&gt;(args)` to `... new
/// BaseAnonymousInnerClass(this, extra args)` followed by any text after the block, and appends the
/// nested class text to ConvertedClasses. The class gets outerInstance and inner interface fields,
/// a constructor that forwards arguments to the base and takes over field initializers and the
/// first initializer block, and its body re-indented. It returns false, with sourceLine and pending
/// classes unchanged, when the trailing statement cannot be delimited.
/// </summary>
public static bool ConvertAnonymousClass(ref string sourceLine, bool isInstanceContext, bool isStaticContext, string baseType, string genericArguments, List<string> lines, int openBraceIndex, int newIndex, int closeBraceIndex)
{
    bool delegateAccess = StringHelper.StartsWithAt(sourceLine, 0, Keywords.DelegateKeyword + "(", true, true);
    bool outerKeywordAdded = false;
    int numberOfOuterKeywords = 0;

    // The first '(' after new holds the original constructor arguments; without one, the argument
    // text stays empty.
    int openParen = sourceLine.IndexOf('(', newIndex);
    string anonymousConstructor;

    if (openParen > -1)
        anonymousConstructor = BracketHelper.GetParenContents(sourceLine, openParen);
    else
        anonymousConstructor = "";

    // Outer field and method names are qualified on a copy of the line; if that changes anything,
    // the argument list is re-read from the copy to see whether qualification introduced this or
    // outerInstance.
    if (isInstanceContext && !isStaticContext && !delegateAccess)
    {
        var noComments = sourceLine;
        TypeRegistry.Instance.QualifyOuterFields(ref noComments, false);
        TypeRegistry.Instance.QualifyOuterMethods(ref noComments, false);

        if (sourceLine != noComments)
        {
            int previousOpening = StringHelper.IndexOfWord(noComments, Keywords.NewKeyword, 0, true);
            int origOpenParen = noComments.IndexOf('(', previousOpening);
            string newConstructor = BracketHelper.GetParenContents(noComments, origOpenParen);

            // If qualification adds this where the original arguments had none, outerKeywordAdded
            // is set, which later puts outerInstance first in the base constructor call.
            if (StringHelper.IndexOfWord(anonymousConstructor, Keywords.ThisKeyword, 0, true) == -1 &&
                StringHelper.IndexOfWord(newConstructor, Keywords.ThisKeyword, 0, true) > -1)
            {
                outerKeywordAdded = true;
            }

            if (StringHelper.IndexOfWord(anonymousConstructor, "outerInstance", 0, true) == -1)
            {
                int outerInstIndex = StringHelper.IndexOfWord(newConstructor, "outerInstance", 0, true);

                if (outerInstIndex > -1)
                {
                    numberOfOuterKeywords = 1;
                    outerKeywordAdded = true;

                    // Counts a chain of outerInstance references: for
                    // `outerInstance.outerInstance.x` the first match gives 1. The text after it
                    // starts with .outerInstance, so the count becomes 2 and the index moves by 14
                    // to the second one, and then .x stops the loop.
                    while (TextHelper.StartsWithText(newConstructor.Substring(outerInstIndex + "outerInstance".Length),
                               ".outerInstance"))
                    {
                        numberOfOuterKeywords++;
                        outerInstIndex += "outerInstance".Length + 1;
                    }
                }
            }
        }
    }

    var constructorAdditions = new List<string>();
    var constructorTypes = new List<string>();
    var constructorParams = new List<string>();

    if (openParen > -1 && anonymousConstructor.Length > 0)
    {
        var parameters = StringHelper.SplitTopLevel(anonymousConstructor, ',', false);

        for (int x = 0; x < parameters.Count; x++)
        {
            string param = parameters[x].Trim();

            // this becomes outerInstance because the generated constructor receives the outer
            // object under that parameter name.
            if (param == Keywords.ThisKeyword)
                constructorParams.Add("outerInstance");
            else if (CodeLineHelper.IsSimpleExpression(param))
                constructorParams.Add(param);
            else
            {
                // For other arguments, a trailing index and then a trailing call are stripped from
                // the text before any '='; for example, `a.getB()[0]` loses [0] and then (),
                // leaving a.getB.
                var beforeEquals = CodeLineHelper.GetTextBeforeEquals(param);

                // remove a trailing index or call
                if (beforeEquals.EndsWith(']'))
                {
                    int square = BracketHelper.FindMatchingOpenSquare(beforeEquals, beforeEquals.Length - 1);
                    beforeEquals = beforeEquals.Substring(0, square).TrimEnd();
                }

                if (beforeEquals.EndsWith(')'))
                {
                    int paren = BracketHelper.FindMatchingOpening(beforeEquals, beforeEquals.Length - 1);
                    beforeEquals = beforeEquals.Substring(0, paren).TrimEnd();
                }

                // check if contains type
                if (TypeNameHelper.ContainsTypeName(beforeEquals))
                {
                    // Arguments reported as containing a type name are passed unchanged to the
                    // nested constructor, and the base constructor receives a parameter named
                    // after the last dot-separated part, getB in that example.
                    constructorAdditions.Add(param);

                    // remove any qualifier before the last dot
                    int dot = StringHelper.LastIndexOfTopLevel(beforeEquals, '.', beforeEquals.Length - 1);
                    if (dot > -1)
                        beforeEquals = beforeEquals.Substring(dot + 1);

                    constructorParams.Add(beforeEquals);

                    // The nested constructor declares this parameter with the type TrySplitType
                    // extracts from the argument, or with UnknownType when it extracts none.
                    if (TypeParser.TrySplitType(param, out string before, out string prefixBrackets, out string suffixBrackets, false, false))
                        constructorTypes.Add(before + prefixBrackets + suffixBrackets + " " + beforeEquals);
                    else
                        constructorTypes.Add("UnknownType " + beforeEquals);
                }
                else
                    constructorParams.Add(param);
            }
        }
    }

    ExtractSeparateStatement(sourceLine, lines, closeBraceIndex, out string seperateStatement, out bool invalidSeperateStatement);

    if (invalidSeperateStatement)
        return false;

    // The base is treated as an interface, which gives implements instead of extends, when it is a
    // known interface or a registered class of interface kind.
    bool hasInnerInterface = InterfaceRegistry.IsKnownInterface(baseType);

    if (!hasInnerInterface)
    {
        var existingClass = TypeRegistry.Instance.FindClass(baseType);
        if (existingClass != null && existingClass.Kind == TypeKind.InterfaceType)
            hasInnerInterface = true;
    }

    var converted = new List<string>();
    // Advances NameCounts, so the name matches the one RegisterAnonymousClass produced only if the
    // counts were reset after that call.
    var nestedClassName = GetNestedClassName(baseType);
    // The class text uses Java keywords such as implements, extends and super, like the lines it
    // is built from.
    if (hasInnerInterface)
        converted.Add("private static class " + nestedClassName + " implements " + baseType + genericArguments);
    else
        converted.Add("private static class " + nestedClassName + " extends " + baseType + genericArguments);
    converted.Add("{");

    var innerClassBody = new List<string>();
    BlockParser.ExtractBody(lines, openBraceIndex, innerClassBody);
    int firstIndex = -1;
    List<string> sortedList = null;
    bool addedInnerInterfaces = false;
    var innerInterfaces = new List<InnerInterfaceInfo>();
    List<string> newConstructorBody = null;

    if (innerClassBody.Count > 0)
    {
        firstIndex = CodeLineHelper.NextCodeLineIndex(innerClassBody, 0);

        if (firstIndex > -1)
        {
            if (isInstanceContext)
                addedInnerInterfaces = TypeRegistry.Instance.CollectInnerInterfaces(innerClassBody, firstIndex, innerInterfaces);

            if (!isStaticContext && !delegateAccess)
            {
                bool ignoreAdded = false;
                int openBrackets = 1;

                for (int x = firstIndex; x < innerClassBody.Count; x++)
                {
                    string line = innerClassBody[x].Trim();

                    if (line.Length == 0 || TextHelper.StartsWithText(line, CommentHelper.LineCommentStart))
                        continue;

                    CommentHelper.StripTrailingComment(ref line, out string originalLine);

                    // Only the first initializer block is moved: its lines, minus the first and
                    // the last, go to sortedList and later follow the field assignments in the
                    // generated constructor.
                    if (!ignoreAdded && MethodHelper.IsInitializerBlock(innerClassBody, x, false))
                    {
                        // the initializer block's statements are moved into the constructor
                        sortedList = new List<string>();
                        BlockHelper.ExtractBlock(innerClassBody, x, sortedList);
                        sortedList.RemoveAt(0);
                        sortedList.RemoveAt(sortedList.Count - 1);

                        for (int y = 0; y < innerClassBody.Count; y++)
                        {
                            if (innerClassBody[y] == "ignore")
                            {
                                innerClassBody.RemoveAt(y);
                                y--;
                            }
                        }

                        ignoreAdded = true;
                        // The line after the removed block now sits at x, so x is stepped back.
                        x--;
                        continue;
                    }

                    if (line == "{")
                        openBrackets++;
                    else if (line.StartsWith('}'))
                        openBrackets--;
                    else
                    {
                        // Unlike the registration pass, this pass writes qualified outer
                        // references back into the body, keeping each line's original indentation.
                        string origLine = line;
                        TypeRegistry.Instance.QualifyOuterFields(ref line, true);
                        TypeRegistry.Instance.QualifyOuterMethods(ref line, true);
                        if (line != origLine)
                            innerClassBody[x] = StringHelper.GetLeadingWhitespace(innerClassBody[x]) + line;

                        if (openBrackets == 1)
                        {
                            BlockHelper.ParseMethodHeader(ref line, false, false, out _, out bool _, out bool _, out bool _);
                            bool isDestructor = BlockParser.IsDestructor(line, innerClassBody, x);
                            string modifiers;
                            LineType lineType = MethodHelper.GetLineType(line, isDestructor, "");

                            // A top-level field with an initializer keeps only its declaration in
                            // the body, and the assignment moves to the constructor: for `int
                            // count = 5;` whose field name is count, the constructor gets `count =
                            // 5;` and the body keeps `int count;`.
                            if (lineType == LineType.FieldDeclaration)
                            {
                                modifiers = MethodHelper.GetFieldName(line);

                                if (modifiers.Length > 0)
                                {
                                    int square = line.IndexOf('=');
                                    if (square > -1)
                                    {
                                        if (newConstructorBody == null)
                                            newConstructorBody = new List<string>();

                                        newConstructorBody.Add(modifiers + " " + line.Substring(square));

                                        line = line.Substring(0, square).TrimEnd() + ";";
                                        string newLine = StringHelper.GetLeadingWhitespace(innerClassBody[x]) + line;
                                        innerClassBody[x] = newLine;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // Everything from new onward is replaced; the original argument list is dropped and
    // seperateStatement is appended after the new argument list.
    sourceLine = sourceLine.Substring(0, newIndex) + Keywords.NewKeyword + " " + nestedClassName + "(";

    // Arguments to the nested constructor come in this order: this, then passed-through arguments,
    // then inner interface names not already among them; the parameter list built below follows
    // the same order of groups.
    string nestedParams = "";
    if (isInstanceContext && !isStaticContext && !delegateAccess)
        nestedParams = Keywords.ThisKeyword;

    foreach (string constructorAddition in constructorAdditions)
    {
        if (nestedParams.Length > 0)
            nestedParams += ", ";

        nestedParams += constructorAddition;
    }

    if (addedInnerInterfaces)
    {
        foreach (InnerInterfaceInfo info in innerInterfaces)
        {
            if (!constructorAdditions.Contains(info.Name))
            {
                if (nestedParams.Length > 0)
                    nestedParams += ", ";

                nestedParams += info.Name;
            }
        }
    }

    // Example: `r = new Runnable()` in an instance context, with `};` after the block, becomes `r
    // = new RunnableAnonymousInnerClass(this);`.
    sourceLine = sourceLine + nestedParams + ")" + seperateStatement;

    string constructorParams2 = "";

    if (isInstanceContext && !isStaticContext && !delegateAccess)
    {
        var outerClass = ClassContext.Instance.GetOuterClassName();

        if (outerClass.Length == 0)
            outerClass = "MissingClass";

        var enclosingClass = ClassContext.Instance.GenericParameterList;

        // OmitsFinalModifier drops final from the outerInstance declaration; the field type
        // carries the current generic parameter list.
        if (ConversionSettings.OmitsFinalModifier)
            converted.Add(Formatting.Indent + "private " + outerClass + enclosingClass + " outerInstance;");
        else
            converted.Add(Formatting.Indent + "private final " + outerClass + enclosingClass + " outerInstance;");

        converted.Add("");
        constructorParams2 = outerClass + enclosingClass + " outerInstance";
    }

    foreach (string constructorType in constructorTypes)
    {
        if (constructorParams2.Length > 0)
            constructorParams2 += ", ";

        constructorParams2 += constructorType;
    }

    if (addedInnerInterfaces)
    {
        foreach (InnerInterfaceInfo info in innerInterfaces)
        {
            var fullInterface = info.Type.TypeName + info.Type.GenericArguments + info.Type.ArraySuffix + " " + info.Name;
            converted.Add(Formatting.Indent + "private " + fullInterface + ";");

            if (!constructorTypes.Contains(fullInterface))
            {
                if (constructorParams2.Length > 0)
                    constructorParams2 += ", ";

                constructorParams2 += fullInterface;
            }
        }

        converted.Add("");
    }

    // A constructor is emitted when there are base arguments, outer references, an outer instance,
    // inner interfaces, moved field initializers or an initializer block; otherwise the class has
    // no explicit constructor.
    if (anonymousConstructor.Length > 0 || outerKeywordAdded || (isInstanceContext && !isStaticContext && !delegateAccess) ||
        innerInterfaces.Count > 0 || newConstructorBody != null || sortedList != null)
    {
        converted.Add(Formatting.Indent + "public " + nestedClassName + "(" + constructorParams2 + ")");
        converted.Add(Formatting.Indent + "{");

        if (anonymousConstructor.Length > 0 || outerKeywordAdded)
        {
            string superClassParams;

            // The base call starts with the outerInstance chain when qualification introduced one,
            // followed by the converted arguments.
            if (outerKeywordAdded)
                superClassParams = StringHelper.Repeat(numberOfOuterKeywords, "outerInstance.") + "outerInstance";
            else
                superClassParams = "";

            foreach (string constructorParam in constructorParams)
            {
                if (superClassParams.Length > 0)
                    superClassParams += ", ";

                superClassParams += constructorParam;
            }

            // UsesSuperCall emits super(...); otherwise base(...) is emitted only when using
            // statements or final omission are enabled, and with none of these settings no base
            // call line is written.
            if (ConversionSettings.UsesSuperCall)
                converted.Add(Formatting.Indent + Formatting.Indent + "super(" + superClassParams + ");");
            else if (ConversionSettings.UsesUsingStatements || ConversionSettings.OmitsFinalModifier)
                converted.Add(Formatting.Indent + Formatting.Indent + "base(" + superClassParams + ");");
        }

        if (isInstanceContext && !isStaticContext && !delegateAccess)
            converted.Add(Formatting.Indent + Formatting.Indent + "this.outerInstance = outerInstance;");

        foreach (InnerInterfaceInfo info in innerInterfaces)
            converted.Add(Formatting.Indent + Formatting.Indent + "this." + info.Name + " = " + info.Name + ";");

        // Moved field initializers follow the field assignments, and the initializer block's
        // statements come last, after a blank line.
        if (newConstructorBody != null)
        {
            foreach (string constructorLine in newConstructorBody)
                converted.Add(Formatting.Indent + Formatting.Indent + constructorLine);
        }

        if (sortedList != null)
        {
            converted.Add("");
            foreach (string line in sortedList)
                converted.Add(Formatting.Indent + Formatting.Indent + line.TrimStart());
        }

        converted.Add(Formatting.Indent + "}");
        converted.Add("");
    }

    // adds the class body, re-indented to the nested class level
    if (innerClassBody.Count > 0)
    {
        if (firstIndex > -1)
        {
            // Indentation is normalized from the first code line: if it has 12 leading spaces and
            // Indent is 4 spaces, 8 are removed from every line from firstIndex on. When the
            // difference is zero or negative, nothing is removed and @@Override markers are kept.
            int spacelen = StringHelper.GetLeadingWhitespace(innerClassBody[firstIndex]).Length - Formatting.Indent.Length;

            if (spacelen > 0)
            {
                for (int x = firstIndex; x < innerClassBody.Count; x++)
                {
                    string codeLine = innerClassBody[x];

                    if (hasInnerInterface)
                    {
                        // For an interface base, a leading @@Override marker is removed from the
                        // line.
                        if (StringHelper.StartsWithAt(codeLine, 0, "@@Override ", true, true))
                            codeLine = StringHelper.ReplaceWord(codeLine, "@@Override ", "", false, true);
                    }

                    codeLine = StringHelper.RemoveIndentation(codeLine, spacelen);
                    innerClassBody[x] = codeLine;
                }
            }
        }

        // Lines before firstIndex are added as well, without any adjustment.
        converted.AddRange(innerClassBody);
    }

    converted.Add("}");
    // The class waits in ConvertedClasses until InsertConvertedClasses is called.
    ConvertedClasses.Add(converted);
    return true;
}

/// <summary>
/// Returns the simple base name plus AnonymousClassSuffix, numbered from the second request for the
/// same baseType string: Runnable gives RunnableAnonymousInnerClass, then
/// RunnableAnonymousInnerClass2, then RunnableAnonymousInnerClass3. Counts are keyed by baseType
/// exactly as passed, so differently qualified spellings count separately.
/// </summary>
private static string GetNestedClassName(string baseType)
{
    string number;

    if (NameCounts.ContainsKey(baseType))
    {
        NameCounts[baseType]++;
        number = NameCounts[baseType].ToString();
    }
    else
    {
        NameCounts.Add(baseType, 1);
        number = "";
    }

    return CodeLineHelper.GetSimpleName(baseType) + AnonymousClassSuffix + number;
}

/// <summary>
/// Finds the code after the anonymous class body that belongs to the same statement, returns it in
/// separateStatement and removes it from lines; each line fully consumed becomes the ignore marker.
/// Which path runs depends on whether sourceLine leaves brackets open. invalidStatement is set only
/// when brackets are open but no closing point is found on the next code line.
/// </summary>
private static void ExtractSeparateStatement(string sourceLine, List<string> lines, int lineIndex, out string separateStatement, out bool invalidStatement)
{
    separateStatement = "";
    invalidStatement = false;
    // The stack of brackets still open at the end of sourceLine, e.g. one round bracket for
    // `foo(new Runnable()`; FindStatementEnd pops from it.
    var openBracketTracking = BracketHelper.GetOpenBrackets(sourceLine, sourceLine.Length);

    if (openBracketTracking.Count > 0)
    {
        int nextLine = CodeLineHelper.NextCodeLineIndex(lines, lineIndex + 1);

        if (nextLine > -1)
        {
            var codeLine = lines[nextLine].TrimEnd();
            // Example with one open round bracket and a next line of `);`: the ')' at 0 empties
            // the stack and the following ';' is included, so separateStatement becomes `);` and
            // the emptied line is replaced by ignore.
            int semicolonIndex = FindStatementEnd(codeLine, openBracketTracking);

            if (semicolonIndex == -1)
            {
                invalidStatement = true;
                return;
            }

            if (semicolonIndex + 1 < codeLine.Length && codeLine[semicolonIndex + 1] == ';')
                semicolonIndex++;

            separateStatement = codeLine.Substring(0, semicolonIndex + 1).TrimStart();

            // Whatever follows the statement end stays on the line, with the line's original
            // indentation.
            var newLine = StringHelper.GetLeadingWhitespace(codeLine) + codeLine.Substring(semicolonIndex + 1);
            if (string.IsNullOrWhiteSpace(newLine))
                lines[nextLine] = "ignore";
            else
                lines[nextLine] = newLine;

            // if needed, keep appending to the separate statement until we hit a line ending in a semicolon
            // For example:
            // ICrazyInner f = new ICrazyInner()
            // {
            //     public Integer implementThis() { return 67; }
            // }.getCrazyVar();
            if (separateStatement.Length > 0 && !separateStatement.EndsWith(';'))
            {
                // The scan begins at nextLine itself, so a remainder kept there is appended too;
                // each line taken is marked ignore, stopping at the first result that ends in ';'
                // or at the end of lines.
                for (int x = nextLine; x < lines.Count; x++)
                {
                    if (lines[x] == "ignore")
                        continue;

                    separateStatement = separateStatement + lines[x].Trim();
                    lines[x] = "ignore";

                    if (separateStatement.EndsWith(';'))
                        break;
                }

                return;
            }

            return;
        }
    }
    else
    {
        // With no open brackets, the statement comes from the closing brace line with leading
        // braces and spaces stripped: `}.getCrazyVar();` gives `.getCrazyVar();` and `};` gives
        // `;`.
        separateStatement = lines[lineIndex].TrimStart().TrimStart('}', ' ').TrimEnd();
        int nextLine = CodeLineHelper.NextCodeLineIndex(lines, lineIndex + 1);

        // to catch these common cases
        // };
        // );
        // .method();
        if (nextLine > -1)
        {
            var codeLine = lines[nextLine].Trim();
            // A following line that is exactly `};` or `);`, or that starts with '.', is joined on
            // and marked ignore; only one such line is taken.
            if (codeLine == "};" || codeLine == ");" || codeLine.StartsWith('.'))
            {
                separateStatement = separateStatement + codeLine;
                lines[nextLine] = "ignore";
            }
        }
    }
}

/// <summary>
/// Returns the index in codeLine at which all brackets on openBrackets are closed, popping the
/// stack as it goes, or -1 when cancellation is requested or no delimiter is left. String and char
/// literals and nested bracket pairs are skipped as units, and a closing bracket that does not
/// match the top of the stack is passed over. A comma ends the search at the index just before it,
/// so a comma at position 0 yields -1, which the caller treats as invalid. If a skipped literal or
/// pair ends at the last character, that index is returned even though the stack is not empty.
/// </summary>
private static int FindStatementEnd(string codeLine, Stack<BracketType> openBrackets)
{
    int semicolonIndex = -1;

    while (semicolonIndex < codeLine.Length - 1 && (semicolonIndex = codeLine.IndexOfAny(StatementDelimiters, semicolonIndex + 1)) > -1)
    {
        if (AppCore.CancellationRequested)
            return -1;

        if (codeLine[semicolonIndex] == ')' && openBrackets.Peek() == BracketType.Round)
        {
            openBrackets.Pop();

            if (openBrackets.Count == 0)
                break;
        }
        else if (codeLine[semicolonIndex] == ']' && openBrackets.Peek() == BracketType.Square)
        {
            openBrackets.Pop();

            if (openBrackets.Count == 0)
                break;
        }
        else if (codeLine[semicolonIndex] == '}' && openBrackets.Peek() == BracketType.Curly)
        {
            openBrackets.Pop();

            if (openBrackets.Count == 0)
                break;
        }
        else if (codeLine[semicolonIndex] == '\"')
        {
            semicolonIndex = StringHelper.FindStringLiteralEnd(codeLine, semicolonIndex);

            if (semicolonIndex == -1)
                break;
        }
        else if (codeLine[semicolonIndex] == '\'')
        {
            semicolonIndex = StringHelper.FindCharLiteralEnd(codeLine, semicolonIndex);

            if (semicolonIndex == -1)
                break;
        }
        else if (codeLine[semicolonIndex] == ',')
        {
            semicolonIndex--;
            break;
        }
        else if (codeLine[semicolonIndex] == '(' || codeLine[semicolonIndex] == '{')
        {
            semicolonIndex = BracketHelper.FindMatchingClosing(codeLine, semicolonIndex);

            if (semicolonIndex == -1)
                break;
        }
        else if (codeLine[semicolonIndex] == '[')
        {
            semicolonIndex = BracketHelper.FindMatchingCloseSquare(codeLine, semicolonIndex);

            if (semicolonIndex == -1)
                break;
        }
    }

    return semicolonIndex;
}

// ConversionLifecycle starts a conversion with Initialize.
public static void Initialize() => Reset();
}
