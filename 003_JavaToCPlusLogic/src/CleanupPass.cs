/*
 * Rewrites Java source line by line into a normalized form before the main conversion runs, and
 * returns the joined result. CleanUpCode runs custom replacements and comment conversion over the
 * whole text, then walks a mutable list of lines. On each line it strips the comment, turns text
 * blocks into tokens, asks FindStatementBreak whether the statement must be joined with the next
 * line or split, and applies many textual rewrites such as spacing, keyword escaping, wrapper
 * types and java.lang qualifiers. Helpers consume later lines by overwriting them with the
 * sentinel "ignore", which the loop then drops. TextBlocks is static and outlives a call:
 * ExpandTextBlocks restores its tokens later, and only ResetTextBlocks, Initialize or Finish clear
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

/// <summary>
/// Holds static state shared by every call: the lookup tables are built once, and TextBlocks keeps
/// growing across CleanUpCode calls until it is reset.
/// </summary>
public static class CleanupPass
{
    /// <summary>
    /// Static field initializers run before the static constructor body, so EscapableKeywords
    /// already holds an empty set when the loop below fills it. BoxedTypeReplacements has no
    /// initializer and gets its only value here.
    /// </summary>
    static CleanupPass()
    {
        // EscapableKeywords holds each entry of Keywords.CppReservedWords that is not in Keywords.JavaReservedWords; the
        // set drops duplicates.
        foreach (string keyword in Keywords.CppReservedWords) { if (!Keywords.JavaReservedWords.Contains(keyword)) { EscapableKeywords.Add(keyword); } }

        // Each value is prefixed with "std::" by ConvertWrapperTypes, so an entry such as Integer
        // ends up written as std::optional<int>.
        BoxedTypeReplacements = new Dictionary<string, string>
        {
            //Boxed types:
            { "Character", "optional<wchar_t>" },
            { "Float", "optional<float>" },
            { "Boolean", "optional<bool>" },
            { "Double", "optional<double>" },
            { "Integer", "optional<int>" },
            { "Long", "optional<DorbevoCoreTempLong>" },
            { "Short", "optional<short>" },
            { "Byte", "optional<DorbevoCoreTempSignedChar>" },
        };
    }

    /// <summary>
    /// The Java text block delimiter, three double quotes; ConvertTextBlock looks for it at the end
    /// of a line to open a block and on a later line to close it.
    /// </summary>
    private const string TextBlockDelimiter = "\"\"\"";

    /// <summary>
    /// Maps a boxed Java type name to the optional form used when the wrapper-type option is on;
    /// the keys are matched as whole words by ConvertWrapperTypes.
    /// </summary>
    private static readonly Dictionary<string, string> BoxedTypeReplacements;

    /// <summary>
    /// Each entry is a reserved word of the C++ list that is not a Java reserved word;
    /// EscapeReservedKeywords prefixes every match with '@'.
    /// </summary>
    private static readonly HashSet<string> EscapableKeywords = new HashSet<string>();

    /// <summary>
    /// Used only when the target is C#. A call with one argument gets the mapped method name, for
    /// example Integer.parseInt(s) becomes int.Parse(s); a call with a second, radix argument is
    /// handled separately in ConvertWrapperTypes.
    /// </summary>
    private static readonly Dictionary<string, string> ParseMethodReplacements = new Dictionary<string, string>
    {
        { "Byte.parseByte", "sbyte.Parse" },
        { "Integer.parseInt", "int.Parse" },
        { "Long.parseLong", "long.Parse" },
        { "Short.parseShort", "short.Parse" },
    };

    /// <summary>
    /// Maps each text block token to the output lines that replace it. The token suffix is the
    /// dictionary count at creation time, so the first block after a reset gets suffix 0, and a
    /// clear restarts the numbering.
    /// </summary>
    private static readonly Dictionary<string, List<string>> TextBlocks = new Dictionary<string, List<string>>();

    /// <summary>
    /// The access modifiers that ReorderModifiers moves in front of the keywords in
    /// ModifierPrecedingKeywords.
    /// </summary>
    private static readonly List<string> MovableModifiers = new List<string> { Keywords.Private, Keywords.Protected, Keywords.Public };

    /// <summary>
    /// Keywords that must follow an access modifier after reordering, so "static public" becomes
    /// "public static".
    /// </summary>
    private static readonly List<string> ModifierPrecedingKeywords = new List<string> { Keywords.Static, Keywords.Final, Keywords.Abstract };

    /// <summary>
    /// Characters the final scan in FindStatementBreak stops at: quotes skip over a literal,
    /// brackets skip to their match, and ';' and '}' mark possible split points.
    /// </summary>
    private static readonly char[] StatementStopChars = new char[] { '"', '\'', ';', '}', '{', '[', '(' };

    /// <summary>
    /// Empties the token table. Because tokens are numbered by TextBlocks.Count, this also makes
    /// the next token start at suffix 0 again.
    /// </summary>
    internal static void ResetTextBlocks()
    {
        TextBlocks.Clear();
    }

    /// <summary>
    /// Every Insert uses the same index, so each new import pushes the previous ones down. The
    /// final order is the reverse of the calls: java.util.stream.* ends up first and java.io.*
    /// last, all starting at index.
    /// </summary>
    private static void InsertImplicitImports(List<string> lines, int index)
    {
        lines.Insert(index, "import java.io.*;");
        lines.Insert(index, "import java.math.*;");
        lines.Insert(index, "import java.net.*;");
        lines.Insert(index, "import java.nio.file.*;");
        lines.Insert(index, "import java.util.*;");
        lines.Insert(index, "import java.util.concurrent.*;");
        lines.Insert(index, "import java.util.function.*;");
        lines.Insert(index, "import java.util.prefs.*;");
        lines.Insert(index, "import java.util.regex.*;");
        lines.Insert(index, "import java.util.stream.*;");
    }

    /// <summary>
    /// Runs the cleanup pass over one source text and returns the rewritten code. It returns an
    /// empty string when AppCore.CancellationRequested is set. convertedLineCount is the number of lines minus blank
    /// ones.
    /// </summary>
    public static string CleanUpCode(string code, out int convertedLineCount, bool applyLineShortcuts, bool unusedOption, string sourceName, bool skipKeywordEscaping = false)
    {
        // Start tick, used only for the timing log at the end when detailed logging is on.
        int executionTime = Environment.TickCount;

        convertedLineCount = 0;

        // Multi-line replacements run on the whole text before it is split, so a pattern can span
        // line breaks.
        CustomReplacements.ApplyPreConversionMultiLine(ref code);

        List<string> lines = StringHelper.SplitLines(code);

        // Per-line replacements run only when any string replacements are configured. Empty lines
        // are skipped, and a line is written back only when the helper reports a change.
        if (DorbevoOptions.StringReplacements.Count > 0)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Length > 0)
                {
                    string withReplacedTokens = lines[i];
                    if (CustomReplacements.ApplyPreConversionToLine(ref withReplacedTokens))
                    {
                        lines[i] = withReplacedTokens;
                    }
                }
            }
        }

        // Comment conversion runs over the whole list once, before the per-line loop, so every
        // later step sees converted comment markers.
        OtherReplacements.ConvertComments(lines);

        // The input length is only a capacity hint; the output can be shorter or longer.
        StringBuilder convertedCode = new StringBuilder(code.Length);

        // blankLineOrPragma counts blank or NUL-only lines and linesConvertedToBlank counts header
        // comment lines; both are subtracted from lines.Count to give convertedLineCount.
        int blankLineOrPragma = 0;
        int linesConvertedToBlank = 0;

        // headerImportsAdded is set when any type, record or annotation header is seen;
        // headerHandled is set when a bare "void main()" line is seen. Together they decide
        // whether the output is wrapped in an implicit class after the loop.
        bool headerImportsAdded = false;
        bool headerHandled = false;
        // Holds the leading whitespace of each opening brace. FindStatementBreak pushes and pops
        // it, and StatementHelpers.SplitLineAfter receives it, so it tracks brace depth across
        // lines.
        Stack<string> bracketsStack = new Stack<string>();
        // When FindStatementBreak reports that a statement goes on, the current line is parked in
        // nextLineToCombine and not written. The next non-blank line is then prefixed with it and
        // a space.
        bool combineNextLine = false;
        string nextLineToCombine = "";

        // Set while inside the body of an enum header that opens a block. It is passed to
        // FindStatementBreak as inEmbeddedBlock, which switches on the constant-list handling
        // there.
        bool perserveEmbeddedConditional = false;

        // Count of following lines that StatementHelpers.SplitLineAfter asks to skip; each such
        // line passes by the text block, combining and modifier steps but still gets the later
        // rewrites.
        int ignoreLines = 0;

        // True when the header comment marker differs from the multi-line comment start; header
        // comment lines then have their marker swapped for the multi-line one.
        bool perseverePreBlankLines = CommentHelper.CommentHeaderStart != CommentHelper.MultiLineCommentStart;
        bool showPerformanceResults = Logger.DetailedLoggingProcessOutputMode;

        // The loop starts at -1 and increments i inside the try, so every `continue` and every
        // exception still moves to the next line. lines.Count is re-read on each pass because
        // helpers insert or append lines while the loop runs.
        for (int i = -1; i < lines.Count - 1;)
        {
            // On cancellation the whole call returns an empty string, and convertedLineCount keeps
            // the 0 set above.
            if (AppCore.CancellationRequested) { return ""; }

            // Starts a fresh note scope for this line; CollectStatementResults later writes the
            // collected notes into the output ahead of the line.
            ConversionNotes.BeginStatement();

            string comment = "";
            try
            {
                // The increment sits inside the try because the catch block does not advance i; a
                // line that throws is therefore written once as an error and never retried.
                i++;

                int startIndex = i;

                string line = lines[i].TrimEnd('\u200B'); //A custom replaced token uses it.


                // Sentinel lines written by ConvertTextBlock, ConvertArrowSwitch and
                // FindStatementBreak are dropped entirely: nothing is appended and no counter
                // changes, though they still count in lines.Count for convertedLineCount.
                if (line == "ignore")
                {
                    continue;
                }

                // A doubled semicolon loses its last character unless that character sits inside a
                // string literal. For example "x++;;" becomes "x++;", while a line ending inside a
                // literal such as "s = \";;" keeps both.
                if (StringExtensions.EndsWithOrdinal(line, ";;") && !StringHelper.IsInStringLiteral(line, line.Length - 1))
                {
                    line = line.Substring(0, line.Length - 1);
                }

                if (showPerformanceResults)
                {
                    Logger.LogStatement(line, "CleanupPass", sourceName, false);
                }

                Keywords.NormalizeIndentation(ref line);

                bool isIgnoreLine;
                // Consumes one of the lines that a split asked to skip; isIgnoreLine then bypasses
                // the early rewriting steps below for this line only.
                if (ignoreLines > 0)
                {
                    ignoreLines--;
                    isIgnoreLine = true;
                }
                else
                {
                    isIgnoreLine = false;
                }

                // On lines starting with CommentHelper.CommentHeaderStart only the leading tabs become indentation, so
                // tabs inside that text survive. Elsewhere every tab matched by the helper is
                // replaced.
                if (StringHelper.StartsWithAt(line, 0, CommentHelper.CommentHeaderStart, true, true))
                {
                    if (StringExtensions.IndexOfOrdinal(line, "\t") > -1)
                    {
                        int indexOfTrimStart = (line.Length - line.TrimStart().Length);
                        line = line.Substring(0, indexOfTrimStart).Replace("\t", Indentation.IndentString) + line.Substring(indexOfTrimStart);
                    }
                }
                else
                {
                    line = StringHelper.ReplaceWord(line, "\t", Indentation.IndentString, true, true);
                }

                // Header comment lines are never converted. While a line is parked for combining
                // they are dropped, so they do not land between the parked text and its
                // continuation. Otherwise they are counted in linesConvertedToBlank and written as
                // they are.
                if (StringHelper.StartsWithAt(line, 0, CommentHelper.CommentHeaderStart, true, true))
                {
                    if (perseverePreBlankLines)
                    {
                        line = StringHelper.ReplaceWord(line, CommentHelper.CommentHeaderStart, CommentHelper.MultiLineCommentStart, false, true);
                    }

                    if (combineNextLine)
                    {
                        continue;
                    }
                    else
                    {
                        linesConvertedToBlank++;
                    }
                }
                else
                {
                    // The trailing comment is taken off here and written back after the converted
                    // line, so none of the rewrites below touch comment text.
                    CommentHelper.Remove(ref line, out comment);

                    // ConversionSettings.CurrentSourceLine holds the text the catch block writes out when conversion of this
                    // line fails, so each later update to it sets what that fallback emits.
                    ConversionSettings.CurrentSourceLine = line;
                    ConversionSettings.CurrentStatement = line;

                    // Set when CommentOutDotLine handled the line; the line then skips the break
                    // search and every rewrite and is written as it stands.
                    bool lineAlreadyConverted = false;

                    if (!isIgnoreLine)
                    {
                        // Runs first so that a text block's content lines are consumed and
                        // replaced by "ignore" before any other step can read them as code.
                        ConvertTextBlock(ref line, lines, i);

                        // Octal literal conversion is skipped when the target is C++.
                        if (!LanguageSettings.TargetIsCPlusPlus)
                        {
                            LiteralHelper.ConvertOctalLiterals(ref line);
                        }

                        // While a line is parked, blank lines are skipped without being written or
                        // counted. The first non-blank line is appended to the parked text with
                        // one space, for example "int x =" plus "5;" gives "int x = 5;".
                        if (combineNextLine)
                        {
                            if (string.IsNullOrWhiteSpace(line))
                            {
                                continue;
                            }
                            else
                            {
                                line = nextLineToCombine + " " + line.Trim();
                                combineNextLine = false;
                                nextLineToCombine = "";
                            }
                        }

                        // A line holding only "{;" keeps its indentation and loses the semicolon.
                        if (line.Trim() == "{;")
                        {
                            line = StringHelper.GetLeadingWhitespace(line) + "{";
                        }

                        line = StringHelper.ReplaceText(line, "} ;", "};", true, true);
                        // Modifier order is fixed before the spacing and dot normalization, so the
                        // word-pair matching in ReorderModifiers sees the raw line.
                        ReorderModifiers(ref line);
                        StringHelper.NormalizeSpaces(ref line);
                        ExpressionHelper.RemoveSpacesAroundDots(ref line);

                        // CommentOutDotLine runs only when applyLineShortcuts is set; when it does
                        // not handle the line, the fallback text is refreshed to the normalized
                        // line.
                        if (applyLineShortcuts && ExpressionHelper.CommentOutDotLine(ref line))
                        {
                            lineAlreadyConverted = true;
                        }
                        else
                        {
                            ConversionSettings.CurrentSourceLine = line;
                        }
                    }

                    if (!lineAlreadyConverted)
                    {
                        // Blank lines and lines made only of spaces and NUL characters are
                        // counted, and the NUL-only ones are emptied, so neither reaches the
                        // statement-break logic.
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            blankLineOrPragma++;
                        }
                        else if (line.Trim().Trim('\0').Length == 0)
                        {
                            line = string.Empty;
                            blankLineOrPragma++;
                        }
                        else
                        {
                            string nextLine = "";
                            // nextLine is the next non-comment line, trimmed and stripped of its
                            // comment. It stays empty when none exists, and FindStatementBreak
                            // uses it as lookahead.
                            int nextLineIndex = ExpressionHelper.NextNonCommentLine(lines, i + 1);
                            if (nextLineIndex > -1)
                            {
                                nextLine = lines[nextLineIndex].Trim();
                                string nextLineComment;
                                CommentHelper.Remove(ref nextLine, out nextLineComment);
                            }

                            bool combineThisLineWithNextLine;
                            int indexOfStatementSemicolonToRemove;
                            int idxOfEndRound;
                            // FindStatementBreak decides either that the statement goes on
                            // (combineThisLineWithNextLine) or gives a split position
                            // (indexOfStatementSemicolonToRemove). It may also rewrite line,
                            // overwrite later entries of lines and update bracketsStack.
                            FindStatementBreak(ref line, nextLine, lines, i, ref nextLineIndex, bracketsStack, perserveEmbeddedConditional, out combineThisLineWithNextLine, out indexOfStatementSemicolonToRemove, out idxOfEndRound);

                            // A statement that still wants to continue on the last line cannot be
                            // joined. Unless the line is only ",", an invalid-syntax note is added
                            // and the line is replaced by an empty comment.
                            if (combineThisLineWithNextLine && i == lines.Count - 1)
                            {
                                if (line.Trim() != ",")
                                {
                                    ConversionNotes.Add(ConversionIssue.InvalidSyntax);
                                    line = CommentHelper.ReplaceWithEmptyMultiLineComment(line);
                                    combineThisLineWithNextLine = false;
                                }

                            }
                            // A split position takes priority over combining.
                            // StatementHelpers.SplitLineAfter receives the position with
                            // ignoreLines and comment by reference, so it can change how many
                            // following lines are skipped and which comment is written.
                            if (indexOfStatementSemicolonToRemove > -1)
                            {
                                StatementHelpers.SplitLineAfter(ref line, indexOfStatementSemicolonToRemove, lines, i, ref ignoreLines, ref comment, bracketsStack);
                            }
                            else if (lines.Count > (i + 1) && nextLine.Length > 0)
                            {
                                if (combineThisLineWithNextLine)
                                {
                                    // The line is parked and not written now. Its comment is
                                    // cleared, so it is not written, and the notes collected so
                                    // far are flushed before `continue` skips the output step.
                                    combineNextLine = true;
                                    nextLineToCombine = line;

                                    if (comment.Length > 0)
                                    {
                                        comment = "";
                                    }

                                    ConversionNotes.CollectStatementResults(convertedCode);

                                    continue;
                                }
                                else
                                {
                                    combineNextLine = false;
                                    nextLineToCombine = "";
                                }
                            }

                            ExpressionHelper.RemoveSpaceBeforeCallParentheses(ref line);
                            ExpressionHelper.RemoveParenthesesAroundStringLiterals(ref line);

                            // While inside an enum body, the mode ends on a lone "}" or on a line
                            // ending in ';' that is neither a method nor a variable declaration.
                            // The ';' must also be outside curly braces, so a semicolon inside a
                            // constant's body does not end it.
                            if (perserveEmbeddedConditional)
                            {
                                if (line.Trim() == "}")
                                {
                                    perserveEmbeddedConditional = false;
                                }
                                else if (line.TrimEnd().EndsWith(';') && !MethodHelper.IsMethodDeclaration(line) && !ExpressionHelper.IsJavaVariableDeclaration(line))
                                {
                                    int indexOfLineEnd = line.AsSpan().TrimEnd().Length - 1;
                                    if (!BracketHelper.IsInsideBrackets(line, indexOfLineEnd, BracketType.Curly))
                                    {
                                        perserveEmbeddedConditional = false;
                                    }
                                }
                            }
                            else if (MethodHelper.IsEnumHeader(line))
                            {
                                if (CodeBlockHelper.HasBlock(line, lines, i))
                                {
                                    perserveEmbeddedConditional = true;
                                }
                            }

                            ConversionSettings.CurrentSourceLine = line;

                            // A lone brace skips every rewrite below and is written as it is.
                            if ((line.Trim() == "{") || (line.Trim() == "}"))
                            {
                                //Unconvertible
                            }
                            else
                            {
                                line = StringHelper.ReplaceWord(line, ".super.", ".this.", true, true);

                                // Moves explicit type arguments after the method name, for example
                                // "Collections.<String>emptyList()" becomes
                                // "Collections.emptyList<String>()".
                                MoveExplicitGenericArguments(ref line);

                                #region Set Math Right Shift Assign Method

                                // An unsigned right-shift assignment is spelled out, for example
                                // "x >>>= 3;" becomes "x = x >>> 3;". The left operand "x" is
                                // found back from the operator and the right operand "3" forward
                                // from it, and the span from the last "x" before the operator to
                                // the end of "3" is replaced.
                                int rightShiftAssignIndex = StringHelper.IndexOfCode(line, ">>>=", 0, true);
                                if (rightShiftAssignIndex > -1)
                                {
                                    string numberVariable = ExpressionHelper.GetLeftOperand(line, rightShiftAssignIndex, OperatorPrecedence.None).Trim();
                                    string translationSection = ExpressionHelper.GetRightOperand(line, rightShiftAssignIndex + (">>>=".Length - 1), OperatorPrecedence.None).Trim();
                                    int startReplaceIndex = StringExtensions.LastIndexOfOrdinal(line, numberVariable, rightShiftAssignIndex);
                                    int endReplaceIndex = StringExtensions.IndexOfOrdinal(line, translationSection, rightShiftAssignIndex) + translationSection.Length;
                                    line = StringExtensions.ReplaceAt(line, startReplaceIndex, endReplaceIndex - startReplaceIndex, numberVariable + " = " + numberVariable + " >>> " + translationSection);
                                }
                                #endregion

                                StatementHelpers.MoveArrayBracketsToType(ref line, lines, ref startIndex);

                                // The '=' test is only a quick filter. Each group normalizes the
                                // variants with no space, a doubled space or a space on one side
                                // to a single spaced form, for example "a==null" and "a ==null"
                                // both become "a == null".
                                if (line.IndexOf('=') > -1)
                                {
                                    #region null comparisons
                                    line = StringHelper.ReplaceWord(line, "==true", " == true", true, true);
                                    line = StringHelper.ReplaceWord(line, "  == true", " == true", true, true);
                                    line = StringHelper.ReplaceWord(line, " ==true", " == true", true, true);
                                    line = StringHelper.ReplaceWord(line, "!=true", " != true", true, true);
                                    line = StringHelper.ReplaceWord(line, "  != true", " != true", true, true);
                                    line = StringHelper.ReplaceWord(line, " !=true", " != true", true, true);
                                    line = StringHelper.ReplaceWord(line, "==false", " == false", true, true);
                                    line = StringHelper.ReplaceWord(line, "  == false", " == false", true, true);
                                    line = StringHelper.ReplaceWord(line, " ==false", " == false", true, true);
                                    line = StringHelper.ReplaceWord(line, "!=false", " != false", true, true);
                                    line = StringHelper.ReplaceWord(line, "  != false", " != false", true, true);
                                    line = StringHelper.ReplaceWord(line, " !=false", " != false", true, true);

                                    line = StringHelper.ReplaceWord(line, "==null", " == null", true, true);
                                    line = StringHelper.ReplaceWord(line, "  == null", " == null", true, true);
                                    line = StringHelper.ReplaceWord(line, " ==null", " == null", true, true);
                                    line = StringHelper.ReplaceWord(line, "!=null", " != null", true, true);
                                    line = StringHelper.ReplaceWord(line, "  != null", " != null", true, true);
                                    line = StringHelper.ReplaceWord(line, " !=null", " != null", true, true);

                                    line = StringHelper.ReplaceWord(line, "size()==0", "size() == 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size() ==0", "size() == 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size()== 0", "size() == 0", true, true);

                                    line = StringHelper.ReplaceWord(line, "size()!=0", "size() != 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size() !=0", "size() != 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size()!= 0", "size() != 0", true, true);

                                    line = StringHelper.ReplaceWord(line, "length==0", "length == 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length ==0", "length == 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length== 0", "length == 0", true, true);

                                    line = StringHelper.ReplaceWord(line, "length!=0", "length != 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length !=0", "length != 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length!= 0", "length != 0", true, true);
                                    #endregion
                                }

                                // Same normalization for comparisons against zero with '>', for
                                // example "list.size()>0" becomes "list.size() > 0".
                                if (line.IndexOf('>') > -1)
                                {
                                    line = StringHelper.ReplaceWord(line, "size()>0", "size() > 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size() >0", "size() > 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "size()> 0", "size() > 0", true, true);

                                    line = StringHelper.ReplaceWord(line, "length>0", "length > 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length >0", "length > 0", true, true);
                                    line = StringHelper.ReplaceWord(line, "length> 0", "length > 0", true, true);
                                }

                                // Only a ".size()" minus 1 is spaced, for example "list.size()-1"
                                // becomes "list.size() - 1".
                                if (line.IndexOf('-') > -1)
                                {
                                    line = StringHelper.ReplaceWord(line, ".size()-1", ".size() - 1", true, true);
                                    line = StringHelper.ReplaceWord(line, ".size()- 1", ".size() - 1", true, true);
                                    line = StringHelper.ReplaceWord(line, ".size() -1", ".size() - 1", true, true);
                                }

                                // Existing '@' characters are doubled before keyword escaping
                                // runs, so the '@' prefixes that EscapeReservedKeywords adds are
                                // single while any '@' already in the line is doubled.
                                line = StringHelper.ReplaceText(line, "@", "@@", true, true);

                                // Callers can turn off keyword escaping; the '@' doubling above
                                // still runs either way.
                                if (!skipKeywordEscaping)
                                {
                                    EscapeReservedKeywords(ref line);
                                }

                                IdentifierSpelling.ReplaceDollarSigns(ref line);

                                // The '.' check is replaced here by a substring check; both the
                                // qualified and the unqualified spellings of Enumeration, with or
                                // without a space before '<', map to the fully qualified
                                // java.util.Iterator<.
                                if (StringExtensions.IndexOfOrdinal(line, "Enumeration") > -1)
                                {
                                    line = StringHelper.ReplaceWord(line, "java.util.Enumeration<", "java.util.Iterator<", true, true);
                                    line = StringHelper.ReplaceWord(line, "java.util.Enumeration <", "java.util.Iterator<", true, true);
                                    line = StringHelper.ReplaceWord(line, "Enumeration<", "java.util.Iterator<", true, true);
                                    line = StringHelper.ReplaceWord(line, "Enumeration <", "java.util.Iterator<", true, true);
                                }

                                JavaConversion.SpaceAroundAmpersands(ref line);
                                JavaConversion.SpaceAroundAsterisks(ref line);

                                OtherReplacements.ReplaceThisKeywords(ref line);
                                OtherReplacements.ReplaceSuperKeywords(ref line);
                                StringHelper.NormalizeSpaces(ref line);

                                // A rewrite helper can turn the line into the sentinel "ignore";
                                // such a line is dropped like the sentinel lines at the top of the
                                // loop.
                                if (line == "ignore")
                                {
                                    continue;
                                }

                                // Removes the wildcard type argument from an unqualified or
                                // java.lang-qualified Class, for example "Class<?> c" becomes
                                // "Class c" and "Class<? extends Foo> c" becomes "Class c". Any
                                // other argument, such as Class<T> or "? super", is left alone
                                // because endIndexOfGeneric stays -1 or the '?' test fails.
                                int classIndex = -1;
                                while ((classIndex = StringHelper.IndexOfCode(line, "Class", classIndex + 1, true)) > -1)
                                {
                                    if (AppCore.CancellationRequested) { return ""; }

                                    if (!IdentifierHelper.IsPrecededByScopeResolution(line, classIndex) || ReferenceFinder.GetReferenceQualifier(line, classIndex) == "java.lang")
                                    {
                                        int startResult = classIndex + "Class".Length;
                                        if (StringHelper.NextNonSpaceChar(line, startResult) == '<')
                                        {
                                            int startIndexOfGeneric = line.IndexOf('<', startResult);
                                            if (StringHelper.NextNonSpaceChar(line, startIndexOfGeneric + 1) == '?')
                                            {
                                                int idxOfQuestionMark = line.IndexOf('?', startIndexOfGeneric + 1);
                                                int endIndexOfGeneric;
                                                if (StringHelper.NextNonSpaceChar(line, idxOfQuestionMark + 1) == '>')
                                                {
                                                    endIndexOfGeneric = line.IndexOf('>', idxOfQuestionMark + 1);
                                                }
                                                else if (StringHelper.StartsWithAt(line, idxOfQuestionMark + 1, Keywords.Extends, true, true))
                                                {
                                                    endIndexOfGeneric = BracketHelper.FindClosingAngleBracket(line, startIndexOfGeneric);
                                                }
                                                else
                                                {
                                                    endIndexOfGeneric = -1;
                                                }

                                                if (endIndexOfGeneric > -1)
                                                {
                                                    line = line.Remove(startIndexOfGeneric, 1 + endIndexOfGeneric - startIndexOfGeneric);
                                                    StringHelper.NormalizeSpaces(ref line);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Numeric limits are rewritten before the wrapper types, so the
                                // boxed type names they start with are still intact when matched.
                                HardCodedSolutions.ConvertNumericLimits(ref line);

                                ConvertWrapperTypes(ref line);

                                // Imports from java.lang that need no counterpart are dropped with
                                // `continue`, so they are neither written nor counted as blank.
                                // Qualified uses are shortened, StrictMath also maps to Math, and
                                // java.lang.Class is shortened only for a C# target.
                                if (line.IndexOf('.') > -1)
                                {
                                    if (StringExtensions.IndexOfOrdinal(line, "java.lang.") > -1)
                                    {
                                        if (StringExtensions.StartsWithOrdinal(line.TrimStart(), "import java.lang.*"))
                                        {
                                            continue;
                                        }
                                        else if (line.Trim() == "import java.lang.Math;")
                                        {
                                            continue;
                                        }
                                        line = StringHelper.ReplaceWord(line, "java.lang.Math", "Math", true, true);

                                        if (line.Trim() == "import java.lang.StrictMath;")
                                        {
                                            continue;
                                        }
                                        line = StringHelper.ReplaceWord(line, "java.lang.StrictMath", "Math", true, true);
                                        line = StringHelper.ReplaceWord(line, "StrictMath.", "Math.", true, true);

                                        if (line.Trim() == "import java.lang.System;")
                                        {
                                            continue;
                                        }
                                        line = StringHelper.ReplaceWord(line, "java.lang.System", "System", true, true);

                                        if (line.Trim() == "import java.lang.Thread;")
                                        {
                                            continue;
                                        }
                                        line = StringHelper.ReplaceWord(line, "java.lang.Thread", "Thread", true, true);

                                        if (line.Trim() == "import java.lang.Class;")
                                        {
                                            continue;
                                        }

                                        if (LanguageSettings.TargetIsCSharp)
                                        {
                                            line = StringHelper.ReplaceWord(line, "java.lang.Class", "Class", true, true);
                                        }
                                    }
                                    else if (line.Trim() == "import module java.@base;")
                                    {
                                        InsertImplicitImports(lines, i + 1);
                                        continue;
                                    }
                                }
                                // A space before the final semicolon is removed, for example "x =
                                // 1 ;" becomes "x = 1;". A line holding only ";" is left as it is.
                                if (StringExtensions.EndsWithOrdinal(line, " ;") && line.Trim() != ";")
                                {
                                    line = line.Substring(0, line.Length - 2) + ";";
                                }

                                // True when the line opens a block, either ending in '{' or with a
                                // block found on the following lines; only such lines are checked
                                // for class, interface or enum headers.
                                bool isNonBlockLine = (line.EndsWith('{') || CodeBlockHelper.HasBlock(line, lines, i));

                                if (MethodHelper.IsRecordOrAnnotationHeader(line, isNonBlockLine))
                                {
                                    headerImportsAdded = true;
                                }
                                else if (isNonBlockLine)
                                {
                                    if (MethodHelper.IsClassHeader(line))
                                    {
                                        headerImportsAdded = true;
                                    }
                                    else if (MethodHelper.IsInterfaceHeader(line))
                                    {
                                        headerImportsAdded = true;
                                    }
                                    else if (MethodHelper.IsEnumHeader(line))
                                    {
                                        headerImportsAdded = true;
                                    }
                                    else if (line.Trim() == "void main()")
                                    {
                                        // Only an exact, unindented "void main()" counts. It marks
                                        // source without a class, which the code after the loop
                                        // wraps in an implicit class.
                                        headerHandled = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Notes for this line are written before the line itself.
                ConversionNotes.CollectStatementResults(convertedCode);

                // Lines are joined with CRLF, and the first written line gets no leading break.
                if (convertedCode.Length == 0)
                {
                    convertedCode.Append(line);
                }
                else
                {
                    convertedCode.Append("\r\n" + line);
                }

                // The comment taken off at the start is written back after the converted line,
                // behind the multi-line comment start marker.
                if (comment.Length > 0)
                {
                    convertedCode.Append(" " + CommentHelper.MultiLineCommentStart + comment);
                    comment = "";
                }
            }
            catch
            {
                // A line that throws is written as the error marker plus the text last stored in
                // ConversionSettings.CurrentSourceLine, so no source line disappears from the output.
                ConversionNotes.Write(convertedCode, ConversionIssue.LineCouldNotBeConverted);

                convertedCode.Append("\r\n" + ConversionSettings.CurrentSourceLine);
            }

        }

        // For example, 10 lines of which 2 are blank and 1 is a header comment give 10 - (2 + 1) =
        // 7. Sentinel and dropped import lines are not subtracted.
        convertedLineCount = lines.Count - (blankLineOrPragma + linesConvertedToBlank);

        // The wrap only happens when a bare main was seen and no type, record or annotation header
        // was, so a file that already declares a class is never wrapped.
        if (headerHandled)
        {
            if (!headerImportsAdded)
            {
                try
                {
                    // The wrapper starts with the class line; import lines are later inserted at
                    // position 0, which places them above it.
                    StringBuilder convertedHeaderCode = new StringBuilder();

                    convertedHeaderCode.Append("\r\n" + "class Implicit");
                    convertedHeaderCode.Append("\r\n" + "{");
                    
                    // The finished output is split again and the implicit imports are placed
                    // before it, so they go through the same import handling as the imports
                    // already in the output.
                    List<string> holder = StringHelper.SplitLines(convertedCode.ToString());
                    InsertImplicitImports(holder, 0);
                    const string tStart = "import ";
                    for (int j = 0; j < holder.Count; j++)
                    {
                        string line = holder[j];
                        // Each import line is moved to the front of the builder. Because every one
                        // is inserted at position 0, they come out in reverse order, the last
                        // import found ending up on top.
                        if (StringHelper.StartsWithAt(line, 0, tStart, true, true) && line.EndsWith(';'))
                        {
                            convertedHeaderCode.Insert(0, "\r\n");
                            convertedHeaderCode.Insert(0, line.TrimStart());
                        }
                        else
                        {
                            string commentAndIndent = StringHelper.GetLeadingWhitespace(line);
                            // main gets a full signature. When it has no indentation, its body
                            // lines up to the index from CodeBlockHelper.FindBlockEnd are indented here. Those
                            // lines then carry indentation when they are reached, so the branch
                            // below does not indent them again.
                            if (line.Trim() == "void main()")
                            {
                                bool noIndent = (commentAndIndent.Length == 0);
                                line = (noIndent ? Indentation.IndentString : commentAndIndent) + "public static void main(String[] args)";
                                int endForBracket = CodeBlockHelper.FindBlockEnd(holder, j);
                                if (noIndent)
                                {
                                    for (int k = j + 1; k <= endForBracket; k++)
                                    {
                                        holder[k] = Indentation.IndentString + holder[k];
                                    }
                                }
                            }
                            else
                            {
                                bool isClassStatement;
                                // A nested type header is indented one level when it has no
                                // indentation, and so are its block lines up to the end from
                                // CodeBlockHelper.FindBlockEnd, in the same way as main.
                                if (MethodHelper.IsTypeHeader(line, "", out isClassStatement))
                                {
                                    bool noIndent = (commentAndIndent.Length == 0);
                                    line = (noIndent ? Indentation.IndentString : commentAndIndent) + line;
                                    int endForBracket = CodeBlockHelper.FindBlockEnd(holder, j);
                                    if (noIndent)
                                    {
                                        for (int k = j + 1; k <= endForBracket; k++)
                                        {
                                            holder[k] = Indentation.IndentString + holder[k];
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other line gets one indent level unless it is already
                                    // indented, including lines indented by the loops above. The
                                    // IO calls are then renamed, with IO.println replaced before
                                    // IO.print so the shorter name does not match first.
                                    if (commentAndIndent.Length == 0)
                                    {
                                        line = Indentation.IndentString + line;
                                    }
                                    line = StringHelper.ReplaceWord(line, "IO.println", "System.out.println", false, true);
                                    line = StringHelper.ReplaceWord(line, "IO.print", "System.out.print", false, true);
                                    line = StringHelper.ReplaceWord(line, "IO.readln", "System.out.readln", false, true);
                                }
                            }
                            convertedHeaderCode.Append("\r\n" + line);
                        }
                    }

                    convertedHeaderCode.Append("\r\n" + "}");
                    // This return skips the CurrentStatement reset and the timing log below.
                    return convertedHeaderCode.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        // Clears the statement text so later reporting does not show a line from this file.
        ConversionSettings.CurrentStatement = "";

        if (showPerformanceResults)
        {
            Logger.LogTiming(sourceName, Environment.TickCount - executionTime, "CP");
        }

        return convertedCode.ToString();
    }

    /// <summary>
    /// Rewrites an arrow-form switch in place in lines. Example: "case 1, 2 -&gt; foo();" becomes
    /// "case 1:", "case 2:", then "foo();" and "break;" one level deeper than the switch. The
    /// rewrite happens only when at least one case is a single statement and every case or default
    /// line could be read.
    /// </summary>
    internal static void ConvertArrowSwitch(string line, List<string> lines, int lineIndex)
    {
        if (StringHelper.StartsWithAt(line, 0, Keywords.Switch, true, true))
        {
            int nextLineIndex = ExpressionHelper.NextNonCommentLine(lines, lineIndex + 1);

            if (nextLineIndex > -1)
            {
                // nextLineIndex is the line holding the switch's opening brace and
                // nextBracketsIndexEnd the line of its closing brace; without a closing brace
                // nothing changes.
                int nextBracketsIndexEnd = CodeBlockHelper.FindBlockEnd(lines, nextLineIndex);

                if (nextBracketsIndexEnd > -1)
                {
                    // caseCheckValues and caseLines grow together, one entry per case, while
                    // default bodies go to defaultLines. That keeps the label list and the body
                    // list aligned by index.
                    List<string> caseCheckValues = new List<string>();
                    List<List<string>> caseLines = new List<List<string>>();
                    const string arrow = "->";

                    List<string> defaultLines = new List<string>();

                    bool singleLineCaseFound = false;
                    bool conversionPossible = true;

                    string tab = StringHelper.GetLeadingWhitespace(line);

                    // The scan includes the opening brace line; it is neither a case nor a
                    // default, so it is passed over like any other non-case line.
                    for (int i = lineIndex + 1; i < nextBracketsIndexEnd; i++)
                    {
                        string caseLine = lines[i].Trim();

                        // Lines starting with a comment are skipped, and any other line has its
                        // comment removed before the case test.
                        if (!StringHelper.StartsWithAt(caseLine, 0, CommentHelper.CurrentCommentStart, true, true))
                        {
                            string commentForCaseLine;
                            CommentHelper.Remove(ref caseLine, out commentForCaseLine);

                            bool lineIsCase = false;
                            bool lineIsDefault = false;

                            int caseStartIndex = -1;

                            if (StringHelper.StartsWithAt(caseLine, 0, Keywords.Case, true, true))
                            {
                                lineIsCase = true;
                                caseStartIndex = StringExtensions.IndexOfOrdinal(caseLine, Keywords.Case) + Keywords.Case.Length;
                            }
                            else if (StringHelper.StartsWithAt(caseLine, 0, Keywords.Default, true, true))
                            {
                                lineIsDefault = true;
                                caseStartIndex = StringExtensions.IndexOfOrdinal(caseLine, Keywords.Default) + Keywords.Default.Length;
                            }

                            if (lineIsCase | lineIsDefault)
                            {
                                int startIdxOfArrow = StringHelper.IndexOfCode(caseLine, arrow, 0, true);

                                // A case or default without an arrow at code level sets
                                // conversionPossible to false and stops the scan, so a colon-style
                                // switch is left as it is.
                                if (startIdxOfArrow > -1)
                                {
                                    string caseCheckValue;
                                    if (lineIsCase)
                                    {
                                        // The text between the keyword and the arrow may hold
                                        // several labels, for example "1, 2"; they are split on
                                        // top-level commas when the labels are written out.
                                        caseCheckValue = caseLine.Substring(caseStartIndex, startIdxOfArrow - caseStartIndex).Trim();

                                        caseCheckValues.Add(caseCheckValue);
                                        caseLines.Add(new List<string>());
                                    }

                                    string valueAfterArrow;
                                    // A case ending in ';' becomes its body statement plus a
                                    // Keywords.Break statement on the next line; a trailing comment
                                    // stays on the body line.
                                    if (caseLine.AsSpan().EndsWith(";", StringComparison.Ordinal))
                                    {
                                        singleLineCaseFound = true;

                                        int trimStartValue = (startIdxOfArrow + arrow.Length);
                                        valueAfterArrow = caseLine.Substring(trimStartValue).TrimStart();

                                        if (commentForCaseLine.Length > 0)
                                        {
                                            valueAfterArrow = valueAfterArrow + " " + CommentHelper.MultiLineCommentStart + commentForCaseLine;
                                        }

                                        if (lineIsCase)
                                        {
                                            caseLines[caseLines.Count - 1].Add(tab + Indentation.IndentString + valueAfterArrow);
                                            caseLines[caseLines.Count - 1].Add(tab + Indentation.IndentString + Keywords.Break + ";");
                                            continue;
                                        }
                                        else
                                        {
                                            defaultLines.Add(tab + Indentation.IndentString + valueAfterArrow);
                                            defaultLines.Add(tab + Indentation.IndentString + Keywords.Break + ";");
                                            continue;
                                        }
                                    }

                                    int lambdaIndexStart;
                                    // A case whose body is a block: HasBlock reports the line
                                    // where the block opens. Without a block the case line is
                                    // passed over, with its entry already added but left empty.
                                    bool lambdaStartFound = CodeBlockHelper.HasBlock(caseLine, lines, i, out lambdaIndexStart);

                                    if (!lambdaStartFound)
                                    {
                                        continue;
                                    }

                                    // The block is copied line by line. Only the first and last
                                    // lines, the braces, are re-indented to one level inside the
                                    // switch, while the inner lines keep their own indentation.
                                    int lambdaIndexStartEnd = CodeBlockHelper.FindBlockEnd(lines, lambdaIndexStart);

                                    if (lambdaIndexStartEnd > -1)
                                    {
                                        for (int lambdaLineCount = lambdaIndexStart; lambdaLineCount <= lambdaIndexStartEnd; lambdaLineCount++)
                                        {
                                            string lambdaLine = lines[lambdaLineCount];

                                            if (lambdaLineCount == lambdaIndexStart || lambdaLineCount == lambdaIndexStartEnd)
                                            {
                                                lambdaLine = tab + Indentation.IndentString + lambdaLine.TrimStart();
                                            }

                                            if (lineIsCase)
                                            {
                                                caseLines[caseLines.Count - 1].Add(lambdaLine);
                                            }
                                            else
                                            {
                                                defaultLines.Add(lambdaLine);
                                            }

                                            // The blank line and the Keywords.Break statement are
                                            // added after the line before the block's closing
                                            // brace, so they end up inside the block.
                                            if (lambdaLineCount == lambdaIndexStartEnd - 1) //exception for last line
                                            {
                                                if (lineIsCase)
                                                {
                                                    caseLines[caseLines.Count - 1].Add(string.Empty);
                                                    caseLines[caseLines.Count - 1].Add(tab + Indentation.IndentString + Indentation.IndentString + Keywords.Break + ";");
                                                }
                                                else
                                                {
                                                    defaultLines.Add(string.Empty);
                                                    defaultLines.Add(tab + Indentation.IndentString + Indentation.IndentString + Keywords.Break + ";");
                                                }
                                            }
                                        }

                                        // Scanning resumes after the block's closing line, so its
                                        // inner lines are not read again as case lines.
                                        i = lambdaIndexStartEnd;
                                        continue;
                                    }

                                    // A block without a matching end makes the whole switch
                                    // unconvertible.
                                    conversionPossible = false;
                                    break;
                                }
                                else
                                {
                                    conversionPossible = false;
                                    break;
                                }
                            }
                        }
                    }


                    // A switch whose cases all use blocks stays in arrow form, because
                    // singleLineCaseFound stays false.
                    if (singleLineCaseFound && conversionPossible)
                    {
                        if (caseCheckValues.Count == caseLines.Count)
                        {
                            // The old body lines between the brace lines become "ignore", and the
                            // new lines are inserted right after the opening brace line. They
                            // therefore come before the ignored originals and the closing brace,
                            // whose index moves down.
                            for (int i = nextLineIndex + 1; i < nextBracketsIndexEnd; i++)
                            {
                                lines[i] = "ignore";
                            }

                            int lineInsertIndex = nextLineIndex;

                            for (int i = 0; i < caseLines.Count; i++)
                            {
                                // Each top-level comma-separated label gets its own "case X:"
                                // line, for example "1, 2" gives "case 1:" and "case 2:", followed
                                // once by the shared body.
                                foreach (string singleCaseValue in StringHelper.SplitTopLevel(caseCheckValues[i], ',', false))
                                {
                                    lineInsertIndex++;
                                    lines.Insert(lineInsertIndex, tab + Keywords.Case + " " + singleCaseValue.Trim() + ":");
                                }

                                foreach (string lineInCase in caseLines[i])
                                {
                                    lineInsertIndex++;
                                    lines.Insert(lineInsertIndex, lineInCase);
                                }
                            }

                            // The default section is always written after all cases, wherever it
                            // stood in the source.
                            if (defaultLines.Count > 0)
                            {
                                lineInsertIndex++;
                                lines.Insert(lineInsertIndex, tab + Keywords.Default + ":");
                                foreach (string lineInCase in defaultLines)
                                {
                                    lineInsertIndex++;
                                    lines.Insert(lineInsertIndex, lineInCase);
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every escapable keyword found as a word gets a '@' prefix. Afterwards the prefix is taken
    /// off again where the word is part of System.in, of System.out for a C# target, or of delete
    /// for a C++ target.
    /// </summary>
    private static void EscapeReservedKeywords(ref string line)
    {
        foreach (string keyword in EscapableKeywords)
        {
            line = StringHelper.ReplaceWord(line, keyword, "@" + keyword, true, true);
        }

        if (line.IndexOf('@') > -1)
        {
            line = StringHelper.ReplaceWord(line, "System.@in", "System.in", true, true);

            if (LanguageSettings.TargetIsCSharp)
            {
                line = StringHelper.ReplaceWord(line, "System.@out", "System.out", true, true);
            }
            else if (LanguageSettings.TargetIsCPlusPlus)
            {
                line = StringHelper.ReplaceWord(line, "@delete", "delete", true, true);
            }
        }
    }

    /// <summary>
    /// Repeats until a pass changes nothing, because one swap can produce a new pair. Example:
    /// "static final public" becomes "static public final" in the first pass, "public static final"
    /// in the second, and the third pass stops.
    /// </summary>
    private static void ReorderModifiers(ref string line)
    {
        bool repeat = true;
        string previousLine = line;

        while (repeat)
        {
            if (AppCore.CancellationRequested) { return; }

            foreach (string modifier in MovableModifiers)
            {
                foreach (string codeType in ModifierPrecedingKeywords)
                {
                    line = StringHelper.ReplaceWord(line, codeType + " " + modifier, modifier + " " + codeType, false, true);
                }
            }

            if (line != previousLine)
            {
                repeat = true;
                previousLine = line;
            }
            else
            {
                repeat = false;
            }
        }
    }

    /// <summary>
    /// Decides, for one line, either that the statement goes on to the next line
    /// (combineWithNextLine) or where the caller should split it (splitIndex, -1 for none).
    /// unclosedBraceIndex records a '{' with no match on the line. It returns at the first rule
    /// that applies, pushes and pops indentStack, and in enum bodies may rewrite line and overwrite
    /// later entries of lines with "ignore".
    /// </summary>
    private static void FindStatementBreak(ref string line, string nextLine, List<string> lines,
        int lineIndex, ref int nextLineIndex, Stack<string> indentStack, bool inEmbeddedBlock, out bool combineWithNextLine, out int splitIndex, out int unclosedBraceIndex)
    {
        combineWithNextLine = false;
        splitIndex = -1;
        unclosedBraceIndex = -1;

        string lineTrimStart = line.TrimStart();

        // A lone "{" pushes its indentation, and a lone "}" or "};" pops one entry if the stack is
        // not empty; neither sets a split or a combine.
        if (lineTrimStart == "{")
        {
            indentStack.Push(StringHelper.GetLeadingWhitespace(line));
            return;
        }
        else if (lineTrimStart == "}" || lineTrimStart == "};")
        {
            if (indentStack.Count > 0)
            {
                indentStack.Pop();
            }

            return;
        }
        else if (lineTrimStart.StartsWith('{'))
        {
            indentStack.Push(StringHelper.GetLeadingWhitespace(line));
            splitIndex = line.IndexOf('{');
            return;
        }
        else if (inEmbeddedBlock && line.EndsWith(',') && nextLine.Trim() == ";")
        {
            line = line.TrimEnd(new char[] { ',', ' ' });
            lineTrimStart = line.TrimStart();
        }

        // Annotation lines: an annotation followed by another annotation line is combined with it
        // unless it ends in ';' or, inside an enum body, in ','. For annotations with arguments,
        // each parenthesized group is checked, and an unclosed group or one closing at the end of
        // the line means the line must be combined. The scan stops at the first group not followed
        // by another '@'.
        if (lineTrimStart.StartsWith('@'))
        {
            if (nextLine.StartsWith('@') && !lineTrimStart.EndsWith(';'))
            {
                if (!inEmbeddedBlock || !lineTrimStart.EndsWith(','))
                {
                    combineWithNextLine = true;
                    return;
                }
            }

            int indexStart = line.IndexOf('@');
            string name = IdentifierHelper.GetIdentifierForwards(line, indexStart + 1);
            int indexEnd = indexStart + name.Length + 1;

            if (StringHelper.NextNonSpaceChar(line, indexEnd) == '(')
            {
                int indexOfRoundBracket = -1;
                int endIndexOfRoundBracket = -1;
                while ((indexOfRoundBracket = StringHelper.IndexOfCode(line, '(', endIndexOfRoundBracket + 1)) > -1)
                {
                    if (AppCore.CancellationRequested) { return; }

                    endIndexOfRoundBracket = BracketHelper.FindClosingBracket(line, indexOfRoundBracket);
                    
                    if (endIndexOfRoundBracket == -1)
                    {
                        combineWithNextLine = true;
                        return;
                    }


                    if (endIndexOfRoundBracket == line.Length - 1)
                    {
                        combineWithNextLine = true;
                        return;
                    }

                    if (StringHelper.NextNonSpaceChar(line, endIndexOfRoundBracket + 1) != '@')
                    {
                        break;
                    }
                }
            }
        }

        // A line starting with '}' and going on pops one brace level. For "};" followed by more
        // code the split is after the ';'. Otherwise the split is at the brace, for example "}
        // else {", unless a while follows, as in a do-while ending.
        if (lineTrimStart.StartsWith('}'))
        {
            if (indentStack.Count > 0)
            {
                indentStack.Pop();
            }

            int closeIndex = line.IndexOf('}');
            if (closeIndex < line.Length - 1)
            {
                if (StringHelper.NextNonSpaceChar(lineTrimStart, 1) == ';')
                {
                    splitIndex = closeIndex + 1;
                    return;
                }
                else if (!StringHelper.StartsWithAt(line.Substring(closeIndex + 1).TrimStart(), 0, "while", false, true))
                {
                    splitIndex = closeIndex;
                    return;
                }
            }
        }

        // Inside an enum body, a line ending in "->" swallows the following lines into itself,
        // marking each as "ignore", until the joined text ends in ',' or ';' outside round and
        // curly brackets.
        if (inEmbeddedBlock)
        {
            if (StringExtensions.EndsWithOrdinal(line, "->"))
            {
                string combinedLine = line;
                for (int i = lineIndex + 1; i < lines.Count; i++)
                {
                    combinedLine += " " + lines[i].Trim();
                    lines[i] = "ignore";

                    if (combinedLine.EndsWith(',') || combinedLine.EndsWith(';'))
                    {
                        if (!BracketHelper.IsInsideBrackets(combinedLine, combinedLine.Length - 1, BracketType.Round) && !BracketHelper.IsInsideBrackets(combinedLine, combinedLine.Length - 1, BracketType.Curly))
                        {
                            line = combinedLine;
                            return;
                        }
                    }
                }
            }
            else
            {
                // In the same way, a '{' with no match on the line pulls in following lines until
                // the brace at the same position closes.
                int openBraceIndex = line.IndexOf('{');
                if (openBraceIndex > -1 && BracketHelper.FindClosingBracket(line, openBraceIndex) == -1)
                {
                    string combinedLine = line;
                    for (int i = lineIndex + 1; i < lines.Count; i++)
                    {
                        combinedLine = combinedLine + " " + lines[i].Trim();
                        lines[i] = "ignore";

                        if (BracketHelper.FindClosingBracket(combinedLine, openBraceIndex) > -1)
                        {
                            line = combinedLine;
                            return;
                        }
                    }
                }
            }

            if (StringHelper.StartsWithAt(nextLine, 0, '{', true))
            {
                combineWithNextLine = true;
                return;
            }

            // A '}' with no opener on the line is cut off and moved to the start of the next
            // non-comment line, or appended as a new last line. For example "C(3) }" keeps "C(3)"
            // and the next line starts with "}".
            int closeBracketBraceIndex = StringHelper.IndexOfCode(line, '}', 0);
            if (closeBracketBraceIndex > -1 && BracketHelper.FindOpeningBracket(line, closeBracketBraceIndex) == -1)
            {
                string afterBracketBrace = line.Substring(closeBracketBraceIndex);
                line = line.Substring(0, closeBracketBraceIndex).TrimEnd();
                if (nextLineIndex > -1)
                {
                    lines[nextLineIndex] = StringHelper.GetLeadingWhitespace(lines[nextLineIndex]) + afterBracketBrace + lines[nextLineIndex].TrimStart();
                }
                else
                {
                    lines.Add(afterBracketBrace);
                }
            }

            // Several top-level comma-separated items give a split at the first top-level comma.
            // The search starts at the length of the first item, for example "A, B" gives the
            // index of the comma after "A".
            List<string> caseLabels = StringHelper.SplitTopLevel(line, ',', false);

            if (caseLabels.Count > 1)
            {
                int comaIndex = line.IndexOf(',', caseLabels[0].Length);

                splitIndex = comaIndex;
                return;
            }

            // A trailing ',' outside parentheses, or a next line that is exactly "}", ends the
            // check with no split and no combine.
            if ((lineTrimStart.EndsWith(',') && !BracketHelper.IsInsideBrackets(lineTrimStart, lineTrimStart.Length - 1, BracketType.Round)) || nextLine == "}")
            {
                return;
            }
        }

        // A throws clause on the next line is joined to this line. When that clause ends in ';',
        // the line is joined only if it is a type header.
        if (StringExtensions.StartsWithOrdinal(nextLine, Keywords.Throws + " "))
        {
            if (nextLine.EndsWith(';'))
            {
                bool isClassStatement;
                if (MethodHelper.IsTypeHeader(line, "", out isClassStatement))
                {
                    combineWithNextLine = true;
                    return;
                }
            }
            else
            {
                combineWithNextLine = true;
                return;
            }
        }

        // startStatusPreLength is the length of a leading keyword or label after which the line is
        // split, and endsWithRound marks keywords followed by a parenthesized header. For "do
        // x++;" the length is 2 and the split falls on the 'o' of do.
        int startStatusPreLength = 0;
        bool endsWithRound = false;
        string ifForWhileDoStartStatus = IdentifierHelper.GetQualifiedIdentifierForwards(lineTrimStart, 0);
        if (ifForWhileDoStartStatus == Keywords.Do)
        {
            startStatusPreLength = Keywords.Do.Length;
        }
        else if (ifForWhileDoStartStatus == Keywords.Try)
        {
            // A try followed by '(', spaces ignored, is a resource header and is handled like if;
            // a bare try splits after the keyword.
            if (StringExtensions.StartsWithOrdinal(StringExtensions.RemoveSpaces(line), Keywords.Try + "("))
            {
                endsWithRound = true;
            }
            else
            {
                startStatusPreLength = Keywords.Try.Length;
            }
        }
        else if (ifForWhileDoStartStatus == Keywords.Finally)
        {
            startStatusPreLength = Keywords.Finally.Length;
        }
        else if (ifForWhileDoStartStatus == Keywords.Else)
        {
            // "else if" is treated like if, while a bare else splits after the keyword.
            if (StringHelper.StartsWithAt(lineTrimStart, Keywords.Else.Length, Keywords.If, true, true))
            {
                endsWithRound = true;
            }
            else
            {
                startStatusPreLength = Keywords.Else.Length;
            }
        }
        else if (ifForWhileDoStartStatus == Keywords.If || ifForWhileDoStartStatus == Keywords.For || ifForWhileDoStartStatus == Keywords.While)
        {
            endsWithRound = true;
        }
        else if (ifForWhileDoStartStatus == Keywords.Switch || ifForWhileDoStartStatus == Keywords.Catch)
        {
            endsWithRound = true;
        }
        else if (ifForWhileDoStartStatus == "synchronized")
        {
            int indexOfSynchronized = StringExtensions.IndexOfOrdinal(line, "synchronized") + "synchronized".Length;

            if (indexOfSynchronized < line.Length)
            {
                if (StringHelper.NextNonSpaceChar(line, indexOfSynchronized) == '(')
                {
                    endsWithRound = true;
                }
            }
        }
        else if (StringHelper.StartsWithAt(lineTrimStart, 0, Keywords.Case, false, true)) //case statement
        {
            // For a case label the length runs up to and including the first code ':', trimmed.
            // For "case 1: foo();" it is 7, so the split falls on the colon.
            int indexOfSwitchCaseOperatorFix = StringHelper.IndexOfCode(line, ':', 0);
            if (indexOfSwitchCaseOperatorFix > -1)
            {
                startStatusPreLength = line.Substring(0, indexOfSwitchCaseOperatorFix + 1).AsSpan().Trim().Length;
            }
        }
        else if (line.IndexOf(':') > -1)
        {
            // A label such as "outer:" is found when the first code ':' has no '?' before it, is
            // not part of "::", and follows a plain identifier. The split then falls on that
            // colon.
            int conditionalMandOperator = StringHelper.IndexOfCode(lineTrimStart, ':', 0);
            if (conditionalMandOperator > -1)
            {
                int indexNullConditionalOperator = lineTrimStart.IndexOf('?');
                if (indexNullConditionalOperator == -1 || indexNullConditionalOperator > conditionalMandOperator)
                {
                    if (conditionalMandOperator == lineTrimStart.Length - 1 || (lineTrimStart[conditionalMandOperator + 1] != ':'))
                    {
                        if (IdentifierHelper.IsIdentifier(lineTrimStart.Substring(0, conditionalMandOperator).TrimEnd()))
                        {
                            startStatusPreLength = conditionalMandOperator + 1;
                        }
                    }
                }
            }
        }

        if (endsWithRound)
        {
            // When the first '(' closes on the line, the split is at its closing ')'. For "if (a)
            // b();" that puts the body on its own line.
            int openRoundIndex = line.IndexOf('(');
            if (openRoundIndex > -1)
            {
                int closeBracketRoundIndex = BracketHelper.FindClosingBracket(line, openRoundIndex);
                if (closeBracketRoundIndex > -1 && closeBracketRoundIndex < line.Length)
                {
                    splitIndex = closeBracketRoundIndex;
                    return;
                }
                else
                {
                    // If the first '(' does not close but the line ends in ')' before a brace on
                    // this line or the next, the name before the last parenthesized group is
                    // checked. When new precedes it, as in an anonymous class creation, the split
                    // falls before " {" or, when the brace is on the next line, no action is
                    // taken. Otherwise the line is combined.
                    bool runUntilBrace = false;
                    int wordStart = -1;
                    if (line.EndsWith('{'))
                    {
                        wordStart = line.Length - 2;
                    }
                    else if (nextLine.StartsWith('{'))
                    {
                        wordStart = line.Length - 1;
                        runUntilBrace = true;
                    }

                    if (wordStart > -1 && line[wordStart] == ')') //closeBracketRoundIndex == -1 from above
                    {
                        int openRoundBracket = line.LastIndexOf(')');
                        int closeRoundBracket = BracketHelper.FindOpeningBracket(line, openRoundBracket);

                        if (closeRoundBracket > -1)
                        {
                            string name = IdentifierHelper.GetQualifiedIdentifierBackwards(line, closeRoundBracket - 1);
                            if (name.Length > 0)
                            {
                                int idxOfName = StringExtensions.LastIndexOfOrdinal(line, name, closeRoundBracket);

                                if (StringHelper.EndsWithAt(line, idxOfName - 1, Keywords.NewKeyword, true, true))
                                {
                                    if (!runUntilBrace)
                                    {
                                        splitIndex = (line.Length - 2); //-2 because " {"
                                    }

                                    return;
                                }
                            }
                        }
                    }

                    combineWithNextLine = true;
                    return;
                }
            }
            else if (!line.EndsWith(';'))
            {
                combineWithNextLine = true;
                return;
            }
        }
        else if (startStatusPreLength > 0)
        {
            // The split is made only when text follows the keyword or label; a line holding just
            // "do" or "else" is left whole.
            if (lineTrimStart.Length > startStatusPreLength)
            {
                splitIndex = (StringHelper.GetLeadingWhitespace(line).Length + startStatusPreLength - 1);
            }

            return;
        }

        // The last scan walks the stop characters left to right. Literals are skipped to their
        // end, and brackets to their match; an unterminated literal or an unclosed '[' means the
        // statement goes on.
        int indexCheck = -1;
        while (indexCheck < line.Length - 1 && (indexCheck = line.IndexOfAny(StatementStopChars, indexCheck + 1)) > -1)
        {
            if (AppCore.CancellationRequested) { return; }

            if (line[indexCheck] == '"')
            {
                indexCheck = StringHelper.FindStringLiteralEnd(line, indexCheck);
                if (indexCheck == -1)
                {
                    combineWithNextLine = true;
                    return;
                }
            }
            else if (line[indexCheck] == '\'')
            {
                indexCheck = StringHelper.FindCharLiteralEnd(line, indexCheck);
                if (indexCheck == -1)
                {
                    combineWithNextLine = true;
                    return;
                }
            }
            else if (line[indexCheck] == ';')
            {
                // The first code-level ';' ends the scan. It gives a split only when more text
                // follows, for example "a(); b();" splits after the first ';', while a line ending
                // in ';' gets no action.
                if (indexCheck < line.Length - 1)
                {
                    splitIndex = indexCheck;
                }
                return;
            }
            else if (line[indexCheck] == '}')
            {
                // A '}' with more text after it, not followed by while, gives a split just before
                // the brace.
                if (indexCheck < line.Length - 1 && !StringHelper.StartsWithAt(line, indexCheck + 1, Keywords.While, true, true))
                {
                    splitIndex = (indexCheck - 1);
                    return;
                }
            }
            else if (line[indexCheck] == '{')
            {
                // Outside an enum body, a '{' not preceded by '=' or ']' gives a split just before
                // it, for example "void f() {" puts the brace on its own line. Array initializers
                // are skipped to their closing brace instead.
                if (!inEmbeddedBlock)
                {
                    char prevChar = StringHelper.PreviousNonSpaceChar(line, indexCheck - 1);
                    if (prevChar != '=' && prevChar != ']') //Array init.
                    {
                        splitIndex = indexCheck - 1;
                        return;
                    }
                }

                int prevIndexCheck = indexCheck;
                indexCheck = BracketHelper.FindClosingBracket(line, indexCheck);
                if (indexCheck == -1)
                {
                    // An unmatched brace at the end of a "new Type(...)" creation is treated as an
                    // anonymous class: the split falls before " {" and the line is not combined.
                    // Explicit type arguments before the parentheses are stepped over to find the
                    // type name.
                    if (line.EndsWith(')') || StringExtensions.EndsWithOrdinal(line, "){") || StringExtensions.EndsWithOrdinal(line, ") {"))
                    {
                        int generickLessOpenRound = line.LastIndexOf(')');
                        int generickLessCloseRound = BracketHelper.FindOpeningBracket(line, generickLessOpenRound);
                        if (generickLessCloseRound > -1)
                        {
                            string lambdaLineSegment;
                            if (StringHelper.EndsWithAt(line, generickLessCloseRound - 1, '>', true))
                            {
                                int idxOpenCaret = line.LastIndexOf('>', generickLessCloseRound - 1);
                                int idxCloseCaret = BracketHelper.FindOpeningBracket(line, idxOpenCaret);
                                if (idxCloseCaret > -1)
                                {
                                    lambdaLineSegment = line.Substring(0, idxCloseCaret).TrimEnd();
                                }
                                else
                                {
                                    lambdaLineSegment = string.Empty;
                                }
                            }
                            else
                            {
                                lambdaLineSegment = line.Substring(0, generickLessCloseRound).TrimEnd();
                            }

                            if (lambdaLineSegment.Length > 0 && !nextLine.StartsWith('}'))
                            {
                                string endName = IdentifierHelper.GetQualifiedIdentifierBackwards(lambdaLineSegment, -1);
                                if (endName.Length > 0)
                                {
                                    int lastWhiteSpace = (lambdaLineSegment.Length - endName.Length);
                                    if (StringExtensions.EndsWithOrdinal(lambdaLineSegment.Substring(0, lastWhiteSpace).TrimEnd(), "new"))
                                    {
                                        if (line.EndsWith('{'))
                                        {
                                            splitIndex = line.Length - 2;
                                        }
                                        return;
                                    }

                                }
                            }
                        }
                    }

                    // Any other unmatched '{' records its position and asks for the next line to
                    // be joined.
                    unclosedBraceIndex = prevIndexCheck;
                    combineWithNextLine = true;
                    return;
                }
            }
            else if (line[indexCheck] == '[')
            {
                indexCheck = BracketHelper.FindClosingSquareBracket(line, indexCheck);
                if (indexCheck == -1)
                {
                    combineWithNextLine = true;
                    return;
                }
            }
            else if (line[indexCheck] == '(')
            {
                // An unmatched '(' usually means the statement goes on. The exceptions are a
                // lambda ending in "->" with its brace on the next line, a single "->" followed by
                // a brace at the end of this line, a switch header, and an anonymous class
                // creation ending at a brace.
                int prevIndexCheck = indexCheck;
                indexCheck = BracketHelper.FindClosingBracket(line, indexCheck);
                if (indexCheck == -1)
                {
                    if (nextLine.StartsWith('{'))
                    {
                        if (StringExtensions.EndsWithOrdinal(line, "->"))
                        {
                            int arrowIndex = StringExtensions.IndexOfOrdinal(line, "->", prevIndexCheck);
                            if (arrowIndex == line.Length - "->".Length)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A switch on the next line joins this line with it, for example an
                        // assignment whose value is a switch expression.
                        if (StringHelper.StartsWithAt(nextLine, 0, "switch", false, true))
                        {
                            combineWithNextLine = true;
                            return;
                        }
                        else if (line.EndsWith('{'))
                        {
                            if (StringExtensions.EndsWithOrdinal(line, "-> {") || StringExtensions.EndsWithOrdinal(line, "->{"))
                            {
                                int indexOfArrow = StringExtensions.IndexOfOrdinal(line, "->", prevIndexCheck);
                                int lastIndexOfArrow = StringExtensions.LastIndexOfOrdinal(line, "->");
                                if (indexOfArrow == lastIndexOfArrow)
                                {
                                    splitIndex = line.Length - 2;
                                    return;
                                }
                            }
                        }
                    }

                    if (line.EndsWith(')') || StringExtensions.EndsWithOrdinal(line, "){") || StringExtensions.EndsWithOrdinal(line, ") {"))
                    {
                        if (line.EndsWith('{') || nextLine.StartsWith('{'))
                        {
                            int openRoundBracket = line.LastIndexOf(')');
                            int closeRoundBracket = BracketHelper.FindOpeningBracket(line, openRoundBracket);
                            if (closeRoundBracket > -1)
                            {
                                string preBracketStringSegment = line.Substring(0, closeRoundBracket).TrimEnd();

                                if (StringHelper.EndsWithAt(preBracketStringSegment, preBracketStringSegment.Length - 1, "switch", true, true))
                                {
                                    if (line.EndsWith('{'))
                                    {
                                        splitIndex = line.Length - 2;
                                    }
                                    return;
                                }

                                string lambdaLineSegment;
                                if (StringHelper.EndsWithAt(line, closeRoundBracket - 1, '>', true))
                                {
                                    int idxOpenCaret = line.LastIndexOf('>', closeRoundBracket - 1);
                                    int idxCloseCaret = BracketHelper.FindOpeningBracket(line, idxOpenCaret);
                                    if (idxCloseCaret > -1)
                                    {
                                        lambdaLineSegment = line.Substring(0, idxCloseCaret).TrimEnd();
                                    }
                                    else
                                    {
                                        lambdaLineSegment = string.Empty;
                                    }
                                }
                                else
                                {
                                    lambdaLineSegment = line.Substring(0, closeRoundBracket).TrimEnd();
                                }

                                if (lambdaLineSegment.Length > 0 && !nextLine.StartsWith('}'))
                                {
                                    string endName = IdentifierHelper.GetQualifiedIdentifierBackwards(lambdaLineSegment, -1);

                                    if (endName.Length > 0)
                                    {
                                        int lastWhiteSpace = (lambdaLineSegment.Length - endName.Length);

                                        if (StringExtensions.EndsWithOrdinal(lambdaLineSegment.Substring(0, lastWhiteSpace).TrimEnd(), "new"))
                                        {
                                            // Inside a curly block, the creation counts only when
                                            // the enclosing brace does not follow an arrow; a
                                            // brace after "->" belongs to a lambda body and the
                                            // line is combined instead.
                                            if (BracketHelper.IsInsideBrackets(lambdaLineSegment, lastWhiteSpace, BracketType.Curly))
                                            {
                                                int idxArrowIfEndsWtCurly = BracketHelper.EnclosingOpeningIndex(line, line.Length - 1, BracketType.Curly);
                                                if (idxArrowIfEndsWtCurly > -1 && !StringHelper.EndsWithAt(line, idxArrowIfEndsWtCurly - 1, "->", true, true))
                                                {
                                                    if (line.EndsWith('{'))
                                                    {
                                                        splitIndex = (line.Length - 2);
                                                    }
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                if (line.EndsWith('{'))
                                                {
                                                    splitIndex = (line.Length - 2);
                                                }
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    combineWithNextLine = true;
                    return;
                }
                else
                {
                    // For a closed '(' group, arrows inside it are searched. A "-> (...) {" or "->
                    // {" lambda gives a split just before the lambda body's brace.
                    const string @lambdaArrow = "->";

                    int indexOfArrow = prevIndexCheck;
                    while ((indexOfArrow = StringHelper.IndexOfCode(line, @lambdaArrow, indexOfArrow + 1, true)) > -1 && indexOfArrow < indexCheck)
                    {
                        if (AppCore.CancellationRequested) { return; }

                        int indexOfCharAfterArrow = (indexOfArrow + @lambdaArrow.Length);
                        char charAfterArrow = StringHelper.NextNonSpaceChar(line, indexOfCharAfterArrow);
                        if (charAfterArrow == '(')
                        {
                            int indexOflambdaOpen = line.IndexOf('(', indexOfArrow);
                            int endIndexOflambdaOpen = BracketHelper.FindClosingBracket(line, indexOflambdaOpen);

                            if (endIndexOflambdaOpen > -1)
                            {
                                if (StringHelper.NextNonSpaceChar(line, endIndexOflambdaOpen + 1) == '{')
                                {
                                    splitIndex = (endIndexOflambdaOpen);
                                    return;
                                }
                            }
                        }
                        else if (charAfterArrow == '{')
                        {
                            int indexOflambdaBrace = line.IndexOf('{', indexOfArrow + @lambdaArrow.Length);
                            splitIndex = (indexOflambdaBrace - 1);
                            return;
                        }
                    }

                    // A '{' inside the group right after a ')' is an anonymous class body passed
                    // as an argument; the split falls just before that brace.
                    int idxObjectInstanceCheck = prevIndexCheck;
                    while ((idxObjectInstanceCheck = StringHelper.IndexOfCode(line, "{", idxObjectInstanceCheck + 1, true)) > -1 && idxObjectInstanceCheck < indexCheck)
                    {
                        if (AppCore.CancellationRequested) { return; }

                        if (idxObjectInstanceCheck > 0 && StringHelper.PreviousNonSpaceChar(line, idxObjectInstanceCheck - 1) == ')')
                        {
                            splitIndex = idxObjectInstanceCheck - 1;
                            return;
                        }
                    }
                }
            }
        }

        // Fallback when no rule above returned. A line ending in ']' or '=' joins a next line
        // starting with '{', as in an array initializer. A line containing '{' joins a next line
        // starting with '}'. In every other case, including an empty lookahead, the line is
        // combined.
        if (nextLine.StartsWith('{'))
        {
            if (lineTrimStart.EndsWith(']'))
            {
                combineWithNextLine = true;
                return;
            }
            else if (lineTrimStart.EndsWith('='))
            {
                combineWithNextLine = true;
                return;
            }
        }
        else if (nextLine.StartsWith('}'))
        {
            if (line.IndexOf('{') > -1)
            {
                combineWithNextLine = true;
                return;
            }
        }
        else
        {
            combineWithNextLine = true;
            return;
        }
    }

    /// <summary>
    /// Rewrites boxed Java types and their helper calls. First java.lang-qualified wrapper names
    /// are shortened and Boolean.TRUE/FALSE become literals. For a C# target, parse, toString and
    /// valueOf calls are then mapped. With the wrapper option on, the remaining type uses become
    /// optional forms.
    /// </summary>
    private static void ConvertWrapperTypes(ref string line)
    {
        if (line.IndexOf('.') > -1)
        {
            if (StringExtensions.IndexOfOrdinal(line, "java.lang.") > -1)
            {
                line = StringHelper.ReplaceWord(line, "java.lang.Boolean", "Boolean", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Double", "Double", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Integer", "Integer", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Long", "Long", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Short", "Short", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Character", "Character", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Float", "Float", true, true);
                line = StringHelper.ReplaceWord(line, "java.lang.Byte", "Byte", true, true);
            }
        }

        if (line.IndexOf('.') > -1)
        {
            line = StringHelper.ReplaceWord(line, "Boolean.TRUE", "true", true, true);
            line = StringHelper.ReplaceWord(line, "Boolean.FALSE", "false", true, true);
        }

        if (LanguageSettings.TargetIsCSharp)
        {
            if (line.IndexOf('.') > -1)
            {
                line = StringHelper.ReplaceWord(line, "Boolean.parseBoolean", "bool.Parse", true, true);
                line = StringHelper.ReplaceWord(line, "Double.parseDouble", "double.Parse", true, true);
                line = StringHelper.ReplaceWord(line, "Float.parseFloat", "float.Parse", true, true);

                line = StringHelper.ReplaceWord(line, "Boolean.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Boolean.valueOf", "System.Convert.ToBoolean", true, true);
                line = StringHelper.ReplaceWord(line, "Byte.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Byte.valueOf", "System.Convert.ToSByte", true, true);
                line = StringHelper.ReplaceWord(line, "Character.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Character.valueOf", "System.Convert.ToChar", true, true);
                line = StringHelper.ReplaceWord(line, "Double.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Double.valueOf", "System.Convert.ToDouble", true, true);
                line = StringHelper.ReplaceWord(line, "Float.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Float.valueOf", "System.Convert.ToSingle", true, true);
                line = StringHelper.ReplaceWord(line, "Integer.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Integer.valueOf", "System.Convert.ToInt32", true, true);
                line = StringHelper.ReplaceWord(line, "Long.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Long.valueOf", "System.Convert.ToInt64", true, true);
                line = StringHelper.ReplaceWord(line, "Short.toString", "System.Convert.ToString", true, true);
                line = StringHelper.ReplaceWord(line, "Short.valueOf", "System.Convert.ToInt16", true, true);
            }

            // Each parse call is examined by its arguments. With one argument only the method name
            // changes, for example Integer.parseInt(s) becomes int.Parse(s). With two arguments
            // and a literal radix of 2, 8, 10 or 16, for example Integer.parseInt(s, 16), it
            // becomes System.Convert.ToInt32(s, 16). Any other radix expression leaves the call
            // unchanged.
            foreach (string key in ParseMethodReplacements.Keys)
            {
                int keyIndex = -1;
                while ((keyIndex = StringHelper.IndexOfWord(line, key + "(", keyIndex + 1, true)) > -1)
                {
                    if (AppCore.CancellationRequested) { return; }

                    int openBraceFirst = line.IndexOf('(', keyIndex);
                    // Without a matching ')', nothing is replaced and the search goes on after
                    // this occurrence.
                    int closeBracketLast = BracketHelper.FindClosingBracket(line, openBraceFirst);
                    if (closeBracketLast > -1)
                    {
                        List<string> parameters = StringHelper.SplitTopLevel(BracketHelper.GetBracketContents(line, openBraceFirst, closeBracketLast), ',', false);
                        if (parameters.Count == 1)
                        {
                            line = StringExtensions.ReplaceAt(line, keyIndex, key.Length, ParseMethodReplacements[key]);
                        }
                        else if (parameters.Count == 2)
                        {
                            string baseValue = parameters[1].Trim();
                            if (baseValue == "2" || baseValue == "8" || baseValue == "10" || baseValue == "16")
                            {
                                string replaceMethod;
                                switch (key)
                                {
                                    case "Byte.parseByte":
                                        replaceMethod = "ToSByte";
                                        break;
                                    case "Integer.parseInt":
                                        replaceMethod = "ToInt32";
                                        break;
                                    case "Long.parseLong":
                                        replaceMethod = "ToInt64";
                                        break;
                                    case "Short.parseShort":
                                        replaceMethod = "ToInt16";
                                        break;
                                    default:
                                        replaceMethod = "";
                                        break;
                                }

                                if (replaceMethod.Length > 0)
                                {
                                    line = StringExtensions.ReplaceAt(line, keyIndex, key.Length, "System.Convert." + replaceMethod);
                                }
                            }
                        }
                    }
                }
            }

        }

        if (Options.JavaToCSharpConversionOptions.UseStdOptionalForWrapperTypes)
        {


            // Each boxed name found as a word is replaced unless it is part of a qualified name or
            // is followed by '.', so static member access such as Integer.MAX_VALUE is kept. For
            // example "Integer x" becomes "std::optional<int> x". The replacement no longer holds
            // the key word, so the search does not find it again.
            foreach (string typeStatement in BoxedTypeReplacements.Keys)
            {
                int typeIndex = -1;
                while ((typeIndex = StringHelper.IndexOfWord(line, typeStatement, typeIndex + 1, true)) > -1)
                {
                    if (AppCore.CancellationRequested) { return; }

                    if (!Options.JavaToCSharpConversionOptions.UseStdOptionalForWrapperTypes)
                    {
                        break;
                    }

                    string optionalType = "std::" + BoxedTypeReplacements[typeStatement];

                    // A method reference such as Integer::parseInt is rewritten to the type from
                    // JavaTypeInfo.GetPrimitiveType followed by '.'.
                    if (StringHelper.NextNonSpaceChar(line, typeIndex + typeStatement.Length) == ':' && StringHelper.StartsWithAt(line, typeIndex + typeStatement.Length, "::", false, true))
                    {
                        string retrunArrayType = JavaTypeInfo.GetPrimitiveType(typeStatement);
                        line = StringExtensions.ReplaceAt(line, typeIndex, typeStatement.Length + "::".Length, retrunArrayType + ".");
                    }
                    else if (!TypeLookup.IsQualifiedNameAt(line, typeIndex, typeStatement, false))
                    {
                        int wordEndIndex = typeIndex + typeStatement.Length;

                        if (wordEndIndex == line.Length || StringHelper.StartsWithAt(line, wordEndIndex, "...", false, true) || line[wordEndIndex] != '.') //method/class exception for static variables starting with these keywords.
                        {
                            // Inside angle brackets, with the option checked here on, the type
                            // from JavaTypeInfo.GetPrimitiveType is used instead of the optional form.
                            if (Options.ConversionOptions.UsePrimitivesForGenericTypeArgs && BracketHelper.IsInsideBrackets(line, typeIndex, BracketType.Angle))
                            {
                                line = StringExtensions.ReplaceAt(line, typeIndex, typeStatement.Length, JavaTypeInfo.GetPrimitiveType(typeStatement));
                            }
                            else
                            {
                                line = StringExtensions.ReplaceAt(line, typeIndex, typeStatement.Length, optionalType);
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Turns a Java text block that opens at the end of line into a token and stores the block's
    /// lines, formatted for the target language, in TextBlocks. Example for a C++ target: "String s
    /// = \"\"\"", then "  hello", then "  \"\"\";" become "String s = &lt;token&gt;;" with the
    /// stored lines LR"(hello and )". Every consumed line is set to "ignore".
    /// </summary>
    private static void ConvertTextBlock(ref string line, List<string> lines, int lineIndex)
    {
        if (StringExtensions.EndsWithOrdinal(line.TrimEnd(), TextBlockDelimiter))
        {
            int minScopeCount = 2;

            int scopeStart = -1;
            int keywordLineIndex = -1;
            // Scans forward from the line after the opening delimiter, escaping quotes in each
            // line and tracking the smallest indentation, until the line holding the closing
            // delimiter.
            int r = lineIndex + 1;
            while (r < lines.Count)
            {
                string contentLine = (lines[r].TrimEnd());

                string whiteSpaceStart = StringHelper.GetLeadingWhitespace(contentLine);

                // scopeStart ends as the smallest leading-whitespace width among the non-blank
                // scanned lines, the closing line included. Example: content lines indented 12 and 16 with
                // the closing delimiter at 12 give 12, and the line at 16 keeps 4 spaces.
                if (scopeStart == -1 && contentLine.Length > 0)
                {
                    scopeStart = whiteSpaceStart.Length;
                }
                else
                {
                    if (contentLine.Length > 0 && whiteSpaceStart.Length < scopeStart)
                    {
                        scopeStart = whiteSpaceStart.Length;
                    }
                }

                int idxOfBlock = -1;
                // Finds the first unescaped delimiter on the line; an escaped one is passed over
                // and the search goes on after it.
                while ((idxOfBlock = StringExtensions.IndexOfOrdinal(contentLine, TextBlockDelimiter, idxOfBlock + 1)) > -1)
                {
                    if (!IsEscaped(contentLine, idxOfBlock))
                    {
                        keywordLineIndex = r;
                        break;
                    }
                }

                int idxSlash = -1;
                // Each unescaped quote before the closing delimiter gets a backslash. The scan
                // stops at the closing delimiter itself, so it is never escaped, and idxOfBlock
                // moves by one for each backslash inserted before it.
                while ((idxSlash = contentLine.IndexOf('"', idxSlash + 1)) > -1)
                {
                    if (keywordLineIndex > -1 && idxSlash == idxOfBlock)
                    {
                        break;
                    }

                    if (!IsEscaped(contentLine, idxSlash))
                    {
                        contentLine = contentLine.Insert(idxSlash, "\\");
                        idxSlash++;

                        if (keywordLineIndex > -1)
                        {
                            idxOfBlock++;
                        }
                    }

                    int endCheckIndex;
                    if (keywordLineIndex > -1)
                    {
                        endCheckIndex = idxOfBlock - 1;
                    }
                    else
                    {
                        endCheckIndex = contentLine.Length - 1;
                    }

                    int iCount = 1; //closing element
                    // Walks the run of characters right after the quote just handled, escaping
                    // each further unescaped quote and stepping over already escaped ones. It
                    // stops at the first other character or at the closing delimiter, and moves
                    // endCheckIndex and idxOfBlock by one per inserted backslash.
                    for (int i = idxSlash + 1; i <= endCheckIndex; i++)
                    {
                        if (contentLine[i] == '"')
                        {
                            if (!IsEscaped(contentLine, i))
                            {
                                contentLine = contentLine.Insert(i, "\\");
                                idxSlash++;
                                i++;
                                endCheckIndex++;
                                if (keywordLineIndex > -1)
                                {
                                    idxOfBlock++;
                                }
                            }
                            iCount++;
                        }
                        else if (contentLine[i] == '\\' && i + 1 < contentLine.Length && contentLine[i + 1] == '"')
                        {
                            if (i + 1 == idxOfBlock)
                            {
                                break;
                            }

                            if (IsEscaped(contentLine, i + 1))
                            {
                                iCount++;
                                i++;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (iCount > minScopeCount)
                    {
                        minScopeCount = iCount;
                        StringHelper.Repeat(iCount + 1, "\"");
                    }
                }

                // The escaped text is written back into lines, and the copying loop below reads it
                // from there.
                lines[r] = contentLine;

                // The scan stops at the closing line. If none is found, keywordLineIndex stays -1,
                // the copying loop below does nothing and the token maps to an empty list.
                if (keywordLineIndex > -1)
                {
                    break;
                }

                r++;
            }

            int index = StringExtensions.LastIndexOfOrdinal(line, TextBlockDelimiter);
            // The token is a fixed prefix plus the current TextBlocks.Count; TryAdd leaves an
            // entry already present under that token in place.
            string token = "DorbevoTextBlockTemp" + TextBlocks.Count.ToString();
            TextBlocks.TryAdd(token, new List<string>());
            // The delimiter is replaced by the token. The literal text stays in TextBlocks until
            // ExpandTextBlocks expands the token again.
            line = StringExtensions.ReplaceAt(line, index, TextBlockDelimiter.Length, token);

            // Each block line loses the common indentation. A line with less leading whitespace
            // than scopeStart, such as a shorter blank line, is not cut.
            for (int i = lineIndex + 1; i <= keywordLineIndex; i++)
            {
                string blockLine = lines[i].TrimEnd();

                if (StringHelper.GetLeadingWhitespace(blockLine).Length >= scopeStart)
                {
                    blockLine = blockLine.Substring(scopeStart);
                }

                int idxOfReplacementValue = -1;

                // A "\s" escape becomes a single space only when its backslash is not itself
                // escaped, for example "a\sb" becomes "a b" while "a\\sb" stays.
                while ((idxOfReplacementValue = StringExtensions.IndexOfOrdinal(blockLine, "\\s", idxOfReplacementValue + 1)) > -1)
                {
                    if (IsEscaped(blockLine, idxOfReplacementValue + 1))
                    {
                        blockLine = StringExtensions.ReplaceAt(blockLine, idxOfReplacementValue, "\\s".Length, " ");
                    }
                }

                int idxOfQuote = -1;
                // An escaped quote becomes a doubled quote for C#, suited to a verbatim string,
                // and a bare quote for C++, suited to a raw string. The Java target keeps it.
                while ((idxOfQuote = StringExtensions.IndexOfOrdinal(blockLine, @"\""", idxOfQuote + 1)) > -1)
                {
                    if (IsEscaped(blockLine, idxOfQuote + 1))
                    {
                        if (LanguageSettings.TargetIsCSharp)
                        {
                            blockLine = StringExtensions.ReplaceAt(blockLine, idxOfQuote, 2, @"""""");
                        }
                        else if (!LanguageSettings.TargetIsJava && LanguageSettings.TargetIsCPlusPlus)
                        {
                            blockLine = blockLine.Remove(idxOfQuote, 1);
                            idxOfQuote--;
                        }
                    }
                }

                // On the closing line, the text after the delimiter, such as ";", is appended to
                // the opening line after the token. The text before it is stored with the target's
                // closing form: a quote for C#, the delimiter for Java, or )" for C++. If the
                // block has only this line, the opening form is added as well.
                if (i == keywordLineIndex)
                {
                    if (!LanguageSettings.TargetIsJava)
                    {
                        blockLine = blockLine.Replace(@"\\", @"\");
                    }
                    int lastIndexOfTextBlock = StringExtensions.LastIndexOfOrdinal(blockLine, TextBlockDelimiter);

                    line = line + blockLine.Substring(lastIndexOfTextBlock + TextBlockDelimiter.Length);

                    string blockTextFinal = blockLine.Substring(0, lastIndexOfTextBlock);
                    if (LanguageSettings.TargetIsCSharp)
                    {
                        //This will make indentations not match since @"" keeps original whitespacing.
                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(@"@""" + blockTextFinal + "\"");
                        }
                        else
                        {
                            TextBlocks[token].Add(blockTextFinal + "\"");
                        }
                    }
                    else if (LanguageSettings.TargetIsJava)
                    {
                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(TextBlockDelimiter + blockTextFinal + TextBlockDelimiter);
                        }
                        else
                        {
                            TextBlocks[token].Add(blockTextFinal + TextBlockDelimiter);
                        }
                    }
                    else if (LanguageSettings.TargetIsCPlusPlus)
                    {
                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(@"LR""(" + blockTextFinal + ")\"");
                        }
                        else
                        {
                            TextBlocks[token].Add(blockTextFinal + ")\"");
                        }
                    }
                }
                else
                {
                    // A line ending in one unescaped backslash is a Java line continuation. For
                    // every target the backslash is replaced by closing the literal, a '+', and
                    // reopening it, for example )" + LR"( for C++.
                    bool potentialDoubleQuotedLiteral = false;
                    if (blockLine.EndsWith('\\') && !IsEscaped(blockLine, blockLine.Length - 1))
                    {
                        potentialDoubleQuotedLiteral = true;
                    }

                    // Doubled backslashes collapse to one for non-Java targets, after the
                    // trailing-backslash test above has run on the uncollapsed text.
                    if (!LanguageSettings.TargetIsJava)
                    {
                        blockLine = blockLine.Replace(@"\\", @"\");
                    }

                    if (LanguageSettings.TargetIsCSharp)
                    {
                        if (potentialDoubleQuotedLiteral)
                        {
                            blockLine = blockLine.Substring(0, blockLine.Length - 1) + "\" + @\"";
                        }

                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(@"@""" + blockLine);
                        }
                        else
                        {
                            TextBlocks[token].Add(blockLine);
                        }
                    }
                    else if (LanguageSettings.TargetIsJava)
                    {
                        if (potentialDoubleQuotedLiteral)
                        {
                            blockLine = blockLine.Substring(0, blockLine.Length - 1) + "\"\"\" + \"\"\"";
                        }

                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(TextBlockDelimiter + blockLine);
                        }
                        else
                        {
                            TextBlocks[token].Add(blockLine);
                        }
                    }
                    else if (LanguageSettings.TargetIsCPlusPlus)
                    {
                        if (potentialDoubleQuotedLiteral)
                        {
                            blockLine = blockLine.Substring(0, blockLine.Length - 1) + ")\" + LR\"(";
                        }

                        if (i == lineIndex + 1)
                        {
                            TextBlocks[token].Add(@"LR""(" + blockLine);
                        }
                        else
                        {
                            TextBlocks[token].Add(blockLine);
                        }
                    }
                }

                // Consumed lines become the "ignore" sentinel, which the main loop in CleanUpCode
                // drops.
                lines[i] = "ignore";
            }
        }
    }

    /// <summary>
    /// Returns the dictionary's own key collection, which reflects later additions and clears.
    /// </summary>
    internal static System.Collections.Generic.IEnumerable<string> TextBlockTokens
    {
        get
        {
            return TextBlocks.Keys;
        }
    }

    /// <summary>
    /// Replaces every token occurrence in line with its stored lines and appends the result to
    /// output. Each occurrence starts a new CRLF line with the text before it, followed by the
    /// stored lines joined by CRLF. The text after the last token is appended at the end. Example:
    /// "s = T;" with stored lines A and B gives "\r\ns = A\r\nB;". Returns false and leaves output
    /// untouched when no token occurs.
    /// </summary>
    internal static bool ExpandTextBlocks(string line, StringBuilder output)
    {
        bool replaceHappened = false;
        foreach (string key in TextBlocks.Keys)
        {
            int tokenPosition;
            // The search restarts at 0 on the shortened line, so several occurrences of the same
            // token are all replaced.
            while ((tokenPosition = StringHelper.IndexOfWord(line, key, 0, true)) > -1)
            {
                replaceHappened = true;
                output.Append("\r\n" + line.Substring(0, tokenPosition));

                for (int i = 0; i < TextBlocks[key].Count; i++)
                {
                    if (i > 0)
                    {
                        output.Append("\r\n");
                    }

                    output.Append(TextBlocks[key][i]);
                }

                int newIndexPosition = tokenPosition + key.Length;
                // A token at the very end leaves nothing to carry on, so the rest becomes empty
                // and the next key is tried.
                if (newIndexPosition == line.Length)
                {
                    line = string.Empty;
                    break;
                }

                line = line.Substring(newIndexPosition);
            }
        }

        if (replaceHappened)
        {
            output.Append(line);
        }

        return replaceHappened;
    }

    internal static bool IsTextBlockToken(string token)
    {
        return TextBlocks.ContainsKey(token);
    }

    /// <summary>
    /// Moves explicit generic arguments after the method name, for example
    /// "Collections.&lt;String&gt;emptyList()" becomes "Collections.emptyList&lt;String&gt;()". The
    /// name is removed from after the '&gt;' and inserted right after the '.'. Nothing changes when
    /// no identifier followed by '(' comes after the closing '&gt;'.
    /// </summary>
    private static void MoveExplicitGenericArguments(ref string line)
    {
        int genericStart = -1;
        while ((genericStart = StringHelper.IndexOfCode(line, ".<", genericStart + 1, true)) > -1)
        {
            if (AppCore.CancellationRequested) { return; }

            int genericEnd = BracketHelper.FindClosingAngleBracket(line, genericStart + 1);
            if (genericEnd > -1 && genericEnd < line.Length - 1)
            {
                string methodName = IdentifierHelper.GetIdentifierForwards(line, genericEnd + 1);

                if (methodName.Length > 0)
                {
                    int iniIndex = StringExtensions.IndexOfOrdinal(line, methodName, genericEnd);
                    if (StringHelper.NextNonSpaceChar(line, iniIndex + methodName.Length) == '(')
                    {
                        line = line.Remove(iniIndex, methodName.Length);
                        line = line.Insert(genericStart + 1, methodName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the backslashes right before index and returns true when their number is odd. For
    /// example a quote after one backslash is escaped, after two it is not, and index 0 is never
    /// escaped.
    /// </summary>
    private static bool IsEscaped(string text, int index)
    {
        bool prevCharIsBackSlash = false;
        if (index > 0)
        {
            for (int j = index - 1; j >= 0; j--)
            {
                if (text[j] == '\\')
                {
                    prevCharIsBackSlash = !prevCharIsBackSlash;
                }
                else
                {
                    break;
                }
            }
        }
        return prevCharIsBackSlash;
    }

    /// <summary>
    /// Both start and end of a run clear the text block table, so tokens from one run cannot be
    /// expanded in another.
    /// </summary>
    internal static void Initialize() => ResetTextBlocks();
    internal static void Finish() => ResetTextBlocks();
}
