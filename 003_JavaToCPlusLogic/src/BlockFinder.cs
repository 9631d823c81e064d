using System;
using System.Collections.Generic;
using JavaToCPlusLogic;

/// <summary>
/// Recognises if, else-if and while headers and finds where their blocks end. Block ends are
/// found with CodeBlockHelper.FindBlockEnd, so the blocks are expected to be braced already
/// (CodeBlockHelper.AddMissingBraces).
/// </summary>
internal static class BlockFinder
{
    /// <summary>
    /// The statement text without indentation, trailing comment, or a leading '}' that closed the
    /// previous block ("} while (x);", "} else if (y)").
    /// </summary>
    private static string StatementText(string line)
    {
        string text = line.Trim();
        string comment;
        CommentHelper.Remove(ref text, out comment);
        if (text.StartsWith('}'))
        {
            text = text.Substring(1).TrimStart();
        }
        return text;
    }

    private static bool StartsWithKeyword(string text, string keyword)
    {
        return text.StartsWith(keyword, StringComparison.Ordinal) && (text.Length == keyword.Length || !IdentifierHelper.IsIdentifierChar(text[keyword.Length]));
    }

    public static bool IsIfStatement(string line)
    {
        return StartsWithKeyword(StatementText(line), "if");
    }

    public static bool IsElseIfStatement(string line)
    {
        string text = StatementText(line);
        return StartsWithKeyword(text, "else") && StartsWithKeyword(text.Substring("else".Length).TrimStart(), "if");
    }

    /// <summary>
    /// True for a while header ("while (x)", isWhile) and for the closing part of a do-while
    /// ("} while (x);" or "while (x);", isDoWhile): there nothing but ';' follows the condition.
    /// </summary>
    public static bool IsWhileStatement(string line, out bool isWhile, out bool isDoWhile)
    {
        isWhile = false;
        isDoWhile = false;
        string text = StatementText(line);
        if (!StartsWithKeyword(text, "while"))
        {
            return false;
        }
        int openIndex = text.IndexOf('(');
        int closeIndex = openIndex > -1 ? BracketHelper.FindClosingBracket(text, openIndex) : -1;
        if (closeIndex > -1 && text.Substring(closeIndex + 1).Trim() == ";")
        {
            isDoWhile = true;
        }
        else
        {
            isWhile = true;
        }
        return true;
    }

    /// <summary>
    /// The end of the block that starts at index. For "do" the end is the line that closes the do
    /// block, which carries the "while (...);" part, and isDoWhile is set.
    /// </summary>
    public static int FindWhileBlockEnd(List<string> lines, int index, out bool isDoWhile)
    {
        isDoWhile = false;
        int blockEnd = CodeBlockHelper.FindBlockEnd(lines, index);
        if (blockEnd > -1)
        {
            bool isWhile;
            isDoWhile = StartsWithKeyword(StatementText(lines[index]), "do") || (IsWhileStatement(lines[blockEnd], out isWhile, out isDoWhile) && isDoWhile);
        }
        return blockEnd;
    }

    /// <summary>
    /// The end of the whole if statement at index: the block of the if and of every else-if and
    /// else branch that follows it.
    /// </summary>
    public static int FindIfBlockEnd(List<string> lines, int index)
    {
        int blockEnd = CodeBlockHelper.FindBlockEnd(lines, index);
        while (blockEnd > -1)
        {
            int next = ExpressionHelper.NextCodeLine(lines, blockEnd + 1, true);
            if (next == -1 || !StartsWithKeyword(StatementText(lines[next]), "else"))
            {
                break;
            }
            int branchEnd = CodeBlockHelper.FindBlockEnd(lines, next);
            if (branchEnd == -1)
            {
                break;
            }
            blockEnd = branchEnd;
        }
        return blockEnd;
    }

    public static int FindForBlockEnd(List<string> lines, int index) => CodeBlockHelper.FindBlockEnd(lines, index);
}
