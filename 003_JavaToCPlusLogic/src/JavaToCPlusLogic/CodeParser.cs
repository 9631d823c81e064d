namespace JavaToCPlusLogic;

/// <summary>
/// Recognises pieces of Java statement syntax in a converted line.
/// </summary>
internal static class CodeParser
{
    private static readonly HashSet<string> PrimitiveTypes = new HashSet<string>
    {
        "byte", "short", "int", "long", "float", "double", "char", "boolean", "bool"
    };

    /// <summary>
    /// A C-style cast "(Type) operand" whose '(' is at index. castType is the trimmed type text;
    /// expression is the operand as written, right after ')' (leading white space included);
    /// expressionStart is the ')', so expressionStart + expression.Length is the operand's last
    /// character, the inclusive end ConvertCasts replaces up to. The operand is a unary expression: a name or literal with its member
    /// accesses, calls and indexers, a parenthesized expression, a creation or another cast.
    /// </summary>
    public static bool TryParseCast(ref string line, int index, out int expressionStart, out string castType, out string expression)
    {
        expressionStart = -1;
        castType = "";
        expression = "";

        if (index < 0 || index >= line.Length || line[index] != '(' || !CanStartCast(line, index))
            return false;

        int closeParen = FindClosing(line, index);
        if (closeParen == -1)
            return false;

        string type = line.Substring(index + 1, closeParen - index - 1).Trim();
        if (!IsTypeText(type))
            return false;

        int operandStart = closeParen + 1;
        while (operandStart < line.Length && line[operandStart] == ' ')
            operandStart++;

        if (operandStart >= line.Length)
            return false;

        // A sign after "(name)" reads as a binary operator unless the name is a primitive type.
        char first = line[operandStart];
        if ((first == '-' || first == '+') && !PrimitiveTypes.Contains(type))
            return false;

        int operandEnd = FindOperandEnd(line, operandStart);
        if (operandEnd <= operandStart)
            return false;

        castType = type;
        expressionStart = closeParen;
        expression = line.Substring(closeParen + 1, operandEnd - closeParen - 1);
        return true;
    }

    private static bool CanStartCast(string line, int index)
    {
        int before = index - 1;
        while (before > -1 && line[before] == ' ')
            before--;

        if (before < 0)
            return true;

        char c = line[before];
        if (char.IsLetterOrDigit(c) || c == '_' || c == '$')
        {
            // "return (T) x" and the like; any other name before '(' makes it a call.
            int wordStart = before;
            while (wordStart > 0 && (char.IsLetterOrDigit(line[wordStart - 1]) || line[wordStart - 1] == '_'))
                wordStart--;
            string word = line.Substring(wordStart, before - wordStart + 1);
            return word == "return" || word == "case" || word == "throw" || word == "else";
        }

        return c != ')' && c != ']';
    }

    private static bool IsTypeText(string type)
    {
        if (type.Length == 0 || !(char.IsLetter(type[0]) || type[0] == '_'))
            return false;

        foreach (char c in type)
        {
            if (!char.IsLetterOrDigit(c) && "_$.:<>,[]*& ?".IndexOf(c) == -1)
                return false;
        }

        // Lowercase dotted names ("a.b") are member accesses in parentheses, not types.
        if (type.Contains('.') && !char.IsUpper(type[type.LastIndexOf('.') + 1]))
            return false;

        return true;
    }

    private static int FindOperandEnd(string line, int start)
    {
        int position = start;
        char first = line[position];

        if (first == '(')
        {
            string nested = line;
            if (TryParseCast(ref nested, position, out int nestedStart, out _, out string nestedExpression))
                return nestedStart + nestedExpression.Length + 1;

            int close = FindClosing(line, position);
            if (close == -1)
                return -1;
            position = close + 1;
        }
        else if (first == '"' || first == '\'')
        {
            int i = position + 1;
            while (i < line.Length && line[i] != first)
                i += line[i] == '\\' ? 2 : 1;
            if (i >= line.Length)
                return -1;
            position = i + 1;
        }
        else if (first == '-' || first == '+' || first == '!' || first == '~')
        {
            return FindOperandEnd(line, position + 1);
        }
        else if (char.IsLetterOrDigit(first) || first == '_' || first == '$')
        {
            position = ReadName(line, position);
            if (line.Substring(start, position - start) == "new")
            {
                while (position < line.Length && line[position] == ' ')
                    position++;
                position = ReadName(line, position);
                if (position < line.Length && line[position] == '<')
                {
                    int close = FindClosing(line, position);
                    if (close == -1)
                        return -1;
                    position = close + 1;
                }
            }
        }
        else
        {
            return -1;
        }

        // Member accesses, calls and indexers that follow belong to the operand.
        while (position < line.Length)
        {
            char c = line[position];
            if (c == '(' || c == '[')
            {
                int close = FindClosing(line, position);
                if (close == -1)
                    return -1;
                position = close + 1;
            }
            else if (c == '.' && position + 1 < line.Length && (char.IsLetter(line[position + 1]) || line[position + 1] == '_'))
            {
                position = ReadName(line, position + 1);
            }
            else if (c == '-' && position + 2 < line.Length && line[position + 1] == '>' && (char.IsLetter(line[position + 2]) || line[position + 2] == '_'))
            {
                position = ReadName(line, position + 2);
            }
            else if (c == ':' && position + 2 < line.Length && line[position + 1] == ':')
            {
                position = ReadName(line, position + 2);
            }
            else
            {
                break;
            }
        }

        return position;
    }

    private static int ReadName(string line, int position)
    {
        while (position < line.Length && (char.IsLetterOrDigit(line[position]) || line[position] == '_' || line[position] == '$' || line[position] == '.' && position + 1 < line.Length && char.IsDigit(line[position + 1])))
            position++;
        return position;
    }

    private static int FindClosing(string line, int openIndex) => BracketHelper.FindClosingBracket(line, openIndex);

    /// <summary>
    /// A name in the dotted form used for lookups: trimmed, with "::" and "->" turned into '.',
    /// and without a trailing array suffix or varargs dots.
    /// </summary>
    public static string NormalizeName(string name)
    {
        string normalized = name.Trim().Replace("::", ".").Replace("->", ".");
        while (normalized.EndsWith("[]", System.StringComparison.Ordinal))
            normalized = normalized.Substring(0, normalized.Length - 2).TrimEnd();
        if (normalized.EndsWith("...", System.StringComparison.Ordinal))
            normalized = normalized.Substring(0, normalized.Length - 3).TrimEnd();
        return normalized;
    }

    /// <summary>
    /// The qualified object name written before index, skipping white space and one member-access
    /// dot, for example "outer.inner" in "outer.inner.new Foo()". "" when there is none.
    /// </summary>
    public static string GetPrecedingObject(string line, int index, ObjectSearchOptions options)
    {
        int position = index - 1;
        while (position > -1 && char.IsWhiteSpace(line[position]))
            position--;
        if (position > -1 && line[position] == '.')
            position--;
        while (position > -1 && char.IsWhiteSpace(line[position]))
            position--;
        if (position < 0)
            return "";
        return IdentifierHelper.GetQualifiedIdentifierBackwards(line, position);
    }

    /// <summary>
    /// Splits "Type name" into its parts; the type may carry type arguments and array brackets,
    /// for example "Map&lt;K, V&gt;[] values". A declaration with one word gives it as the name.
    /// </summary>
    public static void SplitDeclaration(string declaration, out string name, out string type)
    {
        string text = declaration.Trim();
        int end = text.Length - 1;
        while (end > -1 && !char.IsLetterOrDigit(text[end]) && text[end] != '_' && text[end] != '$')
            end--;
        name = end > -1 ? IdentifierHelper.GetIdentifierBackwards(text, end) : "";
        int nameStart = end - name.Length + 1;
        type = nameStart > 0 ? text.Substring(0, nameStart).Trim() : "";
    }

    /// <summary>
    /// Code that is one method body held in its own braces ("{" first, its matching "}" last, as
    /// a method body pasted on its own) has those two braces removed, so its statements are
    /// converted as plain statements. A line left empty stays in place, so the line count does not
    /// change. Braces in literals and comments are not counted.
    /// </summary>
    public static void RemoveContainedMethodBodyCurlyBraces(List<string> lines)
    {
        int firstLine = -1;
        int firstColumn = -1;
        int lastLine = -1;
        int lastColumn = -1;
        int depth = 0;
        bool inBlockComment = false;
        for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
        {
            string line = lines[lineIndex];
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (inBlockComment)
                {
                    if (c == '*' && i + 1 < line.Length && line[i + 1] == '/')
                    {
                        inBlockComment = false;
                        i++;
                    }
                    continue;
                }

                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                    break;
                if (c == '/' && i + 1 < line.Length && line[i + 1] == '*')
                {
                    inBlockComment = true;
                    i++;
                    continue;
                }

                if (c == '"' || c == '\'')
                {
                    i++;
                    while (i < line.Length && line[i] != c)
                        i += line[i] == '\\' ? 2 : 1;
                    continue;
                }

                if (char.IsWhiteSpace(c))
                    continue;

                // Any code before the opening brace, or after the closing one, means the braces do
                // not hold the whole text.
                if (firstLine == -1)
                {
                    if (c != '{')
                        return;
                    firstLine = lineIndex;
                    firstColumn = i;
                    depth = 1;
                }
                else if (lastLine > -1)
                {
                    return;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && --depth == 0)
                {
                    lastLine = lineIndex;
                    lastColumn = i;
                }
            }
        }

        if (lastLine == -1)
            return;

        lines[lastLine] = RemoveBrace(lines[lastLine], lastColumn);
        lines[firstLine] = RemoveBrace(lines[firstLine], firstColumn);
    }

    private static string RemoveBrace(string line, int column)
    {
        string result = line.Remove(column, 1);
        return result.Trim().Length == 0 ? "" : result;
    }
}
