/*
 * Keeps the converter's persisted settings as static properties, most stored through AppSettings
 * with a fallback value, and uses the line-breaking settings to split long generated lines.
 * BreakLongLine runs four passes in a fixed order: control-structure conditions, method
 * declarations, method calls, then string concatenation. Each pass reads its own group of
 * settings, may shorten the ref line and inserts continuation lines into the shared list after
 * lineIndex. The Preview methods send a sample line through those passes: they save the affected
 * settings, write trial values, run BreakLongLine, join the output with CRLF and restore the saved
 * values.
 */
using System;
using System.Collections.Generic;

using RenameKind = LorriVik.IdentifierKind;
// The helpers this file calls under other names.
using Converter = Options.CPlusOptions;
using Renamer = IdiomaticNaming;
using CodeParser = IdentifierHelper;
using Identifier = StringHelper;
using TypeConverter = BracketHelper;

namespace Options;

/// <summary>
/// Every member is static, so the settings are shared by the whole process; while a Preview method
/// runs, any other reader of these properties sees the trial values instead of the stored ones.
/// </summary>
public static class ConverterOptions
{
    /// <summary>
    /// Built once when the class is first used, from the product name in upper case followed by a
    /// label; a product name "abc" would give "ABC NOTE: ". The message properties fall back to
    /// these and reset to them when given an empty string.
    /// </summary>
    private static readonly string NoteMarkerDefault = $"{AppCore.CurrentProductName.ToUpper()} NOTE: ";
    private static readonly string WarningMarkerDefault = $"{AppCore.CurrentProductName.ToUpper()} WARNING: ";
    private static readonly string TaskMarkerDefault = $"{AppCore.CurrentProductName.ToUpper()} TASK: ";
    /// <summary>
    /// Each *Key constant is the name a setting is stored under, so renaming one leaves any value
    /// already saved under the old name unread.
    /// </summary>
    private const string HeaderFilesTopKey = "add_to_top_of_header_files";

    public static string HeaderFilesTopText
    {
        get => AppSettings.GetString(HeaderFilesTopKey, "");
        // Keeps the stored text either empty or ending in CRLF: "// gen" is stored as "//
        // gen\r\n", while "" and "x\r\n" are stored unchanged. The value must not be null, because
        // the Length check runs on it first.
        set
        {
            if (value.Length == 0 || StringUtils.EndsWithOrdinal(value, "\r\n"))
                AppSettings.SetString(HeaderFilesTopKey, value);
            else
                AppSettings.SetString(HeaderFilesTopKey, value + "\r\n");
        }
    }

    private const string CppFilesTopKey = "add_to_top_of_.cpp_files";

    /// <summary>
    /// Same CRLF rule as HeaderFilesTopText, under its own key.
    /// </summary>
    public static string CppFilesTopText
    {
        get => AppSettings.GetString(CppFilesTopKey, "");
        set
        {
            if (value.Length == 0 || StringUtils.EndsWithOrdinal(value, "\r\n"))
                AppSettings.SetString(CppFilesTopKey, value);
            else
                AppSettings.SetString(CppFilesTopKey, value + "\r\n");
        }
    }

    private const string KeepConsoleOpenKey = "keep_console_open";

    /// <summary>
    /// Falls back to true; the two flags after it fall back to false.
    /// </summary>
    public static bool KeepConsoleOpen
    {
        get => AppSettings.GetBool(KeepConsoleOpenKey, true);
        set => AppSettings.SetBool(KeepConsoleOpenKey, value);
    }

    private const string SlashNLineEndingsKey = "slash_n_line_endings";

    public static bool SlashNLineEndings
    {
        get => AppSettings.GetBool(SlashNLineEndingsKey, false);
        set => AppSettings.SetBool(SlashNLineEndingsKey, value);
    }

    private const string CopyNonCodeFilesKey = "copy_non_code_files_in_folder_conversion";

    public static bool CopyNonCodeFiles
    {
        get => AppSettings.GetBool(CopyNonCodeFilesKey, false);
        set => AppSettings.SetBool(CopyNonCodeFilesKey, value);
    }

    private const string UseIncludeNamesKey = "use_include_names";

    /// <summary>
    /// A type used through a pointer is included in the source file as well as declared ahead in
    /// the header.
    /// </summary>
    public static bool UseIncludeNames
    {
        // Unlike the other settings here, this flag goes through DorbevoOptions.GetOption and
        // SetOption instead of AppSettings.
        get => DorbevoOptions.GetOption(UseIncludeNamesKey, false);
        set => DorbevoOptions.SetOption(UseIncludeNamesKey, value);
    }

    private const string NoteMessageKey = "note_message";

    public static string NoteMessage
    {
        get => AppSettings.GetString(NoteMessageKey, NoteMarkerDefault);
        // Setting "" does not clear the marker; it stores NoteMarkerDefault again. WarningMessage
        // and TaskMessage below follow the same rule with their own defaults.
        set
        {
            if (value.Length > 0)
                AppSettings.SetString(NoteMessageKey, value);
            else
                AppSettings.SetString(NoteMessageKey, NoteMarkerDefault);
        }
    }

    private const string WarningMessageKey = "warning_message";

    public static string WarningMessage
    {
        get => AppSettings.GetString(WarningMessageKey, WarningMarkerDefault);
        set
        {
            if (value.Length > 0)
                AppSettings.SetString(WarningMessageKey, value);
            else
                AppSettings.SetString(WarningMessageKey, WarningMarkerDefault);
        }
    }

    private const string TaskMessageKey = "task_message";

    public static string TaskMessage
    {
        get => AppSettings.GetString(TaskMessageKey, TaskMarkerDefault);
        set
        {
            if (value.Length > 0)
                AppSettings.SetString(TaskMessageKey, value);
            else
                AppSettings.SetString(TaskMessageKey, TaskMarkerDefault);
        }
    }

    private const string TabSizeKey = "tab_size";

    /// <summary>
    /// Falls back to 4 when unset.
    /// </summary>
    public static int TabSize
    {
        get => AppSettings.GetInt(TabSizeKey, 4);
        set
        {
            // The setter also hands the new size to Indentation.SetTabSize. A size written
            // straight into AppSettings under this key would skip that step.
            AppSettings.SetInt(TabSizeKey, value);
            Indentation.SetTabSize(value);
        }
    }

    private const string LeadingWhiteSpaceTabsKey = "leading_white_space_tabs";

    public static bool LeadingWhiteSpaceTabs
    {
        // Only the fallback passed to AppSettings depends on the target language: false for Python
        // and true for every other target.
        get
        {
            if (TargetLanguage.IsPython)
                return AppSettings.GetBool(LeadingWhiteSpaceTabsKey, false);
            else
                return AppSettings.GetBool(LeadingWhiteSpaceTabsKey, true);
        }
        set => AppSettings.SetBool(LeadingWhiteSpaceTabsKey, value);
    }

    /// <summary>
    /// Accepts a token only when it is non-empty and CodeParser.IsIdentifier accepts it. The empty
    /// check runs first, so IsIdentifier is never called with "".
    /// </summary>
    public static bool IsValidRenamingToken(string token)
    {
        if (token.Length == 0 || !CodeParser.IsIdentifier(token))
            return false;
        else
            return true;
    }

    private const string RenamingTokenKey = "renaming_token";
    /// <summary>
    /// Used when no token is stored and whenever an empty token is set.
    /// </summary>
    private const string DefaultRenamingToken = "_Conflict";

    internal static string ApplyRenaming(string name, bool scopeFlag, RenameKind kind = RenameKind.None)
    {
        string renamed;
        if (RenamingAsSuffix)
        {
            renamed = name + RenamingToken;
            // With the suffix, a leading '@' is still at index 0 after joining, so it is cut off
            // there.
            if (renamed.StartsWith('@'))
                renamed = renamed[1..];
        }
        else
        {
            // With the prefix, the '@' has to come off the name before joining, because afterwards
            // it would sit behind the token.
            if (name.StartsWith('@'))
                renamed = RenamingToken + name[1..];
            else
                renamed = RenamingToken + name;
        }

        // None skips the lookup. RenameKind.Field has no branch below, so a field name gets the
        // token and nothing more.
        if (kind != RenameKind.None)
        {
            if (kind == RenameKind.Type)
            {
                // A replacement from Renamer replaces the token-built name entirely. When
                // TryRenameType returns false, the joined name stands. scopeFlag is passed through
                // as given.
                if (Renamer.TryRenameType(renamed, scopeFlag, out string replacement))
                    renamed = replacement;
            }
            else if (kind == RenameKind.Method)
            {
                if (Renamer.TryRenameMethod(renamed, scopeFlag, out string replacement))
                    renamed = replacement;
            }
            else if (kind == RenameKind.Local)
            {
                // Locals are looked up without the scope flag.
                if (Renamer.TryRenameLocal(renamed, out string replacement))
                    renamed = replacement;
            }
        }

        return renamed;
    }

    public static string RenamingToken
    {
        get => AppSettings.GetString(RenamingTokenKey, DefaultRenamingToken);
        set
        {
            // A set through this property never stores an empty token; "" becomes "_Conflict".
            var token = value;
            if (token.Length == 0)
                token = DefaultRenamingToken;

            AppSettings.SetString(RenamingTokenKey, token);
        }
    }

    private const string RenamingSuffixKey = "renaming_suffix";

    /// <summary>
    /// true, the fallback, appends the token; false puts it in front of the name.
    /// </summary>
    public static bool RenamingAsSuffix
    {
        get => AppSettings.GetBool(RenamingSuffixKey, true);
        set => AppSettings.SetBool(RenamingSuffixKey, value);
    }

    /// <summary>
    /// When rename is true, the token goes onto the replacement if one is given, otherwise onto the
    /// original name. So ("Run", "", true, true) yields "Run_Conflict" under default settings
    /// unless Renamer supplies another name. When rename is false, the result is just the
    /// replacement, or "" when there is none, so an empty return means no new name.
    /// </summary>
    public static string GetMethodRename(string name, string replacement, bool scopeFlag, bool rename)
    {
        if (rename)
        {
            if (replacement.Length > 0)
                return ApplyRenaming(replacement, scopeFlag, RenameKind.Method);
            else
                return ApplyRenaming(name, scopeFlag, RenameKind.Method);
        }
        else if (replacement.Length > 0)
            return replacement;
        else
            return "";
    }

    /// <summary>
    /// Same choice as GetMethodRename, for locals. The scope flag is passed as false because
    /// ApplyRenaming does not use it for the Local kind.
    /// </summary>
    public static string GetLocalRename(string name, string replacement, bool rename)
    {
        if (rename)
        {
            if (replacement.Length > 0)
                return ApplyRenaming(replacement, false, RenameKind.Local);
            else
                return ApplyRenaming(name, false, RenameKind.Local);
        }
        else if (replacement.Length > 0)
            return replacement;
        else
            return "";
    }

    /// <summary>
    /// Same choice for fields. ApplyRenaming has no Field lookup, so a renamed field is just the
    /// name or replacement with the token added.
    /// </summary>
    public static string GetFieldRename(string name, string replacement, bool scopeFlag, bool rename)
    {
        if (rename)
        {
            if (replacement.Length > 0)
                return ApplyRenaming(replacement, scopeFlag, RenameKind.Field);
            else
                return ApplyRenaming(name, scopeFlag, RenameKind.Field);
        }
        else if (replacement.Length > 0)
            return replacement;
        else
            return "";
    }

    private const string BreakStringConcatenationKey = "break_string_concatenation";

    public static bool BreakStringConcatenation
    {
        get => AppSettings.GetBool(BreakStringConcatenationKey, false);
        set => AppSettings.SetBool(BreakStringConcatenationKey, value);
    }

    private const string BreakStringConcatenationOperatorAtStartKey = "break_string_concatenation_with_operator_at_start";

    public static bool BreakStringConcatenationOperatorAtStart
    {
        get => AppSettings.GetBool(BreakStringConcatenationOperatorAtStartKey, true);
        set => AppSettings.SetBool(BreakStringConcatenationOperatorAtStartKey, value);
    }

    private const string BreakStringConcatenationMinimumLineLengthKey = "break_string_concatenation_minimum_line_length";

    /// <summary>
    /// Lines shorter than this (30 when unset) are left whole by the concatenation pass, which
    /// tests with &gt;=.
    /// </summary>
    public static int BreakStringConcatenationMinimumLineLength
    {
        get => AppSettings.GetInt(BreakStringConcatenationMinimumLineLengthKey, 30);
        set => AppSettings.SetInt(BreakStringConcatenationMinimumLineLengthKey, value);
    }

    /// <summary>
    /// Builds a one-line assignment of five joined literals in the target language's syntax and
    /// runs it through BreakLongLine with the caller's three values in place of the stored ones.
    /// The other passes still run with their stored settings. The sample has no '(' and no
    /// &amp;&amp; or ||, so only the concatenation pass can change it.
    /// </summary>
    public static string PreviewStringConcatenation(bool breakLines, bool operatorAtStart, int minimumLineLength)
    {
        string line;
        if (TargetLanguage.IsVisualBasic)
            line = "test = \"literal1\" & \"literal2\" & \"literal3\" & \"literal4\" & \"literal5\"";
        else if (TargetLanguage.IsPython)
            line = "test = \"literal1\" + \"literal2\" + \"literal3\" + \"literal4\" + \"literal5\"";
        else
            line = "test = \"literal1\" + \"literal2\" + \"literal3\" + \"literal4\" + \"literal5\";";

        // The stored values are read first so they can be written back afterwards. The assignments
        // below persist the trial values through AppSettings for the duration of the call.
        var savedBreak = BreakStringConcatenation;
        var savedOperatorAtStart = BreakStringConcatenationOperatorAtStart;
        var savedMinimumLineLength = BreakStringConcatenationMinimumLineLength;
        BreakStringConcatenation = breakLines;
        BreakStringConcatenationOperatorAtStart = operatorAtStart;
        BreakStringConcatenationMinimumLineLength = minimumLineLength;

        // lines starts with the sample at index 0, and lineIndex 0 makes the passes insert any
        // extra lines from index 1 on. lines[0] keeps the unbroken text, because only the ref copy
        // in line is rewritten.
        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        // The result is the rewritten first line followed by every inserted line, which is why
        // lines[0] is skipped. The concatenation pass puts its CRLF breaks inside line itself, so
        // here lines keeps its single entry.
        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        // Writes the saved values back, so the preview leaves the stored settings as they were.
        BreakStringConcatenation = savedBreak;
        BreakStringConcatenationOperatorAtStart = savedOperatorAtStart;
        BreakStringConcatenationMinimumLineLength = savedMinimumLineLength;
        return result;
    }

    private const string BreakControlStructuresKey = "break_control_structures";

    public static bool BreakControlStructures
    {
        get => AppSettings.GetBool(BreakControlStructuresKey, false);
        set => AppSettings.SetBool(BreakControlStructuresKey, value);
    }

    private const string BreakControlStructuresLogicalOpsAtStartKey = "break_control_structures_logical_ops_at_start";

    public static bool BreakControlStructuresLogicalOpsAtStart
    {
        get => AppSettings.GetBool(BreakControlStructuresLogicalOpsAtStartKey, true);
        set => AppSettings.SetBool(BreakControlStructuresLogicalOpsAtStartKey, value);
    }

    private const string BreakControlStructuresFirstConditionOnNewLineKey = "break_control_structures_first_condition_on_new_line";

    public static bool BreakControlStructuresFirstConditionOnNewLine
    {
        get => AppSettings.GetBool(BreakControlStructuresFirstConditionOnNewLineKey, false);
        set => AppSettings.SetBool(BreakControlStructuresFirstConditionOnNewLineKey, value);
    }

    private const string BreakControlStructuresClosingParenthesisOnNewLineKey = "break_control_structures_closing_parenthesis_on_new_line";

    public static bool BreakControlStructuresClosingParenthesisOnNewLine
    {
        get => AppSettings.GetBool(BreakControlStructuresClosingParenthesisOnNewLineKey, false);
        set => AppSettings.SetBool(BreakControlStructuresClosingParenthesisOnNewLineKey, value);
    }

    private const string BreakControlStructuresIndentClosingParenthesisKey = "break_control_structures_indent_closing_parenthesis";

    public static bool BreakControlStructuresIndentClosingParenthesis
    {
        get => AppSettings.GetBool(BreakControlStructuresIndentClosingParenthesisKey, true);
        set => AppSettings.SetBool(BreakControlStructuresIndentClosingParenthesisKey, value);
    }

    private const string BreakControlStructuresMinimumConditionsKey = "break_control_structures_minimum_conditions";

    /// <summary>
    /// Minimum number of top-level conditions, 2 when unset; a condition with a single &amp;&amp;
    /// has two.
    /// </summary>
    public static int BreakControlStructuresMinimumConditions
    {
        get => AppSettings.GetInt(BreakControlStructuresMinimumConditionsKey, 2);
        set => AppSettings.SetInt(BreakControlStructuresMinimumConditionsKey, value);
    }

    private const string BreakControlStructuresMinimumLineLengthKey = "break_control_structures_minimum_line_length";

    /// <summary>
    /// Minimum length, 20 when unset, compared with &gt;= against the whole line including its
    /// indentation.
    /// </summary>
    public static int BreakControlStructuresMinimumLineLength
    {
        get => AppSettings.GetInt(BreakControlStructuresMinimumLineLengthKey, 20);
        set => AppSettings.SetInt(BreakControlStructuresMinimumLineLengthKey, value);
    }

    private const string BreakControlStructuresRequireBothConditionsKey = "break_control_structures_require_both_conditions";

    /// <summary>
    /// When true, the fallback, a line is broken only if it is both long enough and has enough
    /// conditions. When false, either test is enough, although the length test then also needs more
    /// than one condition.
    /// </summary>
    public static bool BreakControlStructuresRequireBothConditions
    {
        get => AppSettings.GetBool(BreakControlStructuresRequireBothConditionsKey, true);
        set => AppSettings.SetBool(BreakControlStructuresRequireBothConditionsKey, value);
    }

    /// <summary>
    /// Saves, overrides and restores four control-structure settings around one BreakLongLine run.
    /// FirstConditionOnNewLine, the closing-parenthesis settings and RequireBothConditions keep
    /// their stored values during the run.
    /// </summary>
    public static string PreviewVisualBasicControlStructure(bool breakLines, bool logicalOpsAtStart, int minimumConditions, int minimumLineLength)
    {
        var line = "If One AndAlso Two Then";
        var savedBreak = BreakControlStructures;
        var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
        var savedMinimumConditions = BreakControlStructuresMinimumConditions;
        var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
        BreakControlStructures = breakLines;
        BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
        BreakControlStructuresMinimumConditions = minimumConditions;
        BreakControlStructuresMinimumLineLength = minimumLineLength;

        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        BreakControlStructures = savedBreak;
        BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
        BreakControlStructuresMinimumConditions = savedMinimumConditions;
        BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
        return result;
    }

    /// <summary>
    /// Overrides every control-structure setting except RequireBothConditions, which keeps its
    /// stored value, and uses a Python if line as the sample.
    /// </summary>
    public static string PreviewPythonControlStructure(bool breakLines, bool logicalOpsAtStart, bool firstConditionOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumConditions, int minimumLineLength)
    {
        var line = "if condition1 and condition2:";
        var savedBreak = BreakControlStructures;
        var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
        var savedFirstConditionOnNewLine = BreakControlStructuresFirstConditionOnNewLine;
        var savedClosingParenthesisOnNewLine = BreakControlStructuresClosingParenthesisOnNewLine;
        var savedIndentClosingParenthesis = BreakControlStructuresIndentClosingParenthesis;
        var savedMinimumConditions = BreakControlStructuresMinimumConditions;
        var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
        BreakControlStructures = breakLines;
        BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
        BreakControlStructuresFirstConditionOnNewLine = firstConditionOnNewLine;
        BreakControlStructuresClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
        BreakControlStructuresIndentClosingParenthesis = indentClosingParenthesis;
        BreakControlStructuresMinimumConditions = minimumConditions;
        BreakControlStructuresMinimumLineLength = minimumLineLength;

        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        BreakControlStructures = savedBreak;
        BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
        BreakControlStructuresFirstConditionOnNewLine = savedFirstConditionOnNewLine;
        BreakControlStructuresClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
        BreakControlStructuresIndentClosingParenthesis = savedIndentClosingParenthesis;
        BreakControlStructuresMinimumConditions = savedMinimumConditions;
        BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
        return result;
    }

    /// <summary>
    /// With the defaults and breakLines true, the 29-character sample is long (29 &gt;= 20) and has
    /// two conditions (2 &gt;= 2). With a four-space IndentString it comes back as "if (condition1"
    /// followed by "    &amp;&amp; condition2)".
    /// </summary>
    public static string PreviewControlStructure(bool breakLines, bool logicalOpsAtStart, bool firstConditionOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumConditions, int minimumLineLength)
    {
        var line = "if (condition1 && condition2)";
        var savedBreak = BreakControlStructures;
        var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
        var savedFirstConditionOnNewLine = BreakControlStructuresFirstConditionOnNewLine;
        var savedClosingParenthesisOnNewLine = BreakControlStructuresClosingParenthesisOnNewLine;
        var savedIndentClosingParenthesis = BreakControlStructuresIndentClosingParenthesis;
        var savedMinimumConditions = BreakControlStructuresMinimumConditions;
        var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
        BreakControlStructures = breakLines;
        BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
        BreakControlStructuresFirstConditionOnNewLine = firstConditionOnNewLine;
        BreakControlStructuresClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
        BreakControlStructuresIndentClosingParenthesis = indentClosingParenthesis;
        BreakControlStructuresMinimumConditions = minimumConditions;
        BreakControlStructuresMinimumLineLength = minimumLineLength;

        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        BreakControlStructures = savedBreak;
        BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
        BreakControlStructuresFirstConditionOnNewLine = savedFirstConditionOnNewLine;
        BreakControlStructuresClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
        BreakControlStructuresIndentClosingParenthesis = savedIndentClosingParenthesis;
        BreakControlStructuresMinimumConditions = savedMinimumConditions;
        BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
        return result;
    }

    private const string BreakMethodDeclarationsKey = "break_method_declarations_on_parameters";

    public static bool BreakMethodDeclarations
    {
        get => AppSettings.GetBool(BreakMethodDeclarationsKey, false);
        set => AppSettings.SetBool(BreakMethodDeclarationsKey, value);
    }

    private const string BreakMethodDeclarationsFirstItemOnNewLineKey = "break_method_declarations_first_item_on_new_line";

    public static bool BreakMethodDeclarationsFirstItemOnNewLine
    {
        get => AppSettings.GetBool(BreakMethodDeclarationsFirstItemOnNewLineKey, false);
        set => AppSettings.SetBool(BreakMethodDeclarationsFirstItemOnNewLineKey, value);
    }

    private const string BreakMethodDeclarationsClosingParenthesisOnNewLineKey = "break_method_declarations_closing_parenthesis_on_new_line";

    public static bool BreakMethodDeclarationsClosingParenthesisOnNewLine
    {
        get => AppSettings.GetBool(BreakMethodDeclarationsClosingParenthesisOnNewLineKey, false);
        set => AppSettings.SetBool(BreakMethodDeclarationsClosingParenthesisOnNewLineKey, value);
    }

    private const string BreakMethodDeclarationsIndentClosingParenthesisKey = "break_method_declarations_indent_closing_parenthesis";

    public static bool BreakMethodDeclarationsIndentClosingParenthesis
    {
        get => AppSettings.GetBool(BreakMethodDeclarationsIndentClosingParenthesisKey, true);
        set => AppSettings.SetBool(BreakMethodDeclarationsIndentClosingParenthesisKey, value);
    }

    private const string BreakMethodDeclarationsMaximumCharactersPerLineKey = "break_method_declarations_maximum_characters_per_line";

    /// <summary>
    /// Falls back to 20 for Python and 30 otherwise. The declaration pass compares it with &gt;
    /// against the whole line and also uses it as the width limit when packing items.
    /// </summary>
    public static int BreakMethodDeclarationsMaximumCharactersPerLine
    {
        get
        {
            if (TargetLanguage.IsPython)
                return AppSettings.GetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, 20);
            else
                return AppSettings.GetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, 30);
        }
        set => AppSettings.SetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, value);
    }

    private const string BreakMethodDeclarationsMinimumItemsKey = "break_method_declarations_minimum_items";

    public static int BreakMethodDeclarationsMinimumItems
    {
        get => AppSettings.GetInt(BreakMethodDeclarationsMinimumItemsKey, 2);
        set => AppSettings.SetInt(BreakMethodDeclarationsMinimumItemsKey, value);
    }

    /// <summary>
    /// Uses a two-parameter declaration in the target language's syntax and overrides the six
    /// declaration settings only. For the C-style sample with breakLines true and the defaults, the
    /// 47-character line exceeds 30 and becomes "void method(Foo parameterOne," followed by an
    /// indented "Bar parameterTwo)".
    /// </summary>
    public static string PreviewMethodDeclaration(bool breakLines, bool firstItemOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumItems, int maximumCharactersPerLine)
    {
        string line;
        if (TargetLanguage.IsVisualBasic)
            line = "Sub method(parameterOne As Foo, parameterTwo As Bar)";
        else if (TargetLanguage.IsPython)
            line = "def method(parameterOne, parameterTwo):";
        else
            line = "void method(Foo parameterOne, Bar parameterTwo)";

        var savedBreak = BreakMethodDeclarations;
        var savedFirstItemOnNewLine = BreakMethodDeclarationsFirstItemOnNewLine;
        var savedClosingParenthesisOnNewLine = BreakMethodDeclarationsClosingParenthesisOnNewLine;
        var savedIndentClosingParenthesis = BreakMethodDeclarationsIndentClosingParenthesis;
        var savedMinimumItems = BreakMethodDeclarationsMinimumItems;
        var savedMaximumCharactersPerLine = BreakMethodDeclarationsMaximumCharactersPerLine;
        BreakMethodDeclarations = breakLines;
        BreakMethodDeclarationsFirstItemOnNewLine = firstItemOnNewLine;
        BreakMethodDeclarationsClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
        BreakMethodDeclarationsIndentClosingParenthesis = indentClosingParenthesis;
        BreakMethodDeclarationsMinimumItems = minimumItems;
        BreakMethodDeclarationsMaximumCharactersPerLine = maximumCharactersPerLine;

        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        BreakMethodDeclarations = savedBreak;
        BreakMethodDeclarationsFirstItemOnNewLine = savedFirstItemOnNewLine;
        BreakMethodDeclarationsClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
        BreakMethodDeclarationsIndentClosingParenthesis = savedIndentClosingParenthesis;
        BreakMethodDeclarationsMinimumItems = savedMinimumItems;
        BreakMethodDeclarationsMaximumCharactersPerLine = savedMaximumCharactersPerLine;
        return result;
    }

    private const string BreakMethodCallsKey = "break_method_calls_on_arguments";

    public static bool BreakMethodCalls
    {
        get => AppSettings.GetBool(BreakMethodCallsKey, false);
        set => AppSettings.SetBool(BreakMethodCallsKey, value);
    }

    private const string BreakMethodCallsFirstItemOnNewLineKey = "break_method_calls_first_item_on_new_line";

    public static bool BreakMethodCallsFirstItemOnNewLine
    {
        get => AppSettings.GetBool(BreakMethodCallsFirstItemOnNewLineKey, false);
        set => AppSettings.SetBool(BreakMethodCallsFirstItemOnNewLineKey, value);
    }

    private const string BreakMethodCallsClosingParenthesisOnNewLineKey = "break_method_calls_closing_parenthesis_on_new_line";

    public static bool BreakMethodCallsClosingParenthesisOnNewLine
    {
        get => AppSettings.GetBool(BreakMethodCallsClosingParenthesisOnNewLineKey, false);
        set => AppSettings.SetBool(BreakMethodCallsClosingParenthesisOnNewLineKey, value);
    }

    private const string BreakMethodCallsIndentClosingParenthesisKey = "break_method_calls_indent_closing_parenthesis";

    public static bool BreakMethodCallsIndentClosingParenthesis
    {
        get => AppSettings.GetBool(BreakMethodCallsIndentClosingParenthesisKey, true);
        set => AppSettings.SetBool(BreakMethodCallsIndentClosingParenthesisKey, value);
    }

    private const string BreakMethodCallsMaximumCharactersPerLineKey = "break_method_calls_maximum_characters_per_line";

    public static int BreakMethodCallsMaximumCharactersPerLine
    {
        get => AppSettings.GetInt(BreakMethodCallsMaximumCharactersPerLineKey, 30);
        set => AppSettings.SetInt(BreakMethodCallsMaximumCharactersPerLineKey, value);
    }

    private const string BreakMethodCallsMinimumItemsKey = "break_method_calls_minimum_items";

    public static int BreakMethodCallsMinimumItems
    {
        get => AppSettings.GetInt(BreakMethodCallsMinimumItemsKey, 2);
        set => AppSettings.SetInt(BreakMethodCallsMinimumItemsKey, value);
    }

    /// <summary>
    /// The sample's first argument is a single word, which IsParameterDeclaration rejects, so the
    /// declaration pass leaves it alone and only the call pass can break it.
    /// </summary>
    public static string PreviewMethodCall(bool breakLines, bool firstItemOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumItems, int maximumCharactersPerLine)
    {
        string line;
        if (TargetLanguage.IsVisualBasic || TargetLanguage.IsPython)
            line = "method(methodArgumentOne, methodArgumentTwo)";
        else
            line = "method(methodArgumentOne, methodArgumentTwo);";

        var savedBreak = BreakMethodCalls;
        var savedFirstItemOnNewLine = BreakMethodCallsFirstItemOnNewLine;
        var savedClosingParenthesisOnNewLine = BreakMethodCallsClosingParenthesisOnNewLine;
        var savedIndentClosingParenthesis = BreakMethodCallsIndentClosingParenthesis;
        var savedMinimumItems = BreakMethodCallsMinimumItems;
        var savedMaximumCharactersPerLine = BreakMethodCallsMaximumCharactersPerLine;
        BreakMethodCalls = breakLines;
        BreakMethodCallsFirstItemOnNewLine = firstItemOnNewLine;
        BreakMethodCallsClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
        BreakMethodCallsIndentClosingParenthesis = indentClosingParenthesis;
        BreakMethodCallsMinimumItems = minimumItems;
        BreakMethodCallsMaximumCharactersPerLine = maximumCharactersPerLine;

        var lines = new List<string> { line };
        BreakLongLine(ref line, lines, 0);

        var result = line;
        for (int i = 1; i < lines.Count; i++)
            result += "\r\n" + lines[i];

        BreakMethodCalls = savedBreak;
        BreakMethodCallsFirstItemOnNewLine = savedFirstItemOnNewLine;
        BreakMethodCallsClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
        BreakMethodCallsIndentClosingParenthesis = savedIndentClosingParenthesis;
        BreakMethodCallsMinimumItems = savedMinimumItems;
        BreakMethodCallsMaximumCharactersPerLine = savedMaximumCharactersPerLine;
        return result;
    }

    /// <summary>
    /// Each pass reads the line as the previous pass left it. The call pass therefore sees a
    /// declaration already cut back to its first item, and because it checks the length again it
    /// may do nothing further.
    /// </summary>
    internal static void BreakLongLine(ref string line, List<string> lines, int lineIndex)
    {
        // Taken from the line before any pass rewrites it, ignoring leading whitespace, and handed
        // to both parameter passes. There it separates a Python def (declaration pass) from any
        // other Python line (call pass).
        bool isPythonDef = TargetLanguage.IsPython && StringUtils.StartsWithOrdinal(line.TrimStart(), "def ");
        BreakControlStructure(ref line, lines, lineIndex);
        BreakMethodDeclaration(ref line, lines, lineIndex, isPythonDef);
        BreakMethodCall(ref line, lines, lineIndex, isPythonDef);
        BreakStringConcatenationLine(ref line, lines, lineIndex);
    }

    /// <summary>
    /// Splits the condition of an if, else if, while or do-while line at its top-level &amp;&amp;
    /// and || operators. It produces an opening line, one line per inner condition and a last line
    /// that carries the closing ')'.
    /// </summary>
    private static void BreakControlStructure(ref string line, List<string> lines, int lineIndex)
    {
        // insertIndex is advanced before each insertion, so the new lines keep their order
        // directly after lineIndex.
        int insertIndex = lineIndex;
        if (BreakControlStructures)
        {
            bool isLong = line.Length >= BreakControlStructuresMinimumLineLength;
            // With RequireBothConditions false, the length gate is skipped here and applied again
            // in the final decision.
            if ((BreakControlStructuresRequireBothConditions == false) || (isLong))
            {
                if (line.Contains("&&") || line.Contains("||"))
                {
                    // Whitespace is removed only for the keyword test, so "else if (" and "} while
                    // (" match the compact prefixes. The splitting itself works on the original
                    // line.
                    string compact = StringUtils.RemoveWhiteSpace(line);
                    if (StringUtils.StartsWithOrdinal(compact, "if(") || StringUtils.StartsWithOrdinal(compact, "elseif(") || StringUtils.StartsWithOrdinal(compact, "while(") || StringUtils.StartsWithOrdinal(compact, "}while("))
                    {
                        // The first '(' on the line is taken as the start of the condition. If it
                        // has no matching ')', the line is left unchanged.
                        int openParenthesis = line.IndexOf('(');
                        if (TypeConverter.FindClosingParenthesis(line, openParenthesis) == -1)
                            return;

                        bool isDoWhile = StringUtils.StartsWithOrdinal(compact, "}while(");
                        // Pieces are collected first and nothing is inserted until the final
                        // decision passes, so a line that falls short, or a cancelled run, leaves
                        // both line and lines untouched.
                        List<string> middleLines = [];
                        int previousOperator = 0;
                        // Starts at 1 and grows by one for each top-level operator, so "a && b ||
                        // c" ends at 3.
                        int conditionCount = 1;
                        string firstLine = "";
                        string indent = Identifier.GetLeadingWhiteSpace(line);
                        int operatorIndex = 0;
                        // Each search resumes two characters past the last hit, so the second
                        // character of a doubled operator is not found again. The first search
                        // starts at index 2.
                        while ((operatorIndex = line.IndexOfAny(['&', '|'], operatorIndex + 2)) > -1)
                        {
                            if (AppCore.CancelRequested)
                                return;

                            // An operator character in the last position has no partner to check,
                            // so the scan ends there.
                            if (operatorIndex + 1 >= line.Length)
                                break;

                            char operatorChar = line[operatorIndex];
                            // A single & or | is skipped; only the doubled forms split the
                            // condition.
                            if ((operatorChar == '&' && line[operatorIndex + 1] == '&') || (operatorChar == '|' && line[operatorIndex + 1] == '|'))
                            {
                                // Only operators at depth 1, as GetParenthesisDepth reports it,
                                // count, so ones inside nested parentheses stay in place. For a
                                // do-while line, the depth is measured on the trimmed text with
                                // its leading '}' removed, so the index is shifted left by the
                                // indentation length plus one.
                                if ((!isDoWhile && TypeConverter.GetParenthesisDepth(line, operatorIndex) == 1) || (isDoWhile && TypeConverter.GetParenthesisDepth(line.Trim()[1..], operatorIndex - indent.Length - 1) == 1))
                                {
                                    conditionCount++;
                                    // The first top-level operator decides the opening line,
                                    // because only then is the first condition known.
                                    if (conditionCount == 2)
                                    {
                                        if (BreakControlStructuresFirstConditionOnNewLine)
                                        {
                                            // With the first condition on its own line, the
                                            // opening line ends at '(' and the first condition
                                            // becomes the first middle line. It carries its
                                            // operator only when operators trail.
                                            firstLine = line[..(openParenthesis + 1)];
                                            if (BreakControlStructuresLogicalOpsAtStart)
                                                middleLines.Add(indent + Indentation.IndentString + line.Substring(openParenthesis + 1, operatorIndex - openParenthesis - 1).TrimEnd());
                                            else
                                                middleLines.Add(indent + Indentation.IndentString + line.Substring(openParenthesis + 1, (operatorIndex + 2) - (openParenthesis + 1)).TrimStart().TrimEnd());
                                        }
                                        else
                                        {
                                            // Otherwise the first condition stays on the opening
                                            // line. The line ends just before the operator when
                                            // operators lead the next line, or just after it when
                                            // they trail.
                                            if (BreakControlStructuresLogicalOpsAtStart)
                                                firstLine = line[..operatorIndex].TrimEnd();
                                            else
                                                firstLine = line[..(operatorIndex + 2)];
                                        }
                                    }
                                    else
                                    {
                                        // Each later operator closes the condition that began at
                                        // the previous one. With operators at the start the piece
                                        // reads like "&& b"; otherwise it runs from after the
                                        // previous operator through this one, like "b &&".
                                        if (BreakControlStructuresLogicalOpsAtStart)
                                            middleLines.Add(indent + Indentation.IndentString + line.Substring(previousOperator, operatorIndex - previousOperator).TrimEnd());
                                        else
                                            middleLines.Add(indent + Indentation.IndentString + line.Substring(previousOperator + 2, (operatorIndex + 2) - (previousOperator + 2)).TrimStart().TrimEnd());
                                    }

                                    // After the loop, this holds the last top-level operator,
                                    // where the final condition begins.
                                    previousOperator = operatorIndex;
                                }
                            }
                        }

                        // With RequireBothConditions true, the line must be long and reach the
                        // minimum condition count. Otherwise a long line with two or more
                        // conditions qualifies, as does any line reaching the minimum. For
                        // example, "if (a && b)" (11 characters) under the defaults 20, 2 and true
                        // is not long and stays whole. With RequireBothConditions false, its two
                        // conditions meet the minimum of 2 and it is broken.
                        if ((BreakControlStructuresRequireBothConditions && isLong && conditionCount >= BreakControlStructuresMinimumConditions) || (BreakControlStructuresRequireBothConditions == false && ((isLong && conditionCount > 1) || (conditionCount >= BreakControlStructuresMinimumConditions))))
                        {
                            foreach (string middleLine in middleLines)
                            {
                                insertIndex++;
                                lines.Insert(insertIndex, middleLine);
                            }

                            string lastLine;
                            // The last condition runs from the previous operator to the end of the
                            // line, so it still carries the closing ')' and anything after it.
                            if (BreakControlStructuresLogicalOpsAtStart)
                                lastLine = indent + Indentation.IndentString + line[previousOperator..];
                            else
                                lastLine = indent + Indentation.IndentString + line.Substring(previousOperator + 2).TrimStart().TrimEnd();

                            bool hadOpeningBrace = false;
                            bool hadSemicolon = false;
                            // A bare ')' ending is cut off. "){", with any spacing, is cut at the
                            // last ')' and the brace is remembered. On a do-while line, a trailing
                            // ';' is cut at the last ')' and remembered.
                            if (lastLine.EndsWith(')'))
                            {
                                lastLine = lastLine[..^1];
                            }
                            else if (StringUtils.EndsWithOrdinal(StringUtils.RemoveWhiteSpace(lastLine), "){"))
                            {
                                int closingParenthesis = lastLine.LastIndexOf(')');
                                lastLine = lastLine[..closingParenthesis];
                                hadOpeningBrace = true;
                            }
                            else if (isDoWhile && lastLine.EndsWith(';'))
                            {
                                int closingParenthesis = lastLine.LastIndexOf(')');
                                lastLine = lastLine[..closingParenthesis];
                                hadSemicolon = true;
                            }

                            // The caller's line becomes the opening line; every other piece is
                            // inserted into lines after it.
                            line = firstLine;
                            // The closing ')' either gets its own line, indented one level when
                            // IndentClosingParenthesis is set, or is appended to the last
                            // condition. The remembered ";" and " {" follow it in both cases.
                            if (BreakControlStructuresClosingParenthesisOnNewLine)
                            {
                                insertIndex++;
                                lines.Insert(insertIndex, lastLine);
                                insertIndex++;
                                lines.Insert(insertIndex, indent + (BreakControlStructuresIndentClosingParenthesis ? Indentation.IndentString : "") + ")" + (hadSemicolon ? ";" : "") + (hadOpeningBrace ? " {" : ""));
                            }
                            else
                            {
                                insertIndex++;
                                lines.Insert(insertIndex, lastLine + ")" + (hadSemicolon ? ";" : "") + (hadOpeningBrace ? " {" : ""));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each '(' outside string literals, splits the text up to the matching ')' into
    /// comma-separated items. When they look like a parameter list, it rewrites line and inserts
    /// continuation lines that each group as many items as the width limit allows. The width counts
    /// only the joined items on a continuation line, not its indentation.
    /// </summary>
    private static void BreakMethodDeclaration(ref string line, List<string> lines, int lineIndex, bool isPythonDef)
    {
        // Nothing happens unless the whole line, indentation included, is strictly longer than the
        // limit.
        if (BreakMethodDeclarations && line.Length > BreakMethodDeclarationsMaximumCharactersPerLine)
        {
            int openParenthesis = -1;
            // Starting from -1 makes the first search begin at index 0. Later searches start just
            // past each '(' in the current line, which after a rewrite is the shortened one.
            while ((openParenthesis = Identifier.IndexOfOutsideStrings(line, '(', openParenthesis + 1)) > -1)
            {
                if (AppCore.CancelRequested)
                    return;

                // insertIndex restarts at lineIndex for every parenthesis pair.
                int insertIndex = lineIndex;
                // A '(' without a matching ')' is skipped, and the search moves on.
                int closeParenthesis = TypeConverter.FindClosingParenthesis(line, openParenthesis);
                if (closeParenthesis > -1)
                {
                    string inside = TypeConverter.GetTextBetween(line, openParenthesis, closeParenthesis);
                    // Empty parentheses such as "()" have nothing to split.
                    if (inside.Length > 0)
                    {
                        // Commas are split only outside brackets, as SplitOutsideBrackets decides.
                        // Items keep their surrounding spaces until they are trimmed during
                        // packing.
                        List<string> items = Identifier.SplitOutsideBrackets(inside, ',', false);
                        // For Python, only a def line qualifies. For other languages the first
                        // item alone decides through IsParameterDeclaration, so "(Foo a, b)"
                        // counts as a declaration while "(a, Foo b)" does not.
                        if (isPythonDef || (TargetLanguage.IsPython == false && IsParameterDeclaration(items[0])))
                        {
                            // A single item is never broken, whatever the minimum setting.
                            // Otherwise the count must reach BreakMethodDeclarationsMinimumItems,
                            // which is 2 when unset.
                            if (items.Count > 1 && items.Count >= BreakMethodDeclarationsMinimumItems)
                            {
                                string indent = Identifier.GetLeadingWhiteSpace(line);
                                // rest holds whatever follows the ')', such as " {", ";" or ":",
                                // and is reattached after the closing parenthesis on whichever
                                // line receives it.
                                string rest = line[(closeParenthesis + 1)..];
                                // With the first item on a new line, line keeps only the text
                                // through '(' and every item moves to continuation lines.
                                if (BreakMethodDeclarationsFirstItemOnNewLine)
                                {
                                    line = line[..(openParenthesis + 1)];
                                    string current = "";
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        if (current.Length > 0)
                                            current += ", ";

                                        current += items[i].Trim();
                                        // Packing is greedy: the current group is emitted once
                                        // adding ", " and the next trimmed item would exceed the
                                        // limit, or when no items remain. With limit 30, "Foo
                                        // parameterOne" and "Bar parameterTwo" join to 34
                                        // characters, so each item gets its own line.
                                        if ((i + 1 >= items.Count) || ((current + ", " + items[i + 1].Trim()).Length > BreakMethodDeclarationsMaximumCharactersPerLine))
                                        {
                                            insertIndex++;
                                            // The last group carries the ')' and rest, or is
                                            // followed by a separate ")" line when
                                            // ClosingParenthesisOnNewLine is set. Earlier groups
                                            // end in ",".
                                            if (i == items.Count - 1)
                                            {
                                                if (BreakMethodDeclarationsClosingParenthesisOnNewLine)
                                                {
                                                    // Python continuation lines get two indent steps,
                                                    // and so does the separate closing line when
                                                    // IndentClosingParenthesis is set; other languages
                                                    // get one step.
                                                    if (TargetLanguage.IsPython)
                                                        lines.Insert(insertIndex, indent + Indentation.IndentString + Indentation.IndentString + current);
                                                    else
                                                        lines.Insert(insertIndex, indent + Indentation.IndentString + current);

                                                    insertIndex++;
                                                    if (BreakMethodDeclarationsIndentClosingParenthesis)
                                                    {
                                                        if (TargetLanguage.IsPython)
                                                            lines.Insert(insertIndex, indent + Indentation.IndentString + Indentation.IndentString + ")" + rest);
                                                        else
                                                            lines.Insert(insertIndex, indent + Indentation.IndentString + ")" + rest);
                                                    }
                                                    else
                                                        lines.Insert(insertIndex, indent + ")" + rest);
                                                }
                                                else if (TargetLanguage.IsPython)
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + Indentation.IndentString + current + ")" + rest);
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ")" + rest);
                                            }
                                            else
                                            {
                                                if (TargetLanguage.IsPython)
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + Indentation.IndentString + current + ",");
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ",");
                                            }

                                            // current is cleared only when more items follow, so
                                            // the final group is never lost before it is emitted.
                                            if (i + 1 < items.Count)
                                                current = "";
                                        }
                                    }
                                }
                                else
                                {
                                    // In this mode Python lines are aligned rather than indented.
                                    // The alignment repeats " " as many times as the text up to
                                    // and including '(' is long.
                                    string alignment;
                                    if (TargetLanguage.IsPython)
                                        alignment = Identifier.Repeat((line[..(openParenthesis + 1)]).Length, " ");
                                    else
                                        alignment = "";

                                    // The first item stays after '(' with a trailing comma, and
                                    // packing starts at the second item, so the opening line is
                                    // not counted against the width limit.
                                    line = line[..(openParenthesis + 1)] + items[0].Trim() + ",";
                                    string current = "";
                                    for (int i = 1; i < items.Count; i++)
                                    {
                                        if (current.Length > 0)
                                            current += ", ";

                                        current += items[i].Trim();
                                        if ((i + 1 >= items.Count) || ((current + ", " + items[i + 1].Trim()).Length > BreakMethodDeclarationsMaximumCharactersPerLine))
                                        {
                                            insertIndex++;
                                            if (i == items.Count - 1)
                                            {
                                                // Same closing rule as in the other mode. Python
                                                // uses the alignment for the last group and for an
                                                // indented closing line, but a non-indented closing
                                                // line takes the plain indent in every language.
                                                if (BreakMethodDeclarationsClosingParenthesisOnNewLine)
                                                {
                                                    if (TargetLanguage.IsPython)
                                                        lines.Insert(insertIndex, alignment + current);
                                                    else
                                                        lines.Insert(insertIndex, indent + Indentation.IndentString + current);

                                                    insertIndex++;
                                                    if (BreakMethodDeclarationsIndentClosingParenthesis)
                                                    {
                                                        if (TargetLanguage.IsPython)
                                                            lines.Insert(insertIndex, alignment + ")" + rest);
                                                        else
                                                            lines.Insert(insertIndex, indent + Indentation.IndentString + ")" + rest);
                                                    }
                                                    else
                                                        lines.Insert(insertIndex, indent + ")" + rest);
                                                }
                                                else if (TargetLanguage.IsPython)
                                                    lines.Insert(insertIndex, alignment + current + ")" + rest);
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ")" + rest);
                                            }
                                            else
                                            {
                                                if (TargetLanguage.IsPython)
                                                    lines.Insert(insertIndex, alignment + current + ",");
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ",");
                                            }

                                            if (i + 1 < items.Count)
                                                current = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same scan, packing and closing rules as BreakMethodDeclaration, driven by the
    /// BreakMethodCalls settings, with one indent step for every language and no Python alignment.
    /// Only the test for which parentheses to break differs.
    /// </summary>
    private static void BreakMethodCall(ref string line, List<string> lines, int lineIndex, bool isPythonDef)
    {
        // The length is checked again here, against the call limit, on the line as the declaration
        // pass left it.
        if (BreakMethodCalls && line.Length > BreakMethodCallsMaximumCharactersPerLine)
        {
            int openParenthesis = -1;
            while ((openParenthesis = Identifier.IndexOfOutsideStrings(line, '(', openParenthesis + 1)) > -1)
            {
                if (AppCore.CancelRequested)
                    return;

                int insertIndex = lineIndex;
                int closeParenthesis = TypeConverter.FindClosingParenthesis(line, openParenthesis);
                if (closeParenthesis > -1)
                {
                    string inside = TypeConverter.GetTextBetween(line, openParenthesis, closeParenthesis);
                    if (inside.Length > 0)
                    {
                        List<string> items = Identifier.SplitOutsideBrackets(inside, ',', false);
                        // This test is the opposite of the declaration pass. It accepts a Python
                        // line that is not a def, or, for other languages, a first item that
                        // IsParameterDeclaration rejects, such as the single word
                        // "methodArgumentOne".
                        if ((TargetLanguage.IsPython && isPythonDef == false) || (TargetLanguage.IsPython == false && IsParameterDeclaration(items[0]) == false))
                        {
                            if (items.Count > 1 && items.Count >= BreakMethodCallsMinimumItems)
                            {
                                string indent = Identifier.GetLeadingWhiteSpace(line);
                                string rest = line[(closeParenthesis + 1)..];
                                if (BreakMethodCallsFirstItemOnNewLine)
                                {
                                    line = line[..(openParenthesis + 1)];
                                    string current = "";
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        if (current.Length > 0)
                                            current += ", ";

                                        current += items[i].Trim();
                                        if ((i + 1 >= items.Count) || ((current + ", " + items[i + 1].Trim()).Length > BreakMethodCallsMaximumCharactersPerLine))
                                        {
                                            insertIndex++;
                                            if (i == items.Count - 1)
                                            {
                                                if (BreakMethodCallsClosingParenthesisOnNewLine)
                                                {
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current);
                                                    insertIndex++;
                                                    if (BreakMethodCallsIndentClosingParenthesis)
                                                        lines.Insert(insertIndex, indent + Indentation.IndentString + ")" + rest);
                                                    else
                                                        lines.Insert(insertIndex, indent + ")" + rest);
                                                }
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ")" + rest);
                                            }
                                            else
                                                lines.Insert(insertIndex, indent + Indentation.IndentString + current + ",");

                                            if (i + 1 < items.Count)
                                                current = "";
                                        }
                                    }
                                }
                                else
                                {
                                    // For example, "method(methodArgumentOne, methodArgumentTwo);"
                                    // has 45 characters, over the default 30. It becomes
                                    // "method(methodArgumentOne," with an indented
                                    // "methodArgumentTwo);" after it, and the ";" comes back
                                    // through rest.
                                    line = line[..(openParenthesis + 1)] + items[0].Trim() + ",";
                                    string current = "";
                                    for (int i = 1; i < items.Count; i++)
                                    {
                                        if (current.Length > 0)
                                            current += ", ";

                                        current += items[i].Trim();
                                        if ((i + 1 >= items.Count) || ((current + ", " + items[i + 1].Trim()).Length > BreakMethodCallsMaximumCharactersPerLine))
                                        {
                                            insertIndex++;
                                            if (i == items.Count - 1)
                                            {
                                                if (BreakMethodCallsClosingParenthesisOnNewLine)
                                                {
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current);
                                                    insertIndex++;
                                                    if (BreakMethodCallsIndentClosingParenthesis)
                                                        lines.Insert(insertIndex, indent + Indentation.IndentString + ")" + rest);
                                                    else
                                                        lines.Insert(insertIndex, indent + ")" + rest);
                                                }
                                                else
                                                    lines.Insert(insertIndex, indent + Indentation.IndentString + current + ")" + rest);
                                            }
                                            else
                                                lines.Insert(insertIndex, indent + Indentation.IndentString + current + ",");

                                            if (i + 1 < items.Count)
                                                current = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits the line at each '+' outside string literals that joins two string literals. Each
    /// remainder goes onto a continuation line that is appended to line itself after a CRLF, not
    /// inserted into lines. Every continuation line is the leading whitespace plus one IndentString
    /// and the remainder, passed through Identifier.FormatLine.
    /// </summary>
    private static void BreakStringConcatenationLine(ref string line, List<string> lines, int lineIndex)
    {
        // This gate uses >=, while the declaration and call passes use >.
        if (BreakStringConcatenation && line.Length >= BreakStringConcatenationMinimumLineLength)
        {
            int plusIndex = 0;
            // The search starts at index 1 and ends when no further '+' is found outside literals;
            // a '+' inside a literal is never a split point.
            while ((plusIndex = Identifier.IndexOfOutsideStrings(line, '+', plusIndex + 1)) > 0)
            {
                if (AppCore.CancelRequested)
                    return;

                // A '+' in the last position has no right operand, so the scan ends.
                if (plusIndex + 1 >= line.Length)
                    break;

                // The left operand must end in '"', spaces skipped, so a '+' after a variable is
                // passed over.
                if (Identifier.PreviousNonSpaceChar(line, plusIndex - 1) == '"')
                {
                    // A right operand that does not start with '"' is accepted only when
                    // Converter.StringType is StdWString and the operand starts with L".
                    if (Identifier.NextNonSpaceChar(line, plusIndex + 1) != '"')
                    {
                        if (Converter.StringType != StringType.StdWString)
                            continue;
                        else if (StringUtils.StartsWithOrdinal(line.AsSpan()[(plusIndex + 1)..].TrimStart(), "L\"") == false)
                            continue;
                    }

                    string remainder;
                    // With the operator at the start, the '+' moves down with the remainder and
                    // trailing spaces are trimmed from the part left behind. Otherwise the '+'
                    // stays at the end of the upper part and the remainder loses its leading
                    // spaces.
                    if (BreakStringConcatenationOperatorAtStart)
                    {
                        remainder = line[plusIndex..];
                        line = line[..plusIndex].TrimEnd();
                    }
                    else
                    {
                        remainder = line[(plusIndex + 1)..].TrimStart();
                        line = line[..(plusIndex + 1)];
                    }

                    // line may already hold earlier CRLF breaks, but GetLeadingWhiteSpace reads
                    // from its start, so every continuation gets the first line's indentation plus
                    // one step.
                    string indent = Identifier.GetLeadingWhiteSpace(line);
                    line += "\r\n" + Identifier.FormatLine(indent + Indentation.IndentString + remainder);
                    // Points plusIndex at the '+' now carried in the appended text, or at the same
                    // '+' again when it trails, so the next search continues after it. With the
                    // operator at the start, test = "literal1" + "literal2" + "literal3" becomes
                    // test = "literal1", then + "literal2" and + "literal3" on indented lines.
                    plusIndex = line.IndexOf('+', plusIndex);
                }
            }
        }
    }

    /// <summary>
    /// Decides whether an item is a typed parameter rather than a plain argument. Visual Basic
    /// items need " As " inside them. For other languages, the item must end in a name that is both
    /// its last word and its last identifier, with text before it. That text must be an identifier
    /// once C++ pointer and reference marks, a trailing [...] and then a trailing &lt;...&gt; are
    /// cut off.
    /// </summary>
    private static bool IsParameterDeclaration(string item)
    {
        if (TargetLanguage.IsVisualBasic)
            return StringUtils.IndexOfText(item, " As ") > -1;
        else
        {
            string lastWord = CodeParser.GetLastWord(item, -1);
            // Requiring lastWord to be shorter than the item rules out single-word items such as
            // "count", which are treated as arguments.
            if (lastWord.Length > 0 && lastWord.Length < item.Length && lastWord == CodeParser.GetLastIdentifier(item, -1))
            {
                // The type text is everything before the last occurrence of the name, such as
                // "Foo" in "Foo parameterOne".
                int nameIndex = StringUtils.LastIndexOfText(item, lastWord);
                string typeName = item[..nameIndex].TrimEnd();
                // In C++, trailing '*', '&' and spaces are stripped, so "Foo* p" and "Foo & r"
                // both test "Foo".
                if (TargetLanguage.IsCPlusPlus)
                    typeName = typeName.TrimEnd('*', '&', ' ');

                // A trailing index part is cut at its opening bracket. An opening bracket at index
                // 0 leaves the text as it is.
                if (typeName.EndsWith(']'))
                {
                    int openBracket = TypeConverter.FindOpeningSquareBracket(typeName, typeName.Length - 1);
                    if (openBracket > 0)
                        typeName = typeName[..openBracket].TrimEnd();
                }

                // A trailing type-argument list is cut in the same way, so "List<int>" tests
                // "List". The [] check runs first, so "List<int>[]" loses its [] and then its
                // <int>.
                if (typeName.EndsWith('>'))
                {
                    int openAngle = TypeConverter.FindOpeningAngleBracket(typeName, typeName.Length - 1);
                    if (openAngle > 0)
                        typeName = typeName[..openAngle].TrimEnd();
                }

                // What remains must be a single identifier, as CodeParser.IsIdentifier decides.
                return CodeParser.IsIdentifier(typeName);
            }
            else
                return false;
        }
    }
}
