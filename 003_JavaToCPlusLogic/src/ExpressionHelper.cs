/*
 * Text-level helpers for rewriting expressions and lines of source code. The static constructor
 * builds cumulative operator tiers from LanguageSettings. GetLeftOperand and GetRightOperand use
 * these tiers, through ExtendLeftOperand, ExtendRightOperand and GetOperators, to find how far an
 * operand reaches from an operator position. Ternary parsing, assignment-target lookup and the C++
 * declaration check build on those two scanners. Other members classify lines, step through line
 * lists past comments, "ignore" markers and preprocessor branches, split brace initializers, and
 * edit text in place through ref strings or by inserting into the caller's list. The static lists
 * are filled once, so they reflect the LanguageSettings values read when the class is first used.
 */
using JavaToCPlusLogic;
using LorriVik;
using BlockType = LorriVik.ControlBlockType;
using BlockKind = LorriVik.BlockType;
using BlockEntry = BlockState;

internal static class ExpressionHelper {
    /// <summary>
    /// Operator tiers, from tightest binding to loosest. Each list starts with a full copy of the
    /// tier before it and then adds its own operators, so LogicalOrOperators holds every operator
    /// the scanners know. A lookup for one tier therefore answers whether an operand bounded by an
    /// operator of that tier may reach across a given operator.
    /// </summary>
    private static readonly System.Collections.Generic.List<string> UnaryOperators;
    private static readonly System.Collections.Generic.List<string> MultiplicativeOperators;
    private static readonly System.Collections.Generic.List<string> AdditiveOperators;
    private static readonly System.Collections.Generic.List<string> ShiftOperators;
    private static readonly System.Collections.Generic.List<string> RelationalOperators;
    private static readonly System.Collections.Generic.List<string> EqualityOperators;
    private static readonly System.Collections.Generic.List<string> BitwiseAndOperators;
    private static readonly System.Collections.Generic.List<string> BitwiseXorOperators;
    private static readonly System.Collections.Generic.List<string> BitwiseOrOperators;
    private static readonly System.Collections.Generic.List<string> LogicalAndOperators;
    private static readonly System.Collections.Generic.List<string> LogicalOrOperators;
    /// <summary>
    /// Collection type tables, one per language family. Each TypeNameMatcher accepts its full name
    /// and, unless it was built with requireFullName, its last name segment as well.
    /// </summary>
    private static readonly System.Collections.Generic.IReadOnlyList<ExpressionHelper.TypeNameMatcher> DotNetCollectionTypes;
    private static readonly System.Collections.Generic.IReadOnlyList<ExpressionHelper.TypeNameMatcher> JavaCollectionTypes;
    private static readonly System.Collections.Generic.IReadOnlyList<ExpressionHelper.TypeNameMatcher> PythonCollectionTypes;
    private static readonly System.Collections.Generic.IReadOnlyList<ExpressionHelper.TypeNameMatcher> CppCollectionTypes;
    /// <summary>
    /// Characters that make ContainsOperator report an operator. This set has '?' but not '%', so
    /// it differs from IsOperatorChar.
    /// </summary>
    private static readonly char[] OperatorChars;
    /// <summary>
    /// The lists are created first and filled by InitializeOperatorLists last, because that method
    /// calls AddRange on lists that must already exist.
    /// </summary>
    static ExpressionHelper() {
        UnaryOperators = new System.Collections.Generic.List<string>();
        MultiplicativeOperators = new System.Collections.Generic.List<string>();
        AdditiveOperators = new System.Collections.Generic.List<string>();
        ShiftOperators = new System.Collections.Generic.List<string>();
        RelationalOperators = new System.Collections.Generic.List<string>();
        EqualityOperators = new System.Collections.Generic.List<string>();
        BitwiseAndOperators = new System.Collections.Generic.List<string>();
        BitwiseXorOperators = new System.Collections.Generic.List<string>();
        BitwiseOrOperators = new System.Collections.Generic.List<string>();
        LogicalAndOperators = new System.Collections.Generic.List<string>();
        LogicalOrOperators = new System.Collections.Generic.List<string>();
        // IList and IDictionary are built with requireFullName set, so a bare "IList" does not
        // match while a bare "List" or "Dictionary" does.
        DotNetCollectionTypes = new ReadOnlyItemList<ExpressionHelper.TypeNameMatcher>(new ExpressionHelper.TypeNameMatcher[]{new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.List", false), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.IReadOnlyList", false), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.IList", true), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.Dictionary", false), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.IReadOnlyDictionary", false), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.IDictionary", true), new ExpressionHelper.TypeNameMatcher("System.Collections.Generic.SortedDictionary", false), new ExpressionHelper.TypeNameMatcher("System.Collections.ObjectModel.Collection", false), new ExpressionHelper.TypeNameMatcher("System.Collections.Concurrent.ConcurrentDictionary", false)});
        JavaCollectionTypes = new ReadOnlyItemList<ExpressionHelper.TypeNameMatcher>(new ExpressionHelper.TypeNameMatcher[]{new ExpressionHelper.TypeNameMatcher("java.util.AbstractList", false), new ExpressionHelper.TypeNameMatcher("java.util.ArrayList", false), new ExpressionHelper.TypeNameMatcher("java.util.List", false), new ExpressionHelper.TypeNameMatcher("java.util.Vector", false), new ExpressionHelper.TypeNameMatcher("java.util.Collection", false), new ExpressionHelper.TypeNameMatcher("java.util.Map", false), new ExpressionHelper.TypeNameMatcher("java.util.HashMap", false), new ExpressionHelper.TypeNameMatcher("java.util.Hashtable", false), new ExpressionHelper.TypeNameMatcher("java.util.EnumMap", false), new ExpressionHelper.TypeNameMatcher("java.util.TreeMap", false)});
        // These entries have no namespace, so the full name and the simple name are the same word.
        PythonCollectionTypes = new ReadOnlyItemList<ExpressionHelper.TypeNameMatcher>(new ExpressionHelper.TypeNameMatcher[]{new ExpressionHelper.TypeNameMatcher("list", false), new ExpressionHelper.TypeNameMatcher("dict", false)});
        // GetSimpleTypeName turns "::" into ".", so these matchers also accept the short forms
        // "map", "unordered_map" and "vector".
        CppCollectionTypes = new ReadOnlyItemList<ExpressionHelper.TypeNameMatcher>(new ExpressionHelper.TypeNameMatcher[]{new ExpressionHelper.TypeNameMatcher("std::map", false), new ExpressionHelper.TypeNameMatcher("std::unordered_map", false), new ExpressionHelper.TypeNameMatcher("std::vector", false)});
        OperatorChars = new char[]{'=', '/', '<', '>', '+', '*', '-', '^', '~', '&', '|', '?', '!'};
        InitializeOperatorLists();
    }
    /// <summary>
    /// Each AddRange copies the previous tier as it is at that moment, so the tiers must be filled
    /// in this order, tightest first. Any entry added to a lower tier after its copy was taken
    /// would not appear in the higher tiers.
    /// </summary>
    private static void InitializeOperatorLists() {
        UnaryOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"!", "~", "++", "--"}));
        MultiplicativeOperators.AddRange(UnaryOperators);
        // For case-insensitive source languages the multiplicative tier holds only "*" and "/".
        // "%" is left out, so it is absent from every tier above as well.
        if (LanguageSettings.IsCaseInsensitive) {
            MultiplicativeOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"*", "/"}));
        } else {
            MultiplicativeOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"*", "/", "%"}));
        }
        AdditiveOperators.AddRange(MultiplicativeOperators);
        AdditiveOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"+", "-"}));
        ShiftOperators.AddRange(AdditiveOperators);
        ShiftOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"<<", ">>"}));
        // The unsigned right shift ">>>" is known only when the source is Java or JavaScript.
        if (LanguageSettings.IsJava || LanguageSettings.IsJavaScript) {
            ShiftOperators.Add(">>>");
        }
        RelationalOperators.AddRange(ShiftOperators);
        RelationalOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"<", "<=", ">", ">="}));
        // Python targets add word operators, including the two-word forms "not in" and "is not",
        // to the relational tier. ExtendLeftOperand and ExtendRightOperand match these through
        // StartsWithWord and EndsWithWord.
        if (LanguageSettings.TargetIsPython) {
            RelationalOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"in", "not in", "is not"}));
        }
        // "is" is added once, whether the language has is/as operators or the target is Python.
        if (LanguageSettings.HasIsAsOperators || LanguageSettings.TargetIsPython) {
            RelationalOperators.Add("is");
        }
        if (LanguageSettings.HasIsAsOperators) {
            RelationalOperators.Add("as");
        }
        if (LanguageSettings.HasInstanceOf) {
            RelationalOperators.Add("instanceof");
        }
        // From here each tier adds one or two operators on top of the relational set. LogicalOr,
        // the widest tier, ends with "||".
        EqualityOperators.AddRange(RelationalOperators);
        EqualityOperators.AddRange(new ReadOnlyItemList<string>(new string[]{"==", "!="}));
        BitwiseAndOperators.AddRange(EqualityOperators);
        BitwiseAndOperators.Add("&");
        BitwiseXorOperators.AddRange(BitwiseAndOperators);
        BitwiseXorOperators.Add("^");
        BitwiseOrOperators.AddRange(BitwiseXorOperators);
        BitwiseOrOperators.Add("|");
        LogicalAndOperators.AddRange(BitwiseOrOperators);
        LogicalAndOperators.Add("&&");
        LogicalOrOperators.AddRange(LogicalAndOperators);
        LogicalOrOperators.Add("||");
    }
    /// <summary>
    /// Scans the string literals in code order. A literal that is wrapped directly in parentheses,
    /// with no space on either side, loses those parentheses when the character before the '(' is
    /// not an identifier character, ']', '&gt;' or ')'. That keeps the parentheses of calls,
    /// indexers and casts. Trace for `a = ("b")`: the literal starts at 5 and text[4] is '('; the
    /// literal ends at 7 and text[8] is ')'. The character before '(' is '=', so both parentheses
    /// go and the text becomes `a = "b"`. Literals starting before index 3 are left alone.
    /// </summary>
    public static void RemoveParenthesesAroundStringLiterals(ref string text) {
        int start = -1;
        int end;
        // IndexOfCode finds the next quote outside existing literals. After each literal the
        // search restarts past its closing quote, because the loop assigns end to start.
        for (; (start = StringHelper.IndexOfCode(text, "\"", start + 1, true)) > -1; start = end) {
            if (AppCore.CancelRequested) {
                return;
            }
            // A literal with no closing quote ends the whole scan and leaves the rest of the text
            // unchanged.
            end = StringHelper.FindStringLiteralEnd(text, start);
            if (end == -1) {
                return;
            }
            if (start > 2 && text[start - 1] == '(' && text[end + 1] == ')') {
                char before = StringHelper.PreviousNonSpaceChar(text, start - 2);
                if (!IdentifierHelper.IsIdentifierChar(before) && before != ']' && before != '>' && before != ')') {
                    // The ')' is removed first so that start - 1 still points at the '('. The two
                    // decrements then keep start and end on the same characters in the shortened
                    // text.
                    text = text.Remove(end + 1, 1).Remove(start - 1, 1);
                    start--;
                    end--;
                }
            }
        }
    }
    /// <summary>
    /// "::" is rewritten to "." first, so "System::Collections::Generic::List" matches as well. The
    /// matchers compare whole strings, so a name that still has type arguments, such as
    /// "List&lt;int&gt;", does not match; callers must strip those arguments first.
    /// </summary>
    public static bool IsDotNetCollectionType(string typeName) {
        typeName = typeName.Replace("::", ".");
        foreach (ExpressionHelper.TypeNameMatcher matcher in DotNetCollectionTypes) {
            if (matcher.Matches(typeName)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same rule as the .NET check: "::" becomes "." and a name must equal a full or short entry
    /// exactly.
    /// </summary>
    public static bool IsJavaCollectionType(string typeName) {
        typeName = typeName.Replace("::", ".");
        foreach (ExpressionHelper.TypeNameMatcher matcher in JavaCollectionTypes) {
            if (matcher.Matches(typeName)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Python names are compared as given, with no "::" rewrite, against "list" and "dict".
    /// </summary>
    public static bool IsPythonCollectionType(string typeName) {
        foreach (ExpressionHelper.TypeNameMatcher matcher in PythonCollectionTypes) {
            if (matcher.Matches(typeName)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// No "::" rewrite is done here. "std::map" matches its stored full name, and "map" matches the
    /// simple name the matcher computed.
    /// </summary>
    public static bool IsCppCollectionType(string typeName) {
        foreach (ExpressionHelper.TypeNameMatcher matcher in CppCollectionTypes) {
            if (matcher.Matches(typeName)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Tries cheap literal tests first and the type registry last, and returns true at the first
    /// test that passes. Trace: "(1 + 2) * 3" passes the character-set test; "IntPtr.Zero" passes
    /// the suffix test; "A | B" is split and is constant only when every part is a registered
    /// constant.
    /// </summary>
    public static bool IsConstantExpression(string expression) {
        expression = expression.Trim();
        if (StringHelper.IsStringLiteral(expression)) {
            return true;
        }
        if (expression == Keywords.Null) {
            return true;
        }
        // Any text made only of digits, dots, spaces, + - * / parentheses, '|' and '&' counts as
        // constant arithmetic, with no check that it parses.
        if (!StringHelper.ContainsOtherThan(expression, ".0123456789 +-*/()|&")) {
            return true;
        }
        if (StringHelper.IsCharLiteral(expression)) {
            return true;
        }
        if (StringHelper.IsBooleanLiteral(expression)) {
            return true;
        }
        if (NumberHelper.IsNumericLiteral(expression)) {
            return true;
        }
        if (NumberHelper.IsHexLiteral(expression)) {
            return true;
        }
        if (NumberHelper.IsOctalLiteral(expression)) {
            return true;
        }
        if (NumberHelper.IsBinaryLiteral(expression)) {
            return true;
        }
        // Well-known sentinel member names count as constants by their ending alone, whatever
        // qualifier comes before them.
        if (expression.IndexOf('.') > -1) {
            if (TextExtensions.EndsWithOrdinal(expression, "Missing.Value") || TextExtensions.EndsWithOrdinal(expression, "Type.Missing") || TextExtensions.EndsWithOrdinal(expression, "IntPtr.Zero")) {
                return true;
            }
        }
        // A '|' combination is constant only when every top-level part is a known constant. One
        // unknown part makes the whole expression non-constant, even if IsKnownConstant would
        // accept the full text.
        if (expression.IndexOf('|') > -1) {
            foreach (string part in StringHelper.SplitTopLevel(expression, '|', false)) {
                if (!IsKnownConstant(part.Trim())) {
                    return false;
                }
            }
            return true;
        }
        if (IsKnownConstant(expression)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Delegates to the registry of the current conversion, so the answer depends on which
    /// constants were declared before the call.
    /// </summary>
    private static bool IsKnownConstant(string name) {
        if (TypeRegistry.Current.IsConstant(name)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Walks left from position to the first unmatched delimiter and sets start just after it.
    /// Closing brackets are skipped as whole groups by jumping to their opening bracket. Trace for
    /// "x = foo(a, b) + c", stopAtAssignment true, position 17: ')' at 12 jumps to '(' at 7, then
    /// '=' at 2 is found. Because text[3] is a space, start is 4, the start of "foo(a, b) + c". If
    /// no delimiter is found, the keyword and leading-whitespace fallbacks at the end decide start.
    /// </summary>
    public static void FindExpressionStart(string text, int position, bool stopAtAssignment, out int start) {
        start = -1;
        int index = position;
        char[] delimiters;
        if (stopAtAssignment) {
            delimiters = new char[]{']', ')', '[', '(', ',', '?', ':', '{', '}', '='};
        } else {
            delimiters = new char[]{']', ')', '[', '(', ',', '?', ':', '{', '}'};
        }
        int searchEnd = index;
        // searchEnd bounds each backward search, so a group that was already skipped is not
        // scanned again. A failed bracket match leaves searchEnd at -1 or 0, which ends the loop.
        while (searchEnd > 0 && (index = text.LastIndexOfAny(delimiters, searchEnd - 1)) > -1) {
            if (AppCore.CancelRequested) {
                return;
            }
            if (index >= searchEnd) {
                break;
            }
            char delimiter = text[index];
            // '=' counts as a boundary only for plain assignment. If it is the second character of
            // "!=", "==", "<=" or ">=", the scan moves to the first character and keeps going
            // left.
            if (stopAtAssignment && delimiter == '=') {
                if (index > 0) {
                    if (text[index - 1] == '!' || text[index - 1] == '=' || text[index - 1] == '<' || text[index - 1] == '>') {
                        index--;
                        searchEnd = index;
                        continue;
                    }
                }
                // One space after the '=' is skipped so that start falls on the expression, not on
                // the gap.
                if (text[index + 1] == ' ') {
                    start = index + 2;
                    return;
                }
                start = index + 1;
                return;
            } else if (delimiter == ')' || delimiter == ']') {
                if (delimiter == ')') {
                    index = BracketHelper.FindOpeningBracket(text, index);
                } else if (delimiter == ']') {
                    index = BracketHelper.FindOpeningBracket(text, index);
                }
                // A bracket group that opens at index 0 has nothing before it, so the loop ends
                // and the keyword fallbacks below set start.
                if (index == 0) {
                    break;
                }
                searchEnd = index;
            } else {
                start = index + 1;
                return;
            }
        }
        // Fallbacks when no delimiter was found. start becomes the width of the leading whitespace
        // plus the keyword length plus one space. For "  return x" that is 2 + 6 + 1 = 9, the 'x'.
        // Without a leading keyword, start is the first non-space character.
        if (StringHelper.StartsWithWord(text, 0, "if", true, true)) {
            start = text.Length - System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text)).Length + "if".Length + 1;
            return;
        }
        if (StringHelper.StartsWithWord(text, 0, "else if", true, true)) {
            start = text.Length - System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text)).Length + "else if".Length + 1;
            return;
        }
        if (StringHelper.StartsWithWord(text, 0, "return", true, true)) {
            start = text.Length - System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text)).Length + "return".Length + 1;
            return;
        }
        if (StringHelper.StartsWithWord(text, 0, "throw", true, true)) {
            start = text.Length - System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text)).Length + "throw".Length + 1;
            return;
        }
        start = text.Length - System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text)).Length;
    }
    /// <summary>
    /// Returns the index of the first ':' after position that is not part of "::", or -1 if there
    /// is none. Trace for "a::b:c" from -1: the colon at 1 is followed by another, so the index
    /// moves to 2 and the search resumes; the colon at 4 is single and is returned.
    /// </summary>
    public static int FindNextSingleColon(string text, int position) {
        int index = position;
        while ((index = StringHelper.IndexOfCode(text, ':', index + 1)) > -1) {
            if (index + 1 >= text.Length || text[index + 1] != ':') {
                break;
            }
            // Steps onto the second colon of the pair so that the next search starts after it.
            index++;
        }
        return index;
    }
    /// <summary>
    /// Scans right from position and sets end to the index just before the first top-level argument
    /// boundary: ',', ')', ']', '}', a single ':', or '{' outside JavaScript. Trace for "f(a, g(b,
    /// c), d)" from 3: the '(' at 6 jumps to its ')' at 11, and the ',' at 12 gives end = 11, so
    /// the argument is " g(b, c)". With no boundary found, end is the last index of the text.
    /// </summary>
    public static void FindArgumentEnd(string text, int position, out int end) {
        end = -1;
        int index = position;
        char[] delimiters = new char[]{'[', '(', ']', ')', ',', '"', '{', '}', ':'};
        int searchFrom = index;
        while (text.Length > searchFrom + 1 && (index = text.IndexOfAny(delimiters, searchFrom + 1)) > searchFrom) {
            if (AppCore.CancelRequested) {
                return;
            }
            char delimiter = text[index];
            // "::" is a scope separator, not a boundary. Moving searchFrom to the second colon
            // skips the pair.
            if (delimiter == ':' && index + 1 < text.Length && text[index + 1] == ':') {
                searchFrom = index + 1;
            } else if (delimiter == '(' || delimiter == '[' || delimiter == '"' || (delimiter == '{' && LanguageSettings.IsJavaScript)) {
                if (delimiter == '(' || delimiter == '[' || delimiter == '{') {
                    index = BracketHelper.FindClosingBracket(text, index);
                } else {
                    // GetStringLiteral takes the literal at index, so adding its length minus one
                    // lands on the closing quote.
                    index += StringHelper.GetStringLiteral(text.Substring(index)).Length - 1;
                }
                // An unmatched bracket or an overrun index stops the scan, and end falls back to
                // the last character.
                if (index < 0 || index >= text.Length) {
                    break;
                }
                searchFrom = index;
            } else {
                end = index - 1;
                return;
            }
        }
        end = text.Length - 1;
    }
    /// <summary>
    /// Folds comparisons of a null check with true or false into a single null check. For example,
    /// "x != null == false" becomes "x == null". The cheap test for '=' and "null" avoids four word
    /// replacements on most lines.
    /// </summary>
    public static void SimplifyNullComparisons(ref string text) {
        if (text.IndexOf('=') > -1 && TextExtensions.IndexOfOrdinal(text, "null") > -1) {
            text = StringHelper.ReplaceWord(text, "!= null == true", "!= null", true, true);
            text = StringHelper.ReplaceWord(text, "== null == true", "== null", true, true);
            text = StringHelper.ReplaceWord(text, "!= null == false", "== null", true, true);
            text = StringHelper.ReplaceWord(text, "== null == false", "!= null", true, true);
        }
    }
    /// <summary>
    /// Finds the next code '{' after position at the same nesting depth as position, ignoring
    /// braces at other depths. If "new" occurs at that depth between position and the brace, the
    /// brace is taken as an object or array initializer and -1 is returned. When no brace is found,
    /// the loop ends with braceIndex at -1.
    /// </summary>
    public static int FindBraceAtSameLevel(string text, int position) {
        int braceIndex = position;
        int level = BracketHelper.GetNestingLevel(text, position);
        while ((braceIndex = StringHelper.IndexOfCode(text, '{', braceIndex + 1)) > -1) {
            if (level == BracketHelper.GetNestingLevel(text, braceIndex)) {
                int newIndex = StringHelper.IndexOfWord(text, Keywords.New, position + 1, true);
                // The first "new" after position is the only one checked. It rejects the brace
                // only when it sits before the brace and at the brace's depth.
                if (newIndex <= -1 || newIndex >= braceIndex || BracketHelper.GetNestingLevel(text, newIndex) != BracketHelper.GetNestingLevel(text, braceIndex)) {
                    break;
                }
                braceIndex = -1;
                break;
            }
        }
        return braceIndex;
    }
    /// <summary>
    /// True when the operand that follows position, read at the widest tier, is followed by ':', so
    /// position is the '?' of a ternary. The operand is found again with IndexOfOrdinal from
    /// position + 1, which relies on its first occurrence being the scanned one.
    /// </summary>
    public static bool IsTernaryBranch(string text, int position) {
        string operand = GetRightOperand(text, position, OperatorPrecedence.LogicalOr);
        if (operand.Length > 0) {
            int afterOperand = TextExtensions.IndexOfOrdinal(text, operand, position + 1) + operand.Length;
            if (afterOperand < text.Length && StringHelper.NextNonSpaceChar(text, afterOperand) == ':') {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Splits the first code-level ternary into its branches. The condition must be the left
    /// operand of '?' read at the widest tier, and the text must start with it. Trace for "a &gt; b
    /// ? x : y": '?' is at 6 and the condition is "a &gt; b". The true branch is "x" at 8 and is
    /// followed by ':' at 10; the false branch is "y" at 12. Text with no '?' gives -1 for the
    /// position, so GetLeftOperand returns "" and the method fails.
    /// </summary>
    public static bool TryParseTernary(string text, out int trueStart, out string trueValue, out int falseStart, out string falseValue) {
        int questionIndex = StringHelper.IndexOfCode(text, '?', 0);
        string condition = GetLeftOperand(text, questionIndex, OperatorPrecedence.LogicalOr).Trim();
        if (condition.Length > 0 && StringHelper.StartsWithWord(text, 0, condition, true, true)) {
            string trueExpression = GetRightOperand(text, questionIndex, OperatorPrecedence.LogicalOr).Trim();
            if (trueExpression.Length > 0) {
                int trueIndex = TextExtensions.IndexOfOrdinal(text, trueExpression, questionIndex + 1);
                int afterTrue = trueIndex + trueExpression.Length;
                if (afterTrue < text.Length && StringHelper.NextNonSpaceChar(text, afterTrue) == ':') {
                    int colonIndex = text.IndexOf(':', afterTrue);
                    string falseExpression = GetRightOperand(text, colonIndex, OperatorPrecedence.LogicalOr).Trim();
                    if (falseExpression.Length > 0) {
                        trueStart = trueIndex;
                        trueValue = trueExpression;
                        // Values are trimmed and their starts are found again by text search. If
                        // the same text appears earlier after the ':', falseStart points at that
                        // first match.
                        falseStart = TextExtensions.IndexOfOrdinal(text, falseExpression, colonIndex + 1);
                        falseValue = falseExpression;
                        return true;
                    }
                }
            }
        }
        // On failure every out value is reset, so callers can test the return value alone.
        trueStart = -1;
        trueValue = "";
        falseStart = -1;
        falseValue = "";
        return false;
    }
    /// <summary>
    /// start is the first character inside and end is the index of the ')' itself. The parentheses
    /// count as grouping when the '(' is the first character, or when the character before it is
    /// not an identifier character, ')' or '&gt;', since those would make it a call or a generic
    /// invocation. Unlike RemoveParenthesesAroundStringLiterals, ']' before the '(' does not rule
    /// it out here.
    /// </summary>
    public static bool IsEnclosedInParentheses(string text, int start, int end) {
        if (start - 1 >= 0 && text[start - 1] == '(' && end < text.Length && text[end] == ')') {
            if (start - 1 == 0) {
                return true;
            }
            char before = StringHelper.PreviousNonSpaceChar(text, start - 2);
            if (!IdentifierHelper.IsIdentifierChar(before) && before != ')' && before != '>') {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when nothing but the operand after position remains before the trailing ';' and spaces.
    /// Because the operand is read without operator extension, "return x;" read at the space after
    /// "return" gives "x", the same length as the remainder, so the result is true. "return x + 1;"
    /// gives "x" against "x + 1", so the result is false. position -1 is treated as no operand.
    /// </summary>
    public static bool OperandReachesEnd(string text, int position) {
        if (position == -1) {
            return false;
        }
        // A position already at the end of the trimmed text counts as reaching the end.
        if (position == text.TrimEnd(new char[]{';', ' '}).Length) {
            return true;
        }
        System.ReadOnlySpan<char> operand = System.MemoryExtensions.Trim(System.MemoryExtensions.AsSpan(GetRightOperand(text, position, OperatorPrecedence.None)));
        int operandLength = operand.Length;
        operand = System.MemoryExtensions.AsSpan(text);
        // The remainder after position is trimmed the same way as the operand, leading space and
        // trailing ';' and spaces, so the two lengths are comparable.
        operand = System.MemoryExtensions.TrimEnd(System.MemoryExtensions.TrimEnd(System.MemoryExtensions.TrimStart(operand.Slice(position + 1)), ';'), ' ');
        if (operandLength == operand.Length) {
            return true;
        }
        return false;
    }
    public static int FindCallParenthesis(string text, int position, string name) {
        string typeArguments;
        return FindCallParenthesis(text, position, name, out typeArguments);
    }
    /// <summary>
    /// position is the first character of name. An optional generic argument list may sit between
    /// the name and the '('. Trace for "Foo&lt;int&gt;(x)" at 0: the '&lt;' at 3 closes at 7,
    /// typeArguments becomes "&lt;int&gt;", the next character is '(', and 8 is returned. If no '('
    /// follows, or the angle list does not close, the result is -1.
    /// </summary>
    public static int FindCallParenthesis(string text, int position, string name, out string typeArguments) {
        typeArguments = "";
        int afterName = position + name.Length;
        if (afterName < text.Length) {
            char next = StringHelper.NextNonSpaceChar(text, afterName);
            if (next == '<') {
                int angleOpen = text.IndexOf('<', afterName);
                int angleClose = BracketHelper.FindClosingAngleBracket(text, angleOpen);
                if (angleClose == -1) {
                    return -1;
                }
                // A '>' on the last character leaves no room for a call parenthesis.
                if (angleClose == text.Length - 1) {
                    return -1;
                }
                typeArguments = text.Substring(angleOpen, 1 + angleClose - angleOpen);
                next = StringHelper.NextNonSpaceChar(text, angleClose + 1);
            }
            if (next == '(') {
                // The index comes from the first '(' after the name; the checks above only
                // confirmed that the next visible character is one.
                return text.IndexOf('(', afterName);
            }
            return -1;
        }
        return -1;
    }
    /// <summary>
    /// Trailing '*' and spaces are dropped first, so pointer marks do not hide a closing '&gt;'.
    /// The name is then split at the first '&lt;'. "Dictionary&lt;string, List&lt;int&gt;&gt; *"
    /// gives "Dictionary" and "&lt;string, List&lt;int&gt;&gt;". A name that ends in '&gt;' but has
    /// no '&lt;' is returned whole with no arguments.
    /// </summary>
    public static void SplitGenericType(string typeName, out string baseName, out string typeArguments) {
        typeName = typeName.TrimEnd(new char[]{'*', ' '});
        if (typeName.EndsWith('>')) {
            int angleOpen = typeName.IndexOf('<');
            if (angleOpen == -1) {
                baseName = typeName;
                typeArguments = "";
                return;
            }
            baseName = typeName.Substring(0, angleOpen).TrimEnd();
            typeArguments = typeName.Substring(angleOpen);
            return;
        }
        baseName = typeName;
        typeArguments = "";
    }
    /// <summary>
    /// Peels a trailing array suffix first and then the generic arguments, matching brackets from
    /// the right end. "List&lt;int&gt;[]" gives base "List", arguments "&lt;int&gt;" and suffix
    /// "[]". Empty or whitespace-only input yields empty parts. This four-output form differs from
    /// SplitGenericType, which splits at the first '&lt;' and knows no array suffix.
    /// </summary>
    public static void SplitTypeName(string typeName, out string baseName, out string typeArguments, out string arraySuffix) {
        typeArguments = "";
        arraySuffix = "";
        typeName = typeName.Trim();
        if (typeName.Length == 0) {
            baseName = "";
            return;
        }
        string withoutArray;
        int angleClose;
        if (typeName.EndsWith(']')) {
            int bracketOpen = BracketHelper.FindOpeningSquareBracket(typeName, typeName.Length - 1);
            if (bracketOpen > -1) {
                arraySuffix = typeName.Substring(bracketOpen);
                withoutArray = typeName.Substring(0, bracketOpen).TrimEnd();
            } else {
                withoutArray = typeName;
            }
        } else {
            withoutArray = typeName;
        }
        angleClose = withoutArray.LastIndexOf('>');
        if (angleClose > 0) {
            // In C++ a '>' preceded by '-' is the "->" operator, not the end of a generic list, so
            // the name is not split there.
            if (!LanguageSettings.IsCpp || withoutArray[angleClose - 1] != '-') {
                int angleOpen = BracketHelper.FindOpeningAngleBracket(withoutArray, angleClose);
                if (angleOpen > -1) {
                    string name = withoutArray.Substring(0, angleOpen).TrimEnd();
                    string arguments = withoutArray.Substring(angleOpen);
                    typeArguments = arguments;
                    baseName = name;
                    return;
                }
                // A '>' with no matching '<' leaves the whole name as the base and no arguments.
                baseName = withoutArray;
                return;
            }
        }
        baseName = withoutArray;
    }
    /// <summary>
    /// Removes a single space between a word and the following code '('. For example, "foo (x)"
    /// becomes "foo(x)". The space is kept when the trimmed text before the '(' is exactly a
    /// control keyword, is "try" or "assert", ends in "while", or ends in " instanceof". Only the
    /// text right before the parenthesis is compared, from the start of the string, so a keyword
    /// later in the line does not protect its space.
    /// </summary>
    public static void RemoveSpaceBeforeCallParentheses(ref string text) {
        int index = -1;
        // The test "> 1" makes sure text[index - 2] exists before it is read.
        while ((index = StringHelper.IndexOfCode(text, '(', index + 1)) > 1) {
            if (text[index - 1] == ' ') {
                if (IdentifierHelper.IsLetter(text[index - 2]) || char.IsDigit(text[index - 2]) || text[index - 2] == '_') {
                    System.ReadOnlySpan<char> before = System.MemoryExtensions.Trim(System.MemoryExtensions.AsSpan(text).Slice(0, index));
                    if (System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("if"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("else if"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("for"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("while"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("catch"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("throw"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("switch"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("return"))
                        || System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("case"))) {
                        // The keyword case leaves the text as it is. The next search starts after
                        // this '('.
                        continue;
                    }
                    if (!TextExtensions.EndsWithOrdinal(before, "while") && !System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("try")) && !System.MemoryExtensions.SequenceEqual<char>(before, System.MemoryExtensions.AsSpan("assert")) && !StringHelper.EndsWithWord(before, before.Length - 1, " instanceof", false, true)) {
                        text = text.Remove(index - 1, 1);
                        // After the space is removed, the '(' has moved one place left, and index
                        // follows it.
                        index--;
                    }
                }
            }
        }
    }
    /// <summary>
    /// When target followed directly by '=' starts as a word at position, replaces target.Length +
    /// 1 characters at target's first occurrence from position with "= ", operatorText, target and
    /// a space. The text after that is kept. A second replacement collapses the double space that
    /// this can leave after target. Returns false and leaves text unchanged when the prefix is
    /// absent.
    /// </summary>
    public static bool ExpandCompoundAssignment(ref string text, string operatorText, string target, int position) {
        if (StringHelper.StartsWithWord(text, position, target + "=", true, true)) {
            int targetIndex = TextExtensions.IndexOfOrdinal(text, target, position);
            text = TextExtensions.ReplaceAt(text, targetIndex, target.Length + 1, "= " + operatorText + " " + target + " ");
            text = StringHelper.ReplaceWord(text, " " + target + "  ", " " + target + " ", false, true);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Fallback splitter for lines with nested braces, such as initializers. It acts only when the
    /// line has a '{' and a "}}" or "} }", and it rejects any line with an empty "{}" or "{ }". It
    /// rebuilds the line with "\r\n" breaks and indentation by depth. It then inserts the resulting
    /// lines after lines[index], leaving the original line in place, and moves index to the last
    /// inserted line. Only the last new line gets the trailing comment.
    /// </summary>
    private static bool SplitNestedBraces(string line, System.Collections.Generic.List<string> lines, ref int index, string comment) {
        if (StringHelper.IndexOfCode(line, "{}", 0, true) > -1 ? true : StringHelper.IndexOfCode(line, "{ }", 0, true) > -1) {
            return false;
        }
        // The ternary binds most loosely, so this reads: a '{' exists and the line also has "}}"
        // or "} }".
        if (StringHelper.IndexOfCode(line, '{', 0) <= -1 ? false : StringHelper.IndexOfCode(line, "}}", 0, true) > -1 || StringHelper.IndexOfCode(line, "} }", 0, true) > -1) {
            string original = line;
            System.Collections.Generic.List<int> insertedIndices = new System.Collections.Generic.List<int>();
            try {
                string indent = StringHelper.GetLeadingWhitespace(line);
                int braceIndex = -1;
                int depth = 0;
                int lastBrace = -1;
                // Positions shift after every rewrite, so each branch finds its place again from
                // lastBrace. Braces inside string literals, and a brace that is the first visible
                // character, are skipped.
                while ((braceIndex = line.IndexOfAny(new char[]{'{', '}'}, braceIndex + 1)) > -1) {
                    System.ReadOnlySpan<char> before = System.MemoryExtensions.AsSpan(line);
                    before = System.MemoryExtensions.TrimStart(before.Slice(0, braceIndex));
                    if (before.Length != 0 && !StringHelper.IsInStringLiteral(line, braceIndex)) {
                        if (line[braceIndex] == '{') {
                            // Looks ahead to the next brace outside literals. If that brace is a
                            // '}', this pair is an innermost group such as "{1, 2}" and stays on
                            // one line.
                            bool closesImmediately = false;
                            int nextBrace = braceIndex;
                            while ((nextBrace = line.IndexOfAny(new char[]{'{', '}'}, nextBrace + 1)) > -1) {
                                if (!StringHelper.IsInStringLiteral(line, nextBrace)) {
                                    if (line[nextBrace] != '}') {
                                        break;
                                    }
                                    closesImmediately = true;
                                    break;
                                }
                            }
                            string outerIndent = StringHelper.GetIndentation(depth);
                            string innerIndent;
                            if (closesImmediately) {
                                // The innermost group is consumed whole. Only when a comma follows
                                // it is the line broken after that comma, so the next sibling
                                // starts on its own line at the outer indentation.
                                braceIndex = nextBrace;
                                lastBrace = nextBrace;
                                if (nextBrace + 1 >= line.Length || StringHelper.NextNonSpaceChar(line, nextBrace + 1) != ',') {
                                    continue;
                                }
                                int commaIndex = line.IndexOf(',', nextBrace + 1);
                                if (commaIndex + 1 >= line.Length) {
                                    continue;
                                }
                                line = line.Substring(0, commaIndex + 1) + "\r\n" + indent + outerIndent + line.Substring(commaIndex + 1).TrimStart();
                                continue;
                            }
                            // A nesting '{' goes on its own line at the current depth, and its
                            // contents start on the next line one level deeper.
                            depth++;
                            innerIndent = StringHelper.GetIndentation(depth);
                            line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + outerIndent + "{\r\n" + indent + innerIndent + line.Substring(braceIndex + 1).TrimStart();
                            braceIndex = StringHelper.IndexOfCode(line, '{', lastBrace + 1);
                        } else {
                            // A closing brace goes back one level and moves to its own line.
                            depth--;
                            string closingIndent;
                            char nextChar;
                            if (braceIndex + 1 < line.Length) {
                                nextChar = StringHelper.NextNonSpaceChar(line, braceIndex + 1);
                            } else {
                                nextChar = '\0';
                            }
                            // A '}' followed by ';', ')' or nothing is the final closer of the
                            // construct. It is indented one level less than depth, and the scan
                            // stops there.
                            if (nextChar == ';' || nextChar == ')' || nextChar == '\0') {
                                closingIndent = StringHelper.GetIndentation(depth - 1);
                                line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + line.Substring(braceIndex);
                                break;
                            }
                            closingIndent = StringHelper.GetIndentation(depth);
                            // A comma after the '}' stays attached as "},". Any text after the
                            // comma goes to a new line at the same indentation.
                            if (nextChar == ',') {
                                int commaAfter = line.IndexOf(',', braceIndex + 1);
                                if (commaAfter == line.Length - 1) {
                                    line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + "},";
                                } else {
                                    line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + "},\r\n" + indent + closingIndent + line.Substring(commaAfter + 1).TrimStart();
                                }
                            } else if (braceIndex == line.Length - 1) {
                                line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + "}";
                            } else {
                                string rest = line.Substring(braceIndex + 1).TrimStart();
                                // A member access after the brace, such as "}.ToList()", stays on
                                // the same line as the brace.
                                if (rest.StartsWith('.')) {
                                    line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + "}" + rest;
                                } else {
                                    line = line.Substring(0, braceIndex).TrimEnd() + "\r\n" + indent + closingIndent + "}\r\n" + indent + closingIndent + rest;
                                }
                            }
                            braceIndex = StringHelper.IndexOfCode(line, '}', lastBrace + 1);
                        }
                        lastBrace = braceIndex;
                    }
                }
                // A change in length is the signal that something was split. An unchanged line
                // makes the method return false with the list untouched.
                if (line.Length != original.Length) {
                    System.Collections.Generic.List<string> newLines = StringHelper.SplitLines(line);
                    for (int n = 0; n < newLines.Count; n++) {
                        index = index + 1;
                        if (n == newLines.Count - 1) {
                            if (comment.Length > 0) {
                                lines.Insert(index, newLines[n] + " " + CommentHelper.CommentPrefix + comment);
                            } else {
                                lines.Insert(index, newLines[n]);
                            }
                        } else {
                            lines.Insert(index, newLines[n]);
                        }
                        insertedIndices.Add(index);
                    }
                    return true;
                }
            } catch {
                if (insertedIndices.Count > 0) {
                    foreach (int insertedIndex in insertedIndices) {
                        lines.RemoveAt(insertedIndex);
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Splits a one-line brace initializer into one line per item and inserts the pieces after
    /// lines[index], leaving the original line in place and moving index to the last insert. This
    /// applies only when the first code '{' has a match, holds more than one top-level item, and
    /// looks like an initializer: the first item starts with "new ", or in VB the brace follows
    /// "With" or the first item has '=', or in C# the first item has '='. C# example: "var p = new
    /// P { A = 1, B = 2 };" becomes "var p = new P", "{", "A = 1,", "B = 2", "};", with the items
    /// one CodeFormat.Indent deeper. Any other line goes to SplitNestedBraces.
    /// </summary>
    public static bool SplitInitializerList(string line, System.Collections.Generic.List<string> lines, ref int index, string comment) {
        int braceIndex = StringHelper.IndexOfCode(line, '{', 0);
        if (braceIndex > -1) {
            int closeIndex = BracketHelper.FindClosingBracket(line, braceIndex);
            if (closeIndex > -1) {
                string contents = BracketHelper.GetBracketContents(line, braceIndex);
                if (contents.Length > 0) {
                    System.Collections.Generic.List<string> items = StringHelper.SplitTopLevel(contents, ',', false);
                    if (items.Count > 1) {
                        if (StringHelper.StartsWithWord(items[0], 0, Keywords.New + " ", true, true) || (LanguageSettings.IsVisualBasic && (StringHelper.EndsWithWord(line, braceIndex - 1, "With", true, true) || StringHelper.IndexOfCode(items[0], '=', 0) > -1) || LanguageSettings.IsCSharp && StringHelper.IndexOfCode(items[0], '=', 0) > -1)) {
                            // rest starts at the closing brace, so the last inserted line is the
                            // '}' with whatever followed it, for example "};".
                            string rest = line.Substring(closeIndex).TrimStart();
                            string indent = StringHelper.GetLeadingWhitespace(line);
                            index = index + 1;
                            lines.Insert(index, line.Substring(0, braceIndex).TrimEnd());
                            index = index + 1;
                            lines.Insert(index, indent + "{");
                            for (int n = 0; n < items.Count; n++) {
                                index = index + 1;
                                if (n < items.Count - 1) {
                                    lines.Insert(index, indent + CodeFormat.Indent + items[n].Trim() + ",");
                                } else {
                                    lines.Insert(index, indent + CodeFormat.Indent + items[n].Trim());
                                }
                            }
                            index = index + 1;
                            lines.Insert(index, indent + rest);
                            return true;
                        }
                    }
                }
            }
        }
        return SplitNestedBraces(line, lines, ref index, comment);
    }
    /// <summary>
    /// Looks at up to maxLines lines from startIndex. Blank lines and full-line comments are
    /// skipped but still count toward the limit, so maxLines 0 finds nothing. Three modes:
    /// exactMatch compares the whole trimmed line; startsWith does a word-prefix test; otherwise
    /// the method does a code-aware contains test. The trailing comment is cut off except in
    /// startsWith mode. Prefix and contains tests are case-insensitive when the source language is;
    /// exact match is always ordinal.
    /// </summary>
    public static bool FindLineWithin(System.Collections.Generic.IReadOnlyList<string> lines, string text, int startIndex, int maxLines, bool exactMatch, bool startsWith, out int foundIndex) {
        int count = 0;
        for (int lineCount = lines.Count, n = startIndex; n < lineCount; n++) {
            string line = lines[n].Trim();
            count++;
            if (count > maxLines) {
                break;
            }
            if (line.Length != 0 && !TextExtensions.StartsWithOrdinal(line, CommentHelper.CommentToken)) {
                if (!startsWith) {
                    string comment;
                    CommentHelper.SplitTrailingComment(ref line, out comment);
                }
                if (exactMatch) {
                    if (line.Length == text.Length && line == text) {
                        foundIndex = n;
                        return true;
                    }
                } else if (startsWith) {
                    if (StringHelper.StartsWithWord(line, 0, text, false, !LanguageSettings.IsCaseInsensitive)) {
                        foundIndex = n;
                        return true;
                    }
                } else if (StringHelper.IndexOfCode(line, text, 0, !LanguageSettings.IsCaseInsensitive) > -1) {
                    foundIndex = n;
                    return true;
                }
            }
        }
        foundIndex = -1;
        return false;
    }
    /// <summary>
    /// Normalizes spacing around "=" right after name. The order matters because each step can
    /// leave work for a later one. "x=1" becomes "x = 1" at step two. For "x = 1", step one yields
    /// "x =  1" and step three puts back a single space. Steps four and five repair "= =" and "=
    /// &gt;", which the padding would otherwise make of "==" and "=&gt;". The last two steps pad
    /// "==".
    /// </summary>
    public static void NormalizeAssignmentSpacing(ref string text, string name) {
        if (text.IndexOf('=') > -1 && TextExtensions.IndexOfOrdinal(text, name) > -1) {
            text = StringHelper.ReplaceWord(text, name + " =", name + " = ", true, true);
            text = StringHelper.ReplaceWord(text, name + "=", name + " = ", true, true);
            text = StringHelper.ReplaceWord(text, name + " =  ", name + " = ", true, true);
            text = StringHelper.ReplaceWord(text, name + " = =", name + " ==", true, true);
            text = StringHelper.ReplaceWord(text, name + " = >", name + " =>", true, true);
            text = StringHelper.ReplaceWord(text, name + " ==", name + " == ", true, true);
            text = StringHelper.ReplaceWord(text, name + " ==  ", name + " == ", true, true);
        }
    }
    /// <summary>
    /// Returns the last dotted segment of a type name with its generic arguments removed. "::"
    /// counts as a dot, so "std::vector" gives "vector" and
    /// "System.Collections.Generic.List&lt;int&gt;" gives "List". The generic arguments are
    /// stripped before looking for the last dot, so dots inside the arguments do not count.
    /// </summary>
    public static string GetSimpleTypeName(string typeName) {
        typeName = typeName.Replace("::", ".");
        int dotIndex;
        if (typeName.EndsWith('>')) {
            int angleOpen = BracketHelper.FindOpeningAngleBracket(typeName, typeName.Length - 1);
            if (angleOpen > -1) {
                typeName = typeName.Substring(0, angleOpen).TrimEnd();
            }
        }
        dotIndex = typeName.LastIndexOf('.');
        if (dotIndex > -1) {
            return typeName.Substring(dotIndex + 1);
        }
        return typeName;
    }
    /// <summary>
    /// True when the text, after an optional leading '(', starts with an identifier directly
    /// followed by a single '='. "x = 1" is true, "x == 1" is false, and "a.b = 1" is false because
    /// '.' follows the first word.
    /// </summary>
    public static bool IsSimpleAssignment(string text) {
        if (text.Length > 0 && text[0] == '(') {
            text = text.Substring(1).TrimStart();
        }
        string word = IdentifierHelper.GetWordAt(text, 0);
        if (IdentifierHelper.IsIdentifier(word)) {
            // The position after the word is found by its first occurrence in the text, which is
            // the word at index 0.
            int afterWord = TextExtensions.IndexOfOrdinal(text, word) + word.Length;
            if (StringHelper.StartsWithWord(text, afterWord, '=', true)) {
                int equalsIndex = text.IndexOf('=', afterWord);
                if (text[equalsIndex + 1] != '=') {
                    return true;
                }
            }
        }
        return false;
    }
    public static bool FindPreprocessorElse(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) {
        int elseIndex, elifIndex;
        return FindPreprocessorElse(lines, startIndex, out elseIndex, out elifIndex);
    }
    /// <summary>
    /// Starting at startIndex, the line after an #if, finds that block's #else or #elif while
    /// counting nested #if blocks. Whitespace is removed first, so "# else" is recognized. The
    /// method returns false when the block's own #endif comes first, or when the list runs out.
    /// "#if" is a prefix test, so "#ifdef" and "#ifndef" also nest.
    /// </summary>
    public static bool FindPreprocessorElse(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex, out int elseIndex, out int elifIndex) {
        elseIndex = -1;
        elifIndex = -1;
        int depth = 0;
        for (int n = startIndex; n < lines.Count; n++) {
            string line = TextExtensions.RemoveWhitespace(lines[n]);
            if (line.StartsWith('#')) {
                if (TextExtensions.StartsWithOrdinal(line, "#if")) {
                    depth++;
                } else if (TextExtensions.StartsWithOrdinal(line, "#endif")) {
                    // An #endif at depth 0 closes the starting block, so there is no else branch.
                    if (depth == 0) {
                        return false;
                    }
                    depth--;
                } else if (depth == 0) {
                    if (TextExtensions.StartsWithOrdinal(line, "#else")) {
                        elseIndex = n;
                        return true;
                    }
                    if (TextExtensions.StartsWithOrdinal(line, "#elif")) {
                        elifIndex = n;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the index of the #endif that closes the #if at ifIndex, or -1. Nested "#if..." lines
    /// add a level and each "#endif" closes one. Lines are only trimmed, not stripped of inner
    /// whitespace, so "# if" is not counted here.
    /// </summary>
    public static int FindMatchingEndif(System.Collections.Generic.IReadOnlyList<string> lines, int ifIndex) {
        int depth = 1;
        for (int lineCount = lines.Count, n = ifIndex + 1; n < lineCount; n++) {
            string line = lines[n].Trim();
            if (TextExtensions.StartsWithOrdinal(line, "#if")) {
                depth++;
            } else if (TextExtensions.StartsWithOrdinal(line, "#endif")) {
                depth--;
                if (depth == 0) {
                    return n;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the first index from startIndex that is not blank, not a comment line, and not
    /// exactly "ignore"; otherwise -1. The "ignore" test compares the untrimmed line. Preprocessor
    /// lines are returned, unlike in NextCodeLine.
    /// </summary>
    public static int NextNonCommentLine(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) {
        for (int n = startIndex; n < lines.Count; n++) {
            if (!string.IsNullOrWhiteSpace(lines[n]) && !StringHelper.StartsWithWord(lines[n], 0, CommentHelper.CommentToken, true, true) && lines[n] != "ignore") {
                return n;
            }
        }
        return -1;
    }
    /// <summary>
    /// Like NextNonCommentLine, but comment lines count as content.
    /// </summary>
    public static int NextNonBlankLine(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) {
        for (int n = startIndex; n < lines.Count; n++) {
            if (!string.IsNullOrWhiteSpace(lines[n]) && lines[n] != "ignore") {
                return n;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the first real code line from startIndex, skipping blanks, comments, "ignore"
    /// markers and preprocessor directives. With skipAlternateBranches, reaching an #else or #elif
    /// jumps to its matching #endif, so only the first branch's code is seen. Example: for "#if A",
    /// "x;", "#else", "y;", "#endif", "z;" starting at 2, the scan skips to the #endif and returns
    /// 5, the "z;" line.
    /// </summary>
    public static int NextCodeLine(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex, bool skipAlternateBranches = true) {
        for (int n = startIndex; n < lines.Count; n++) {
            string line = lines[n].Trim();
            if (line.Length > 0 && !TextExtensions.StartsWithOrdinal(line, CommentHelper.CommentToken) && lines[n] != "ignore") {
                if (line[0] != '#') {
                    return n;
                }
                if (skipAlternateBranches) {
                    if (TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(line), "#else") || TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(line), "#elif")) {
                        int depth = 0;
                        // Nested #if blocks inside the skipped branch raise depth, so only the
                        // #endif at depth 0 ends the skip. The for loop's n++ then moves past it.
                        while (n + 1 < lines.Count) {
                            n++;
                            if (TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(lines[n]), "#if")) {
                                depth++;
                            } else if (TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(lines[n]), "#endif")) {
                                if (depth == 0) {
                                    break;
                                }
                                depth--;
                            }
                        }
                    }
                }
            }
        }
        return -1;
    }
    public static int PreviousNonCommentLine(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) {
        for (int n = startIndex; n > -1; n--) {
            string line = lines[n].Trim();
            if (line.Length > 0 && !TextExtensions.StartsWithOrdinal(line, CommentHelper.CommentToken) && lines[n] != "ignore") {
                if (TextExtensions.EndsWithOrdinal(line, "*/")) {
                    return -1;
                }
                return n;
            }
        }
        return -1;
    }
    public static int PreviousCodeLine(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) {
        for (int n = startIndex; n > -1; n--) {
            string line = lines[n].Trim();
            if (line.Length > 0 && !TextExtensions.StartsWithOrdinal(line, CommentHelper.CommentToken) && lines[n] != "ignore") {
                if (TextExtensions.EndsWithOrdinal(line, "*/")) {
                    return -1;
                }
                if (line[0] != '#') {
                    return n;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// openIndex is a '(' inside an expression that begins at start. When the group's ')' is
    /// followed directly by '.', the method makes sure start..')' is wrapped in parentheses so the
    /// member access applies to the whole expression. Trace for "new Foo(x).Bar" with start 0 and
    /// openIndex 7: the ')' at 9 is followed by '.', so the text becomes "(new Foo(x)).Bar".
    /// parenStart is 0, parenEnd is 11, and start and openIndex move to 1 and 8 to follow the
    /// shifted text. It returns false when the group is unclosed or ends the text.
    /// </summary>
    public static bool ParenthesizeMemberAccess(ref string text, ref int start, ref int openIndex, out int parenStart, out int parenEnd) {
        parenStart = -1;
        parenEnd = -1;
        int closeIndex = BracketHelper.FindClosingBracket(text, openIndex);
        if (closeIndex == -1 || closeIndex == text.Length - 1) {
            return false;
        }
        // Parentheses that already surround the expression are reported, not duplicated, but only
        // when a '.' follows them. Otherwise the method returns false with the text unchanged.
        if (start > 0 && StringHelper.PreviousNonSpaceChar(text, start - 1) == '(' && StringHelper.NextNonSpaceChar(text, closeIndex + 1) == ')') {
            int outerClose = text.IndexOf(')', closeIndex + 1);
            if (outerClose < text.Length - 1 && text[outerClose + 1] == '.') {
                parenStart = text.LastIndexOf('(', start - 1);
                parenEnd = outerClose;
                return true;
            }
        } else if (text[closeIndex + 1] == '.') {
            // The ')' is inserted before the '(' so that closeIndex is still valid. parenEnd,
            // closeIndex + 2, then points at the ')' directly before the '.'.
            text = text.Insert(closeIndex, ")");
            text = text.Insert(start, "(");
            parenStart = start;
            parenEnd = closeIndex + 2;
            start = start + 1;
            openIndex = openIndex + 1;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Literals are stripped first so that operator characters inside them do not count. Any
    /// character of OperatorChars left in the text then gives true.
    /// </summary>
    public static bool ContainsOperator(string text) {
        LiteralStripper.RemoveLiterals(ref text);
        if (text.Trim().IndexOfAny(OperatorChars) > -1) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reports the comparison operator that ends the text before position, ignoring trailing
    /// spaces, or "". Two-character forms are tested before their one-character prefixes. A
    /// trailing '&gt;' counts only when no matching '&lt;' is found, so the end of
    /// "List&lt;int&gt;" is not read as greater-than. "!=" is checked only when the last character
    /// is not '&gt;'.
    /// </summary>
    public static string GetComparisonOperatorBefore(string text, int position) {
        System.ReadOnlySpan<char> before = System.MemoryExtensions.TrimEnd(System.MemoryExtensions.AsSpan(text).Slice(0, position));
        if (before.Length > 0) {
            if (TextExtensions.EndsWithOrdinal(before, "==")) {
                return "==";
            }
            if (TextExtensions.EndsWithOrdinal(before, "<=")) {
                return "<=";
            }
            if (before[before.Length - 1] == '<') {
                return "<";
            }
            if (TextExtensions.EndsWithOrdinal(before, ">=")) {
                return ">=";
            }
            if (before[before.Length - 1] == '>') {
                if (BracketHelper.FindOpeningAngleBracket(text, text.LastIndexOf('>', position - 1)) == -1) {
                    return ">";
                }
            } else if (TextExtensions.EndsWithOrdinal(before, "!=")) {
                return "!=";
            }
        }
        return "";
    }
    /// <summary>
    /// Reads the operator that starts at the first non-space character at or after position. It
    /// returns comparisons, with isComparison set, plain "=", or the compound assignments "+=",
    /// "-=", "*=", "/=", "|=" and "&amp;=". Because the second character is also found with
    /// NextNonSpaceChar, "= =" and "&lt; =" are read as "==" and "&lt;=". Shifts such as "&lt;&lt;"
    /// and "&gt;&gt;", and any other text, give "".
    /// </summary>
    public static string GetOperatorAt(string text, int position, out bool isComparison) {
        isComparison = false;
        if (position < text.Length) {
            char first = StringHelper.NextNonSpaceChar(text, position);
            System.ReadOnlySpan<char> rest = System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text).Slice(position));
            if (first == '=') {
                int afterEquals = text.IndexOf('=', position) + 1;
                if (StringHelper.NextNonSpaceChar(text, afterEquals) == '=') {
                    isComparison = true;
                    return "==";
                }
                return "=";
            }
            if (first == '!' && TextExtensions.StartsWithOrdinal(rest, "!=")) {
                isComparison = true;
                return "!=";
            }
            if (first == '<') {
                int afterLess = text.IndexOf('<', position) + 1;
                char second = StringHelper.NextNonSpaceChar(text, afterLess);
                if (second == '=') {
                    isComparison = true;
                    return "<=";
                }
                if (second != '<') {
                    isComparison = true;
                    return "<";
                }
            } else if (first == '>') {
                int afterGreater = text.IndexOf('>', position) + 1;
                char second = StringHelper.NextNonSpaceChar(text, afterGreater);
                if (second == '=') {
                    isComparison = true;
                    return ">=";
                }
                if (second != '>') {
                    isComparison = true;
                    return ">";
                }
            } else {
                if (first == '+' && TextExtensions.StartsWithOrdinal(rest, "+=")) {
                    return "+=";
                }
                if (first == '-' && TextExtensions.StartsWithOrdinal(rest, "-=")) {
                    return "-=";
                }
                if (first == '*' && TextExtensions.StartsWithOrdinal(rest, "*=")) {
                    return "*=";
                }
                if (first == '/' && TextExtensions.StartsWithOrdinal(rest, "/=")) {
                    return "/=";
                }
                if (first == '|' && TextExtensions.StartsWithOrdinal(rest, "|=")) {
                    return "|=";
                }
                if (first == '&' && TextExtensions.StartsWithOrdinal(rest, "&=")) {
                    return "&=";
                }
            }
        }
        return "";
    }
    /// <summary>
    /// Reapplies the replacement while the text still starts with "# ", so any number of spaces
    /// after a leading hash collapse. "#  if" becomes "# if" and then "#if".
    /// </summary>
    public static string RemoveSpaceAfterHash(string text) {
        for (; StringHelper.StartsWithWord(text, 0, "# ", true, true); text = StringHelper.ReplaceWord(text, "# ", "#", false, true)) {
        }
        return text;
    }
    /// <summary>
    /// Returns the operand that ends just before position, usually an operator. When no precedence
    /// is given, it is derived from the operator at position, and the operand may reach left across
    /// any operator in that tier. The result keeps trailing spaces, so callers trim it. Trace for
    /// "a * b + c" at 6, the '+': the tier is Additive, so "b" extends across "*" to "a", and the
    /// result is "a * b ". A lone identifier with precedence None stops at the first operator.
    /// </summary>
    public static string GetLeftOperand(string text, int position, OperatorPrecedence precedence = OperatorPrecedence.None) {
        if (position <= 0) {
            return "";
        }
        bool skipLogicalOperators = false;
        bool skipAndAlso = false;
        if (precedence == OperatorPrecedence.None) {
            // A position past the end is treated like a unary context, so the operand spans only
            // unary operators.
            if (position >= text.Length) {
                precedence = OperatorPrecedence.UnaryOps;
            } else if (text[position] == '*' || text[position] == '/') {
                precedence = OperatorPrecedence.Multiplicative;
            } else if (text[position] == '%') {
                precedence = OperatorPrecedence.Multiplicative;
            } else if (text[position] == '+' && (position + 1 >= text.Length || text[position + 1] != '+')) {
                precedence = OperatorPrecedence.Additive;
            } else if (text[position] == '-' && position + 1 < text.Length && text[position + 1] == '>') {
                precedence = OperatorPrecedence.None;
            } else if (text[position] == '-' && (position + 1 >= text.Length || text[position + 1] != '-')) {
                precedence = OperatorPrecedence.Additive;
            } else if (text[position] == '&') {
                if (position + 2 < text.Length && text[position + 1] == '&') {
                    precedence = OperatorPrecedence.LogicalAnd;
                } else if (position + 1 < text.Length) {
                    precedence = OperatorPrecedence.BitwiseAnd;
                }
            } else if (text[position] == '|') {
                if (position + 2 < text.Length && text[position + 1] == '|') {
                    precedence = OperatorPrecedence.LogicalOr;
                } else if (position + 1 < text.Length) {
                    precedence |= OperatorPrecedence.BitwiseOr;
                }
            } else if (text[position] == '^' && (position + 1 >= text.Length || text[position + 1] != '^')) {
                precedence = OperatorPrecedence.BitwiseXor;
            } else if (text[position] == '=' && position + 1 < text.Length) {
                if (text[position + 1] == '=') {
                    precedence = OperatorPrecedence.Equality;
                } else {
                    precedence = OperatorPrecedence.LogicalOr;
                }
            } else if (text[position] == '!' && position + 1 < text.Length && text[position + 1] == '=') {
                precedence = OperatorPrecedence.Equality;
            } else if (text[position] == '<' && position + 1 < text.Length) {
                if (text[position + 1] == '<') {
                    precedence = OperatorPrecedence.BitShifts;
                } else {
                    precedence = OperatorPrecedence.Relational;
                }
            } else if (text[position] == '>' && position + 1 < text.Length) {
                if (text[position + 1] == '>') {
                    precedence = OperatorPrecedence.BitShifts;
                } else {
                    precedence = OperatorPrecedence.Relational;
                }
            }
        }
        // The character before the operator must be able to end an operand: a closing bracket, a
        // digit, a quote, a letter, '_' or '>'. Anything else means there is no left operand and
        // "" is returned.
        char current = StringHelper.PreviousNonSpaceChar(text, position - 1);
        if (current != ')' && current != ']' && current != '}' && !char.IsDigit(current) && current != '"' && current != '\'' && !IdentifierHelper.IsLetter(current) && current != '_' && current != '>') {
            return "";
        }
        bool afterIdentifier = false;
        int index = position;
        int start = -1;
        char previous = '\0';
        while (true) {
            // previous is the character the walk stepped over last, to the right of current.
            // Several cases use it to decide whether a word continues the operand.
            index = text.LastIndexOf(current, index - 1);
            if (current == ')') {
                index = BracketHelper.FindOpeningBracket(text, index);
                if (index == -1) {
                    return "";
                }
                // After skipping a parenthesized group, ExtendLeftOperand may step across a tier
                // operator to the left. If the step runs to before the text, the operand starts at
                // 0.
                if (ExtendLeftOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index < 0) {
                        start = 0;
                        break;
                    }
                    previous = text[index];
                } else {
                    previous = '(';
                }
            } else if (current == ']') {
                index = BracketHelper.FindOpeningSquareBracket(text, index);
                if (index == -1) {
                    return "";
                }
                previous = '[';
            } else if (current == '}') {
                index = BracketHelper.FindOpeningBracket(text, index);
                if (index == -1) {
                    return "";
                }
                previous = '{';
            } else if (current == '.') {
                previous = current;
            } else if (current == ':') {
                if (index - 1 > -1 && text[index - 1] == ':') {
                    previous = ':';
                    index--;
                } else {
                    start = index + 1;
                    break;
                }
            } else if (current == '>') {
                int angleOpen;
                // A '>' can end a lambda arrow, an arrow operator or a generic list.
                // FatArrowLambdas is true and ThinArrowLambdas false, so "=>" and "->" are both
                // stepped over, and a '>' with a matching '<' jumps to that '<'.
                if (ThinArrowLambdas && index - 1 > 0 && text[index - 1] == '-') {
                    previous = '-';
                    index--;
                } else if (FatArrowLambdas && index - 1 > 0 && text[index - 1] == '=') {
                    previous = '=';
                    index--;
                } else if (index - 1 > 0 && text[index - 1] == '-') {
                    previous = '-';
                    index--;
                } else if ((angleOpen = BracketHelper.FindOpeningAngleBracket(text, index)) > -1) {
                    index = angleOpen;
                    previous = '<';
                } else {
                    start = index + 1;
                    break;
                }
            } else if (IdentifierHelper.IsLetter(current) || current == '_' || char.IsDigit(current)) {
                string word = IdentifierHelper.GetWordBefore(text, index);
                // A number such as "1.5" can be cut by GetWordBefore, so the whole numeric literal
                // is read again.
                if (char.IsDigit(current) && word.Length > 0 && char.IsDigit(word[0])) {
                    word = NumberHelper.GetNumericLiteralBefore(text.Substring(0, index + 1));
                } else if (previous != '.' && previous != '\0' && previous != '[' && previous != ':' && previous != '-') {
                    // A keyword stops the operand and puts start just after it and one space.
                    // Keywords directly after '.', '[', ':', '-' or at the first step are exempt,
                    // and so are static_cast and dynamic_cast before '<'. this, base, null, true,
                    // false and operator keywords are values, not boundaries.
                    if (previous != '<' || word != "static_cast" && word != "dynamic_cast") {
                        if (Keywords.IsKeyword(word) || Keywords.IsTypeKeyword(word)) {
                            if (word != Keywords.This && word != Keywords.Base && word != Keywords.Null && word != Keywords.True && word != Keywords.False && !Keywords.IsOperatorKeyword(word)) {
                                start = index + 2;
                                break;
                            }
                        }
                    }
                }
                index -= word.Length - 1;
                // When no tier operator lies to the left, afterIdentifier is set. A second word or
                // closing bracket right before it then marks a separate token, such as a type
                // before a name, and not part of this operand.
                if (ExtendLeftOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index < 0) {
                        start = 0;
                        break;
                    }
                    previous = text[index];
                } else {
                    afterIdentifier = true;
                    previous = text[index];
                }
                // Pieces that start with "." or "::" are member or scope accesses, so a word
                // before them still belongs to the operand.
                if (word.Length > 0 && word[0] == '.') {
                    afterIdentifier = false;
                } else if (word.Length > 2) {
                    if (System.MemoryExtensions.SequenceEqual<char>(System.MemoryExtensions.AsSpan(word).Slice(0, 2), System.MemoryExtensions.AsSpan("::"))) {
                        afterIdentifier = false;
                    }
                }
            } else if (current == '"') {
                string literal = StringHelper.GetStringLiteralBefore(text.Substring(0, index + 1));
                index -= literal.Length - 1;
                if (ExtendLeftOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index > text.Length - 1) {
                        start = text.Length - 1;
                        break;
                    }
                    previous = text[index];
                } else {
                    start = index;
                    break;
                }
            } else if (current == '\'') {
                int literalStart = StringHelper.FindCharLiteralStart(text, index);
                if (literalStart > -1) {
                    index = literalStart;
                    if (ExtendLeftOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                        if (index > text.Length - 1) {
                            start = text.Length - 1;
                            break;
                        }
                        previous = text[index];
                    } else {
                        start = literalStart;
                        break;
                    }
                }
            } else {
                // Any other character ends the operand. start skips one space after it.
                start = index + 1;
                if (start > -1 && text[start] == ' ') {
                    start++;
                }
                break;
            }
            // Reaching index 0, or having no earlier visible character, puts the start at the
            // current index.
            if (index == 0) {
                start = index;
                break;
            }
            current = StringHelper.PreviousNonSpaceChar(text, index - 1);
            if (current == '\0') {
                start = index;
                break;
            }
            if (afterIdentifier) {
                if (IdentifierHelper.IsLetter(current) || current == '_') {
                    // "new" directly before a type is kept with it, so "new Foo" is one operand.
                    if (current == 'w' && StringHelper.EndsWithWord(text, index - 1, Keywords.New, true, true)) {
                        start = index - 1 - Keywords.New.Length;
                        break;
                    }
                    start = index;
                    break;
                }
                if (current == ']' || current == '}' || current == '>') {
                    start = index;
                    break;
                }
                afterIdentifier = false;
            }
        }
        if (start > -1) {
            // With precedence None, a leading parenthesized part that is not followed by '.', '[',
            // '(', ':' or '-' is treated as a cast and dropped. For "(Foo)bar;" read at the ';',
            // the result is "bar".
            if (text[start] == '(' && precedence == OperatorPrecedence.None) {
                string operand = text.Substring(start, position - start);
                int closeIndex = BracketHelper.FindClosingBracket(operand, 0);
                if (closeIndex > -1) {
                    if (closeIndex < System.MemoryExtensions.TrimEnd(System.MemoryExtensions.AsSpan(operand)).Length - 1 && operand[closeIndex + 1] != '.' && operand[closeIndex + 1] != '[' && operand[closeIndex + 1] != '(' && operand[closeIndex + 1] != ':' && operand[closeIndex + 1] != '-') {
                        return operand.Substring(closeIndex + 1);
                    }
                }
            }
            return text.Substring(start, position - start);
        }
        return "";
    }
    /// <summary>
    /// Mirror of GetLeftOperand. It returns the operand that starts after position, from position +
    /// 1 up to its last character, so any space after the operator is included. Trace for "x = a +
    /// b * c;" at 2, the '=': the tier is the widest, "a" extends across "+" and "*" to "c", and
    /// the ';' ends the scan. The result is " a + b * c". position -1 reads from the start of the
    /// text at the unary tier, as IsCppVariableDeclaration does.
    /// </summary>
    public static string GetRightOperand(string text, int position, OperatorPrecedence precedence = OperatorPrecedence.None) {
        if (position == text.Length - 1) {
            return "";
        }
        bool skipLogicalOperators = false;
        bool skipAndAlso = false;
        if (precedence == OperatorPrecedence.None) {
            if (position < 0) {
                precedence = OperatorPrecedence.UnaryOps;
            } else if (text[position] == '!' || text[position] == '~') {
                precedence = OperatorPrecedence.UnaryOps;
            } else if (text[position] == '*' || text[position] == '/') {
                precedence = OperatorPrecedence.Multiplicative;
            } else if (text[position] == '%') {
                precedence = OperatorPrecedence.Multiplicative;
            } else if (text[position] == '+' && (position <= 0 || text[position - 1] != '+')) {
                precedence = OperatorPrecedence.Additive;
            } else if (text[position] == '-' && (position <= 0 || text[position - 1] != '-')) {
                precedence = OperatorPrecedence.Additive;
            } else if (text[position] == '&') {
                if (position > 1 && text[position - 1] == '&') {
                    precedence = OperatorPrecedence.LogicalAnd;
                } else if (position > 0) {
                    precedence = OperatorPrecedence.BitwiseAnd;
                }
            } else if (text[position] == '|') {
                if (position > 1 && text[position - 1] == '|') {
                    precedence = OperatorPrecedence.LogicalOr;
                } else if (position > 0) {
                    precedence = OperatorPrecedence.BitwiseOr;
                }
            } else if (text[position] == '^' && (position <= 0 || text[position - 1] != '^')) {
                precedence = OperatorPrecedence.BitwiseXor;
            } else if (text[position] == '=' && position > 0) {
                if (text[position - 1] == '<' || text[position - 1] == '>') {
                    precedence = OperatorPrecedence.Relational;
                } else if (text[position - 1] == '=' || text[position - 1] == '!') {
                    precedence = OperatorPrecedence.Equality;
                } else {
                    // Plain assignment gets the widest tier, so the whole right-hand side is one
                    // operand.
                    precedence = OperatorPrecedence.LogicalOr;
                }
            } else if (text[position] == '<' && position > 0) {
                if (text[position - 1] == '<') {
                    precedence = OperatorPrecedence.BitShifts;
                } else {
                    precedence = OperatorPrecedence.Relational;
                }
            } else if (text[position] == '>') {
                if (position > 0 && text[position - 1] == '>') {
                    precedence = OperatorPrecedence.BitShifts;
                } else if (position > 0 && text[position - 1] == '-') {
                    precedence = OperatorPrecedence.None;
                } else {
                    precedence = OperatorPrecedence.Relational;
                }
            }
        }
        char current = StringHelper.NextNonSpaceChar(text, position + 1);
        int ternaryDepth = 0;
        // The next visible character must be able to begin an operand: a bracket, a digit, '.', a
        // sign or negation, '&', a quote, a letter, '@' or '_'. Otherwise "" is returned.
        if (current != '(' && current != '[' && current != '{' && !char.IsDigit(current) && current != '.' && current != '-' && current != '!' && current != '~' && current != '&' && current != '"' && current != '\'' && !IdentifierHelper.IsLetter(current) && current != '@' && current != '_') {
            return "";
        }
        int index = position;
        int end = -1;
        char previous = '\0';
        bool afterParenthesis = false;
        bool afterAngleBracket = false;
        while (true) {
            bool keepParenthesis = false;
            bool keepAngleBracket = false;
            // Each step finds current from just past the last consumed index and then consumes one
            // token or group according to the cases below.
            index = text.IndexOf(current, index + 1);
            if (current == '(') {
                index = BracketHelper.FindClosingBracket(text, index);
                if (index == -1) {
                    return "";
                }
                if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index < text.Length) {
                        previous = text[index];
                    }
                } else {
                    previous = ')';
                }
            } else if (current == '[') {
                index = BracketHelper.FindClosingSquareBracket(text, index);
                if (index == -1) {
                    return "";
                }
                if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index < text.Length) {
                        previous = text[index];
                    }
                } else {
                    previous = ']';
                }
            } else if (current == '{') {
                index = BracketHelper.FindClosingBracket(text, index);
                if (index == -1) {
                    return "";
                }
                if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                    if (index < text.Length) {
                        previous = text[index];
                    }
                } else {
                    previous = '}';
                }
            } else {
                int angleClose;
                // A '<' with a matching '>' is taken as generic arguments and skipped whole.
                if (current == '<' && (angleClose = BracketHelper.FindClosingAngleBracket(text, index)) > -1) {
                    afterAngleBracket = true;
                    keepAngleBracket = true;
                    index = angleClose;
                    previous = '>';
                } else if (previous != '\0' && current == '.') {
                    previous = current;
                } else if (previous == '\0' && (current == '-' || current == '+')) {
                    previous = current;
                } else if (previous == '\0' && (current == '!' || current == '~')) {
                    previous = current;
                } else if (IdentifierHelper.IsLetter(current) || current == '_' || current == '@' && (previous == '\0' || previous == '.')) {
                    // "new " is stepped over so that the type name after it joins the same
                    // operand.
                    if (TextExtensions.StartsWithOrdinal(System.MemoryExtensions.AsSpan(text).Slice(index), Keywords.New + " ")) {
                        index += (Keywords.New + " ").Length;
                    } else if (previous == ']' || (afterAngleBracket && previous == '>' || afterParenthesis && previous == ')')) {
                        end = index - 1;
                        if (end > -1 && text[end] == ' ') {
                            end--;
                        }
                        break;
                    }
                    string word = IdentifierHelper.GetWordAt(text, index);
                    // After a closing parenthesis, a keyword other than this, base, null, true or
                    // false ends the operand. This separates a condition from the statement after
                    // it.
                    if (previous == ')') {
                        if (Keywords.IsKeyword(word) || Keywords.IsTypeKeyword(word)) {
                            if (word != Keywords.This && word != Keywords.Base && word != Keywords.Null && word != Keywords.True && word != Keywords.False) {
                                end = index - 1;
                                if (end > -1 && text[end] == ' ') {
                                    end--;
                                }
                                break;
                            }
                        }
                    }
                    index += word.Length - 1;
                    if (index + 1 < text.Length) {
                        // Generic arguments after an identifier, as in "Foo<int>(x)", are skipped
                        // as part of the name.
                        if (StringHelper.NextNonSpaceChar(text, index + 1) == '<') {
                            int angleOpen = text.IndexOf('<', index + 1);
                            int typeArgumentsEnd = BracketHelper.FindClosingAngleBracket(text, angleOpen);
                            if (typeArgumentsEnd > -1) {
                                index = typeArgumentsEnd;
                                previous = '>';
                            }
                        }
                    }
                    if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                        if (index < text.Length) {
                            previous = text[index];
                        }
                    } else if (index + 1 < text.Length) {
                        char next = StringHelper.NextNonSpaceChar(text, index + 1);
                        // With no tier, a word followed by '&' or '*' stands alone, so the operand
                        // ends at the word.
                        if (precedence == OperatorPrecedence.None) {
                            if (next == '&' || next == '*') {
                                end = index;
                                break;
                            }
                        }
                        // A word followed directly by another word, as in "int x", ends at the
                        // first word.
                        if (IdentifierHelper.IsIdentifierStart(next)) {
                            end = index;
                            break;
                        }
                        previous = text[index];
                    }
                } else if (current == '0' && index < text.Length - 1 && char.ToUpper(text[index + 1]) == 'X') {
                    index += NumberHelper.GetHexLiteralLength(text.Substring(index)) - 1;
                    if (index + 1 < text.Length && text[index + 1] == '.') {
                        previous = text[index];
                        current = '.';
                        continue;
                    }
                    // Inside a ternary, or when a '?' follows at the widest tier, no operator
                    // extension is tried, so the loop goes on to consume the '?' or ':' next.
                    if (!(index + 1 < text.Length && (ternaryDepth > 0 || precedence == OperatorPrecedence.LogicalOr && StringHelper.NextNonSpaceChar(text, index + 1) == '?'))) {
                        if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                            if (index < text.Length) {
                                previous = text[index];
                            }
                        } else {
                            end = index;
                            break;
                        }
                    }
                } else if (current == '&' && index + 1 < text.Length && text[index + 1] != '&') {
                    string following = IdentifierHelper.GetWordAt(text, index + 1);
                    string preceding = index > 0 ? IdentifierHelper.GetWordBefore(text, index - 1) : "";
                    if (following.Length > 0 && preceding.Length == 0 && (index == position + 1 || (System.MemoryExtensions.SequenceEqual<char>(System.MemoryExtensions.AsSpan(text).Slice(position + 1, index - position - 1), System.MemoryExtensions.AsSpan(" ")) || TypeRegistry.Current.IsVariable(following)))) {
                        if (index < text.Length) {
                            previous = text[index];
                        }
                        index++;
                    } else {
                        if (index == 0) {
                            return "";
                        }
                        end = index - 1;
                        if (end > -1 && text[end] == ' ') {
                            end--;
                        }
                        break;
                    }
                } else if (char.IsDigit(current) || previous == '\0' && current == '.' || (current == '-' || current == '+') && (previous == '\0' || previous == '=' || previous == '<' || previous == '>')) {
                    if (current == '.' && !NumberHelper.IsNumericLiteral(GetRightOperand(text, index, OperatorPrecedence.None))) {
                        end = index - 1;
                        break;
                    }
                    index += NumberHelper.GetNumericLiteral(text.Substring(index)).Length - 1;
                    if (index + 1 < text.Length && text[index + 1] == '.') {
                        current = '.';
                        previous = text[index];
                        continue;
                    }
                    if (!(index + 1 < text.Length && (ternaryDepth > 0 || precedence == OperatorPrecedence.LogicalOr && StringHelper.NextNonSpaceChar(text, index + 1) == '?'))) {
                        if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                            if (index < text.Length) {
                                previous = text[index];
                            }
                        } else {
                            end = index;
                            break;
                        }
                    }
                } else if (current == '"') {
                    // A string literal continues when '.' or '[' follows, inside a ternary, before
                    // a '?' at the widest tier, or when ExtendRightOperand crosses a tier
                    // operator.
                    index += StringHelper.GetStringLiteral(text.Substring(index)).Length - 1;
                    bool continues = false;
                    if (index + 1 < text.Length && index + 1 < text.Length) {
                        if (text[index + 1] == '.') {
                            continues = true;
                        } else if (text[index + 1] == '[') {
                            continues = true;
                        } else if (ternaryDepth > 0) {
                            continues = true;
                        } else if (precedence == OperatorPrecedence.LogicalOr && StringHelper.NextNonSpaceChar(text, index + 1) == '?') {
                            continues = true;
                        } else if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                            continues = true;
                        }
                    }
                    if (continues) {
                        if (index < text.Length) {
                            previous = text[index];
                        }
                    } else {
                        end = index;
                        break;
                    }
                } else if (current == '\'') {
                    int literalEnd = StringHelper.FindCharLiteralEnd(text, index);
                    if (literalEnd > -1) {
                        index = literalEnd;
                        if (index + 1 < text.Length && text[index + 1] == '.') {
                            current = '.';
                            previous = text[index];
                            continue;
                        }
                        if (!(index + 1 < text.Length && (ternaryDepth > 0 || precedence == OperatorPrecedence.LogicalOr && StringHelper.NextNonSpaceChar(text, index + 1) == '?'))) {
                            if (ExtendRightOperand(text, precedence, skipLogicalOperators, skipAndAlso, ref index)) {
                                if (index < text.Length) {
                                    previous = text[index];
                                }
                            } else {
                                end = index;
                                break;
                            }
                        }
                    }
                } else if (current == '?' && precedence == OperatorPrecedence.LogicalOr) {
                    ternaryDepth++;
                    index = text.IndexOf('?', index);
                    if (index < text.Length) {
                        previous = text[index];
                    }
                } else if (current == ':' && ternaryDepth > 0) {
                    ternaryDepth--;
                    index = text.IndexOf(':', index);
                    if (index < text.Length) {
                        previous = text[index];
                    }
                } else if (current == ':' && index + 1 < text.Length && text[index + 1] == ':') {
                    previous = ':';
                    index++;
                } else if (current == '-' && index + 1 < text.Length && text[index + 1] == '>') {
                    previous = '>';
                    index++;
                } else if (FatArrowLambdas && current == '=' && index + 1 < text.Length && text[index + 1] == '>') {
                    previous = '>';
                    index++;
                } else {
                    end = index - 1;
                    if (end > -1 && text[end] == ' ') {
                        end--;
                    }
                    break;
                }
            }
            // Consuming up to the last character makes the operand run to the end of the text.
            if (index >= text.Length - 1) {
                end = text.Length - 1;
                break;
            }
            if (!keepParenthesis) {
                afterParenthesis = false;
            }
            if (!keepAngleBracket) {
                afterAngleBracket = false;
            }
            current = StringHelper.NextNonSpaceChar(text, index + 1);
            if (current == '\0') {
                end = index;
                break;
            }
        }
        if (end > -1) {
            return text.Substring(position + 1, end - position);
        }
        return "";
    }
    /// <summary>
    /// Fixed switches for arrow handling in the operand scanners. "=&gt;" is treated as a lambda
    /// arrow, and the "-&gt;" rules guarded by ThinArrowLambdas do not apply.
    /// </summary>
    private static bool FatArrowLambdas {
        get {
            return true;
        }
    }
    private static bool ThinArrowLambdas {
        get {
            return false;
        }
    }
    /// <summary>
    /// Looks at the trimmed text after position. If it starts with an operator of the given tier,
    /// position moves to that operator's last character and the result is true. The first matching
    /// entry in the tier list wins. Prefixes of longer tokens are skipped, such as "+" of "++" or
    /// "+=", "&lt;" of "&lt;&lt;" or "&lt;=", "=" of "==" or "=&gt;", "!" of "!=", and "&amp;" or
    /// "|" of their doubled and compound forms. A compound assignment therefore ends an operand.
    /// precedence None never extends.
    /// </summary>
    private static bool ExtendRightOperand(string text, OperatorPrecedence precedence, bool skipLogicalOperators, bool skipAndAlso, ref int position) {
        if (precedence == OperatorPrecedence.None) {
            return false;
        }
        if (position + 1 < text.Length) {
            System.Collections.Generic.List<string> operators = GetOperators(precedence);
            if (operators != null) {
                System.ReadOnlySpan<char> rest = System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(text).Slice(position + 1));
                foreach (string op in operators) {
                    if (StringHelper.StartsWithWord(rest, 0, op, false, true)) {
                        if (skipLogicalOperators) {
                            if (op == "|" || op == "&&" || op == "||") {
                                continue;
                            }
                        } else if (skipAndAlso && op == "AndAlso") {
                            continue;
                        }
                        if (op == "!" && TextExtensions.StartsWithOrdinal(rest, "!=")) {
                            continue;
                        }
                        if (op == "*" && TextExtensions.StartsWithOrdinal(rest, "*=")) {
                            continue;
                        }
                        if (op == "/" && TextExtensions.StartsWithOrdinal(rest, "/=")) {
                            continue;
                        }
                        if (op == "%" && TextExtensions.StartsWithOrdinal(rest, "%=")) {
                            continue;
                        }
                        if (op == "+" && (TextExtensions.StartsWithOrdinal(rest, "++") || TextExtensions.StartsWithOrdinal(rest, "+="))) {
                            continue;
                        }
                        if (op == "=" && FatArrowLambdas && TextExtensions.StartsWithOrdinal(rest, "=>")) {
                            continue;
                        }
                        if (op == "-" && ThinArrowLambdas && TextExtensions.StartsWithOrdinal(rest, "->")) {
                            continue;
                        }
                        if (op == "-" && (TextExtensions.StartsWithOrdinal(rest, "--") || TextExtensions.StartsWithOrdinal(rest, "-="))) {
                            continue;
                        }
                        if (op == "<" && (TextExtensions.StartsWithOrdinal(rest, "<<") || TextExtensions.StartsWithOrdinal(rest, "<="))) {
                            continue;
                        }
                        if (op == ">" && (TextExtensions.StartsWithOrdinal(rest, ">>") || TextExtensions.StartsWithOrdinal(rest, ">="))) {
                            continue;
                        }
                        if (op == "&" && (TextExtensions.StartsWithOrdinal(rest, "&=") || TextExtensions.StartsWithOrdinal(rest, "&&"))) {
                            continue;
                        }
                        if (op == "|" && (TextExtensions.StartsWithOrdinal(rest, "|=") || TextExtensions.StartsWithOrdinal(rest, "||"))) {
                            continue;
                        }
                        if (op == "^" && TextExtensions.StartsWithOrdinal(rest, "^=")) {
                            continue;
                        }
                        if (op == "=" && TextExtensions.StartsWithOrdinal(rest, "==")) {
                            continue;
                        }
                        // The operator is found again by an ordinal search from position + 1,
                        // which lands on the occurrence that the trimmed text started with.
                        int operatorIndex = TextExtensions.IndexOfOrdinal(text, op, position + 1);
                        position = operatorIndex + op.Length - 1;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Looks at the trimmed text before position. If it ends with an operator of the given tier,
    /// position moves to that operator's first character and the result is true. Longer tokens that
    /// end in the same characters are not taken: "++", "--", "&lt;&lt;", "&gt;&gt;", "&amp;&amp;",
    /// "||", "=&gt;", and a '&gt;' that closes a generic list.
    /// </summary>
    private static bool ExtendLeftOperand(string text, OperatorPrecedence precedence, bool skipLogicalOperators, bool skipAndAlso, ref int position) {
        if (precedence == OperatorPrecedence.None) {
            return false;
        }
        if (position > 0) {
            System.Collections.Generic.List<string> operators = GetOperators(precedence);
            if (operators != null) {
                System.ReadOnlySpan<char> before = System.MemoryExtensions.TrimEnd(System.MemoryExtensions.AsSpan(text).Slice(0, position));
                foreach (string op in operators) {
                    if (StringHelper.EndsWithWord(before, before.Length - 1, op, false, true)) {
                        if (skipLogicalOperators) {
                            if (op == "|" || op == "&&" || op == "||") {
                                continue;
                            }
                        } else if (skipAndAlso && op == "AndAlso") {
                            continue;
                        }
                        // This branch skips an "=" that is the end of a compound or comparison
                        // operator such as "+=" or "<=".
                        if (op == "=") {
                            if (TextExtensions.EndsWithOrdinal(before, "!=") || TextExtensions.EndsWithOrdinal(before, "+=") || TextExtensions.EndsWithOrdinal(before, "-=") || TextExtensions.EndsWithOrdinal(before, "*=") || TextExtensions.EndsWithOrdinal(before, "/=") || TextExtensions.EndsWithOrdinal(before, "&=") || TextExtensions.EndsWithOrdinal(before, "|=") || TextExtensions.EndsWithOrdinal(before, "^=") || TextExtensions.EndsWithOrdinal(before, "<=") || TextExtensions.EndsWithOrdinal(before, ">=") || TextExtensions.EndsWithOrdinal(before, "%=")) {
                                continue;
                            }
                        } else if (op == "+" && TextExtensions.EndsWithOrdinal(before, "++") || op == "-" && TextExtensions.EndsWithOrdinal(before, "--") || op == "<" && TextExtensions.EndsWithOrdinal(before, "<<") || op == ">" && TextExtensions.EndsWithOrdinal(before, ">>") || op == ">" && FatArrowLambdas && TextExtensions.EndsWithOrdinal(before, "=>") || op == ">" && ThinArrowLambdas && TextExtensions.EndsWithOrdinal(before, "->") || op == ">" && BracketHelper.FindOpeningAngleBracket(before.ToString(), before.Length - 1) > -1 || op == "&" && TextExtensions.EndsWithOrdinal(before, "&&") || op == "|" && TextExtensions.EndsWithOrdinal(before, "||")) {
                            continue;
                        }
                        int operatorIndex = TextExtensions.LastIndexOfOrdinal(text, op, position);
                        // A '*' right after a generic type name such as "Foo<int>" is not taken as
                        // multiplication, so the operand does not extend across it.
                        if (op == "*") {
                            string beforeOperator = text.Substring(0, operatorIndex).TrimEnd();
                            if (beforeOperator.EndsWith('>')) {
                                int angleOpen = BracketHelper.FindOpeningAngleBracket(beforeOperator, beforeOperator.Length - 1);
                                if (angleOpen > -1 && angleOpen > 0 && IdentifierHelper.IsIdentifier(beforeOperator.Substring(0, angleOpen).TrimEnd())) {
                                    continue;
                                }
                            }
                        }
                        position = operatorIndex;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Maps a tier to its cumulative list. None and any other value give null, which the Extend
    /// methods treat as nothing to cross.
    /// </summary>
    private static System.Collections.Generic.List<string> GetOperators(OperatorPrecedence precedence) {
        switch (precedence) {
        case OperatorPrecedence.UnaryOps:
            return UnaryOperators;
        case OperatorPrecedence.Multiplicative:
            return MultiplicativeOperators;
        case OperatorPrecedence.Additive:
            return AdditiveOperators;
        case OperatorPrecedence.BitShifts:
            return ShiftOperators;
        case OperatorPrecedence.Relational:
            return RelationalOperators;
        case OperatorPrecedence.Equality:
            return EqualityOperators;
        case OperatorPrecedence.BitwiseAnd:
            return BitwiseAndOperators;
        case OperatorPrecedence.BitwiseXor:
            return BitwiseXorOperators;
        case OperatorPrecedence.BitwiseOr:
            return BitwiseOrOperators;
        case OperatorPrecedence.LogicalAnd:
            return LogicalAndOperators;
        case OperatorPrecedence.LogicalOr:
            return LogicalOrOperators;
        default:
            return null;
        }
    }
    /// <summary>
    /// Heuristic test for a Java local or field declaration of the form "type name", "type name,
    /// ..." or "type name = ...". Lines starting with return, throw, break, continue, case or
    /// delete are rejected first. Trace for "int values[] = new int[3];": literals are stripped,
    /// the initializer is cut at '=', and the C-style "values[]" becomes "int[] values", which
    /// matches, so the result is true. "x = 5;" fails because no space follows its first word.
    /// </summary>
    public static bool IsJavaVariableDeclaration(string line) {
        line = line.Trim().TrimEnd(new char[]{';', ' '});
        if (StringHelper.StartsWithWord(line, 0, "return", false, true) || StringHelper.StartsWithWord(line, 0, "throw", false, true)) {
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, "break ") || TextExtensions.StartsWithOrdinal(line, "continue ") || TextExtensions.StartsWithOrdinal(line, "case ") || StringHelper.StartsWithWord(line, 0, "delete", true, true)) {
            return false;
        }
        LiteralStripper.RemoveLiterals(ref line);
        // transient and then final are removed only when they are the first word, so "transient
        // final int x" is reduced to "int x".
        if (StringHelper.IndexOfWord(line, "transient", 0, true) == 0) {
            line = line.Substring("transient".Length + 1);
        }
        if (StringHelper.IndexOfWord(line, "final", 0, true) == 0) {
            line = line.Substring("final".Length + 1);
        }
        int equalsIndex = StringHelper.IndexOfCode(line, '=', 0);
        // The initializer is dropped only when its '=' is not inside parentheses. A lambda "=>"
        // rules the line out.
        if (equalsIndex > -1) {
            if (StringHelper.StartsWithWord(line, equalsIndex, "=>", false, true)) {
                return false;
            }
            if (line.IndexOf('(') <= -1 || !BracketHelper.IsInsideBrackets(line, equalsIndex, BracketKind.Round)) {
                line = line.Substring(0, equalsIndex).TrimEnd();
            }
        }
        bool hasArraySuffix;
        string arraySuffix;
        int spaceIndex;
        string typeName, firstWord, name;
        // C-style array brackets after the name are moved onto the type word, so both array
        // spellings reach the same check below.
        if (line.EndsWith(']')) {
            int bracketStart = BracketHelper.FindOpeningSquareBracket(line, line.Length - 1);
            hasArraySuffix = true;
            arraySuffix = line.Substring(bracketStart).Trim();
            line = line.Substring(0, bracketStart).TrimEnd();
        } else {
            hasArraySuffix = false;
            arraySuffix = "";
        }
        firstWord = IdentifierHelper.GetWordAt(line, 0);
        if (firstWord.Length == 0) {
            return false;
        }
        if (hasArraySuffix) {
            typeName = firstWord + arraySuffix;
            line = StringHelper.ReplaceWord(line, firstWord, typeName, false, true);
            spaceIndex = StringHelper.IndexOfCode(line, ' ', 0);
        } else if (StringHelper.NextNonSpaceChar(line, firstWord.Length) == '[') {
            int bracketOpen = line.IndexOf('[');
            int bracketClose = BracketHelper.FindClosingSquareBracket(line, bracketOpen);
            if (bracketClose > -1) {
                typeName = line.Substring(0, 1 + bracketClose);
                spaceIndex = StringHelper.IndexOfCode(line, ' ', bracketClose);
            } else {
                return false;
            }
        } else {
            typeName = firstWord;
            spaceIndex = StringHelper.IndexOfCode(line, ' ', typeName.Length);
        }
        // The first space must come right after the type, otherwise the line is not a declaration.
        if (spaceIndex != typeName.Length) {
            return false;
        }
        name = IdentifierHelper.GetIdentifierAt(line, spaceIndex + 1);
        // With no further space, the line must be exactly "type name" or begin "type name,". With
        // more text, it must continue " =" or a comma.
        if (StringHelper.IndexOfCode(line, ' ', spaceIndex + 1) == -1) {
            if (line == typeName + " " + name) {
                return true;
            }
            if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + ",")) {
                return true;
            }
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + " =")) {
            return true;
        }
        if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + ",") || TextExtensions.StartsWithOrdinal(line, typeName + " " + name + " ,")) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Heuristic test for a C++ declaration statement. A line not ending in ';' qualifies only as a
    /// lambda bound with "=[", ending in ')' or ']', ")mutable", or containing ")-&gt;". Flow
    /// control, delete, and lines starting with '*' or '&amp;' are rejected; decltype lines and
    /// "const name =" are accepted. Otherwise the type word must be followed by a space, and the
    /// name by '=', ',', '(', '[', ';' (or end of line for a VB target). "int *p = nullptr;" is
    /// true. "&amp;&amp;" after the type sets isRvalueReference, and "::*" sets isMemberPointer.
    /// </summary>
    public static bool IsCppVariableDeclaration(string line, out bool isMemberPointer, out bool isRvalueReference) {
        isMemberPointer = false;
        isRvalueReference = false;
        line = line.Trim();
        int spaceIndex;
        string typeName, firstWord, rest, name;
        char next;
        if (!line.EndsWith(';')) {
            string compact = TextExtensions.RemoveWhitespace(line);
            if (StringHelper.IndexOfCode(compact, "=[", 0, true) > -1) {
                if (line.EndsWith(')') || line.EndsWith(']') || TextExtensions.EndsWithOrdinal(compact, ")mutable") || TextExtensions.IndexOfOrdinal(compact, ")->") > -1) {
                    return true;
                }
            }
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, "return ")) {
            return false;
        }
        if (line == "return" || line == "return;") {
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, "goto ") || TextExtensions.StartsWithOrdinal(line, "throw ") || TextExtensions.StartsWithOrdinal(line, "else ")) {
            return false;
        }
        if (StringHelper.StartsWithWord(line, 0, "for", false, true)) {
            return false;
        }
        if (StringHelper.StartsWithWord(line, 0, "delete", false, true)) {
            return false;
        }
        LiteralStripper.RemoveLiterals(ref line);
        if (StringHelper.StartsWithWord(line, 0, "decltype(", true, true)) {
            return true;
        }
        // A line that reads as one operand is an expression statement, not a declaration.
        // "foo(1);" gives "foo(1)", equal to the line without ';', so the result is false. "int
        // x;" gives only "int" and goes on.
        if (line.TrimEnd(';') == GetRightOperand(line, -1, OperatorPrecedence.None)) {
            return false;
        }
        if (StringHelper.StartsWithWord(line, 0, "static ", true, true)) {
            line = line.Substring("static".Length).TrimStart();
        }
        if (StringHelper.StartsWithWord(line, 0, "const", false, true)) {
            string word = IdentifierHelper.GetWordAt(line, "const".Length);
            if (TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(line), "const" + word + "=")) {
                return true;
            }
        }
        if (line.StartsWith('*') || line.StartsWith('&')) {
            return false;
        }
        if (StringHelper.StartsWithWord(line, 0, "void", false, true)) {
            return false;
        }
        // volatile, extern and constexpr are removed wherever they occur, so the type word is the
        // first word.
        line = StringHelper.ReplaceText(line, "volatile ", "", false, true);
        line = StringHelper.ReplaceText(line, "extern ", "", false, true);
        line = StringHelper.ReplaceText(line, "constexpr ", "", false, true);
        firstWord = IdentifierHelper.GetWordAt(line, 0);
        if (firstWord == "decltype" && StringHelper.NextNonSpaceChar(line, firstWord.Length) == '(') {
            return true;
        }
        // An array type, "T[...] name" or "T *[...]", must have an identifier after the brackets.
        if (StringHelper.NextNonSpaceChar(line, firstWord.Length) == '[' || TextExtensions.StartsWithOrdinal(TextExtensions.RemoveWhitespace(line.Substring(firstWord.Length)), "*[")) {
            int bracketOpen = line.IndexOf('[');
            int bracketClose = BracketHelper.FindClosingSquareBracket(line, bracketOpen);
            if (bracketClose > -1) {
                if (!IdentifierHelper.IsIdentifierStart(StringHelper.NextNonSpaceChar(line, bracketClose + 1))) {
                    return false;
                }
                spaceIndex = StringHelper.IndexOfCode(line, ' ', bracketClose);
                typeName = firstWord;
            } else {
                return false;
            }
        } else {
            if (firstWord.Length + 1 < line.Length) {
                // "int*p" and "int&r" get a space after the type, so the single-space rule below
                // still finds the type boundary.
                if (line[firstWord.Length] == '&' || line[firstWord.Length] == '*') {
                    line = line.Insert(firstWord.Length, " ");
                }
            }
            spaceIndex = StringHelper.IndexOfCode(line, ' ', 0);
            typeName = firstWord;
            if (spaceIndex != typeName.Length) {
                return false;
            }
        }
        rest = line.Substring(spaceIndex + 1).Trim();
        if (TextExtensions.StartsWithOrdinal(rest, "&&")) {
            isRvalueReference = true;
            return true;
        }
        if (TextExtensions.IndexOfOrdinal(rest, "::*") > -1) {
            isMemberPointer = true;
            return true;
        }
        // Pointer and reference marks between the type and the name are dropped before the name is
        // read.
        rest = rest.TrimStart(new char[]{'*', '&', ' '});
        name = IdentifierHelper.GetIdentifierAt(rest, 0);
        if (name.Length == 0) {
            return false;
        }
        next = StringHelper.NextNonSpaceChar(rest, name.Length);
        if (next == '=' || (LanguageSettings.TargetIsVisualBasic && next == '\0' || (!LanguageSettings.TargetIsVisualBasic && next == ';' || (next == ',' || next == '(' || next == '[')))) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Heuristic test for a C#-style local declaration: "type name", "type name, ...", "type name =
    /// ...", or a tuple "(T a, T b) name". Statement keywords, including yield, await and a C++
    /// delete, are rejected. ref/readonly prefixes, literals and a leading const are removed. "int
    /// x= 5;" gets a space before '=' and then matches "int x =". A tuple followed directly by '='
    /// is a deconstruction and returns false.
    /// </summary>
    public static bool IsVariableDeclaration(string line, out bool isTupleDeclaration) {
        isTupleDeclaration = false;
        line = line.Trim();
        if (StringHelper.StartsWithWord(line, 0, "goto", false, true) || StringHelper.StartsWithWord(line, 0, "throw", false, true) || StringHelper.StartsWithWord(line, 0, "await", false, true) || StringHelper.StartsWithWord(line, 0, "return", false, true) || (LanguageSettings.TargetIsVisualBasic && StringHelper.StartsWithWord(line, 0, "Return", false, true) || (StringHelper.StartsWithWord(line, 0, "yield", false, true) || LanguageSettings.TargetIsCpp && StringHelper.StartsWithWord(line, 0, "delete", false, true)))) {
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, "ref readonly ")) {
            line = line.Substring("ref readonly ".Length);
        } else if (TextExtensions.StartsWithOrdinal(line, "readonly ref ")) {
            line = line.Substring("readonly ref ".Length);
        } else if (TextExtensions.StartsWithOrdinal(line, "ref ")) {
            line = line.Substring("ref ".Length);
        }
        LiteralStripper.RemoveLiterals(ref line);
        if (StringHelper.IndexOfWord(line, "const", 0, true) == 0) {
            line = line.Substring("const".Length + 1);
        }
        int spaceIndex;
        string typeName, firstWord;
        int equalsIndex;
        string name;
        if (line.StartsWith('(')) {
            int openIndex = line.IndexOf('(');
            int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
            // Tuple form: after the closing ')' and an optional "[...]", a name must end the line
            // or be followed by '='. That sets isTupleDeclaration.
            if (closeIndex > -1 && closeIndex + 1 < line.Length) {
                char next = StringHelper.NextNonSpaceChar(line, closeIndex + 1);
                if (next == '=') {
                    return false;
                }
                int nameStart;
                string tupleName;
                if (next == '[') {
                    int bracketOpen = line.IndexOf('[', closeIndex + 1);
                    int bracketClose = BracketHelper.FindClosingSquareBracket(line, bracketOpen);
                    if (bracketClose == -1) {
                        return false;
                    }
                    nameStart = bracketClose + 1;
                } else {
                    nameStart = closeIndex + 1;
                }
                tupleName = IdentifierHelper.GetWordAt(line, nameStart);
                if (tupleName.Length > 0) {
                    int nameEnd = TextExtensions.IndexOfOrdinal(line, tupleName, nameStart) + tupleName.Length;
                    if (nameEnd == line.TrimEnd(';').Length || StringHelper.NextNonSpaceChar(line, nameEnd) == '=') {
                        isTupleDeclaration = true;
                        return true;
                    }
                }
                return false;
            }
        }
        firstWord = IdentifierHelper.GetWordAt(line, 0);
        if (StringHelper.NextNonSpaceChar(line, firstWord.Length) == '[') {
            int bracketOpen = line.IndexOf('[');
            int bracketClose = BracketHelper.FindClosingSquareBracket(line, bracketOpen);
            if (bracketClose > -1) {
                typeName = line.Substring(0, 1 + bracketClose);
                spaceIndex = StringHelper.IndexOfCode(line, ' ', bracketClose);
            } else {
                return false;
            }
        } else {
            typeName = firstWord;
            spaceIndex = StringHelper.IndexOfCode(line, ' ', 0);
        }
        // The first space must come right after the type, so "x = 1" and generic types without a
        // space boundary fail here.
        if (spaceIndex != typeName.Length) {
            return false;
        }
        equalsIndex = StringHelper.IndexOfCode(line, '=', spaceIndex);
        if (equalsIndex > -1 && line[equalsIndex - 1] != ' ') {
            line = line.Insert(equalsIndex, " ");
        }
        name = IdentifierHelper.GetIdentifierAt(line, spaceIndex + 1);
        if (StringHelper.IndexOfCode(line, ' ', spaceIndex + 1) == -1) {
            if (line.TrimEnd(';') == typeName + " " + name) {
                return true;
            }
            if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + ",")) {
                return true;
            }
            return false;
        }
        if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + " =")) {
            return true;
        }
        if (TextExtensions.StartsWithOrdinal(line, typeName + " " + name + ",") || TextExtensions.StartsWithOrdinal(line, typeName + " " + name + " ,")) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True when the '(' at index 0 matches the last character. "(a)+(b)" is false because the
    /// first group closes at 2.
    /// </summary>
    public static bool IsFullyParenthesized(string text) {
        if (text.Length > 1 && text[0] == '(' && BracketHelper.FindClosingBracket(text, 0) == text.Length - 1) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Removes one layer only, so "((a))" becomes "(a)".
    /// </summary>
    public static string RemoveOuterParentheses(string text) {
        if (IsFullyParenthesized(text)) {
            return text.Substring(1, text.Length - 2);
        }
        return text;
    }
    /// <summary>
    /// False for plain identifiers, numeric, boolean and null literals, fully parenthesized text,
    /// and simple indexers such as "arr[i]". Anything else, such as "a + b", counts as complex and
    /// is true.
    /// </summary>
    public static bool IsComplexExpression(string text) {
        text = text.Trim();
        if (IdentifierHelper.IsIdentifier(text) || NumberHelper.IsNumericLiteral(text) || StringHelper.IsBooleanLiteral(text) || StringHelper.IsNullLiteral(text)) {
            return false;
        }
        if (IsFullyParenthesized(text.Trim())) {
            return false;
        }
        if (text.EndsWith(')')) {
            int openIndex = BracketHelper.FindOpeningSquareBracket(text, text.Length - 1);
            if (openIndex > 0) {
                string callee = text.Substring(0, openIndex).Trim();
                if (callee.EndsWith('>')) {
                    int angleOpen = BracketHelper.FindOpeningAngleBracket(callee, callee.Length - 1);
                    if (angleOpen > -1 && IdentifierHelper.IsIdentifier(callee.Substring(0, angleOpen).TrimEnd())) {
                        return false;
                    }
                } else if (IdentifierHelper.IsIdentifier(callee)) {
                    return false;
                }
            }
        } else if (text.EndsWith(']')) {
            int bracketOpen = BracketHelper.FindOpeningSquareBracket(text, text.Length - 1);
            if (bracketOpen > 0 && IdentifierHelper.IsIdentifier(text.Substring(0, bracketOpen).Trim())) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Every bracket character is swapped, with no regard to nesting or literals. Empty text is
    /// returned as is.
    /// </summary>
    public static string SquareToRoundBrackets(string text) {
        if (text.Length > 0) {
            return text.Replace('[', '(').Replace(']', ')');
        }
        return text;
    }
    public static string RoundToSquareBrackets(string text) {
        if (text.Length > 0) {
            return text.Replace('(', '[').Replace(')', ']');
        }
        return text;
    }
    /// <summary>
    /// Two passes. The first removes spaces before a '.' that follows an identifier character, ')'
    /// or ']'. The second removes spaces after a '.' that is followed by an identifier start and is
    /// not part of "..". Trace for "obj . Name": the first pass gives "obj. Name" and the second
    /// gives "obj.Name". A match at index 0 is not handled, since both loops require an index above
    /// 0.
    /// </summary>
    public static void RemoveSpacesAroundDots(ref string text) {
        int spaceDot = -1;
        int dotSpace;
        while ((spaceDot = StringHelper.IndexOfCode(text, " .", spaceDot + 1, true)) > 0) {
            char before = StringHelper.PreviousNonSpaceChar(text, spaceDot - 1);
            if (IdentifierHelper.IsIdentifierChar(before) || before == ')' || before == ']') {
                // Everything between the last visible character and the dot is removed, not only
                // one space.
                int beforeIndex = text.LastIndexOf(before, spaceDot - 1);
                text = string.Concat(System.MemoryExtensions.AsSpan(text, 0, beforeIndex + 1), System.MemoryExtensions.AsSpan(text, spaceDot + 1));
            }
        }
        dotSpace = -1;
        while ((dotSpace = StringHelper.IndexOfCode(text, ". ", dotSpace + 1, true)) > 0) {
            if (dotSpace + 2 < text.Length && StringHelper.PreviousNonSpaceChar(text, dotSpace - 1) != '.') {
                char after = StringHelper.NextNonSpaceChar(text, dotSpace + 2);
                if (IdentifierHelper.IsIdentifierStart(after)) {
                    int afterIndex = text.IndexOf(after, dotSpace + 2);
                    text = string.Concat(System.MemoryExtensions.AsSpan(text, 0, dotSpace + 1), System.MemoryExtensions.AsSpan(text, afterIndex));
                }
            }
        }
    }
    /// <summary>
    /// Comments out, keeping the indentation, a line that starts with ".." or holds nothing but
    /// dots and spaces. Empty lines are left as they are.
    /// </summary>
    public static bool CommentOutDotLine(ref string line) {
        if (line.Length > 0) {
            if (TextExtensions.StartsWithOrdinal(System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(line)), "..") || !StringHelper.ContainsOtherThan(line.Trim(), ". ")) {
                line = StringHelper.GetLeadingWhitespace(line) + CommentHelper.CommentPrefix + line.TrimStart();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Writes "else" and "{" to output, indents the else-if block through the end that
    /// FindIfBlockEnd reports, and closes it with a "}" line after that end. Preprocessor lines
    /// keep column 0. The caller still emits the if header itself; PrepareBlockStatement rewrites
    /// its line to "if ...". When no block end is found, nothing is written, apart from any braces
    /// AddMissingBraces has added.
    /// </summary>
    public static void ConvertElseIfToElse(System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, int index, string indent) {
        BlockHelper.AddMissingBraces(lines, index);
        int blockEnd = BlockFinder.FindIfBlockEnd(lines, index);
        if (blockEnd == -1) {
            return;
        }
        output.Append("\r\n" + indent + "else");
        output.Append("\r\n" + indent + "{");
        for (int n = index; n <= blockEnd; n++) {
            if (!lines[n].StartsWith('#')) {
                lines[n] = CodeFormat.Indent + lines[n];
            }
        }
        lines.Insert(blockEnd + 1, indent + "}");
    }
    /// <summary>
    /// List-only form: rewrites "else if X" at index to "if X" and inserts "else" and "{" above it.
    /// The two inserts push the block end down by two, which the increments track. The body is
    /// indented and closed with "}". The result is an else block holding a nested if. Lines
    /// starting with '#' are not indented.
    /// </summary>
    public static void ConvertElseIfToElse(System.Collections.Generic.List<string> lines, int index, string indent) {
        BlockHelper.AddMissingBraces(lines, index);
        int blockEnd = BlockFinder.FindIfBlockEnd(lines, index);
        if (blockEnd == -1) {
            return;
        }
        lines[index] = indent + "if " + lines[index].TrimStart().Substring("else if".Length).TrimStart();
        lines.Insert(index, indent + "else");
        blockEnd++;
        lines.Insert(index + 1, indent + "{");
        blockEnd++;
        for (int n = index + 2; n <= blockEnd; n++) {
            if (!lines[n].StartsWith('#')) {
                lines[n] = CodeFormat.Indent + lines[n];
            }
        }
        lines.Insert(blockEnd + 1, indent + "}");
    }
    /// <summary>
    /// position is the start of an expression. When the expression is the right-hand side of a
    /// plain assignment, or a branch of a ternary that is, target receives the assigned operand.
    /// Trace for "x = c ? a : b" at 12: ':' leads back to "a", then '?' to condition "c", then '='
    /// to "x". Conditions are read without a tier, so only a one-operand condition such as "c"
    /// links back to the '='. With "a &gt; b" the '&gt;' comes before "b" and the method returns
    /// false.
    /// </summary>
    public static bool TryGetAssignmentTarget(string text, int position, out string target) {
        target = "";
        if (position == 0) {
            return false;
        }
        char before = StringHelper.PreviousNonSpaceChar(text, position - 1);
        if (before == '=') {
            int equalsIndex = text.LastIndexOf('=', position - 1);
            // '=' that belongs to "==", "!=", "<=" or ">=" is a comparison, not an assignment, and
            // yields no target.
            if (equalsIndex > 0 && text[equalsIndex - 1] != '=' && text[equalsIndex - 1] != '!' && text[equalsIndex - 1] != '<' && text[equalsIndex - 1] != '>') {
                string assigned = GetLeftOperand(text, equalsIndex, OperatorPrecedence.None).Trim();
                if (assigned.Length > 0) {
                    target = assigned;
                    return true;
                }
            }
        } else if (before == '?') {
            int questionIndex = text.LastIndexOf('?', position - 1);
            string condition = GetLeftOperand(text, questionIndex, OperatorPrecedence.None);
            if (condition.Length > 0) {
                int conditionStart = TextExtensions.LastIndexOfOrdinal(text, condition, questionIndex - 1);
                if (StringHelper.PreviousNonSpaceChar(text, conditionStart - 1) == '=') {
                    int equalsIndex = text.LastIndexOf('=', conditionStart - 1);
                    if (equalsIndex > 0 && text[equalsIndex - 1] != '=' && text[equalsIndex - 1] != '!' && text[equalsIndex - 1] != '<' && text[equalsIndex - 1] != '>') {
                        string assigned = GetLeftOperand(text, equalsIndex, OperatorPrecedence.None).Trim();
                        if (assigned.Length > 0) {
                            target = assigned;
                            return true;
                        }
                    }
                }
            }
        } else if (before == ':') {
            int colonIndex = text.LastIndexOf(':', position - 1);
            string trueValue = GetLeftOperand(text, colonIndex, OperatorPrecedence.None);
            if (trueValue.Length > 0) {
                int trueStart = TextExtensions.LastIndexOfOrdinal(text, trueValue, colonIndex - 1);
                if (StringHelper.PreviousNonSpaceChar(text, trueStart - 1) == '?') {
                    int questionIndex = text.LastIndexOf('?', trueStart - 1);
                    string condition = GetLeftOperand(text, questionIndex, OperatorPrecedence.None);
                    if (condition.Length > 0) {
                        int conditionStart = TextExtensions.LastIndexOfOrdinal(text, condition, questionIndex - 1);
                        if (StringHelper.PreviousNonSpaceChar(text, conditionStart - 1) == '=') {
                            int equalsIndex = text.LastIndexOf('=', conditionStart - 1);
                            if (equalsIndex > 0 && text[equalsIndex - 1] != '=' && text[equalsIndex - 1] != '!' && text[equalsIndex - 1] != '<' && text[equalsIndex - 1] != '>') {
                                string assigned = GetLeftOperand(text, equalsIndex, OperatorPrecedence.None).Trim();
                                if (assigned.Length > 0) {
                                    target = assigned;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The tests run in order: "if", "else if", "for", while and do-while through BlockFinder, then
    /// switch. A line ending in ';' is NoBlock and anything else is OtherBlock.
    /// </summary>
    public static BlockType GetBlockType(string line) {
        System.ReadOnlySpan<char> trimmed = System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(line));
        if (StringHelper.StartsWithWord(trimmed, 0, "if", false, true)) {
            return BlockType.IfBlock;
        }
        if (StringHelper.StartsWithWord(trimmed, 0, "else if", false, true)) {
            return BlockType.ElseIfBlock;
        }
        if (StringHelper.StartsWithWord(trimmed, 0, "for", false, true)) {
            return BlockType.ForBlock;
        }
        bool isWhile, isDoWhile;
        if (BlockFinder.IsWhileStatement(line, out isWhile, out isDoWhile)) {
            if (isWhile) {
                return BlockType.WhileBlock;
            }
            return BlockType.DoWhileBlock;
        }
        if (StringHelper.StartsWithWord(trimmed, 0, StatementKeywords.Switch, false, true)) {
            return BlockType.SwitchBlock;
        }
        if (line.EndsWith(';')) {
            return BlockType.NoBlock;
        }
        return BlockType.OtherBlock;
    }
    /// <summary>
    /// Emits the header text for a block statement and prepares the block first. An else-if is
    /// turned into an else with a nested if, its line is rewritten one indent deeper, and
    /// convertedElseIf is set. A while or for with a loopStatement gets it inserted, at body
    /// indentation, before the block end line that BlockFinder reports. Text for else-if and
    /// do-while blocks is written one extra indent deep.
    /// </summary>
    public static void PrepareBlockStatement(ref string line, BlockType blockType, System.Text.StringBuilder output, string text, System.Collections.Generic.List<string> lines, int index, out bool convertedElseIf, ConversionState state, string loopStatement = "", string prefix = "") {
        convertedElseIf = false;
        string indent = StringHelper.GetLeadingWhitespace(line);
        if (blockType == BlockType.ElseIfBlock && lines != null) {
            ConvertElseIfToElse(output, lines, index, indent);
            if (TextExtensions.StartsWithOrdinal(System.MemoryExtensions.TrimStart(System.MemoryExtensions.AsSpan(line)), "else if")) {
                line = indent + CodeFormat.Indent + "if " + line.TrimStart().Substring("else if".Length).TrimStart();
            }
            convertedElseIf = true;
            // Keeps the caller's block stack in line with the rewritten code. The else-if entry on
            // top is closed and completed, and an IfBlock entry is pushed with the new
            // indentation. Blocks must not be empty here, since Peek is called.
            if (state.Blocks.Peek().Kind == BlockKind.ElseIfBlock) {
                state.Blocks.Peek().Close();
                state.Blocks.Peek().Complete();
                state.Blocks.Push(new BlockEntry(BlockKind.IfBlock, state, StringHelper.GetLeadingWhitespace(line)));
            }
        } else if (blockType == BlockType.WhileBlock && loopStatement.Length > 0 && lines != null) {
            BlockHelper.AddMissingBraces(lines, index);
            int blockEnd;
            bool isDoWhile;
            blockEnd = BlockFinder.FindWhileBlockEnd(lines, index, out isDoWhile);
            if (blockEnd > -1) {
                lines.Insert(blockEnd, indent + CodeFormat.Indent + loopStatement);
            }
        } else if (blockType == BlockType.ForBlock && loopStatement.Length > 0 && lines != null) {
            BlockHelper.AddMissingBraces(lines, index);
            int blockEnd = BlockFinder.FindForBlockEnd(lines, index);
            if (blockEnd > -1) {
                lines.Insert(blockEnd, indent + CodeFormat.Indent + loopStatement);
            }
        }
        string blockIndent = blockType == BlockType.ElseIfBlock || blockType == BlockType.DoWhileBlock ? CodeFormat.Indent : "";
        output.Append("\r\n" + indent + prefix + blockIndent + text);
    }
    /// <summary>
    /// Inserts statement after the current line, or after the opening brace on the next code line,
    /// with block headers indented one level deeper. For a return line (NoBlock only), the returned
    /// expression is moved into a variable named by CodeFormat.ReturnValueName, using the target's
    /// declaration syntax. "return" and that variable are added after the statement so it runs
    /// first, and returnReplaced is set. For while and for blocks, a one-level-shallower copy is
    /// also inserted after the block end.
    /// </summary>
    public static void InsertStatementAfterBlock(ref string line, BlockType blockType, System.Collections.Generic.List<string> lines, int index, string statement, ref bool returnReplaced, bool handleElse = true) {
        string trimmed = line.TrimStart();
        bool isReturn;
        if (blockType == BlockType.NoBlock) {
            isReturn = StringHelper.StartsWithWord(trimmed, 0, Keywords.Return, false, true);
        } else {
            isReturn = false;
        }
        string indent = StringHelper.CurrentIndentation;
        statement = indent + (blockType == BlockType.IfBlock || blockType == BlockType.ElseIfBlock || blockType == BlockType.WhileBlock || blockType == BlockType.ForBlock ? CodeFormat.Indent : "") + statement;
        int insertIndex = index + 1;
        // An opening brace on its own line means the statement goes inside the block, after the
        // brace.
        int nextLine = NextCodeLine(lines, insertIndex, true);
        if (nextLine > -1 && StringHelper.StartsWithWord(lines[nextLine], 0, '{', true)) {
            insertIndex = nextLine + 1;
        }
        lines.Insert(insertIndex, statement);
        if (isReturn) {
            string variableName = CodeFormat.ReturnValueName;
            if (LanguageSettings.TargetIsCSharp) {
                line = StringHelper.GetLeadingWhitespace(line) + "var " + variableName + " = " + trimmed.Substring("return".Length).TrimStart();
            } else if (LanguageSettings.TargetIsJava) {
                line = StringHelper.GetLeadingWhitespace(line) + "var " + variableName + " = " + trimmed.Substring("return".Length).TrimStart();
            } else if (LanguageSettings.TargetIsCpp) {
                line = StringHelper.GetLeadingWhitespace(line) + "auto " + variableName + " = " + trimmed.Substring("return".Length).TrimStart();
            } else if (LanguageSettings.TargetIsVisualBasic) {
                line = StringHelper.GetLeadingWhitespace(line) + "Dim " + variableName + " = " + trimmed.Substring("Return".Length).TrimStart();
            } else if (LanguageSettings.TargetIsPython) {
                line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + trimmed.Substring("return".Length).TrimStart();
            }
            string returnLine = indent + Keywords.Return + " " + variableName + ";";
            insertIndex++;
            lines.Insert(insertIndex, returnLine);
            returnReplaced = true;
            return;
        }
        if (blockType == BlockType.WhileBlock) {
            BlockHelper.AddMissingBraces(lines, index);
            int blockEnd;
            bool isDoWhile;
            blockEnd = BlockFinder.FindWhileBlockEnd(lines, index, out isDoWhile);
            if (blockEnd > -1) {
                statement = StringHelper.RemoveIndentation(statement, CodeFormat.Indent.Length);
                lines.Insert(blockEnd + 1, statement);
                return;
            }
        } else if (blockType == BlockType.ForBlock) {
            BlockHelper.AddMissingBraces(lines, index);
            int blockEnd = BlockFinder.FindForBlockEnd(lines, index);
            if (blockEnd > -1) {
                statement = StringHelper.RemoveIndentation(statement, CodeFormat.Indent.Length);
                lines.Insert(blockEnd + 1, statement);
                return;
            }
        } else if (blockType == BlockType.IfBlock || blockType == BlockType.ElseIfBlock) {
            BlockHelper.AddMissingBraces(lines, index);
            int blockEnd = BlockFinder.FindIfBlockEnd(lines, index);
            if (blockEnd > -1) {
                bool inserted = false;
                for (int n = index + 1; n < blockEnd; n++) {
                    string current = lines[n].Trim();
                    string comment;
                    CommentHelper.SplitTrailingComment(ref current, out comment);
                    if (BlockFinder.IsIfStatement(current)) {
                        int nestedEnd = BlockFinder.FindIfBlockEnd(lines, n);
                        if (nestedEnd <= -1) {
                            break;
                        }
                        n = nestedEnd;
                    } else {
                        if (handleElse && BlockFinder.IsElseIfStatement(current)) {
                            ConvertElseIfToElse(lines, n, StringHelper.GetLeadingWhitespace(lines[n]));
                            lines.Insert(n + 2, statement);
                            inserted = true;
                            break;
                        }
                        if (handleElse && current == "else") {
                            BlockHelper.AddMissingBraces(lines, n);
                            int braceLine = NextCodeLine(lines, n + 1, true);
                            if (braceLine > -1) {
                                if (StringHelper.StartsWithWord(lines[braceLine], 0, '{', true)) {
                                    lines.Insert(braceLine + 1, statement);
                                }
                                inserted = true;
                                break;
                            }
                        }
                    }
                }
                if (handleElse && !inserted) {
                    lines.Insert(blockEnd + 1, indent + "else");
                    lines.Insert(blockEnd + 2, indent + "{");
                    lines.Insert(blockEnd + 3, statement);
                    lines.Insert(blockEnd + 4, indent + "}");
                }
            }
        }
    }
    /// <summary>
    /// Stack.CopyTo puts the top item first, so the loop runs from the bottom up and joins names in
    /// push order. Pushing "A" then "B" gives "A.B". Empty names are skipped, but an empty bottom
    /// name only delays the start: "" then "B" gives "B".
    /// </summary>
    public static string JoinNames(System.Collections.Generic.Stack<string> names) {
        if (names != null && names.Count > 0) {
            string[] items = new string[names.Count];
            names.CopyTo(items, 0);
            string result = "";
            for (int n = items.Length - 1; n > -1; n--) {
                if (result.Length == 0) {
                    result = items[n];
                } else if (items[n].Length > 0) {
                    result = result + "." + items[n];
                }
            }
            return result;
        }
        return "";
    }
    /// <summary>
    /// Returns the text before the last '.' that is outside round and square brackets, trimmed at
    /// the start. "a.b(c.d).e" gives "a.b(c.d)". No such dot, or a dot at index 0, gives "".
    /// </summary>
    public static string GetQualifier(string name) {
        int dotIndex = name.Length;
        while (true) {
            dotIndex = name.LastIndexOf('.', dotIndex - 1);
            if (dotIndex == -1) {
                return "";
            }
            // Dots inside call arguments or indexers are skipped, and the search goes on leftward
            // from them.
            if (name.IndexOf('(') > -1) {
                if (BracketHelper.IsInsideBrackets(name, dotIndex, BracketKind.Round)) {
                    continue;
                }
            }
            if (name.IndexOf('[') <= -1 || !BracketHelper.IsInsideBrackets(name, dotIndex, BracketKind.Square)) {
                break;
            }
        }
        if (dotIndex > 0) {
            return name.Substring(0, dotIndex).TrimStart();
        }
        return "";
    }
    /// <summary>
    /// Replaces, or removes when replacement is '\0', each code occurrence of separator that sits
    /// inside a numeric literal: decimal, hex with a 0x prefix, or binary with a 0b prefix. Trace
    /// for "x = 1_000" with '_' and '\0': the backward scan sees only digits up to the space,
    /// digits follow, and the result is "x = 1000". "ab_c" fails the backward scan on its letters
    /// and is skipped. Separators at index 0 or 1 are not examined.
    /// </summary>
    public static void ReplaceDigitSeparators(ref string text, char separator, char replacement) {
        int index = -1;
        while ((index = StringHelper.IndexOfCode(text, separator, index + 1)) > -1) {
            if (index > 1) {
                if (index == text.Length - 1) {
                    return;
                }
                bool isNumber = true;
                bool hasLetters = false;
                bool isHex = false;
                bool replace;
                // The backward scan stops at the first non-letter, non-digit character. Characters
                // equal to replacement, which may come from earlier rewrites, are passed over.
                for (int k = index - 1; k > 0; k--) {
                    char ch = text[k];
                    if (ch != replacement) {
                        // With a quote as separator, a backslash before it means a character
                        // escape, not a number.
                        if (separator == '\'' && ch == '\\') {
                            isNumber = false;
                            break;
                        }
                        if (!char.IsDigit(ch)) {
                            // A non-digit right before the separator must be a hex digit, or the
                            // 'x' of a "0x" prefix; otherwise the separator is not inside a
                            // number.
                            if (k == index - 1 && !char.IsDigit(ch) && ch != replacement && NumberHelper.HexDigits.IndexOf(ch) == -1) {
                                if (ch != 'x' && ch != 'X' || (k <= 0 || text[k - 1] != '0')) {
                                    isNumber = false;
                                    break;
                                }
                            }
                            if (!IdentifierHelper.IsLetter(ch)) {
                                break;
                            }
                            char beforeZero;
                            if (NumberHelper.HexDigits.IndexOf(ch) == -1) {
                                // An 'x' or 'X' right after a '0' that does not belong to a longer
                                // word marks a hex literal. Its prefix ends the backward scan.
                                if (ch == 'X' || ch == 'x') {
                                    if (k > 0 && text[k - 1] == '0') {
                                        if (k - 1 == 0) {
                                            isHex = true;
                                        } else {
                                            beforeZero = text[k - 2];
                                            if (!IdentifierHelper.IsLetter(beforeZero) && beforeZero != '_' && !char.IsDigit(beforeZero)) {
                                                isHex = true;
                                            }
                                        }
                                    }
                                }
                                if (isHex) {
                                    break;
                                }
                                isNumber = false;
                                break;
                            }
                            bool isBinary = false;
                            // A "0b" prefix likewise ends the scan as a binary literal. Any other
                            // letter makes hasLetters true, which rejects non-hex text.
                            if (ch == 'B' || ch == 'b') {
                                if (k > 0 && text[k - 1] == '0') {
                                    if (k - 1 == 0) {
                                        isBinary = true;
                                    } else {
                                        char beforeBinaryZero = text[k - 2];
                                        if (!IdentifierHelper.IsLetter(beforeBinaryZero) && beforeBinaryZero != '_' && !char.IsDigit(beforeBinaryZero)) {
                                            isBinary = true;
                                        }
                                    }
                                }
                            }
                            if (isBinary) {
                                break;
                            }
                            hasLetters = true;
                        }
                    }
                }
                if (hasLetters && !isHex) {
                    isNumber = false;
                }
                replace = isNumber;
                if (isNumber) {
                    // After the separator there must be a digit at once. Type suffixes end the
                    // literal: f/F unless hex, d/D if AllowsDoubleSuffix, l/L, u/U, and m/M if
                    // AllowsDecimalSuffix unless hex. Hex digits continue a hex literal, and any
                    // other letter blocks the replacement.
                    for (int k = index + 1; k < text.Length; k++) {
                        char ch = text[k];
                        if (ch != separator) {
                            if (IdentifierHelper.IsLetter(ch)) {
                                if (!isHex && (ch == 'f' || ch == 'F' || LanguageSettings.AllowsDoubleSuffix && (ch == 'd' || ch == 'D')) || (ch == 'l' || ch == 'L' || ch == 'u' || ch == 'U') || LanguageSettings.AllowsDecimalSuffix && !isHex && (ch == 'm' || ch == 'M')) {
                                    break;
                                }
                                if (isHex && NumberHelper.HexDigits.IndexOf(ch) > -1) {
                                    continue;
                                }
                                replace = false;
                                break;
                            }
                            if (!char.IsDigit(ch)) {
                                if (k != index + 1) {
                                    break;
                                }
                                replace = false;
                                break;
                            }
                        }
                    }
                    if (replace) {
                        if (replacement == '\0') {
                            text = text.Remove(index, 1);
                            // After a removal, index steps back so that the next search starts at
                            // the same place in the shorter text.
                            index--;
                        } else {
                            text = TextExtensions.ReplaceAt(text, index, 1, replacement.ToString());
                        }
                    }
                }
                // When nothing was replaced, the rest of the token is skipped so that its other
                // separators are not tested one by one.
                if (!isNumber || !replace) {
                    do {
                        index++;
                    } while (index != text.Length && (IdentifierHelper.IsLetter(text[index]) || (char.IsDigit(text[index]) || (text[index] == '.' || text[index] == '_'))));
                }
            }
        }
    }
    /// <summary>
    /// Single-character operator test. Unlike OperatorChars it includes '%' and excludes '?'.
    /// </summary>
    public static bool IsOperatorChar(char ch) {
        switch (ch) {
        case '!':
        case '%':
        case '&':
        case '*':
        case '+':
        case '-':
        case '/':
        case '<':
        case '=':
        case '>':
        case '^':
        case '|':
        case '~':
            return true;
        default:
            return false;
        }
    }
    /// <summary>
    /// Matches a type name written either in full or by its last segment. requiresFullName turns
    /// off the short form.
    /// </summary>
    // The names JavaConversion calls these members by.
    public static string ExpressionAfter(string text, int position, OperatorPrecedence precedence) => GetRightOperand(text, position, precedence);
    /// <summary>
    /// Alias of GetLeftOperand under the name its callers use.
    /// </summary>
    public static string ExpressionBefore(string text, int position, OperatorPrecedence precedence) => GetLeftOperand(text, position, precedence);
    /// <summary>
    /// NextCodeLineIndex skips preprocessor lines, while NextJavaCodeLineIndex maps to
    /// NextNonCommentLine, which returns '#' lines.
    /// </summary>
    public static int NextCodeLineIndex(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex, bool skipAlternateBranches = true) => NextCodeLine(lines, startIndex, skipAlternateBranches);
    public static int NextJavaCodeLineIndex(System.Collections.Generic.IReadOnlyList<string> lines, int startIndex) => NextNonCommentLine(lines, startIndex);
    public static bool IsLocalDeclaration(string line, out bool isTupleDeclaration) => IsVariableDeclaration(line, out isTupleDeclaration);
    public static bool IsJavaLocalDeclaration(string line) => IsJavaVariableDeclaration(line);
    public static bool FindLineStartingWith(System.Collections.Generic.IReadOnlyList<string> lines, string text, int startIndex, int maxLines, bool exactMatch, bool startsWith, out int foundIndex) => FindLineWithin(lines, text, startIndex, maxLines, exactMatch, startsWith, out foundIndex);
    /// <summary>
    /// Removes only one outer layer of parentheses.
    /// </summary>
    public static string RemoveRedundantParentheses(string text) => RemoveOuterParentheses(text);
    public static bool NeedsParentheses(string text) => IsComplexExpression(text);
    public static string TypeNameWithoutGenerics(string typeName) => GetSimpleTypeName(typeName);
    // The names CustomReplacementHelper calls these members by (TypeNameUtility).
    public static void SplitTypeNameWithSuffix(string typeName, out string baseName, out string typeArguments, out string arraySuffix) => SplitTypeName(typeName, out baseName, out typeArguments, out arraySuffix);
    /// <summary>
    /// Overloads are picked by the number of out values. The three-output SplitTypeName maps to
    /// SplitGenericType, which splits at the first '&lt;'. The four-output one splits at the
    /// bracket matching the last '&gt;' and also separates an array suffix.
    /// </summary>
    public static void SplitTypeName(string typeName, out string baseName, out string typeArguments) => SplitGenericType(typeName, out baseName, out typeArguments);
    public static string GetUnqualifiedName(string typeName) => GetSimpleTypeName(typeName);
    /// <summary>
    /// simpleName is computed once with GetSimpleTypeName. "System.Collections.Generic.List" keeps
    /// "List", and "std::map" keeps "map", because "::" counts as a dot.
    /// </summary>
    private sealed class TypeNameMatcher {
        private readonly string fullName;
        private readonly string simpleName;
        private readonly bool requiresFullName;
        public TypeNameMatcher(string name, bool requireFullName) {
            fullName = name;
            simpleName = ExpressionHelper.GetSimpleTypeName(fullName);
            requiresFullName = requireFullName;
        }
        /// <summary>
        /// Exact ordinal string equality against the full name, then against the simple name unless
        /// requiresFullName is set. No trimming or generic stripping is done, so "List&lt;int&gt;"
        /// matches nothing.
        /// </summary>
        public bool Matches(string name) {
            if (fullName == name) {
                return true;
            }
            if (simpleName == name) {
                if (requiresFullName) {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
