global using Modifiers = MethodHelper;
using System.Collections.Generic;
using LorriVik;

/// <summary>
/// Reads the parts of a Java member declaration line: annotations and modifiers, the type
/// parameter list, the return type and the member name.
/// </summary>
internal static class MethodHelper
{
    private static readonly HashSet<string> modifiers = new HashSet<string>
    {
        "public", "protected", "private", "static", "final", "abstract", "synchronized", "native",
        "default", "strictfp", "transient", "volatile", "sealed", "non-sealed"
    };

    /// <summary>
    /// The method name in a declaration: the identifier before the parameter list. "" when there is
    /// no parameter list.
    /// </summary>
    public static string GetMethodName(string declaration)
    {
        int openParen = FindParameterListStart(declaration);
        if (openParen < 1)
            return "";
        return IdentifierHelper.GetIdentifierBackwards(declaration, openParen - 1);
    }

    /// <summary>
    /// The return type of a method declaration, without annotations, modifiers or the type parameter
    /// list. A constructor, which has none, gives "".
    /// </summary>
    public static string GetReturnType(string declaration)
    {
        int openParen = FindParameterListStart(declaration);
        if (openParen < 1)
            return "";
        string name = IdentifierHelper.GetIdentifierBackwards(declaration, openParen - 1);
        int nameStart = declaration.LastIndexOf(name, openParen - 1, System.StringComparison.Ordinal);
        if (name.Length == 0 || nameStart < 0)
            return "";
        string prefix = SkipModifiers(declaration.Substring(0, nameStart));
        if (prefix.StartsWith('<'))
        {
            int close = BracketHelper.FindClosingBracket(prefix, 0);
            prefix = close > -1 ? prefix.Substring(close + 1) : "";
        }
        return prefix.Trim();
    }

    /// <summary>
    /// True when the text holds nothing but annotations and modifiers, as "public static" before a
    /// method's type parameter list.
    /// </summary>
    public static bool AreAllModifiers(string text) => SkipModifiers(text).Length == 0;

    /// <summary>
    /// Splits a method declaration into its name and return type. A return type written in
    /// parentheses is a tuple.
    /// </summary>
    public static void SplitMethodHeader(string declaration, out string methodName, out string returnType, out bool isTuple)
    {
        methodName = GetMethodName(declaration);
        returnType = GetReturnType(declaration);
        isTuple = returnType.StartsWith('(');
    }

    /// <summary>
    /// The type parameters of a generic method or type declaration, for example "T" and "U" in
    /// "public &lt;T extends A &amp; B, U&gt; void f()", with each parameter's bounds ("A", "B").
    /// Parameters is null when there are none, bounds is null when no parameter has a bound.
    /// </summary>
    public static void ParseParameters(string declaration, out List<string> parameters, out Dictionary<string, List<string>> bounds)
    {
        parameters = null;
        bounds = null;
        string list = GetTypeParameterList(declaration);
        if (list.Length == 0)
            return;

        foreach (string part in StringHelper.SplitTopLevel(list, ',', false))
        {
            string parameter = part.Trim();
            if (parameter.Length == 0)
                continue;
            string name = parameter;
            int extendsIndex = StringHelper.IndexOfWord(parameter, "extends", 0, true);
            if (extendsIndex > -1)
            {
                name = parameter.Substring(0, extendsIndex).Trim();
                var parameterBounds = new List<string>();
                foreach (string bound in parameter.Substring(extendsIndex + "extends".Length).Split('&'))
                {
                    if (bound.Trim().Length > 0)
                        parameterBounds.Add(bound.Trim());
                }
                if (parameterBounds.Count > 0)
                {
                    bounds ??= new Dictionary<string, List<string>>();
                    bounds[name] = parameterBounds;
                }
            }
            parameters ??= new List<string>();
            parameters.Add(name);
        }
    }

    public static void ParseTypeParameters(string declaration, out List<string> parameters, out Dictionary<string, List<string>> bounds)
    {
        ParseParameters(declaration, out parameters, out bounds);
    }

    /// <summary>
    /// The text inside the type parameter list: the brackets right after the modifiers of a method,
    /// or right after the name of a class, interface, enum or record. "" when there is none.
    /// </summary>
    private static string GetTypeParameterList(string declaration)
    {
        string rest = SkipModifiers(declaration);
        int open = -1;
        if (rest.StartsWith('<'))
        {
            open = 0;
        }
        else
        {
            foreach (string keyword in new[] { "class", "interface", "enum", "record", "@interface" })
            {
                if (rest.StartsWith(keyword + " ", System.StringComparison.Ordinal))
                {
                    string afterKeyword = rest.Substring(keyword.Length).TrimStart();
                    string name = IdentifierHelper.GetIdentifierForwards(afterKeyword, 0);
                    string afterName = afterKeyword.Substring(name.Length).TrimStart();
                    if (name.Length > 0 && afterName.StartsWith('<'))
                    {
                        rest = afterName;
                        open = 0;
                    }
                    break;
                }
            }
        }
        if (open == -1)
            return "";
        int close = BracketHelper.FindClosingBracket(rest, open);
        if (close == -1)
            return "";
        return rest.Substring(open + 1, close - open - 1);
    }

    /// <summary>
    /// The declaration after its leading annotations and modifiers.
    /// </summary>
    private static string SkipModifiers(string declaration)
    {
        string rest = declaration.TrimStart();
        while (rest.Length > 0)
        {
            if (rest[0] == '@' && !rest.StartsWith("@interface", System.StringComparison.Ordinal))
            {
                string annotation = IdentifierHelper.GetQualifiedIdentifierForwards(rest, 1);
                rest = rest.Substring(1 + annotation.Length).TrimStart();
                if (rest.StartsWith('('))
                {
                    int close = BracketHelper.FindClosingBracket(rest, 0);
                    rest = close > -1 ? rest.Substring(close + 1).TrimStart() : "";
                }
                continue;
            }
            int end = 0;
            while (end < rest.Length && (char.IsLetter(rest[end]) || rest[end] == '-'))
                end++;
            if (end > 0 && modifiers.Contains(rest.Substring(0, end)) && (end == rest.Length || char.IsWhiteSpace(rest[end])))
            {
                rest = rest.Substring(end).TrimStart();
                continue;
            }
            break;
        }
        return rest;
    }

    /// <summary>
    /// The '(' that opens the parameter list: the first one outside the type parameter and type
    /// argument brackets, or -1.
    /// </summary>
    private static int FindParameterListStart(string declaration)
    {
        int depth = 0;
        for (int index = 0; index < declaration.Length; index++)
        {
            char c = declaration[index];
            if (c == '<')
                depth++;
            else if (c == '>' && depth > 0)
                depth--;
            else if (c == '(' && depth == 0)
            {
                // An annotation's arguments come before the name and are skipped.
                int before = index - 1;
                while (before > -1 && char.IsWhiteSpace(declaration[before]))
                    before--;
                string word = before > -1 ? IdentifierHelper.GetQualifiedIdentifierBackwards(declaration, before) : "";
                if (word.Length > 0 && before - word.Length >= 0 && declaration[before - word.Length] == '@')
                {
                    int close = BracketHelper.FindClosingBracket(declaration, index);
                    if (close == -1)
                        return -1;
                    index = close;
                    continue;
                }
                return index;
            }
        }
        return -1;
    }

    private static readonly HashSet<string> statementKeywords = new HashSet<string>
    {
        "return", "new", "throw", "else", "if", "while", "for", "switch", "case", "do", "try", "catch",
        "finally", "synchronized", "assert", "yield", "this", "super"
    };

    /// <summary>
    /// What a line of a Java type body declares: a type header, a constructor or method header, a
    /// field, an import or package line, or (anything else) method logic. Blank lines and lone
    /// braces give None. className names the enclosing class, whose name marks constructors.
    /// </summary>
    public static StatementCategory GetLineType(string line, bool hasBlock, string className)
    {
        string trimmed = line.Trim();
        if (trimmed.Length == 0 || trimmed == "{" || trimmed == "}" || trimmed == "};")
            return StatementCategory.None;
        if (trimmed.StartsWith("import ", System.StringComparison.Ordinal))
            return StatementCategory.ImportStatement;
        if (trimmed.StartsWith("package ", System.StringComparison.Ordinal))
            return StatementCategory.PackageStatement;

        string rest = SkipModifiers(trimmed);
        if (rest.StartsWith("class ", System.StringComparison.Ordinal))
            return StatementCategory.ClassHeader;
        if (rest.StartsWith("interface ", System.StringComparison.Ordinal))
            return StatementCategory.InterfaceHeader;
        if (rest.StartsWith("@interface ", System.StringComparison.Ordinal))
            return StatementCategory.AnnotationType;
        if (rest.StartsWith("enum ", System.StringComparison.Ordinal))
            return StatementCategory.EnumHeader;
        if (rest.StartsWith("record ", System.StringComparison.Ordinal))
            return StatementCategory.RecordHeader;

        int openParen = FindParameterListStart(trimmed);
        if (openParen > 0)
        {
            string name = GetMethodName(trimmed);
            string returnType = GetReturnType(trimmed);
            // A header has a body, or ends with ';' when it declares a method without one.
            bool isDeclaration = hasBlock || trimmed.EndsWith(';');
            if (name.Length > 0 && !statementKeywords.Contains(name) && isDeclaration)
            {
                if (hasBlock && returnType.Length == 0 && SkipModifiers(trimmed.Substring(0, openParen)).Trim() == name && (className.Length == 0 || name == className))
                    return StatementCategory.ConstructorMethodHeader;
                if (returnType.Length > 0 && !returnType.EndsWith('.') && IsTypeText(returnType))
                    return StatementCategory.StandardMethodHeader;
            }
        }

        // A field is read after its modifiers, with the spaces inside its type arguments closed up. A
        // field whose lambda body opens on the next line ("f = (a, b) ->") is one despite the block, as
        // the anonymous class registration reads it.
        if ((!hasBlock || trimmed.EndsWith("->")) && ExpressionHelper.IsJavaVariableDeclaration(System.Text.RegularExpressions.Regex.Replace(rest, @"(?<=<[^;=]*)\s+(?=[^;=]*>)", "")))
            return StatementCategory.FieldDeclaration;
        return StatementCategory.MethodLogic;
    }

    /// <summary>
    /// True when the text can be a type: a (qualified) name with type arguments and array brackets,
    /// and no statement keyword.
    /// </summary>
    private static bool IsTypeText(string text)
    {
        string first = IdentifierHelper.GetIdentifierForwards(text, 0);
        if (first.Length == 0 || statementKeywords.Contains(first))
            return false;
        foreach (char c in text)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.' || c == '<' || c == '>' || c == ',' || c == '[' || c == ']' || c == '?' || c == ' ' || c == '&'))
                return false;
        }
        return true;
    }

    /// <summary>
    /// How a line starts: a brace, or one of the statement keywords that the block handling treats
    /// apart, written bare ("else", "try", "return;", "break;"); "else if", "return x;", "break
    /// label;" or "try (...)" are statements the caller converts. In an enum, "}," closes a
    /// constant body, not a block.
    /// </summary>
    public static LineStartKind GetLineStartKind(string line, bool inEnum)
    {
        string trimmed = line.TrimStart();
        if (trimmed.StartsWith('{'))
            return LineStartKind.OpeningBrace;
        if (trimmed.StartsWith('}'))
            return inEnum && trimmed.Substring(1).TrimStart().StartsWith(',') ? LineStartKind.None : LineStartKind.ClosingBrace;
        string word = IdentifierHelper.GetIdentifierForwards(trimmed, 0);
        if (trimmed.Substring(word.Length).Trim().TrimEnd(';').Length > 0)
            return LineStartKind.None;
        switch (word)
        {
            case "else":
                return LineStartKind.Else;
            case "return":
                return LineStartKind.Return;
            case "continue":
                return LineStartKind.Continue;
            case "try":
                return LineStartKind.Try;
            case "finally":
                return LineStartKind.Finally;
            case "do":
                return LineStartKind.Do;
            case "throw":
                return LineStartKind.Throw;
            case "break":
                return LineStartKind.Break;
            default:
                return LineStartKind.None;
        }
    }

    /// <summary>
    /// The name declared by a class header, for example "Foo" in "public class Foo&lt;T&gt; extends Bar {".
    /// </summary>
    public static string GetClassName(string line) => DeclarationParser.ExtractTypeName(line);

    public static string GetInterfaceName(string line) => DeclarationParser.ExtractTypeName(line);

    /// <summary>
    /// The package of a package line: "a.b" for "package a.b;".
    /// </summary>
    public static string GetPackageName(string line)
    {
        string trimmed = line.Trim();
        if (!trimmed.StartsWith("package ", System.StringComparison.Ordinal))
            return "";
        return trimmed.Substring("package ".Length).TrimEnd(';', ' ').Trim();
    }

    /// <summary>
    /// True for a method header without a body: declared abstract, or ending with ';'.
    /// </summary>
    public static bool IsAbstractMethod(string line)
    {
        string trimmed = line.Trim();
        return FindParameterListStart(trimmed) > 0 && (StringHelper.IndexOfWord(trimmed, "abstract", 0, true) > -1 || trimmed.EndsWith(';'));
    }

    /// <summary>
    /// The access modifier written on a declaration ("public", "protected" or "private"), "" when
    /// there is none.
    /// </summary>
    public static string GetAccessModifier(string line)
    {
        string rest = line.TrimStart();
        while (rest.Length > 0)
        {
            if (rest[0] == '@')
            {
                string annotation = IdentifierHelper.GetQualifiedIdentifierForwards(rest, 1);
                rest = rest.Substring(1 + annotation.Length).TrimStart();
                if (rest.StartsWith('('))
                {
                    int close = BracketHelper.FindClosingBracket(rest, 0);
                    rest = close > -1 ? rest.Substring(close + 1).TrimStart() : "";
                }
                continue;
            }
            string word = IdentifierHelper.GetIdentifierForwards(rest, 0);
            if (word == "public" || word == "protected" || word == "private")
                return word;
            if (word.Length == 0 || !modifiers.Contains(word))
                return "";
            rest = rest.Substring(word.Length).TrimStart();
        }
        return "";
    }

    /// <summary>
    /// The name declared by a field line: "x" in "private int x = 5;". "" for a line that declares
    /// no field.
    /// </summary>
    public static string GetFieldName(string line)
    {
        string declaration = line.Trim().TrimEnd(';').Trim();
        int equals = declaration.IndexOf('=');
        if (equals > -1)
            declaration = declaration.Substring(0, equals).TrimEnd();
        if (!ExpressionHelper.IsJavaVariableDeclaration(line.Trim()))
            return "";
        while (declaration.EndsWith("[]", System.StringComparison.Ordinal))
            declaration = declaration.Substring(0, declaration.Length - 2).TrimEnd();
        return declaration.Length > 0 ? IdentifierHelper.GetIdentifierBackwards(declaration, declaration.Length - 1) : "";
    }

    /// <summary>
    /// True for an interface method declared "default" with a body.
    /// </summary>
    public static bool IsDefaultMethod(string line, List<string> lines, int lineIndex)
    {
        string trimmed = line.Trim();
        if (FindParameterListStart(trimmed) < 1 || !HasDefaultModifier(trimmed))
            return false;
        return CodeBlockHelper.HasBlock(line, lines, lineIndex);
    }

    /// <summary>
    /// True for the header of a static initializer: "static" followed by a block.
    /// </summary>
    public static bool IsStaticInitializer(string line, List<string> lines, int lineIndex)
    {
        string trimmed = line.Trim();
        if (trimmed == "static" || trimmed.StartsWith("static{", System.StringComparison.Ordinal) || trimmed.StartsWith("static {", System.StringComparison.Ordinal))
            return CodeBlockHelper.HasBlock(line, lines, lineIndex);
        return false;
    }

    /// <summary>
    /// True for an instance initializer: a block that opens at the start of the line, with no
    /// header before it.
    /// </summary>
    public static bool IsInstanceInitializer(string line, List<string> lines, int lineIndex)
    {
        return line.TrimStart().StartsWith('{');
    }

    /// <summary>
    /// True when "default" is among the modifiers in front of the declaration.
    /// </summary>
    private static bool HasDefaultModifier(string declaration)
    {
        int openParen = FindParameterListStart(declaration);
        string head = openParen > -1 ? declaration.Substring(0, openParen) : declaration;
        return StringHelper.IndexOfWord(head, "default", 0, true) > -1;
    }

    /// <summary>
    /// True when the line at index opens an initializer block: a lone '{' that follows a complete
    /// statement or member. None opens where the caller says it cannot (noInitializer: inside a
    /// member body, in an interface or an enum); there a '{' opens a plain block.
    /// </summary>
    public static bool IsInitializerBlock(List<string> lines, int index, bool noInitializer)
    {
        string trimmed = lines[index].Trim();
        if (noInitializer || !trimmed.StartsWith('{'))
            return false;
        for (int previous = index - 1; previous > -1; previous--)
        {
            string previousLine = lines[previous].Trim();
            if (previousLine.Length == 0 || previousLine.StartsWith("//", System.StringComparison.Ordinal))
                continue;
            return previousLine.EndsWith(';') || previousLine.EndsWith('}') || previousLine.EndsWith('{');
        }
        return true;
    }

    /// <summary>
    /// Appended to a label for the goto that replaces a labelled continue; the label then stands
    /// at the end of the loop body.
    /// </summary>
    public static string ContinueLabelSuffix => "_continue";

    /// <summary>
    /// Appended to a label for the goto that replaces a labelled break; the label then stands
    /// after the loop.
    /// </summary>
    public static string BreakLabelSuffix => "_break";

    public static bool IsClassHeader(string line) => GetLineType(line, true, "") == StatementCategory.ClassHeader;

    public static bool IsInterfaceHeader(string line) => GetLineType(line, true, "") == StatementCategory.InterfaceHeader;

    public static bool IsEnumHeader(string line) => GetLineType(line, true, "") == StatementCategory.EnumHeader;

    /// <summary>
    /// True for a method header that ends with ';' (a method declared without a body).
    /// </summary>
    public static bool IsMethodDeclaration(string line) => line.TrimEnd().EndsWith(';') && GetLineType(line, false, "") == StatementCategory.StandardMethodHeader;

    /// <summary>
    /// True for the header of a class, interface, enum or record, named typeName unless typeName is
    /// "". isClass tells whether it is a class.
    /// </summary>
    public static bool IsTypeHeader(string line, string typeName, out bool isClass)
    {
        StatementCategory category = GetLineType(line, true, "");
        isClass = category == StatementCategory.ClassHeader;
        if (!IsTypeHeader(category))
            return false;
        return typeName.Length == 0 || DeclarationParser.ExtractTypeName(line) == typeName;
    }

    public static bool IsTypeHeader(StatementCategory category)
    {
        return category == StatementCategory.ClassHeader || category == StatementCategory.InterfaceHeader || category == StatementCategory.EnumHeader || category == StatementCategory.RecordHeader || category == StatementCategory.AnnotationType;
    }

    /// <summary>
    /// True for the headers whose members are interface members.
    /// </summary>
    public static bool IsInterfaceType(StatementCategory category)
    {
        return category == StatementCategory.InterfaceHeader || category == StatementCategory.AnnotationType;
    }

    /// <summary>
    /// Finds the block of the try statement at lineIndex and what follows it: the line of its '{',
    /// the line of the first catch (-1 when none), the line of the '}' that ends the statement (the
    /// last catch or finally block's, else the try block's), and whether catch and finally clauses
    /// follow.
    /// </summary>
    public static void FindTryBlock(List<string> lines, int lineIndex, out int braceIndex, out int catchIndex, out int closingBraceIndex, out bool hasCatch, out bool hasFinally)
    {
        catchIndex = -1;
        closingBraceIndex = -1;
        hasCatch = false;
        hasFinally = false;
        braceIndex = lineIndex;
        while (braceIndex < lines.Count && lines[braceIndex].IndexOf('{') == -1)
            braceIndex++;
        if (braceIndex == lines.Count)
        {
            braceIndex = -1;
            return;
        }
        closingBraceIndex = CodeBlockHelper.FindBlockEnd(lines, braceIndex);
        int blockEnd = closingBraceIndex;
        while (blockEnd > -1)
        {
            // The clause after a block starts on the closing line ("} catch (...)") or on the next
            // line.
            int clauseLine = blockEnd;
            string clause = lines[blockEnd].Trim();
            clause = clause.Substring(clause.IndexOf('}') + 1).Trim();
            if (clause.Length == 0)
            {
                clauseLine = blockEnd + 1;
                while (clauseLine < lines.Count && lines[clauseLine].Trim().Length == 0)
                    clauseLine++;
                if (clauseLine == lines.Count)
                    break;
                clause = lines[clauseLine].Trim();
            }
            string word = IdentifierHelper.GetIdentifierForwards(clause, 0);
            if (word == "catch")
            {
                hasCatch = true;
                if (catchIndex == -1)
                    catchIndex = clauseLine;
            }
            else if (word == "finally")
            {
                hasFinally = true;
            }
            else
            {
                break;
            }
            int clauseBrace = clauseLine;
            while (clauseBrace < lines.Count && lines[clauseBrace].IndexOf('{') == -1)
                clauseBrace++;
            if (clauseBrace == lines.Count)
                break;
            blockEnd = CodeBlockHelper.FindBlockEnd(lines, clauseBrace);
            if (blockEnd > -1)
                closingBraceIndex = blockEnd;
            if (hasFinally)
                break;
        }
    }

    /// <summary>
    /// Copies into the current type the members of the class an anonymous class extends, so names in
    /// its body resolve against them.
    /// </summary>
    public static void AddInheritedMembers(ClassInfo baseClass)
    {
        var scope = EnclosingTypes.Instance;
        IReadOnlyList<string> typeParameters = baseClass.GenericParameters != null && baseClass.GenericParameters.Count > 0 ? baseClass.GenericParameters : null;
        ConversionSymbolTable.Instance.InheritMembers(baseClass.QualifiedName, typeParameters, scope.CurrentClassName(), scope.ClassDepth, scope.OuterClassPath, scope.CurrentPackage);
    }

    /// <summary>
    /// True for a record or annotation type header; class, interface and enum headers are tested
    /// separately.
    /// </summary>
    public static bool IsRecordOrAnnotationHeader(string line, bool hasBlock)
    {
        StatementCategory category = GetLineType(line, hasBlock, "");
        return category == StatementCategory.RecordHeader || category == StatementCategory.AnnotationType;
    }

    private static readonly HashSet<string> headerStatementKeywords = new HashSet<string> { "if", "for", "while", "switch", "catch", "synchronized" };

    /// <summary>
    /// True for a statement whose parenthesised header holds the expression: if, else if, for,
    /// while, switch, catch and synchronized.
    /// </summary>
    public static bool HasParenthesizedHeader(string line)
    {
        string trimmed = line.TrimStart();
        string word = IdentifierHelper.GetIdentifierForwards(trimmed, 0);
        if (word == "else")
        {
            trimmed = trimmed.Substring(word.Length).TrimStart();
            word = IdentifierHelper.GetIdentifierForwards(trimmed, 0);
        }
        return headerStatementKeywords.Contains(word) && trimmed.Substring(word.Length).TrimStart().StartsWith('(');
    }

    /// <summary>
    /// For an import of a type the user maps to another type: records the renames of its simple and
    /// qualified names, which later lines get through ApplyTypeRenames, and sets isMapped so the
    /// import itself is dropped. An import of a Java library type the converter maps, or one the
    /// options ignore, is dropped too.
    /// </summary>
    public static void RecordImportRenames(string line, Dictionary<string, string> typeRenames, Dictionary<string, string> qualifiedTypeRenames, out bool isMapped)
    {
        isMapped = false;
        string qualifiedName = IdentifierHelper.GetQualifiedIdentifierBackwards(line.Trim().TrimEnd(';').TrimEnd(), -1);
        if (qualifiedName.Length == 0)
            return;

        string replacement = CustomReplacementHelper.GetReplacementType(qualifiedName);
        if (replacement.Length == 0)
        {
            isMapped = JavaToCPlusLogic.ConvertMainlyMethodBodyMisc.HardCodedSolutions.GetConvertedTypeName(qualifiedName).Length > 0 || Options.ConversionOptions.IsIgnoredImport(line);
            return;
        }

        typeRenames[ExpressionHelper.GetSimpleTypeName(qualifiedName)] = replacement;
        qualifiedTypeRenames[qualifiedName] = replacement;
        isMapped = true;
    }
}
