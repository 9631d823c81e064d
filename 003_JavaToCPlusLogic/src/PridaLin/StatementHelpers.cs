global using StatementHelpers = PridaLin.StatementHelpers;
using System.Collections.Generic;

namespace PridaLin;

/// <summary>
/// Statement helpers: for statements, declarations in them, array dimensions, and the locals a
/// redeclaration replaces.
/// </summary>
internal static class StatementHelpers
{
    /// <summary>
    /// Drops every earlier local of that name, so a redeclared local replaces the one it shadows.
    /// </summary>
    public static void RemoveShadowedLocals(string name, List<Local_> locals)
    {
        locals.RemoveAll(local => local.Name == name);
    }

    /// <summary>
    /// True for a for statement (classic or for-each).
    /// </summary>
    public static bool IsForStatement(string line)
    {
        string trimmed = line.TrimStart();
        return IdentifierHelper.GetIdentifierForwards(trimmed, 0) == "for" && trimmed.Substring(3).TrimStart().StartsWith('(');
    }

    /// <summary>
    /// The three parts inside the parentheses of a for statement. A for-each statement has no
    /// ';', so all of its header is the initializer and the other parts are "".
    /// </summary>
    public static void SplitForStatement(string line, out string initializer, out string condition, out string iterator)
    {
        initializer = "";
        condition = "";
        iterator = "";
        int open = line.IndexOf('(');
        if (open == -1)
            return;
        int close = BracketHelper.FindClosingBracket(line, open);
        string header = close > -1 ? line.Substring(open + 1, close - open - 1) : line.Substring(open + 1);
        List<string> parts = StringHelper.SplitTopLevel(header, ';', false);
        initializer = parts.Count > 0 ? parts[0].Trim() : "";
        condition = parts.Count > 1 ? parts[1].Trim() : "";
        iterator = parts.Count > 2 ? parts[2].Trim() : "";
    }

    /// <summary>
    /// The variable and its declared type in a declaration such as "int i = 0" or the "T x : items"
    /// of a for-each. declaredType is "" when the text only assigns an existing variable.
    /// </summary>
    public static void SplitVariableDeclaration(string declaration, out string variableName, out string declaredType)
    {
        string text = declaration;
        int equals = StringHelper.IndexOfCode(text, "=", 0, true);
        if (equals > -1)
            text = text.Substring(0, equals);
        else if (text.IndexOf(':') > -1 && text.IndexOf("::", System.StringComparison.Ordinal) == -1)
            text = text.Substring(0, text.IndexOf(':'));
        CodeParser.SplitDeclaration(text, out variableName, out declaredType);
    }

    /// <summary>
    /// The size written in each bracket pair, for example "3" and "n + 1" for "[3][n + 1]".
    /// </summary>
    public static IReadOnlyList<string> GetArrayDimensions(string brackets)
    {
        var sizes = new List<string>();
        int open = brackets.IndexOf('[');
        while (open > -1)
        {
            int close = BracketHelper.FindClosingBracket(brackets, open);
            if (close == -1)
                break;
            sizes.Add(brackets.Substring(open + 1, close - open - 1).Trim());
            open = brackets.IndexOf('[', close + 1);
        }
        return sizes;
    }

    /// <summary>
    /// Splits the line after splitIndex, the last character of its leading piece. The rest goes on
    /// a new line after lineIndex with the line's indentation (one unit more after an opening
    /// brace), takes the trailing comment with it, and is counted in ignoreLines, so it skips the
    /// steps the line has already passed. The indentation stack is left as the caller set it.
    /// </summary>
    public static void SplitLineAfter(ref string line, int splitIndex, List<string> lines, int lineIndex, ref int ignoreLines, ref string comment, Stack<string> indentStack)
    {
        string rest = line.Substring(splitIndex + 1).Trim();
        line = line.Substring(0, splitIndex + 1).TrimEnd();
        if (rest.Length == 0)
            return;

        string indent = StringHelper.GetLeadingWhitespace(line);
        if (line.EndsWith('{'))
            indent += Indentation.IndentString;

        if (comment.Length > 0)
        {
            rest += " " + CommentHelper.CommentHeaderStart + comment;
            comment = "";
        }

        lines.Insert(lineIndex + 1, indent + rest);
        ignoreLines++;
    }

    /// <summary>
    /// True when the name at position is the declared type of the variable in a for statement's
    /// header, as "Item" in "for (Item item : items)".
    /// </summary>
    public static bool IsForVariableType(string line, string name, int position)
    {
        if (!IsForStatement(line))
            return false;

        SplitForStatement(line, out string initializer, out _, out _);
        SplitVariableDeclaration(initializer, out _, out string declaredType);
        if (declaredType.Length == 0 || IdentifierHelper.GetIdentifierForwards(declaredType.Trim(), 0) != name)
            return false;

        int start = line.IndexOf(initializer, line.IndexOf('('), System.StringComparison.Ordinal);
        return start > -1 && position >= start && position < start + initializer.Length;
    }

    /// <summary>
    /// A class-level line that is only an empty declaration (Java allows a stray ';' between
    /// members) is emptied; removed tells whether that happened. Other lines are left as they are.
    /// </summary>
    public static void RemoveEmptyDeclaration(ref string line, out bool removed)
    {
        removed = line.Trim().Length > 0 && line.Replace(";", "").Trim().Length == 0;
        if (removed)
            line = "";
    }

    private static readonly System.Text.RegularExpressions.Regex CStyleArrayDeclarator = new System.Text.RegularExpressions.Regex(@"\b([A-Za-z_$][\w$.]*(?:<[^;=()]*>)?)(\s+)([A-Za-z_$][\w$]*)\s*((?:\[\s*\])+)(?=\s*[=;,)])");

    /// <summary>
    /// Moves array brackets written after a declared name onto its type, so "int a[] = x;" becomes
    /// "int[] a = x;" and "String args[]" becomes "String[] args". Brackets inside string literals,
    /// and names after new or return, are left as they are.
    /// </summary>
    public static void MoveArrayBracketsToType(ref string line, List<string> lines, ref int lineIndex)
    {
        string text = line;
        line = CStyleArrayDeclarator.Replace(line, match =>
        {
            string type = match.Groups[1].Value;
            if (type == "new" || type == "return" || type == "else" || type == "case" || type == "throw" || StringHelper.IsInStringLiteral(text, match.Index))
                return match.Value;
            return type + match.Groups[4].Value.Replace(" ", "") + match.Groups[2].Value + match.Groups[3].Value;
        });
    }
}
