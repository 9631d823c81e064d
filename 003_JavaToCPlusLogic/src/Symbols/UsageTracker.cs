using System.Collections.Generic;

/// <summary>
/// Records where a local is used: the text, the span of each reference, the scope level and
/// whether the text is a statement.
/// </summary>
internal sealed class UsageTracker
{
    private readonly List<(string Text, string Name, int Start, int End, int ScopeLevel, bool IsStatement)> usages = new();

    public void Record(string text, string name, int start, int end, int scopeLevel, bool isStatement)
    {
        usages.Add((text, name, start, end, scopeLevel, isStatement));
    }
    /// <summary>
    /// Writes the release of the tracked pointer local at a scope exit: "delete name;" or
    /// "delete[] name;" for an array. Deletes come with raw pointers only. A local is left alone
    /// when it is a catch parameter, is handed on (see IsHandedOn), is used in the returned or
    /// thrown value (exitValue), or when the last line written is already an exit. Without
    /// writeAll each statement follows the last with a space; with it, each goes on its own line.
    /// </summary>
    public void Write(System.Text.StringBuilder output, string name, bool isArray, ref bool wroteAny, bool writeAll, string exitValue, bool isLast, int level)
    {
        string written = output.ToString();
        string lastLine = written.Substring(written.LastIndexOf('\n') + 1);
        if (Options.CPlusOptions.UseSmartPointers || StringHelper.IndexOfWord(exitValue, name) > -1 || exits.Contains(IdentifierHelper.GetIdentifierForwards(lastLine.TrimStart(), 0)))
            return;
        foreach (var usage in usages)
        {
            if (IdentifierHelper.GetIdentifierForwards(usage.Text.TrimStart(), 0) == Keywords.Catch || IsHandedOn(usage.Text, usage.Start, usage.End))
                return;
        }

        var statement = (isArray ? "delete[] " : "delete ") + name + ";";
        if (writeAll)
            output.Append("\r\n" + StringHelper.GetLeadingWhitespace(lastLine) + statement);
        else
        {
            if (wroteAny)
                output.Append(' ');
            output.Append(statement);
        }

        wroteAny = true;
    }

    private static readonly string[] exits = { "return", "throw", "break", "continue", "goto" };

    /// <summary>
    /// True when the reference is a whole value that is assigned or passed to a method or
    /// constructor: "x = name;", "f(a, name)". The local then lives on elsewhere.
    /// </summary>
    private static bool IsHandedOn(string text, int start, int end)
    {
        string before = text.Substring(0, start).TrimEnd();
        string after = text.Substring(end).TrimStart();
        if (after.Length > 0 && ";,)".IndexOf(after[0]) == -1)
            return false;
        return before.EndsWith('(') || before.EndsWith(',') || (before.EndsWith('=') && (before.Length == 1 || "=!<>".IndexOf(before[^2]) == -1));
    }

    /// <summary>
    /// The local outlives the scope being left, so nothing is released for it there.
    /// </summary>
    public void Skip()
    {
    }
}
