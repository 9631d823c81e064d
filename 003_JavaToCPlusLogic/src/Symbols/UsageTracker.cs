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
    /// "delete[] name;" for an array. A local that is the returned or thrown value (exitValue)
    /// is left alone. Without writeAll each statement follows the last with a space; with it,
    /// each goes on its own line.
    /// </summary>
    public void Write(System.Text.StringBuilder output, string name, bool isArray, ref bool wroteAny, bool writeAll, string exitValue, bool isLast, int level)
    {
        if (exitValue == name)
            return;

        var statement = (isArray ? "delete[] " : "delete ") + name + ";";
        if (writeAll)
            output.AppendLine(statement);
        else
        {
            if (wroteAny)
                output.Append(' ');
            output.Append(statement);
        }

        wroteAny = true;
    }

    /// <summary>
    /// The local outlives the scope being left, so nothing is released for it there.
    /// </summary>
    public void Skip()
    {
    }
}
