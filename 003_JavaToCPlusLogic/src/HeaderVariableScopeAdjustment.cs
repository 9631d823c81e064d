using System;
using System.Collections.Generic;

/// <summary>
/// Adjusts static data members written in a class body for C++.
/// </summary>
internal static class HeaderVariableScopeAdjustment
{
    /// <summary>
    /// A non-const static data member initialized in the class body must be inline in C++17:
    /// "static int count = 0;" directly in a class or struct becomes "static inline int count =
    /// 0;". Statics inside function bodies are left alone.
    /// </summary>
    public static void Adjust(ref string convertedUnit)
    {
        if (convertedUnit.IndexOf("static ", StringComparison.Ordinal) == -1)
        {
            return;
        }
        List<string> lines = StringHelper.SplitLines(convertedUnit);
        // One entry per open brace: true when the brace opened a class or struct body.
        Stack<bool> blocks = new Stack<bool>();
        string previousCode = "";
        bool changed = false;
        for (int index = 0; index < lines.Count; index++)
        {
            string code = lines[index].Trim();
            string comment;
            CommentHelper.Remove(ref code, out comment);
            if (code.Length == 0 || code.StartsWith(CommentHelper.CommentHeaderStart, StringComparison.Ordinal))
            {
                continue;
            }
            if (blocks.Count > 0 && blocks.Peek() && IsStaticFieldWithInitializer(code))
            {
                int staticIndex = lines[index].IndexOf("static ", StringComparison.Ordinal);
                lines[index] = lines[index].Insert(staticIndex + "static ".Length, "inline ");
                changed = true;
            }
            string header = code.StartsWith('{') ? previousCode : code;
            foreach (char c in code)
            {
                if (c == '{')
                {
                    blocks.Push(IsTypeHeader(header));
                }
                else if (c == '}' && blocks.Count > 0)
                {
                    blocks.Pop();
                }
            }
            previousCode = code;
        }
        if (changed)
        {
            convertedUnit = string.Join("\r\n", lines);
        }
    }

    /// <summary>
    /// True for a class or struct header, exported or not, as a trimmed line of the converted text.
    /// </summary>
    internal static bool IsTypeHeader(string code)
    {
        string text = code;
        if (text.StartsWith("export ", StringComparison.Ordinal))
        {
            text = text.Substring("export ".Length);
        }
        return (text.StartsWith("class ", StringComparison.Ordinal) || text.StartsWith("struct ", StringComparison.Ordinal)) && text.IndexOf('(') == -1;
    }

    private static bool IsStaticFieldWithInitializer(string code)
    {
        if (!code.StartsWith("static ", StringComparison.Ordinal) || !code.EndsWith(';'))
        {
            return false;
        }
        if (StringHelper.IndexOfWord(code, "inline", 0, true) > -1 || StringHelper.IndexOfWord(code, "const", 0, true) > -1 || StringHelper.IndexOfWord(code, "constexpr", 0, true) > -1)
        {
            return false;
        }
        int equalsIndex = StringHelper.IndexOfCode(code, '=', 0);
        int parenthesisIndex = StringHelper.IndexOfCode(code, '(', 0);
        return equalsIndex > -1 && (parenthesisIndex == -1 || parenthesisIndex > equalsIndex);
    }
}
