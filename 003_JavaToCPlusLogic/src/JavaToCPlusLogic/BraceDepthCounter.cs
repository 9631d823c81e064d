namespace JavaToCPlusLogic;

/// <summary>
/// Counts curly-brace depth line by line while CodeBlockHelper walks a block. Braces inside string
/// and character literals are not counted; callers split off trailing comments first.
/// </summary>
internal sealed class BraceDepthCounter
{
    public BraceDepthCounter()
    {
    }

    public BraceDepthCounter(int depth)
    {
        Depth = depth;
    }

    public int Depth { get; private set; }

    /// <summary>
    /// Returns true when the line holds a brace. blockEnded is set when a closing brace brings the
    /// depth back to zero, also when a later '{' on the same line ("} else {") opens a new block.
    /// </summary>
    public bool ProcessLine(string line, out bool blockEnded)
    {
        blockEnded = false;
        bool hasBrace = false;
        char quote = '\0';
        for (int index = 0; index < line.Length; index++)
        {
            char c = line[index];
            if (quote != '\0')
            {
                if (c == '\\')
                    index++;
                else if (c == quote)
                    quote = '\0';
            }
            else if (c == '"' || c == '\'')
                quote = c;
            else if (c == '{')
            {
                hasBrace = true;
                Depth++;
            }
            else if (c == '}')
            {
                hasBrace = true;
                Depth--;
                if (Depth <= 0)
                    blockEnded = true;
            }
        }

        return hasBrace;
    }
}
