/*
 * Finds, searches and rewrites brace-delimited blocks inside a list of source lines, and adds
 * braces around braceless statement bodies. Most scanners work the same way: they trim each line
 * and skip empty lines and lines starting with CommentHelper.IgnoredLineMarkers. They strip any
 * trailing comment from a working copy and pass the rest to a fresh BraceDepthCounter, stopping
 * when ProcessLine reports blockEnded. Lines dropped from the output are overwritten in place with
 * the text "ignore" instead of being deleted, so the list length and the indices of other lines
 * stay the same, and several scanners skip lines already marked that way. AddMissingBraces is the
 * exception: it inserts lines, which shifts every later index, and it calls itself for nested if,
 * else and lambda sections.
 */
namespace JavaToCPlusLogic;

public static class CodeBlockHelper
{
    /// <summary>
    /// Drops every entry whose Level is at or above the given level and keeps lower ones in their
    /// order. For example, levels 0, 1, 2, 1 with level 1 leave only the 0 entry.
    /// </summary>
    internal static void RemoveLevelsFrom<T>(int level,
        List<T> levels) where T : CodeLevelInfoClass
    {
        // Walks backwards so that RemoveAt only shifts entries that were already checked; a
        // forward loop would skip the entry after each removal.
        for (int index = levels.Count - 1; index >= 0; index--)
        {
            if (levels[index].Level >= level)
                levels.RemoveAt(index);
        }
    }

    /// <summary>
    /// Keeps a block's body but removes its wrapper. The header (passed by ref) and the block's own
    /// opening and closing brace lines become "ignore", and each body line loses one indentation
    /// step of Options.ConverterOptions.TabSize. Only lines from headerIndex + 1 up to the closing
    /// brace are touched, and nested blocks keep their braces.
    /// </summary>
    internal static void UnwrapBlock(ref string headerLine,
        List<string> lines,
        int headerIndex)
    {
        //Go through all code within the following inner code block.
        headerLine = "ignore";

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex + 1; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            // Empty lines and marker lines fall through without being dedented or counted.
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                // Only the local copy loses its trailing comment, so the counter sees just the
                // code part while lines[index] keeps the comment.
                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        // The block's closing brace line is blanked and the scan stops, so nothing
                        // after the block is changed.
                        lines[index] = "ignore";
                        return;
                    }

                    // A line ending in '{' that leaves the counter at depth 1 is taken as the
                    // block's own opening brace. Nested openings leave a deeper depth and are
                    // kept.
                    if (line == "{" || line.EndsWith('{'))
                    {
                        if (counter.Depth == 1)
                        {
                            lines[index] = "ignore";
                            continue; //within an inner code block - These points would be checked in nested level conversions
                        }
                    }
                }

                // Reached by every other counted body line, including lines for which ProcessLine
                // returned false.
                lines[index] = StringHelper.RemoveIndentation(lines[index], Options.ConverterOptions.TabSize);
            }
        } //end with the current code block
    }

    /// <summary>
    /// Comments out the header through CommentHelper.CommentOut, then does the same to every line
    /// of the block that follows it.
    /// </summary>
    internal static void CommentOutBlock(ref string headerLine,
        List<string> lines,
        int headerIndex)
    {
        headerLine = CommentHelper.CommentOut(headerLine);
        //Go through all code within the following inner code block.
        CommentOutBlockBody(lines, headerIndex);
    }

    /// <summary>
    /// Comments out lines from headerIndex + 1 up to and including the line that ends the block.
    /// Unlike UnwrapBlock, it also handles a braceless body: if the first counted line leaves the
    /// counter unchanged at depth 0, that single statement is commented out and the scan stops.
    /// </summary>
    internal static void CommentOutBlockBody(List<string> lines,
        int headerIndex)
    {
        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex + 1; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            // Empty and marker lines skip the brace checks but still reach the CommentOut at the
            // bottom of the loop.
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                // Lines already marked "ignore" are left exactly as they are, neither counted nor
                // commented out.
                if (line == "ignore")
                    continue;

                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        lines[index] = CommentHelper.CommentOut(lines[index]); //Signifies the end of the current internal code block.
                        return;
                    }
                }
                else if (counter.Depth == 0)
                {
                    lines[index] = CommentHelper.CommentOut(lines[index]); //Signifies the end of the current internal code block.
                    return;
                }
            }
            // Every line passed over inside the block, including blank ones, is commented out.
            lines[index] = CommentHelper.CommentOut(lines[index]);
        } //end with the current code block
    }

    /// <summary>
    /// Reports whether a header line is followed by a body block and gives that block's opening
    /// line. A line ending in ';' never has a block. Otherwise the next code line must contain '{'
    /// and match it at position 0. For example, "void f()" followed by "{" returns true with the
    /// index of the "{" line, while "int x = 1;" returns false with -1.
    /// </summary>
    public static bool HasBlock(string line,
        IReadOnlyList<string> lines,
        int lineIndex, out int blockStartIndex)
    {
        if (line.EndsWith(';'))
        {
            blockStartIndex = -1;
            return false; //Simple statements don't have code blocks.
        }

        var nextIndex = LineNavigator.NextCodeLine(lines, lineIndex + 1, true);
        // The IndexOf check is a cheap filter that runs before the MatchesAt call.
        if (nextIndex > -1 && lines[nextIndex].IndexOf('{') > -1 && CodeLineHelper.MatchesAt(lines[nextIndex], 0, '{', true))
        {
            blockStartIndex = nextIndex;
            return true; //the member's body block follows the declaration.
        }

        blockStartIndex = -1;
        return false;
    }

    /// <summary>
    /// Same test as the overload above, without the index. It also returns true when the header
    /// itself ends in '{', which the other overload does not check.
    /// </summary>
    public static bool HasBlock(string line,
        IReadOnlyList<string> lines,
        int lineIndex)
    {
        if (line.EndsWith(';'))
        {
            return false; //Simple statements don't have code blocks.
        }

        var nextIndex = LineNavigator.NextCodeLine(lines, lineIndex + 1, true);
        if (nextIndex > -1 && lines[nextIndex].IndexOf('{') > -1 && CodeLineHelper.MatchesAt(lines[nextIndex], 0, '{', true))
        {
            return true; //the member's body block follows the declaration.
        }
        if (line.EndsWith('{'))
        {
            return true; //For properties, the inner block ends in the declaration, such as SomePropert { get; set; }
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the line where the counter reports that the block has ended, or -1 if
    /// the list runs out first. Counting starts at blockStartIndex itself, so that line's opening
    /// brace is counted and the caller should pass the line holding the block's first brace.
    /// </summary>
    public static int FindBlockEnd(IReadOnlyList<string> lines,
        int blockStartIndex)
    {
        //Go through all code within the following inner code block.

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = blockStartIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            CommentHelper.SplitTrailingComment(ref line, out var comment);

            if (counter.ProcessLine(line, out var blockEnded))
            {
                if (blockEnded)
                {
                    return index; //Signifies the end of the current internal code block.
                }
            }
        } //end with the current code block

        return -1;
    }

    /// <summary>
    /// Scans forward from startIndex for one line in one of three modes. With exactMatch, the
    /// trimmed, comment-stripped line must equal searchText. With startsWithMatch, the line must
    /// match searchText at position 0 through MatchesAt. Otherwise, searchText must be found as a
    /// word through IndexOfWord. It returns false at the block end unless ignoreBlockEnd is set,
    /// and also returns false past the end of the list.
    /// </summary>
    internal static bool
        FindInBlock(
            IReadOnlyList<string> lines,
            string searchText,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            out int foundIndex,
            string excludedText = "", bool ignoreBlockEnd = false)
    {
        if (startIndex > lines.Count - 1)
        {
            foundIndex = -1;
            return false;
        }

        BraceDepthCounter
            counter;
        // The counter is seeded with 1 when MatchesBefore finds ';' at the end of the start line,
        // and is built with its default otherwise. The search therefore starts from a different
        // counter state depending on whether the start line is a statement.
        if (CodeLineHelper.MatchesBefore(
                    lines[startIndex], lines[startIndex].Length - 1, ';', true))
        {
            counter =
                new BraceDepthCounter(1);
        }
        else
        {
            counter =
                new BraceDepthCounter();
        }

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            string comment;

            // In starts-with mode the trailing comment is kept, because only the start of the line
            // is compared.
            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out comment);

            if (exactMatch)
            {
                if (line == searchText)
                {
                    foundIndex = index;
                    return true;
                }
            }
            else if (startsWithMatch)
            {
                // With excludedText set, a line that matches both texts is skipped and the scan
                // goes on. For example, searchText "else" with excludedText "else if" skips "else
                // if (x)" and stops at a plain "else".
                if (CodeLineHelper.MatchesAt(line, 0, searchText, false, true))
                {
                    //Ignore any match found if it's also a match with the excluded text.
                    if (excludedText.Length > 0)
                    {
                        if (!CodeLineHelper.MatchesAt(line, 0, excludedText, false, true))
                        {
                            foundIndex = index;
                            return true;
                        }
                    }
                    else
                    {
                        foundIndex = index;
                        return true;
                    }
                }
            }
            else if (CodeLineHelper.
                     IndexOfWord(
                         line, searchText, 0, true) > -1)
            {
                foundIndex = index;
                return true;
            }

            // Matching runs before brace counting, so the line that closes the block can itself be
            // returned as a match.
            if (!ignoreBlockEnd)
            {
                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        foundIndex = -1;
                        return false; //There are no more code statements in the current inner code block.
                    }
                }
            }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// Same as the single-text FindInBlock but with no excludedText. On each line the texts are
    /// tried in list order and the first hit returns that line's index, so the order only matters
    /// for which text hits, not for which line is found.
    /// </summary>
    internal static bool
        FindInBlock(
            IReadOnlyList<string> lines,
            List<string> searchTexts,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            out int foundIndex,
            bool ignoreBlockEnd = false)
    {
        if (startIndex > lines.Count - 1)
        {
            foundIndex = -1;
            return false;
        }

        BraceDepthCounter
            counter;
        if (CodeLineHelper.MatchesBefore(
                    lines[startIndex], lines[startIndex].Length - 1, ';', true))
        {
            counter =
                new BraceDepthCounter(1);
        }
        else
        {
            counter =
                new BraceDepthCounter();
        }

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            string comment;

            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out comment);

            if (exactMatch)
            {
                for (int i = 0; i < searchTexts.Count; i++)
                {
                    if (line == searchTexts[i])
                    {
                        foundIndex = index;
                        return true;
                    }
                }
            }
            else if (startsWithMatch)
            {
                for (int i = 0; i < searchTexts.Count; i++)
                {
                    if (CodeLineHelper.MatchesAt(line, 0, searchTexts[i], false, true))
                    {
                        foundIndex = index;
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < searchTexts.Count; i++)
                {
                    if (CodeLineHelper.IndexOfWord(line, searchTexts[i], 0, true) > -1)
                    {
                        foundIndex = index;
                        return true;
                    }
                }
            }

            // With ignoreBlockEnd the scan can run past the current block up to the end of the
            // list.
            if (!ignoreBlockEnd && counter.ProcessLine(line, out var blockEnded))
                if (blockEnded)
                {
                    foundIndex = -1;
                    return false; //There are no more code statements in the current inner code block.
                }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// Adds the original, untrimmed text of every matching line in the block to foundLines, using
    /// the same three match modes as FindInBlock. Existing entries are kept and nothing is
    /// de-duplicated.
    /// </summary>
    internal static void
        CollectInBlock(
            IReadOnlyList<string> lines,
            string searchText,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            List<string> foundLines)
    {
        if (startIndex > lines.Count - 1)
        {
            return;
        }

        BraceDepthCounter
            counter;
        if (CodeLineHelper.MatchesBefore(
                    lines[startIndex], lines[startIndex].Length - 1, ';', true))
        {
            counter =
                new BraceDepthCounter(1);
        }
        else
        {
            counter =
                new BraceDepthCounter();
        }

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out _);

            // Here the block-end check runs before matching, so, unlike FindInBlock, the line that
            // closes the block is never collected.
            if (counter.ProcessLine(line, out var blockEnded))
                if (blockEnded)
                    return;

            if (exactMatch)
            {
                if (line == searchText)
                {
                    foundLines.Add(lines[index]);
                }
            }
            else if (startsWithMatch)
            {
                if (CodeLineHelper.MatchesAt(line, 0, searchText, false, true))
                {
                    foundLines.Add(lines[index]);
                }
            }
            else if (CodeLineHelper.
                     IndexOfWord(
                         line, searchText, 0, true) > -1)
            {
                foundLines.Add(lines[index]);
            }
        }
    }

    /// <summary>
    /// Like CollectInBlock but records line indices. The counter is always seeded with 1, whatever
    /// the start line ends with. A startIndex at or past the end simply leaves foundIndices
    /// unchanged.
    /// </summary>
    internal static void
        CollectIndicesInBlock(
            IReadOnlyList<string> lines,
            string searchText,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            List<int> foundIndices)
    {
        BraceDepthCounter
            counter =
                new BraceDepthCounter(1);

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out _);

            if (counter.ProcessLine(line, out var blockEnded))
                if (blockEnded)
                    return;

            if (exactMatch)
            {
                if (line == searchText)
                {
                    foundIndices.Add(index);
                }
            }
            else if (startsWithMatch)
            {
                if (CodeLineHelper.MatchesAt(line, 0, searchText, false, true))
                {
                    foundIndices.Add(index);
                }
            }
            else if (CodeLineHelper.
                     IndexOfWord(
                         line, searchText, 0, true) > -1)
            {
                foundIndices.Add(index);
            }
        }
    }

    /// <summary>
    /// FindInBlock variant that ignores spacing: whitespace is removed from each line before it is
    /// compared, so searchText should itself contain no whitespace. In exact and starts-with modes
    /// searchText must be non-empty, because its first character is read. For example, the line "}
    /// while (x);" matches searchText "}while(" in starts-with mode.
    /// </summary>
    internal static bool
        FindInBlockIgnoringWhitespace(
            IReadOnlyList<string> lines,
            string searchText,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            out int foundIndex,
            string excludedText = "", bool ignoreBlockEnd = false)
    {
        if (startIndex > lines.Count - 1)
        {
            foundIndex = -1;
            return false;
        }

        BraceDepthCounter
            counter;
        if (CodeLineHelper.MatchesBefore(
                    lines[startIndex], lines[startIndex].Length - 1, ';', true))
        {
            counter =
                new BraceDepthCounter(1);
        }
        else
        {
            counter =
                new BraceDepthCounter();
        }

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out _);

            // A trimmed line shorter than searchText cannot match even after its inner spaces are
            // removed, so the comparisons are skipped for it. It is still passed to the counter
            // below.
            if (line.Length >= searchText.Length)
            {
                if (exactMatch)
                {
                    // The line is trimmed, so its first character is never whitespace. Comparing
                    // it with searchText's first character rejects most lines before
                    // RemoveWhitespace builds a new string.
                    if (line[0] == searchText[0]
                        && TextHelper.RemoveWhitespace(line) == searchText)
                    {
                        foundIndex = index;
                        return true;
                    }
                }
                else if (startsWithMatch)
                {
                    if (line[0] == searchText[0]
                        && CodeLineHelper.MatchesAt(TextHelper.RemoveWhitespace(line), 0, searchText, false, true))
                    {
                        //Ignore any match found if it's also a match with the excluded text.
                        if (excludedText.Length > 0)
                        {
                            if (!CodeLineHelper.MatchesAt(TextHelper.RemoveWhitespace(line), 0, excludedText, false, true))
                            {
                                foundIndex = index;
                                return true;
                            }
                        }
                        else
                        {
                            foundIndex = index;
                            return true;
                        }
                    }
                }
                else if (CodeLineHelper.
                         IndexOfCompactWord(
                             TextHelper.RemoveWhitespace(line), searchText, 0, true) > -1)
                {
                    foundIndex = index;
                    return true;
                }
            }

            if (!ignoreBlockEnd)
            {
                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        foundIndex = -1;
                        return false; //There are no more code statements in the current inner code block.
                    }
                }
            }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// List form of the whitespace-insensitive search. Each text is tested in list order under the
    /// same length and first-character filters, and no excludedText is supported.
    /// </summary>
    internal static bool
        FindInBlockIgnoringWhitespace(
            IReadOnlyList<string> lines,
            List<string> searchTexts,
            int startIndex,
            bool exactMatch, bool startsWithMatch,
            out int foundIndex,
            bool ignoreBlockEnd = false)
    {
        if (startIndex > lines.Count - 1)
        {
            foundIndex = -1;
            return false;
        }

        BraceDepthCounter
            counter;
        if (CodeLineHelper.MatchesBefore(
                    lines[startIndex], lines[startIndex].Length - 1, ';', true))
        {
            counter =
                new BraceDepthCounter(1);
        }
        else
        {
            counter =
                new BraceDepthCounter();
        }

        for (int index = startIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();

            if (line.Length == 0 || TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
                continue;

            if (!startsWithMatch)
                CommentHelper.SplitTrailingComment(ref line, out _);

            for (int textIndex = 0; textIndex < searchTexts.Count; textIndex++)
            {
                if (line.Length >= searchTexts[textIndex].Length)
                {
                    if (exactMatch)
                    {
                        if (line[0] ==
                            searchTexts[textIndex][0] && TextHelper.RemoveWhitespace(line) == searchTexts[textIndex])
                        {
                            foundIndex = index;
                            return true;
                        }
                    }
                    else if (startsWithMatch)
                    {
                        if (line[0] ==
                            searchTexts[textIndex][0] && CodeLineHelper.MatchesAt(TextHelper.RemoveWhitespace(line), 0, searchTexts[textIndex], false, true))
                        {
                            foundIndex = index;
                            return true;
                        }
                    }
                    else if (CodeLineHelper.
                             IndexOfCompactWord(
                                 TextHelper.RemoveWhitespace(line), searchTexts[textIndex], 0, true) > -1)
                    {
                        foundIndex = index;
                        return true;
                    }
                }
            }

            if (!ignoreBlockEnd)
            {
                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        foundIndex = -1;
                        return false; //There are no more code statements in the current inner code block.
                    }
                }
            }
        }

        foundIndex = -1;
        return false;
    }

    /// <summary>
    /// Blanks the header (by ref) and then the whole block after it, replacing each line with
    /// "ignore".
    /// </summary>
    internal static void RemoveBlock(ref string headerLine,
        List<string> lines,
        int headerIndex)
    {
        headerLine = "ignore";

        RemoveBlockBody(lines, headerIndex);
    }

    /// <summary>
    /// Same walk as CommentOutBlockBody, but every passed line, including blank and marker lines,
    /// becomes "ignore" up to and including the closing line. A braceless single statement at depth
    /// 0 is blanked on its own and ends the scan.
    /// </summary>
    internal static void RemoveBlockBody(List<string> lines,
        int headerIndex)
    {
        //Go through all code within the following inner code block.

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex + 1; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        lines[index] = "ignore"; //This ends all inner code blocks.
                        return;
                    }
                }
                else if (counter.Depth == 0)
                {
                    lines[index] = "ignore"; //This ends all inner code blocks.
                    return;
                }
            }

            lines[index] = "ignore";
        } //end with the current code block
    }

    /// <summary>
    /// Moves the header at headerIndex and its block into extractedLines, keeping the original text
    /// with indentation and comments, and leaves "ignore" in their places. The braceless
    /// single-statement case is only checked after the header, because the header line itself is
    /// normally processed at depth 0.
    /// </summary>
    internal static void ExtractBlock(List<string> lines,
        int headerIndex,
        List<string> extractedLines)
    {
        //Go through all code within the following inner code block.

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        extractedLines.Add(lines[index]);
                        lines[index] = "ignore"; //This ends all inner code blocks.
                        return;
                    }
                }
                else if (index > headerIndex)
                    if (counter.Depth == 0)
                    {
                        extractedLines.Add(lines[index]);
                        lines[index] = "ignore";
                        return;
                    }
            }

            // The trimmed copy is compared, so lines already marked "ignore" are neither copied
            // nor re-marked. Empty and marker lines are copied.
            if (line != "ignore")
            {
                extractedLines.Add(lines[index]);
                lines[index] = "ignore";
            }
        } //end with the current code block
    }

    /// <summary>
    /// Same as the overload above, except that the header comes by ref: it is copied first and set
    /// to "ignore", and the scan starts at headerIndex + 1.
    /// </summary>
    internal static void ExtractBlock(ref string headerLine,
        List<string> lines,
        int headerIndex,
        List<string> extractedLines)
    {
        //Go through all code within the following inner code block.
        extractedLines.Add(headerLine);
        headerLine = "ignore";

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex + 1; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        extractedLines.Add(lines[index]);
                        lines[index] = "ignore"; //This ends all inner code blocks.
                        return;
                    }
                }
                else if (counter.Depth == 0)
                {
                    extractedLines.Add(lines[index]);
                    lines[index] = "ignore";
                    return;
                }
            }

            if (line != "ignore")
            {
                extractedLines.Add(lines[index]);
                lines[index] = "ignore";
            }
        } //end with the current code block
    }

    /// <summary>
    /// Convenience overload that throws away the block's end index.
    /// </summary>
    internal static void ExtractBlockBody(List<string> lines,
        int headerIndex,
        List<string> extractedLines)
    {
        ExtractBlockBody(lines, headerIndex, extractedLines, out _);
    }

    /// <summary>
    /// Moves only the body lines of the block after headerIndex into extractedLines, in order and
    /// with their original text. The block's opening brace (depth 1) and its closing brace are
    /// marked "ignore" without being extracted, and the header line is left untouched.
    /// blockEndIndex receives the closing brace's index, or stays -1 if the list ends first.
    /// </summary>
    internal static void ExtractBlockBody(List<string> lines,
        int headerIndex,
        List<string> extractedLines, out int blockEndIndex)
    {
        //Go through all code within the following inner code block.
        blockEndIndex = -1;

        BraceDepthCounter counter =
            new BraceDepthCounter();

        for (int index = headerIndex + 1; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            if (line.Length > 0 && !TextHelper.BeginsWith(line, CommentHelper.IgnoredLineMarkers))
            {
                CommentHelper.SplitTrailingComment(ref line, out var comment);

                if (counter.ProcessLine(line, out var blockEnded))
                {
                    if (blockEnded)
                    {
                        blockEndIndex = index;
                        lines[index] = "ignore"; //This ends all inner code blocks.

                        return;
                    }

                    // As in UnwrapBlock, a line ending in '{' that leaves depth 1 is the block's
                    // own opening brace and is dropped instead of extracted.
                    if (line == "{" || line.EndsWith('{'))
                    {
                        if (counter.Depth == 1)
                        {
                            lines[index] = "ignore";
                            continue; //within an inner code block - These points would be checked in nested level conversions
                        }
                    }
                }
            }

            if (line != "ignore")
            {
                extractedLines.Add(lines[index]);
                lines[index] = "ignore";
            }
        } //end with the current code block
    }

    /// <summary>
    /// Adds braces around the body of the control statement at statementIndex when that body has
    /// none, and applies the same to nested if, else and else-if sections and to statements that
    /// end in a lambda. The method scans following code lines, keeping a stack of nested headers
    /// that are still waiting for their bodies, until it finds a single statement or a braced
    /// block. Then it inserts "{" after the header and "}" after the body, both with the header's
    /// indentation. Insertions shift later lines, so callers holding indices past statementIndex
    /// must look them up again.
    /// </summary>
    internal static void AddMissingBraces(List<string> lines,
        int statementIndex)
    {
        // A header on the last line has no body to scan.
        if (statementIndex == lines.Count - 1)
            return;

        // Holds "if", "do", "try" or "other" for each nested header met before the body's end is
        // known, with the innermost on top.
        Stack<string> openStatements = new Stack<string>();
        // addBraces means the body was found to be braceless. bracedBlockFound means the header
        // already owns a braced block.
        bool addBraces = false;
        bool bracedBlockFound = false;
        int currentIndex = statementIndex;
        // For a do statement the closing brace is not inserted as its own line. Instead it is put
        // in front of the while line, giving the "} while (...);" form.
        bool isDoStatement =
            CodeLineHelper.MatchesAt(lines[statementIndex], 0, "do", true, true);
        //See if the next section is a braced code block or only one code statement.
        while ((currentIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true)) > -1)
        {
            // Cancellation returns at once and can leave the list partly edited.
            if (AppCore.IsCancelled)
                return;

            string line = lines[currentIndex].Trim();

            if (line.StartsWith('}'))
            {
                // A closing brace reached with no pending nested header ends the enclosing block.
                // The lines between the header and that brace are wrapped. For example, with the
                // header at 5 and '}' at 8, "}" is inserted at 8 first, then "{" at 6, so that the
                // earlier insert does not move the later position.
                if (openStatements.Count == 0)
                {
                    string indentation =
                        CodeLineHelper.GetIndentation(lines[statementIndex]);
                    lines.Insert(currentIndex, indentation + "}");
                    lines.Insert(statementIndex + 1, indentation + "{");
                    return;
                }
            }

            string openStatement;
            int whileIndex;
            string blockEndLine, blockEndComment;
            int nextIndex;
            if (line.StartsWith('{'))
            {
                // From here on currentIndex is the end of the braced block, and -1 stops the whole
                // method without edits.
                currentIndex = FindBlockEnd(lines, currentIndex);
                if (currentIndex == -1)
                {
                    return;
                }
                //At this point, the next section was of code was a block of code.
                if (openStatements.Count == 0)
                {
                    // The header already has braces. For a do statement whose closing line does
                    // not yet carry the while, the following "while (...);" line is joined onto it
                    // and then blanked. For example, "}" followed by "while (x);" becomes "} while
                    // (x);", with any comment from the brace line moved to the end.
                    bracedBlockFound = true;
                    //While - See if the end of the do-while loop, where there's a second part of the compound statement, "... while ();".
                    if (!isDoStatement ||
                        TextHelper.BeginsWith(TextHelper.RemoveWhitespace(lines[currentIndex]), "}while("))
                        break; //Do nothing - all levels should open and have a separate closing brace.
                               //At this point, the do statement had its own code block, and the while statement follows it immediately.  Combine them.
                    whileIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                    if (whileIndex <= -1 || !CodeLineHelper.MatchesAt(lines[whileIndex], 0, "while", true, true))
                        break;
                    blockEndLine = lines[currentIndex].TrimEnd();
                    CommentHelper.SplitTrailingComment(ref blockEndLine, out blockEndComment);
                    // The trailing comment is re-added after the joined while clause so that it
                    // stays at the end of the line.
                    lines[currentIndex] = blockEndLine + " " + lines[whileIndex].Trim() + (blockEndComment.Length > 0 ? " " + CommentHelper.CommentPrefix + blockEndComment : "");
                    lines[whileIndex] = "ignore";
                }
                else
                {
                    //Check for cases where it's inside the following cases, which are compound statements themselves: try-catch-finally, do-while, if-elseif-else
                    openStatement = (openStatements.Count > 0 ? openStatements.Peek() : "");
                    // A braced block seen while a nested header is pending belongs to that header.
                    // For a try, the scan continues past each following catch or finally clause,
                    // so that the whole try statement is treated as one body.
                    if (openStatement == "try")
                    {
                        //See if there is a catch or finally clause, which are part of this try's section.
                        nextIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                        if (nextIndex == -1)
                        {
                            addBraces = true;
                            break;
                        }

                        // Any other line after the try's block leaves the try on the stack, and
                        // the code after the loop resolves it.
                        if (!CodeLineHelper.MatchesAt(lines[nextIndex], 0, "catch", true, true) && !CodeLineHelper.MatchesAt(lines[nextIndex], 0, "finally", true, true))
                            break;
                        //Since there is a catch or finally clause, and there was a braced code section, skip to analyzing the next section, which is the catch.
                        currentIndex = nextIndex;
                        continue; //Continue skipping catch and finally sections until the full statement is determined to be braceless or has a brace as needed.
                    }

                    // A nested do keeps its own braces, and so does any other nested header whose
                    // block end is not of the "}while(" form. In both cases the scan stops here.
                    if (openStatement == "do")
                    {
                        //Do nothing - All levels in the compound statement should be braced
                        break;
                    }
                    else if (!TextHelper.BeginsWith(TextHelper.RemoveWhitespace(lines[currentIndex]), "}while(")) //Do nothing - All levels in the compound statement should be braced...
                        break; //...Except for the while part of a do-while statement, which is split from its closing brace.
                    // The variable named blockEndComment holds the closing line's indentation
                    // here, not a comment.
                    blockEndComment = CodeLineHelper.GetIndentation(lines[currentIndex]);
                    // Splits a "} while(...)" line in two: the remainder after the brace goes on a
                    // new line below, and the brace stays alone on the original line. The inserted
                    // brace for the outer header then lands after the while clause.
                    lines.Insert(currentIndex + 1, blockEndComment + lines[currentIndex].TrimStart().TrimStart(['}', ' ']));
                    lines[currentIndex] = blockEndComment + "}";
                }
                break;
            }

            string comment;
            CommentHelper.SplitTrailingComment(ref line, out comment);

            bool isLambda = false;
            // A line containing "=>" or "->" outside string literals is treated as a lambda.
            if (TextHelper.ContainsOutsideLiterals(line, "=>"))
            {
                isLambda = true;
            }
            else if (TextHelper.ContainsOutsideLiterals(line, "->"))
            {
                isLambda = true;
            }

            if (line.EndsWith(')'))
            {
                //See if the section ends with a functional parameter.
                int openParenIndex = BracketHelper.FindOpeningBracket(line, line.Length - 1);
                // A line ending in ')' is also treated as a lambda when MatchesBefore finds a
                // KeywordLists.ControlKeywords word before the last parenthesised group while the
                // line itself does not begin with such a keyword.
                if (openParenIndex > -1 && !CodeLineHelper.MatchesAt(line, 0, KeywordLists.ControlKeywords, false, true))
                    if (CodeLineHelper.MatchesBefore(line, openParenIndex - 1, KeywordLists.ControlKeywords, true, true))
                        isLambda = true;
            }

            // When a lambda's body block follows on later lines, braces must enclose everything up
            // to the first line whose code ends in ';' from that block's end onward. The method
            // then calls itself on the same header, which now finds a braced block. It returns in
            // every case, braced or not.
            if (isLambda && !line.EndsWith(';'))
            {
                //Check if the next section has a code block immediately after it.
                int lambdaBlockIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                if (lambdaBlockIndex > -1)
                {
                    int lambdaBlockEnd = FindBlockEnd(lines, lambdaBlockIndex);
                    if (lambdaBlockEnd > -1)
                    {
                        //Find the end of the statement, to find where to add the closing brace.
                        int statementEnd = -1;
                        for (int index = lambdaBlockEnd; index < lines.Count; index++)
                        {
                            string candidate = lines[index];
                            string candidateComment;
                            CommentHelper.SplitTrailingComment(ref candidate, out candidateComment);  //in case there's a comment at the end of a statement statement.
                            if (CodeLineHelper.MatchesBefore(candidate, candidate.Length - 1, ';', true))
                            {
                                statementEnd = index;
                                break;
                            }
                        }

                        if (statementEnd > -1)
                        {
                            string indentation = CodeLineHelper.GetIndentation(lines[statementIndex]);
                            // The closing brace is inserted first, for the same index-shifting
                            // reason as above.
                            lines.Insert(statementEnd + 1, indentation + "}");
                            lines.Insert(statementIndex + 1, indentation + "{");
                            //Go through the new code block again to see other statements are braceless.
                            AddMissingBraces(lines, statementIndex); //start at the if line.
                        }
                    }
                }

                return;
            }

            //A section ending with a semicolon is a single statement, which ends the scan.
            if (line.EndsWith(';'))
            {
                // A ';' line ends the scan. It marks the header's body as a single statement only
                // when no nested header is pending; otherwise the pending headers are resolved
                // below.
                if (openStatements.Count == 0)
                {
                    addBraces = true;
                }
                break;
            }
            else if (CodeLineHelper.MatchesAt(line, 0, "if", false, true))
            {
                // A nested if is pushed and braced first by a recursive call, so that its else
                // parts are already in place when the outer scan resumes.
                openStatements.Push("if");
                if (AppCore.IsCancelled)
                    return;

                // The recursion inserts lines after currentIndex, so the next NextCodeLine call
                // sees the already braced nested if.
                AddMissingBraces(lines, currentIndex);
            }
            else if (line == "do")
            {
                openStatements.Push("do");
            }
            else if (CodeLineHelper.MatchesAt(line, 0, "try", false, true))
            {
                openStatements.Push("try");
            }
            else
            {
                // Headers such as for or while are pushed as "other". Their body is the next
                // section scanned.
                openStatements.Push("other");
            }
        }

        // Runs only when the scan ended in a nested single statement. The code pops pending
        // headers innermost first and moves currentIndex past any tail that belongs to them, so
        // that the outer closing brace goes after the whole compound statement.
        if (!addBraces && !bracedBlockFound)
        {
            while (openStatements.Count > 0)
            {
                string statement = openStatements.Pop();
                if (statement == "do")
                {
                    // A pending do owns the following "while ...;" line, so currentIndex moves
                    // onto it when it is there.
                    int whileLineIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                    if (whileLineIndex == -1)
                    {
                        addBraces = true;
                        break;
                    }

                    string whileLine;
                    whileLine = lines[whileLineIndex].Trim();
                    string whileComment;
                    CommentHelper.SplitTrailingComment(ref whileLine, out whileComment);
                    if (CodeLineHelper.MatchesAt(whileLine, 0, "while", false, true) && whileLine.EndsWith(';'))
                        currentIndex = whileLineIndex; //With C/C++, both the do-while compound statements must be combined.
                }
                else if (statement == "if")
                {
                    int elseIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                    if (elseIndex == -1)
                    {
                        addBraces = true;
                        break;
                    }

                    // A pending if followed by else has its else section braced by a recursive
                    // call, and currentIndex moves to the end of that block. An "else if" pushes
                    // another if so that a further else is also taken in. For example, "if (a)
                    // x(); else y();" ends with currentIndex at the else block's closing brace.
                    if (CodeLineHelper.MatchesAt(lines[elseIndex], 0, "else", true, true))
                    {
                        if (AppCore.IsCancelled)
                            return;

                        //Analyze the else section. this is necessary for the else...if...else case.
                        AddMissingBraces(lines, elseIndex);
                        int elseBlockIndex = LineNavigator.NextCodeLine(lines, elseIndex + 1, true);
                        if (elseBlockIndex > -1 && CodeLineHelper.MatchesAt(lines[elseBlockIndex], 0, '{', true))
                        {
                            currentIndex = FindBlockEnd(lines, elseBlockIndex);
                            if (currentIndex == -1)
                                return;

                            //Add new if's.
                            if (CodeLineHelper.MatchesAt(lines[elseIndex], 0, "else if", true, true))
                                openStatements.Push("if");
                        }
                        else
                        {
                            // If the else body is still not braced after recursion, the method
                            // gives up without adding outer braces.
                            return; //failure to scan if there is a single code statement, not braced, for the else.
                        }
                    }
                }
            } //end while

            //Once every compound statement has been resolved, the code block can be braced.
            if (openStatements.Count == 0)
            {
                addBraces = true;
            }
        }

        // The closing brace goes after currentIndex before "{" is inserted at statementIndex + 1,
        // so that the first insertion does not move the second. For example, "if (a)" at 10 with
        // "x();" at 11 gives "{" at 11, "x();" at 12 and "}" at 13.
        if (addBraces)
        {
            string indentation = CodeLineHelper.GetIndentation(lines[statementIndex]);
            if (isDoStatement)
            {
                int whileLineIndex = LineNavigator.NextCodeLine(lines, currentIndex + 1, true);
                if (whileLineIndex > -1)
                {
                    string whileLine = lines[whileLineIndex];
                    string whileComment;
                    CommentHelper.SplitTrailingComment(ref whileLine, out whileComment);
                    //While
                    if (CodeLineHelper.MatchesAt(whileLine, 0, "while", true, true))
                        if (CodeLineHelper.MatchesBefore(whileLine, whileLine.Length - 1, ';', true))
                        {
                            // Only a while line whose code ends in ';' gets the "} " prefix; a do
                            // without such a line gets no closing brace here.
                            whileLine = CodeLineHelper.GetIndentation(whileLine) + "} " + whileLine.TrimStart(); //Close the do block in front of its while clause.
                            lines[whileLineIndex] = whileLine + (whileComment.Length > 0 ? " " + CommentHelper.CommentPrefix + whileComment : "");
                        }
                }
            }
            else
            {
                lines.Insert(currentIndex + 1, indentation + "}");
            }

            lines.Insert(statementIndex + 1, indentation + "{");
        }

        // After the header's own body is settled, the else chain of an if is walked. Each "else
        // if" is braced and becomes the new starting point, and a plain "else" is braced and ends
        // the chain. The loop stops as soon as a body is not braced.
        if (CodeLineHelper.MatchesAt(lines[statementIndex], 0, "if", true, true))
        {
            //Now, go through all sections with "else"
            bool repeat;
            do
            {
                repeat = false;
                int blockIndex = LineNavigator.NextCodeLine(lines, statementIndex + 1, true);
                if (blockIndex > -1 && CodeLineHelper.MatchesAt(lines[blockIndex], 0, '{', true))
                {
                    //else with code block
                    int blockEnd = FindBlockEnd(lines, blockIndex);
                    if (blockEnd > -1)
                    {
                        // This lookup passes false as NextCodeLine's last argument, unlike the
                        // other lookups here, which pass true.
                        int elseIndex = LineNavigator.NextCodeLine(lines, blockEnd + 1, false); //else
                        if (elseIndex > -1)
                        {
                            string elseLine = lines[elseIndex].TrimStart();
                            //See if it's an "else if".
                            if (CodeLineHelper.MatchesAt(elseLine, 0, "else if", false, true))
                            {
                                AddMissingBraces(lines, elseIndex);
                                // statementIndex now points at the else-if header, so the next
                                // round checks that header's block and what follows it.
                                statementIndex = elseIndex;
                                repeat = true;
                            }
                            else if (CodeLineHelper.MatchesAt(elseLine, 0, "else", false, true))
                            {
                                AddMissingBraces(lines, elseIndex);
                            }
                        }
                    }
                }

                // Checked once per round, so a cancelled run stops between else sections.
                if (AppCore.IsCancelled)
                    return;
            } while (repeat);
        }
    }

    /// <summary>
    /// Alias for the header-by-ref ExtractBlock.
    /// </summary>
    internal static void ExtractClass(ref string headerLine, List<string> lines, int headerIndex, List<string> extractedLines) => ExtractBlock(ref headerLine, lines, headerIndex, extractedLines);

    /// <summary>
    /// Alias for ExtractBlockBody without the end index.
    /// </summary>
    internal static void ExtractBody(List<string> lines, int headerIndex, List<string> extractedLines) => ExtractBlockBody(lines, headerIndex, extractedLines);
}
