using System.Text;

/// <summary>
/// Joins a statement to the line already written when it only completes that line.
/// </summary>
internal static class OutputMerger
{
    /// <summary>
    /// A lone ';' after a closing brace ends a class, struct or enum definition: it is appended to
    /// that brace, giving "};".
    /// </summary>
    public static bool TryMergeWithPrevious(string statement, StringBuilder result)
    {
        if (statement.Trim() != ";")
        {
            return false;
        }
        int last = result.Length - 1;
        while (last > -1 && char.IsWhiteSpace(result[last]))
        {
            last--;
        }
        if (last == -1 || result[last] != '}')
        {
            return false;
        }
        result.Length = last + 1;
        result.Append(';');
        return true;
    }
}
