/*
 * Produces the final C++ text for one unit of already partly converted source. The text is split
 * into statements, and each one runs in order through special-case handling, comment handling and
 * a fixed chain of type, operator, method-call, keyword, literal, cast, literal-suffix and
 * formatting rewrites. Each result is appended to a StringBuilder with CRLF separators. A
 * statement can consume later statements by overwriting them with "ignore", and the loop then
 * skips them. An exception inside one statement is caught and recorded, and the loop continues
 * with the next statement. After the loop, the whole text gets the string-literals `using`, scope
 * adjustment, leading text, a module line or header guard, and the project header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JavaToCPlusLogic;
using JavaToCPlusTranslator;
using CastConversion = JavaToCPlusLogic.OtherReplacements;
using CommentHandling = CommentHelper;

public static class FinalPass
{
    /// <summary>
    /// `isSourceFile` chooses between source-file and header handling.
    /// `processFieldInitializationOnly` turns off progress reporting and cancellation checks. The
    /// method returns an empty string if conversion is suspended.
    /// </summary>
    public static string Execute(string someSource, bool isSourceFile, string className, bool processFieldInitializationOnly = false)
    {
        int startTickCount = Environment.TickCount;
        System.Text.StringBuilder result = new System.Text.StringBuilder(someSource.Length);
        string convertedLine = "";
        // Set by the special-case handler. On the next statement longer than one character it
        // moves into `appendToPreviousLine`, and that statement is then joined to the previous
        // output line without a line break.
        bool appendNextStatementToThisLine = false;

        List<string> blockStatements = TextUtility.SplitIntoStatements(someSource);

        int progressCounter = 0;
        // True after a `public:`, `protected:` or `private:` label, and false again at a statement
        // starting with '{'. While it is true, ConvertAccessModifiers is skipped.
        bool inPublicProtectedOrPrivateSection = false;
        bool detailedLogging = ProcessDiagnostics.ProcessDiagnostics.DetailedLoggingProcessOutputMode;

        // Set by ConvertStringLiterals. For source files it causes `using namespace
        // std::literals::string_literals;` to be prepended.
        bool hasRequiredStdCPlus = false;

        // `i` starts at -1 and is incremented at the top of the loop, so every `continue` still
        // moves to the next statement. ProcessBlockStatement gets `i` by ref and can move it
        // further ahead.
        int i = -1;
        while (i < blockStatements.Count - 1)
        {
            // Suspension throws away everything produced so far.
            if (AppCore.SuspendConversionProcess)
            {
                return "";
            }
            i++;
            // A separate copy is passed by ref to IsProxyStatement, so changes made there do not
            // move the loop index.
            int blockIndex = i;

            string conditionalStatement = blockStatements[i];

            // "ignore" marks a statement that an earlier statement has already consumed.
            if (conditionalStatement == "ignore")
            {
                continue;
            }

            if (detailedLogging)
            {
                ProcessDiagnostics.ProcessDiagnostics.LogStatement(conditionalStatement, "FinalPass.Execute", className, false);
            }

            StatisticsCollector.StatisticsCollector.BeginStatement();

            bool appendToPreviousLine = false;
            bool isBlockOpeningLine = false;
            string conversionIndicator = "";

            try
            {
                bool isCommentLine = false;
                bool conversionIsComplete = false;
                if (string.IsNullOrWhiteSpace(conditionalStatement) == false)
                {
                    ConversionSettings.CurrentSourceLine = conditionalStatement;

                    // Statements of a single character, such as a lone brace, skip cleanup,
                    // special-case handling and comment detection.
                    if (conditionalStatement.Trim().Length > 1)
                    {
                        SourceCleanup.RemoveSpacingBetweenSourceCharactersAlteredByParser(ref conditionalStatement);

                        if (appendNextStatementToThisLine)
                        {
                            appendToPreviousLine = true;
                            appendNextStatementToThisLine = false;
                        }

                        // The special-case handler can finish the statement itself. It can also
                        // supply `convertedLine`, which is appended after the statement when there
                        // is no conversion indicator.
                        SpecialMiddlePassCaseHandling.HandleSpecialCase(ref conditionalStatement, out convertedLine, out conversionIsComplete, out appendNextStatementToThisLine);

                        if (conversionIsComplete == false && TextUtility.StartsWithCode(conditionalStatement, 0, CommentHandling.CommentPrefix, true, true))
                        {
                            // A commented-out statement that IsDuplicateCommentedStatement reports
                            // as a duplicate produces no output.
                            if (SpecialMiddlePassCaseHandling.IsDuplicateCommentedStatement(blockStatements, conditionalStatement, i))
                            {
                                continue;
                            }
                            if (TextUtility.StartsWithCode(conditionalStatement, 0, CommentHandling.CommentPrefix + "static_assert", true, true))
                            {
                                // A commented-out `static_assert` is uncommented by stripping
                                // every leading '/', and it is then converted like code.
                                conditionalStatement = TextUtility.GetLeadingWhiteSpace(conditionalStatement) + conditionalStatement.TrimStart().TrimStart('/');
                            }
                            else
                            {
                                isCommentLine = true;
                            }
                        }
                    }

                    if (conversionIsComplete == false)
                    {
                        if (isCommentLine == false)
                        {
                            // The ':' check is a quick filter before the three label tests.
                            if (inPublicProtectedOrPrivateSection == false && conditionalStatement.IndexOf(':') > -1 && (TextUtility.StartsWithCode(conditionalStatement, 0, "public:", true, true) || TextUtility.StartsWithCode(conditionalStatement, 0, "protected:", true, true) || TextUtility.StartsWithCode(conditionalStatement, 0, "private:", true, true)))
                            {
                                inPublicProtectedOrPrivateSection = true;
                            }
                            else if (inPublicProtectedOrPrivateSection && TextUtility.StartsWithCode(conditionalStatement, 0, '{', true))
                            {
                                inPublicProtectedOrPrivateSection = false;
                            }
                        }

                        // The conversion chain runs only for code: not comments, not preprocessor
                        // lines, and not single-character statements.
                        if (conditionalStatement.Trim().Length > 1 && isCommentLine == false && TextUtility.StartsWithCode(conditionalStatement, 0, '#', true) == false)
                        {
                            // Progress is counted per converted statement. On cancellation a
                            // notice is appended and the loop stops, but the post-processing after
                            // the loop still runs on the partial output.
                            if (processFieldInitializationOnly == false && ConversionSettings.IsProjectConversion)
                            {
                                progressCounter++;
                                if (AppCore.ReportProgressAndCheckCancellation(progressCounter))
                                {
                                    AppCore.AppendCancellationNotice(result);
                                    break;
                                }
                            }

                            // The trailing comment is removed and kept as `conversionIndicator`.
                            // It is written back after the statement's output near the end of the
                            // loop.
                            CommentHandling.ExtractTrailingComment(ref conditionalStatement, out conversionIndicator);
                            ConversionSettings.CurrentStatement = conditionalStatement;
                            JavaConversion.MoveInnerClassExtendingOuter(ref conditionalStatement, blockStatements, i, ref conversionIndicator);
                            if (conversionIndicator.Length > 0)
                            {
                                ConversionHelpers.ProcessConversionComment(ref conditionalStatement, blockStatements, i, ref conversionIndicator);
                            }

                            // A namespace line that opens its block is marked complete and treated
                            // as a block-opening line. It skips the conversion chain, formatting
                            // and block processing.
                            if (OrdinalText.StartsWith(conditionalStatement, LanguageConstant.NamespaceKeyword + " ") && conditionalStatement.IndexOf('{') > -1)
                            {
                                isBlockOpeningLine = true;
                                conversionIsComplete = true;
                            }
                            else
                            {
                                if (BlockStatementHelpers.IsProxyStatement(conditionalStatement, blockStatements, ref blockIndex, conversionIndicator))
                                {
                                    continue;
                                }
                                // A chained constructor call is marked in the indicator. The
                                // marker text is removed, and if the next non-blank statement is
                                // '{', the statement after it is appended to this header as an
                                // initializer and marked "ignore". For example, `Foo(int x)`, `{`,
                                // `Bar(x);` gives `Foo(int x) : Bar(x)`. A trailing comment on
                                // that follower is merged into the indicator with " - ".
                                if (conversionIndicator.Contains("Dorbevo note: chained constructor call")) // deal with constructor chain calls
                                {
                                    conversionIndicator = conversionIndicator.Replace("Dorbevo note: chained constructor call", ""); // we don't want this to appear in comment
                                    int nextNonBlankLine = BlockStatementHelpers.NextNonBlankStatementIndex(blockStatements, i + 1);
                                    if (nextNonBlankLine > -1 && TextUtility.StartsWithCode(blockStatements[nextNonBlankLine], 0, '{', true))
                                    {
                                        int nextNextNonBlankLine = BlockStatementHelpers.NextNonBlankStatementIndex(blockStatements, nextNonBlankLine + 1);
                                        if (nextNextNonBlankLine > -1)
                                        {
                                            string follower = blockStatements[nextNextNonBlankLine].Trim();
                                            string followerComment;
                                            CommentHandling.ExtractTrailingComment(ref follower, out followerComment);
                                            if (followerComment.Length > 0)
                                            {
                                                if (string.IsNullOrWhiteSpace(conversionIndicator))
                                                {
                                                    conversionIndicator = followerComment;
                                                }
                                                else
                                                {
                                                    conversionIndicator = conversionIndicator + " - " + followerComment;
                                                }
                                            }
                                            // a lambda argument may continue over the following statements:
                                            if (follower.EndsWith(';') == false && TextUtility.IndexOfCode(follower, "[&]", 0, true) > -1)
                                            {
                                                // If the follower's parentheses do not close on its
                                                // own line, the following statements are
                                                // concatenated, trimmed and stripped of trailing
                                                // comments, until the matching ')' appears. Each
                                                // consumed statement becomes "ignore". Text after
                                                // the ')' other than a lone ';' is put back into the
                                                // last consumed statement, and the follower is cut
                                                // just after the ')'.
                                                int leftParenthesisIndex = follower.IndexOf('(');
                                                int rightParenthesisIndex = ParenthesisMatcher.FindMatchingRightParenthesis(follower, leftParenthesisIndex);
                                                if (rightParenthesisIndex == -1) // then get all to the right parentheses
                                                {
                                                    for (int expressionContinuationLineNumber = nextNextNonBlankLine + 1; expressionContinuationLineNumber < blockStatements.Count; expressionContinuationLineNumber++)
                                                    {
                                                        string expressionContinuationTrimmedLine = blockStatements[expressionContinuationLineNumber].Trim();
                                                        string expressionContinuationComment;
                                                        CommentHandling.ExtractTrailingComment(ref expressionContinuationTrimmedLine, out expressionContinuationComment);
                                                        follower += expressionContinuationTrimmedLine;
                                                        blockStatements[expressionContinuationLineNumber] = "ignore";
                                                        rightParenthesisIndex = ParenthesisMatcher.FindMatchingRightParenthesis(follower, leftParenthesisIndex);
                                                        if (rightParenthesisIndex > -1)
                                                        {
                                                            if (rightParenthesisIndex + 1 < follower.Length)
                                                            {
                                                                string remainder = follower.Substring(rightParenthesisIndex + 1);
                                                                if (remainder.Trim() != ";")
                                                                {
                                                                    blockStatements[expressionContinuationLineNumber] = TextUtility.GetLeadingWhiteSpace(expressionContinuationTrimmedLine) + remainder;
                                                                }
                                                            }
                                                            follower = follower.Substring(0, rightParenthesisIndex + 1);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            // Trailing ';' and spaces are trimmed so that the call
                                            // reads as a member initializer after " : ".
                                            conditionalStatement += (" : " + follower.TrimEnd(';', ' '));
                                            blockStatements[nextNextNonBlankLine] = "ignore";
                                        }
                                    }
                                }

                                // `java::io::Closeable` is shortened to `Closeable` unless the
                                // type-mapping option keeps it qualified.
                                if (Options.TypeMapping.KeepQualifiedCloseable == false)
                                {
                                    conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "java::io::Closeable", "Closeable", true, true);
                                }
                                // The Optional primitive types map to `std::optional`, in both
                                // their qualified and bare forms. Each qualified form is replaced
                                // before its bare form.
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "java::util::OptionalInt", "std::optional<int>", true, true);
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "OptionalInt", "std::optional<int>", true, true);
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "java::util::OptionalLong", "std::optional<DorbevoCoreTempLong>", true, true);
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "OptionalLong", "std::optional<DorbevoCoreTempLong>", true, true);
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "java::util::OptionalDouble", "std::optional<double>", true, true);
                                conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "OptionalDouble", "std::optional<double>", true, true);
                                // `=>` tokens are rewritten to `->`.
                                conditionalStatement = TextUtility.ReplaceToken(conditionalStatement, "=>", "->", true, true);

                                // A documentation comment that follows a `template` line is
                                // written to the output before the template line and then marked
                                // "ignore". The comment therefore comes out above the template.
                                if (TextUtility.StartsWithCode(conditionalStatement, 0, "template", true, true) && (i + 1 < blockStatements.Count) && ConversionHelpers.IsDocumentationComment(blockStatements[i + 1]))
                                {
                                    string commentLine = blockStatements[i + 1];
                                    commentLine = TextUtility.CleanLine(commentLine);
                                    result.Append("\r\n" + commentLine);
                                    blockStatements[i + 1] = "ignore";
                                }

                                // This fixed sequence of rewrites runs in order on every code
                                // statement. Each step sees the output of the steps before it.
                                FinalPassMapTypesToNewNames.MapTypes(ref conditionalStatement);
                                FinalPassRegularExpressions.ApplyExpressionPatterns(ref conditionalStatement);
                                BlockStatementHelpers.ConvertStatement(ref conditionalStatement);
                                OperatorConversion.ConvertOperators(ref conditionalStatement);
                                ConversionHelpers.ConvertOperators(ref conditionalStatement);
                                ConversionHelpers.ConvertMethodCalls(ref conditionalStatement);
                                ConversionHelpers.ConvertKeywords(ref conditionalStatement);
                                ConversionHelpers.ConvertMultiLineConstructs(ref conditionalStatement, blockStatements, i);
                                // ConvertMultiLineConstructs can replace the statement with
                                // "ignore" when its content has been merged elsewhere, and the
                                // statement is then dropped.
                                if (conditionalStatement == "ignore")
                                {
                                    continue;
                                }
                                ConversionHelpers.ConvertTypeNames(ref conditionalStatement);
                                ConversionHelpers.ConvertQualifiedNames(ref conditionalStatement);
                                ConversionHelpers.ConvertStringLiterals(ref conditionalStatement, ref hasRequiredStdCPlus);
                                // Inside an explicit access section the modifiers are left
                                // unconverted.
                                if (inPublicProtectedOrPrivateSection == false)
                                {
                                    ConversionHelpers.ConvertAccessModifiers(ref conditionalStatement);
                                }
                                CastConversion.ConvertCasts(ref conditionalStatement);
                                // Only a type header's bases: "Foo::class" in a statement is no header.
                                if (HeaderVariableScopeAdjustment.IsTypeHeader(conditionalStatement.Trim()))
                                {
                                    JavaConversion.MakeBaseClassesPublic(ref conditionalStatement);
                                }
                                JavaConversion.ConvertObjectPointers(ref conditionalStatement);
                                JavaConversion.RemoveVirtualFromOverrides(ref conditionalStatement);
                                JavaConversion.FixFloatLiterals(ref conditionalStatement);
                                JavaConversion.FixDoubleLiterals(ref conditionalStatement);
                                // Java digit separators become C++14 separators. For example,
                                // `1_000` becomes `1'000`.
                                BlockStatementHelpers.ReplaceNumericSeparators(ref conditionalStatement, '_', '\'');
                                StatisticsCollector.StatisticsCollector.CollectStatementResults(result);
                            }
                        }

                        // Statements not finished earlier get formatting, line cleanup and
                        // qualified-name mapping. Comment lines and block-opening lines skip the
                        // statement and identifier formatting.
                        if (conversionIsComplete == false)
                        {
                            if (isCommentLine == false && isBlockOpeningLine == false)
                            {
                                Options.Formatting.FormatStatement(ref conditionalStatement, blockStatements, i, false);
                            }
                            conditionalStatement = TextUtility.CleanLine(conditionalStatement);
                            if (isCommentLine == false && isBlockOpeningLine == false)
                            {
                                Options.Formatting.FormatIdentifiers(ref conditionalStatement);
                            }
                            if (isCommentLine)
                            {
                                bool commentHandled;
                                // WriteCommentLine can write the comment itself. In that case this
                                // statement produces no further output.
                                Options.Comments.WriteCommentLine(conditionalStatement, result, blockStatements, i, out commentHandled);
                                if (commentHandled)
                                {
                                    continue;
                                }
                            }
                            QualifiedNames.ApplyQualifiedNames(ref conditionalStatement);
                        }
                    }
                }

                // "DorbevoGlobalScope::" becomes the C++ global scope "::". A statement with no
                // ':' or not longer than the marker cannot contain it, so the replacement is
                // skipped. This runs for every statement, including comments and finished ones.
                if (conditionalStatement.IndexOf(':') > -1 && conditionalStatement.Length > "DorbevoGlobalScope".Length)
                {
                    conditionalStatement = TextUtility.ReplaceName(conditionalStatement, "DorbevoGlobalScope::", "::", true, true);
                }

                // Comment lines are formatted and then converted here, after the global-scope
                // replacement.
                if (isCommentLine)
                {
                    conditionalStatement = Options.Formatting.FormatComment(conditionalStatement);
                    ConversionHelpers.ConvertCommentLine(ref conditionalStatement);
                }

                // Block verification and block processing apply only to code lines.
                // ProcessBlockStatement can ask for the statement to be skipped, and it can
                // advance `i` past the statements it consumes.
                if (isCommentLine == false && isBlockOpeningLine == false)
                {
                    if (Options.Formatting.VerifyBlocks && isBlockOpeningLine == false)
                    {
                        Options.Formatting.VerifyBlock(conditionalStatement, blockStatements, i);
                    }
                    bool skipStatement;
                    Options.Formatting.ProcessBlockStatement(ref conditionalStatement, blockStatements, ref i, out skipStatement);
                    if (skipStatement)
                    {
                        continue;
                    }
                    Options.Output.ApplyOutputRules(ref conditionalStatement, blockStatements, i);
                }

                // OutputMerger can fold this statement into the previous output, in which case
                // nothing is appended separately.
                if (OutputMerger.TryMergeWithPrevious(conditionalStatement, result))
                {
                    continue;
                }

                // The first output line has no leading line break, and neither does a line that
                // continues the previous one.
                if (result.Length == 0 || appendToPreviousLine)
                {
                    result.Append(conditionalStatement);
                }
                else
                {
                    result.Append("\r\n" + conditionalStatement);
                }

                // The conversion indicator wins over `convertedLine`. `convertedLine` is cleared
                // only when it is written, so otherwise it carries over to a later statement.
                if (conversionIndicator.Length > 0)
                {
                    result.Append(" " + Options.Formatting.FormatComment(CommentHandling.CommentPrefix + conversionIndicator));
                }
                else if (convertedLine.Length > 0)
                {
                    result.Append(" " + convertedLine);
                    convertedLine = "";
                }
            }
            catch
            {
                // Any exception in one statement is recorded as not handled, and the loop
                // continues with the next statement.
                StatisticsCollector.StatisticsCollector.CalculateThisTranslationAsNotHandled(result);
            }
        }

        // Snippets can end without a trailing line break, but files cannot.
        if (ConversionSettings.IsSnippetConversion == false && OrdinalText.EndsWith(result.ToString(), "\r\n") == false)
        {
            result.Append("\r\n"); // make sure the file ends with a line break
        }

        if (isSourceFile)
        {
            if (hasRequiredStdCPlus)
            {
                // The `using` directive is added only to source files, never to headers, even when
                // string literals were converted.
                result.Insert(0, "using namespace std::literals::string_literals;\r\n\r\n");
            }
        }

        string convertedUnit = result.ToString();

        // Scope adjustment runs on the whole converted text at once, after every statement has
        // been appended.
        HeaderVariableScopeAdjustment.Adjust(ref convertedUnit);

        ConversionSettings.CurrentSourceLine = "";

        if (detailedLogging)
        {
            ProcessDiagnostics.ProcessDiagnostics.LogTiming(className, Environment.TickCount - startTickCount, "FP");
        }

        // Configured leading text goes in front, separately for headers and source files. Module
        // lines, guards and the project header added below end up before it.
        if (!isSourceFile && Options.Output.HeaderLeadingText.Length > 0)
        {
            convertedUnit = Options.Output.HeaderLeadingText + convertedUnit;
        }
        else if (isSourceFile && Options.Output.SourceLeadingText.Length > 0)
        {
            convertedUnit = Options.Output.SourceLeadingText + convertedUnit;
        }

        if (ConversionSettings.UseModules)
        {
            if (ConversionSettings.IsSnippetConversion)
            {
                // A snippet with no `export class` gets a notice comment. The notice is prepended
                // before the module line, so `export module snippet;` comes first.
                if (OrdinalText.IndexOf(convertedUnit, "export class ") == -1) // if none of the source code is exported
                {
                    convertedUnit = "//" + Options.Output.CommentMarker + ConversionHelpers.NoExportsNotice + "\r\n\r\n" + convertedUnit;
                }
                convertedUnit = "export module snippet;\r\n\r\n" + convertedUnit;
            }
            else
            {
                // Files get a module named from `className` by OutputFormat.GetModuleName.
                convertedUnit = "export module " + OutputFormat.GetModuleName(className) + ";\r\n\r\n" + convertedUnit;
            }
        }
        else if (ConversionSettings.IsSnippetConversion == false && isSourceFile == false)
        {
            if (Options.Headers.UsePragmaOnce)
            {
                convertedUnit = "#pragma once" + "\r\n\r\n" + convertedUnit;
            }
            else
            {
                convertedUnit = ConversionHelpers.AddIncludeGuards(convertedUnit, className);
            }
        }

        // The project header is prepended last, so it is the first text of the returned file.
        if (ConversionSettings.IsProjectConversion && ConversionSettings.IsSnippetConversion == false)
        {
            return AppCore.ProjectFileHeader + convertedUnit;
        }
        else
        {
            return convertedUnit;
        }
    }
}
