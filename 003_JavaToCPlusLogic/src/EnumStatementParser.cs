using System;
using System.Collections.Generic;
using LorriVik;

/// <summary>
/// Reads one statement of a Java enum body: the enumerator list while it lasts, and after it the
/// kind of member declaration.
/// </summary>
internal static class EnumStatementParser
{
    private static readonly string[] Modifiers = { "public", "protected", "private", "static", "final", "abstract", "synchronized", "native", "transient", "volatile", "default", "strictfp" };

    /// <summary>
    /// While the enumerators are not complete, the statement is split at its top-level commas
    /// into enumMembers (the last one keeps a closing ';') and statementKind is None. Afterwards
    /// statementKind tells a field, method, constructor or record from anything else (None), and
    /// enumMembers stays empty. endOfEnum is set for the statement that closes the enum body.
    /// </summary>
    public static void Parse(ref string statement, List<string> blockStatements, int blockIndex, out List<string> enumMembers, out bool endOfEnum, out StatementCategory statementKind, bool enumMembersComplete)
    {
        enumMembers = new List<string>();
        statementKind = StatementCategory.None;
        string code = statement.Trim();
        string comment;
        CommentHelper.Remove(ref code, out comment);
        endOfEnum = code.StartsWith('}');
        if (endOfEnum || code.Length == 0)
        {
            return;
        }

        if (!enumMembersComplete)
        {
            enumMembers.AddRange(StringHelper.SplitTopLevel(code, ',', false));
            return;
        }

        string declaration = code;
        while (declaration.StartsWith('@'))
        {
            // Annotations in front of the declaration, with or without arguments.
            int end = declaration.Length;
            int openIndex = declaration.IndexOf('(');
            int spaceIndex = declaration.IndexOf(' ');
            if (openIndex > -1 && (spaceIndex == -1 || openIndex < spaceIndex))
            {
                end = BracketHelper.FindClosingBracket(declaration, openIndex) + 1;
            }
            else if (spaceIndex > -1)
            {
                end = spaceIndex;
            }
            if (end <= 0)
            {
                return;
            }
            declaration = declaration.Substring(end).TrimStart();
        }
        string word;
        while ((word = IdentifierHelper.GetIdentifierForwards(declaration, 0)).Length > 0 && Array.IndexOf(Modifiers, word) > -1)
        {
            declaration = declaration.Substring(word.Length).TrimStart();
        }

        if (word == "record")
        {
            statementKind = StatementCategory.RecordHeader;
            return;
        }
        if (word == "class" || word == "interface" || word == "enum" || word.Length == 0)
        {
            return;
        }

        int parenthesisIndex = StringHelper.IndexOfCode(declaration, '(', 0);
        int equalsIndex = StringHelper.IndexOfCode(declaration, '=', 0);
        if (parenthesisIndex > -1 && (equalsIndex == -1 || parenthesisIndex < equalsIndex))
        {
            // A constructor has only its name before the parameter list; a method also has a
            // return type (and maybe type parameters).
            string head = declaration.Substring(0, parenthesisIndex).Trim();
            statementKind = IdentifierHelper.IsIdentifier(head) ? StatementCategory.ConstructorMethodHeader : StatementCategory.StandardMethodHeader;
        }
        else if (declaration.EndsWith(';') && declaration.IndexOf(' ') > -1)
        {
            statementKind = StatementCategory.FieldDeclaration;
        }
    }
}
