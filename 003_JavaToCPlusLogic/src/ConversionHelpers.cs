using System;
using System.Collections.Generic;

/// <summary>
/// Statement rewrites of the final pass that turn what the main pass left of Java into C++.
/// </summary>
internal static class ConversionHelpers
{
    /// <summary>
    /// The enums met in this conversion, registered by EnumConverter.ConvertEnumHeader.
    /// </summary>
    private static readonly HashSet<string> EnumNames = new HashSet<string>();

    public static void RegisterEnumName(string enumName)
    {
        if (enumName.Length > 0)
        {
            EnumNames.Add(enumName);
        }
    }

    /// <summary>
    /// Java's unsigned right shift has no C++ operator; ">>>" and ">>>=" become ">>" and ">>=".
    /// A ">>>" that closes nested template arguments ("vector&lt;vector&lt;vector&lt;int&gt;&gt;&gt;")
    /// is left alone.
    /// </summary>
    public static void ConvertOperators(ref string statement)
    {
        int index = -1;
        while ((index = StringHelper.IndexOfCode(statement, ">>>", index + 1, true)) > -1)
        {
            if (BracketHelper.FindOpeningAngleBracket(statement, index + 2) > -1)
            {
                index += 2;
                continue;
            }
            statement = statement.Remove(index, 1);
        }
    }

    /// <summary>
    /// Java keywords with another C++ spelling: null becomes nullptr and boolean becomes bool.
    /// </summary>
    public static void ConvertKeywords(ref string statement)
    {
        statement = StringHelper.ReplaceWord(statement, Keywords.Null, Keywords.NullPointer, true, true);
        statement = StringHelper.ReplaceWord(statement, "boolean", "bool", true, true);
    }

    /// <summary>
    /// An enum constant is reached with "::" in C++: for a registered enum Color, "Color.RED"
    /// becomes "Color::RED".
    /// </summary>
    public static void ConvertQualifiedNames(ref string statement)
    {
        if (statement.IndexOf('.') == -1)
        {
            return;
        }
        foreach (string enumName in EnumNames)
        {
            statement = StringHelper.ReplaceWord(statement, enumName + ".", enumName + "::", true, true);
        }
    }

    /// <summary>
    /// A member declaration that still starts with a Java access modifier gets a C++ access label
    /// instead: "public int x;" becomes "public: int x;".
    /// </summary>
    public static void ConvertAccessModifiers(ref string statement)
    {
        string trimmed = statement.TrimStart();
        foreach (string modifier in new string[] { Keywords.Public, Keywords.Protected, Keywords.Private })
        {
            if (trimmed.StartsWith(modifier + " ", StringComparison.Ordinal))
            {
                statement = StringHelper.GetLeadingWhitespace(statement) + modifier + ": " + trimmed.Substring(modifier.Length + 1).TrimStart();
                return;
            }
        }
    }

    /// <summary>
    /// Javadoc inline tags are reduced to their text: "{@code x}" and "{@literal x}" give "x",
    /// "{@link Foo#bar}" gives "Foo::bar".
    /// </summary>
    public static void ConvertCommentLine(ref string commentLine)
    {
        int start;
        while ((start = commentLine.IndexOf("{@", StringComparison.Ordinal)) > -1)
        {
            int end = commentLine.IndexOf('}', start);
            if (end == -1)
            {
                return;
            }
            string tag = commentLine.Substring(start + 2, end - start - 2).Trim();
            int space = tag.IndexOf(' ');
            string tagName = space == -1 ? tag : tag.Substring(0, space);
            string text = space == -1 ? "" : tag.Substring(space + 1).Trim();
            if (tagName == "link" || tagName == "linkplain")
            {
                text = text.Replace("#", "::");
                if (text.StartsWith("::", StringComparison.Ordinal))
                {
                    text = text.Substring(2);
                }
            }
            commentLine = commentLine.Substring(0, start) + text + commentLine.Substring(end + 1);
        }
    }

    /// <summary>
    /// A qualified constant in an enumerator value is reached with "::": "RED = Other.FIRST"
    /// becomes "RED = Other::FIRST".
    /// </summary>
    public static void ConvertEnumMemberInitializer(ref string enumMember)
    {
        int equalsIndex = enumMember.IndexOf('=');
        if (equalsIndex == -1)
        {
            return;
        }
        string value = enumMember.Substring(equalsIndex + 1);
        int dot = -1;
        while ((dot = StringHelper.IndexOfCode(value, '.', dot + 1)) > -1)
        {
            string qualifier = IdentifierHelper.GetIdentifierBackwards(value, dot - 1);
            if (qualifier.Length > 0 && char.IsUpper(qualifier[0]) && dot + 1 < value.Length && IdentifierHelper.IsIdentifierStartChar(value[dot + 1]))
            {
                value = value.Substring(0, dot) + "::" + value.Substring(dot + 1);
            }
        }
        enumMember = enumMember.Substring(0, equalsIndex + 1) + value;
    }

    /// <summary>
    /// A Java annotation left on its own line has no C++ counterpart and is dropped (the statement
    /// becomes "ignore"). A statement whose parentheses are still open takes in the following
    /// statements until they close, and those statements become "ignore".
    /// </summary>
    public static void ConvertMultiLineConstructs(ref string statement, List<string> blockStatements, int index)
    {
        string trimmed = statement.Trim();
        if (trimmed.StartsWith('@') && trimmed.Length > 1 && IdentifierHelper.IsIdentifierStartChar(trimmed[1]))
        {
            int openIndex = trimmed.IndexOf('(');
            if (openIndex == -1 || BracketHelper.FindClosingBracket(trimmed, openIndex) == trimmed.Length - 1)
            {
                statement = "ignore";
                return;
            }
        }
        int depth = ParenthesisDepth(statement);
        for (int next = index + 1; depth > 0 && next < blockStatements.Count; next++)
        {
            if (blockStatements[next] == "ignore" || string.IsNullOrWhiteSpace(blockStatements[next]))
            {
                continue;
            }
            string continuation = blockStatements[next].Trim();
            string comment;
            CommentHelper.Remove(ref continuation, out comment);
            if (continuation.Length == 0)
            {
                break;
            }
            statement = statement.TrimEnd() + " " + continuation + (comment.Length > 0 ? " " + CommentHelper.CommentHeaderStart + comment : "");
            blockStatements[next] = "ignore";
            depth += ParenthesisDepth(continuation);
        }
    }

    /// <summary>
    /// Open minus closed round brackets in the code part of text.
    /// </summary>
    private static int ParenthesisDepth(string text)
    {
        string code = text;
        string comment;
        CommentHelper.Remove(ref code, out comment);
        LiteralStripper.RemoveLiterals(ref code);
        int depth = 0;
        foreach (char c in code)
        {
            if (c == '(')
            {
                depth++;
            }
            else if (c == ')')
            {
                depth--;
            }
        }
        return depth;
    }

    /// <summary>
    /// A comment that the main pass repeated on the next statement is written once: the copy on
    /// the following statement is removed.
    /// </summary>
    public static void ProcessConversionComment(ref string statement, List<string> blockStatements, int index, ref string conversionComment)
    {
        conversionComment = conversionComment.Trim();
        if (conversionComment.Length == 0 || index + 1 >= blockStatements.Count)
        {
            return;
        }
        string next = blockStatements[index + 1];
        string nextComment;
        CommentHelper.Remove(ref next, out nextComment);
        if (nextComment.Trim() == conversionComment && next.Trim().Length > 0 && next.Trim() != statement.Trim())
        {
            blockStatements[index + 1] = next;
        }
    }

    /// <summary>
    /// A one-line documentation comment: "///" or "/** ... */". A block comment the main pass
    /// kept behind its multi-line marker is not one here; SpecialMiddlePassCaseHandling restores
    /// it where it stands.
    /// </summary>
    public static bool IsDocumentationComment(string line)
    {
        string trimmed = line.Trim();
        return trimmed.StartsWith("///", StringComparison.Ordinal) || (trimmed.StartsWith("/**", StringComparison.Ordinal) && trimmed.EndsWith("*/", StringComparison.Ordinal));
    }

    // Steps FinalPass calls by these names; the work is done where it already stands.
    public static string NoExportsNotice => JavaToCPlusTranslator.JavaConversion.NoPublicClassesForModulesMessage;
    public static string AddIncludeGuards(string content, string fileName) => JavaToCPlusTranslator.JavaConversion.AddHeaderGuard(content, fileName);
    public static void ConvertStringLiterals(ref string statement, ref bool suffixAdded) => JavaToCPlusTranslator.JavaConversion.ConvertStringTypes(ref statement, ref suffixAdded);
    public static void ConvertTypeNames(ref string statement) => IdiomaticNaming.ConvertTypeNames(ref statement);
    public static void ConvertMethodCalls(ref string statement) => WelveTor.Logic.Code.MethodManglers.RemoveMethodManglePostfix(ref statement);
}
