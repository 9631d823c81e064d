using System;
using System.Collections.Generic;

/// <summary>
/// Statements the main pass marked for special handling in the final pass. The main pass keeps a
/// block comment by writing each of its lines behind PreserveMarker, so the comment passes through
/// as line comments; here the marker is taken off again.
/// </summary>
internal static class SpecialMiddlePassCaseHandling
{
    private const string PreserveMarker = "//Dorbevo multiline preserve";

    /// <summary>
    /// A statement that is a kept block-comment line is restored and complete. A kept comment that
    /// follows code on the statement is split off into convertedLine, written after the converted
    /// statement. A kept comment line that ends in a line splice ('\') is joined to the next
    /// statement, and the splice character is dropped.
    /// </summary>
    public static void HandleSpecialCase(ref string statement, out string convertedLine, out bool conversionIsComplete, out bool appendNextStatementToThisLine)
    {
        convertedLine = "";
        conversionIsComplete = false;
        appendNextStatementToThisLine = false;

        int markerIndex = statement.IndexOf(PreserveMarker, StringComparison.Ordinal);
        if (markerIndex == -1)
        {
            return;
        }
        string comment = statement.Substring(markerIndex + PreserveMarker.Length).Replace(PreserveMarker, "");
        if (statement.Substring(0, markerIndex).Trim().Length == 0)
        {
            comment = comment.TrimEnd();
            appendNextStatementToThisLine = comment.EndsWith('\\');
            if (appendNextStatementToThisLine)
            {
                comment = comment.Substring(0, comment.Length - 1);
            }
            statement = statement.Substring(0, markerIndex) + comment;
            conversionIsComplete = true;
        }
        else
        {
            convertedLine = comment.Trim();
            statement = statement.Substring(0, markerIndex).TrimEnd();
        }
    }

    /// <summary>
    /// A commented-out statement is a duplicate when the statement before it (skipping blank and
    /// "ignore" statements) is the same comment or the same code.
    /// </summary>
    public static bool IsDuplicateCommentedStatement(List<string> blockStatements, string statement, int index)
    {
        string comment = statement.Trim();
        string commentedCode = comment.Substring(CommentHelper.CommentHeaderStart.Length).Trim();
        for (int previous = index - 1; previous > -1; previous--)
        {
            string earlier = blockStatements[previous].Trim();
            if (earlier.Length == 0 || earlier == "ignore")
            {
                continue;
            }
            return earlier == comment || (commentedCode.Length > 0 && earlier == commentedCode);
        }
        return false;
    }
}
