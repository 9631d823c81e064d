/*
 * Applies the user's ordered find-and-replace rules from DorbevoOptions.StringReplacements to
 * code, before or after conversion depending on each rule's PostConversion flag. Rules whose find
 * text holds a newline, typed directly or as the escape backslash-n, are run over the whole text
 * by the multi-line methods. All other rules are run one line at a time, and the two selections
 * never overlap. After conversion, ApplyPostConversion runs the whole-text rules first and then
 * the per-line rules. Each rule sees the output of the rules listed before it.
 */
using System.Collections.Generic;

public static class CustomReplacements
{
    public static string HelpText => "The converter allows you to specify your own custom replacements in the converted code. This can be useful for cases where you wish to specify a replacement for a library data type that isn't handled by the converter.\n\nFor each replacement string you can specify the regex option, when to perform the replacement (pre or post conversion), whether or not to match case, whether to match whole words only, and whether comments or string literals should be modified. The whole words and string literals options do not apply if the regex option is selected.\n\nTo span mulitple lines, either paste directly into the 'Find' and 'Replacement' textboxes, or use the escaped characters: \\r\\n\\t.\n\nThe 'Active' checkbox can be unchecked if you wish to temporarily bypass the replacement.\n\nReplacements are made in the order that they appear on the options dialog. For example, the second replacement is made to each line of code after the first replacement has already been made. To change the order of replacements, use the 'Up' and 'Down' buttons.\n\nFor an example of the regex option, you could do a custom replacement of \"Foo(x)\" with \"Bar(x)\", where \"x\" is any argument, by specifying the 'Find' field as \"Foo(([\\sa-zA-Z_$]*))\" and the 'Replace' field as \"Bar$1\". Note that there are differences in various regex engines - the regex engine used by the converter is .NET System.Text.RegularExpressions.Regex.";

    /// <summary>
    /// Runs each active pre-conversion rule against one line, in list order, so later rules see
    /// earlier rules' output. Returns whether the line ended up different from how it started.
    /// </summary>
    internal static bool ApplyPreConversionToLine(ref string line)
    {
        string original = line;
        for (int index = 0; index < DorbevoOptions.StringReplacements.Count; index++)
        {
            FindReplaceOption rule = DorbevoOptions.StringReplacements[index];
            // Skips inactive rules, empty finds, post-conversion rules, and any find holding a
            // newline or the escape backslash-n, because ApplyPreConversionMultiLine picks exactly
            // those up.
            if (rule._active && rule._find.Length > 0 && !rule.PostConversion && StringExtensions.IndexOfOrdinal(rule._find, "\\n") == -1 && rule._find.IndexOf('\n') == -1)
            {
                // Only the replacement is unescaped here; the find text is matched as typed.
                string replacement = Unescape(rule._replace);
                // Where the StartsWithAt check holds for the line, only rules with _matchInComments set
                // are applied.
                if (!StringHelper.StartsWithAt(line, 0, CommentHelper.CurrentCommentStart, true, true) || rule._matchInComments)
                {
                    // The options are tried in a fixed order: regex beats the string-literal
                    // option, which beats whole-word, which beats a plain text replace. With regex
                    // set, the whole-word and literal flags have no effect, as the help text says.
                    if (rule._regex)
                    {
                        try
                        {
                            // A pattern Regex.Replace rejects, or any other exception it throws,
                            // is swallowed, and the line keeps what the earlier rules made of it.
                            line = System.Text.RegularExpressions.Regex.Replace(line, rule._find, replacement, rule._matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        }
                        catch { }
                    }
                    else if (rule._matchInStringLiterals)
                        line = ReplaceIncludingStringLiterals(line, rule._find, replacement, true, !rule._matchWholeWord, rule._matchCase);
                    else if (rule._matchWholeWord)
                        line = StringHelper.ReplaceWord(line, rule._find, replacement, true, rule._matchCase);
                    else
                        line = StringHelper.ReplaceText(line, rule._find, replacement, true, rule._matchCase);
                }
            }
        }

        return original != line;
    }

    /// <summary>
    /// Searches with StringHelper.IndexOfIncludingLiterals, so matches inside string literals count
    /// too. allowPartialWord is passed as the inverse of the rule's whole-word flag. The text comes
    /// back unchanged when nothing matches.
    /// </summary>
    private static string ReplaceIncludingStringLiterals(string text, string find, string replacement, bool replaceAll, bool allowPartialWord, bool matchCase)
    {
        int position = StringHelper.IndexOfIncludingLiterals(text, find, 0, allowPartialWord, matchCase);
        if (position > -1)
        {
            if (replaceAll)
            {
                do
                {
                    text = text.Remove(position, find.Length).Insert(position, replacement);
                    // The next search starts after the inserted replacement, so text inside it is
                    // never matched again and a replacement that contains find cannot loop.
                    // Example: in "x a a" with find "a" and replacement "bb", the hit at 2 gives
                    // "x bb a", the search resumes at 4 and finds 5, giving "x bb bb".
                    position = StringHelper.IndexOfIncludingLiterals(text, find, position + replacement.Length, allowPartialWord, matchCase);
                }
                while (position > -1);

                return text;
            }

            // With replaceAll false only the first match is replaced.
            return text.Remove(position, find.Length).Insert(position, replacement);
        }

        return text;
    }

    /// <summary>
    /// Turns the two-character escapes backslash-n, backslash-r and backslash-t into newline,
    /// carriage return and tab, so a multi-line find or replacement can be typed on one line.
    /// </summary>
    private static string Unescape(string text)
    {
        text = StringHelper.ReplaceText(text, "\\n", "\n", true, true);
        text = StringHelper.ReplaceText(text, "\\r", "\r", true, true);
        text = StringHelper.ReplaceText(text, "\\t", "\t", true, true);
        return text;
    }

    /// <summary>
    /// Runs the pre-conversion rules whose unescaped find contains a newline against the whole
    /// code, in list order, leaving the rest to ApplyPreConversionToLine.
    /// </summary>
    public static void ApplyPreConversionMultiLine(ref string code)
    {
        if (DorbevoOptions.StringReplacements.Count == 0)
            return;
        // Line endings become bare newlines before any rule runs. As a result, the code comes back
        // with bare newlines whenever any rule exists, even if no rule matched.
        code = code.Replace("\r\n", "\n");
        for (int index = 0; index < DorbevoOptions.StringReplacements.Count; index++)
        {
            FindReplaceOption rule = DorbevoOptions.StringReplacements[index];
            if (rule._active && rule._find.Length > 0 && !rule.PostConversion)
            {
                string find = Unescape(rule._find);
                string replacement = Unescape(rule._replace);
                if (find.IndexOf('\n') > -1)
                {
                    // The find gets the same CRLF-to-LF change as the code; a find typed with
                    // backslash-r backslash-n would otherwise never match the normalized text.
                    find = find.Replace("\r\n", "\n");
                    if (rule._regex)
                    {
                        try
                        {
                            code = System.Text.RegularExpressions.Regex.Replace(code, find, replacement, rule._matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        }
                        catch { }
                    }
                    else if (rule._matchInStringLiterals)
                        code = ReplaceIncludingStringLiterals(code, find, replacement, true, !rule._matchWholeWord, rule._matchCase);
                    else if (rule._matchWholeWord)
                        code = StringHelper.ReplaceWord(code, find, replacement, true, rule._matchCase);
                    else
                        code = StringHelper.ReplaceText(code, find, replacement, true, rule._matchCase);
                }
            }
        }
    }

    /// <summary>
    /// Whole-text rules run before per-line rules, so the per-line rules see their output. With no
    /// rules at all, the code, line endings included, is left untouched.
    /// </summary>
    internal static void ApplyPostConversion(ref string code)
    {
        if (DorbevoOptions.StringReplacements.Count == 0)
            return;
        ApplyPostConversionMultiLine(ref code);
        ApplyPostConversionPerLine(ref code);
    }

    private static void ApplyPostConversionPerLine(ref string code)
    {
        // Lines are rejoined with CRLF, so the output uses CRLF whatever the input used. Empty
        // lines are kept, but no rule runs on them.
        List<string> lines = StringHelper.SplitLines(code);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int index = 0; index < lines.Count; index++)
        {
            string line = lines[index];
            if (line.Length > 0)
            {
                string comment = "";
                ApplyPostConversionToLine(ref line, ref comment);
            }

            if (index == 0)
                builder.Append(line);
            else
                builder.Append("\r\n" + line);
        }
        code = builder.ToString();
    }

    /// <summary>
    /// Post-conversion counterpart of ApplyPreConversionToLine, with the same rule selection,
    /// option order and comment-line check. It also applies each rule to the separate comment text
    /// when the rule matches in comments and that text is non-empty. The result reports only
    /// whether the line changed.
    /// </summary>
    private static bool ApplyPostConversionToLine(ref string line, ref string comment)
    {
        string original = line;
        for (int index = 0; index < DorbevoOptions.StringReplacements.Count; index++)
        {
            FindReplaceOption rule = DorbevoOptions.StringReplacements[index];
            if (rule._active && rule._find.Length > 0 && rule.PostConversion && StringExtensions.IndexOfOrdinal(rule._find, "\\n") == -1 && rule._find.IndexOf('\n') == -1)
            {
                string replacement = Unescape(rule._replace);
                if (!StringHelper.StartsWithAt(line, 0, CommentHelper.CurrentCommentStart, true, true) || rule._matchInComments)
                {
                    if (rule._regex)
                    {
                        try
                        {
                            line = System.Text.RegularExpressions.Regex.Replace(line, rule._find, replacement, rule._matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        }
                        catch { }
                    }
                    else if (rule._matchInStringLiterals)
                        line = ReplaceIncludingStringLiterals(line, rule._find, replacement, true, !rule._matchWholeWord, rule._matchCase);
                    else if (rule._matchWholeWord)
                        line = StringHelper.ReplaceWord(line, rule._find, replacement, true, rule._matchCase);
                    else
                        line = StringHelper.ReplaceText(line, rule._find, replacement, true, rule._matchCase);
                    // The comment text gets no string-literal handling: a non-regex rule falls
                    // back to a whole-word or plain replacement there.
                    if (rule._matchInComments && comment.Length > 0)
                    {
                        if (rule._regex)
                        {
                            try
                            {
                                comment = System.Text.RegularExpressions.Regex.Replace(comment, rule._find, replacement, rule._matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            }
                            catch { }
                        }
                        else if (rule._matchWholeWord)
                            comment = StringHelper.ReplaceWord(comment, rule._find, replacement, true, rule._matchCase);
                        else
                            comment = StringHelper.ReplaceText(comment, rule._find, replacement, true, rule._matchCase);
                    }
                }
            }
        }

        return original != line;
    }

    /// <summary>
    /// Unlike the pre-conversion pass, neither the code nor the find is converted from CRLF to LF.
    /// A multi-line find therefore has to carry line endings exactly as they appear in the text.
    /// </summary>
    private static void ApplyPostConversionMultiLine(ref string code)
    {
        for (int index = 0; index < DorbevoOptions.StringReplacements.Count; index++)
        {
            FindReplaceOption rule = DorbevoOptions.StringReplacements[index];
            if (rule._active && rule._find.Length > 0 && rule.PostConversion)
            {
                string find = Unescape(rule._find);
                string replacement = Unescape(rule._replace);
                if (find.IndexOf('\n') > -1)
                {
                    if (rule._regex)
                    {
                        try
                        {
                            code = System.Text.RegularExpressions.Regex.Replace(code, find, replacement, rule._matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        }
                        catch { }
                    }
                    else if (rule._matchInStringLiterals)
                        code = ReplaceIncludingStringLiterals(code, find, replacement, true, !rule._matchWholeWord, rule._matchCase);
                    else if (rule._matchWholeWord)
                        code = StringHelper.ReplaceWord(code, find, replacement, true, rule._matchCase);
                    else
                        code = StringHelper.ReplaceText(code, find, replacement, true, rule._matchCase);
                }
            }
        }
    }

    /// <summary>
    /// The user's type replacements (DorbevoOptions.TypeReplacements), read here by
    /// CustomReplacementHelper.
    /// </summary>
    public static IReadOnlyDictionary<string, string> TypeReplacements => JavaToCPlusLogic.DorbevoOptions.TypeReplacements;
}
