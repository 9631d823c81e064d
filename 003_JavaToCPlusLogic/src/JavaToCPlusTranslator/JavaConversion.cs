/*
 * Rewrites single lines of Java or C# source into C++ text through string searches, for a
 * line-by-line translator. Most methods take the current line by ref and, where needed, the whole
 * list of lines and an index, and they edit text or insert new lines in place. Static collections
 * keep state between calls for the class being converted: generic parameters, nested types,
 * classes that already have a destructor, and using aliases. Most of these are keyed by
 * ConversionState.Current.CurrentClassFullName, so callers must keep that value current, call
 * Reset (or Initialize) between conversions, and empty the alias list separately with
 * ClearUsingSection. SourceLanguage and Options.CPlusOptions choose the branch most methods take,
 * and long loops return early, leaving the line partly rewritten, when AppCore.CancellationPending
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JavaToCPlusTranslator
{
    /// <summary>
    /// Static only: every field below is shared by all callers in the process, so two conversions
    /// running at once would see each other's per-class state.
    /// </summary>
    internal static class JavaConversion
    {
        public const string LockObject = "lock_object";

        /// <summary>
        /// Container templates that RemoveRedundantContainerConstruction checks, in this order, for
        /// a declaration like 'std::X&lt;...&gt; name = std::X&lt;...&gt;(...)'. Containers not
        /// listed here are never simplified.
        /// </summary>
        private static readonly IReadOnlyList<string> ListTypes = new List<string> {"std::vector", "std::unordered_map", "std::map", "std::stack", "std::deque", "std::queue", "std::list", "std::set", "std::unordered_set"};

        /// <summary>
        /// Names recorded by AddUsingAlias. ConvertMemberAccessOperators keeps a '.' after any of
        /// them, and FollowsUsingAliasAssignment looks names up here. Lookups are linear and
        /// duplicates are kept. Reset does not clear this list; only ClearUsingSection does.
        /// </summary>
        private static readonly List<string> UsingSection = new List<string>();

        /// <summary>
        /// Member names that ConvertMemberAccessOperators treats as instance members reached
        /// through a pointer when it cannot resolve the qualifier's type, so the dot becomes
        /// '-&gt;' and not '::'. The set is case-sensitive, which is why C#-style and lower-case
        /// spellings both appear. The static constructor adds further Java names, and adding a name
        /// already present, such as clear, leaves the set unchanged.
        /// </summary>
        private static readonly HashSet<string> FrameworkMethodNames = new HashSet<string>
        {
            "Activate",
            "Add",
            "AddFirst",
            "AddLast",
            "AddRange",
            "Append",
            "AppendLine",
            "BackColor",
            "BeginUpdate",
            "Capacity",
            "Checked",
            "Clear",
            "Clone",
            "Close",
            "CompareTo",
            "Contains",
            "ContainsKey",
            "ContainsValue",
            "CopyTo",
            "Count",
            "Enabled",
            "EndsWith",
            "EndUpdate",
            "Equals",
            "Focus",
            "ForeColor",
            "FullName",
            "GetEnumerator",
            "GetHashCode",
            "GetLength",
            "GetLowerBound",
            "GetType",
            "GetTypeCode",
            "GetUpperBound",
            "Handle",
            "Height",
            "Hide",
            "IndexOf",
            "IndexOfAny",
            "Initialize",
            "Insert",
            "Keys",
            "LastIndexOf",
            "LastIndexOfAny",
            "Left",
            "Length",
            "MaxLength",
            "MinLength",
            "Name",
            "MemberwiseClone",
            "MoveNext",
            "Open",
            "Peek",
            "Pop",
            "Push",
            "Refresh",
            "Remove",
            "RemoveAt",
            "RemoveFirst",
            "RemoveLast",
            "Replace",
            "Reset",
            "Select",
            "SelectAll",
            "ShowDialog",
            "Split",
            "StartsWith",
            "Substring",
            "Tag",
            "Text",
            "ToArray",
            "ToLower",
            "Top",
            "ToString",
            "ToUpper",
            "Trim",
            "TrimEnd",
            "TrimStart",
            "Update",
            "Value",
            "Values",
            "Visible",
            "Width",
            "append",
            "appendLine",
            "capacity",
            "charAt",
            "clear",
            "ensureCapacity",
            "insert",
            "length",
            "maxCapacity",
            "remove",
            "replace",
            "setLength",
            "toString",
        };

        /// <summary>
        /// Spellings of "the search found something" after an IndexOf-style call.
        /// ConvertIndexOfComparison tests them as plain prefixes of the text after the call, so
        /// spaced and unspaced forms are both listed. The first match is replaced by '!=
        /// std::wstring::npos'.
        /// </summary>
        private static readonly IReadOnlyList<string> FoundComparisons = new List<string> {"> -1", ">-1", ">= 0", ">=0", "!= -1", "!=-1"};

        /// <summary>
        /// "Not found" spellings, tried only after no FoundComparisons entry matched. The first
        /// match becomes '== std::wstring::npos'.
        /// </summary>
        private static readonly IReadOnlyList<string> NotFoundComparisons = new List<string> {"== -1", "==-1", "< 0", "<0"};

        /// <summary>
        /// Every nested type passed to AddNestedType, in the order registered. ResolveOuterType
        /// asks each in turn and takes the first that reports a match, so registration order
        /// decides which one wins when two could match.
        /// </summary>
        private static readonly List<NestedTypeInfo> NestedTypes = new List<NestedTypeInfo>();

        /// <summary>
        /// Full names of classes that already received a destructor. AppendDestructor uses it to
        /// write at most one per class, and CommentOutBaseClose uses it to learn that one exists.
        /// </summary>
        private static readonly HashSet<string> ClassesWithDestructor = new HashSet<string>();

        /// <summary>
        /// Type parameter names per class full name, in the order added. AddClassGenericParameter
        /// does not check for repeats, so a name added twice is stored twice.
        /// </summary>
        private static readonly Dictionary<string, List<string>> ClassGenericParameters = new Dictionary<string, List<string>>();

        /// <summary>
        /// MarkInnerClassExtendingOuter appends this text to a modifiers string, and
        /// MoveInnerClassExtendingOuter searches for it and removes it. The two methods pass the
        /// flag to each other only through this text inside the modifiers.
        /// </summary>
        private const string InnerClassExtendingOuterMarker = "DorbevoInnerClassExtendingOuterClass";

        // C++ framework methods that are not in Java or C#:
        /*
        reverse(
        sort(
        find( - can use one of the template find functions
        for_each( - can use one of the "copy" functions
        find_if( - can use one of the template find_if functions
        count_if( - can use one of the template count_if functions
        copy_n(
        */
        private static readonly IReadOnlyList<string> FrameworkAlgorithmMethods = new[] {"std::reverse(", "std::sort(", "std::find(", "std::for_each(", "std::find_if(", "std::count_if(", "std::copy_n("};

        /// <summary>
        /// A static constructor runs once, before the class is first used, so the Java names go
        /// into the set only if SourceLanguage already reports Java at that moment. Changing the
        /// language afterwards neither adds nor removes them, which fixes the framework name set
        /// for the life of the process.
        /// </summary>
        static JavaConversion()
        {
            if (SourceLanguage.IsJava)
            {
                FrameworkMethodNames.Add("add");
                FrameworkMethodNames.Add("addFirst");
                FrameworkMethodNames.Add("addLast");
                FrameworkMethodNames.Add("clear");
                FrameworkMethodNames.Add("close");
                FrameworkMethodNames.Add("compareTo");
                FrameworkMethodNames.Add("contains");
                FrameworkMethodNames.Add("endsWith");
                FrameworkMethodNames.Add("get");
                FrameworkMethodNames.Add("getFirst");
                FrameworkMethodNames.Add("getLast");
                FrameworkMethodNames.Add("hasNext");
                FrameworkMethodNames.Add("indexOf");
                FrameworkMethodNames.Add("isEmpty");
                FrameworkMethodNames.Add("iterator");
                FrameworkMethodNames.Add("lastIndexOf");
                FrameworkMethodNames.Add("listIterator");
                FrameworkMethodNames.Add("next");
                FrameworkMethodNames.Add("peek");
                FrameworkMethodNames.Add("pop");
                FrameworkMethodNames.Add("removeFirst");
                FrameworkMethodNames.Add("removeLast");
                FrameworkMethodNames.Add("size");
                FrameworkMethodNames.Add("split");
                FrameworkMethodNames.Add("startsWith");
                FrameworkMethodNames.Add("substring");
                FrameworkMethodNames.Add("toLowerCase");
                FrameworkMethodNames.Add("toUpperCase");
                FrameworkMethodNames.Add("trim");
            }
        }

        /// <summary>
        /// Clears the collections keyed by class full name, so names from one conversion cannot
        /// match classes of the next. The using-alias list and any names the static constructor
        /// added to the framework set are left as they are.
        /// </summary>
        public static void Reset()
        {
            ClassGenericParameters.Clear();
            NestedTypes.Clear();
            ClassesWithDestructor.Clear();
        }

        /// <summary>
        /// Returns true as soon as any line holds a 'this' used as a value (passed, returned or
        /// assigned) rather than as the left side of a member access or call; the scan stops at the
        /// first such hit. Whole-line comments are skipped and trailing comments are cut off first,
        /// so a 'this' in a comment does not count. A cancelled scan also returns false.
        /// </summary>
        public static bool UsesThisPointer(List<string> lines)
        {
            for (var i = 0; i < lines.Count; i++)
            {
                if (AppCore.CancellationPending)
                    return false;

                var line = lines[i].Trim();
                if (TextHelper.StartsWithOrdinal(line, CommentHelper.LineComment))
                    continue;

                CommentHelper.SplitOffComment(ref line, out _);

                var index = -1;
                // Each search starts one past the previous hit. For 'f(this); this.x = 1;' the
                // first 'this' is followed by ')', so the method returns true before the second
                // one is examined.
                while ((index = StringHelper.IndexOfWord(line, "this", index + 1, true)) > -1)
                {
                    if (IsStandaloneThis(line, index))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether the 'this' at index is a bare value. A '*' before it ('*this') means it
        /// is already dereferenced. After it, a '.', a '-' (the start of '-&gt;'), a ':' or a '('
        /// means member access, scope or a call, and all of these give false. Example: in 'return
        /// this;' the next non-space character is ';', so the result is true.
        /// </summary>
        private static bool IsStandaloneThis(string line, int index)
        {
            if (index > 0 && StringHelper.PreviousNonSpaceChar(line, index - 1) == '*')
                return false;

            // A 'this' that ends the line has nothing after it to inspect, so it counts as
            // standalone.
            if (index + "this".Length == line.Length)
                return true;

            var next = StringHelper.NextNonSpaceChar(line, index + "this".Length);
            return next != '.' && next != '-' && next != ':' && next != '(';
        }

        /// <summary>
        /// Returns the live list, not a copy, so later AddNestedType calls and Reset show through
        /// this view.
        /// </summary>
        public static IReadOnlyList<NestedTypeInfo> NestedTypeInfos
        {
            get { return NestedTypes; }
        }

        /// <summary>
        /// Turns an expression lambda body into a block. The line is cut right after the arrow, and
        /// '{', the indented expression ('return ' added when it yields a value) and a closing '}'
        /// or '};' are inserted as new lines after lineIndex. When the expression itself ends with
        /// another arrow, the inner body is a block on later lines; those lines are joined until
        /// their braces balance, and the closing line goes after them. The line changes through ref
        /// and the list grows, so a caller walking the list by index must allow for the added
        /// lines.
        /// </summary>
        public static void ConvertExpressionBodiedLambda(ref string line, List<string> lines, int lineIndex)
        {
            // Both arrows are two characters long, which the body scan below relies on. Other
            // source languages leave the line untouched.
            string arrow;
            if (SourceLanguage.IsCSharp)
                arrow = "=>";
            else if (SourceLanguage.IsJava)
                arrow = "->";
            else
                return;

            var arrowIndex = -1;
            // After a rewrite the line ends at the arrow, so the next search finds nothing and the
            // loop ends. The skip cases use continue to try the next arrow on the same line.
            while ((arrowIndex = StringHelper.IndexOfCode(line, arrow, arrowIndex + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var bodyIndex = arrowIndex + arrow.Length;
                // An arrow with nothing after it has its body on later lines. The method then
                // returns, and no later arrow on this line is examined.
                if (bodyIndex == line.Length || string.IsNullOrWhiteSpace(line.Substring(bodyIndex)))
                    return;

                // A body that starts with DorbevoLambdaToken is skipped, and the search moves on
                // to the next arrow.
                if (TextHelper.StartsWithOrdinal(line.Substring(bodyIndex).TrimStart(), "DorbevoLambdaToken"))
                    continue;

                if (SourceLanguage.IsCSharp)
                {
                    // The last ')' before the arrow is found, and when the text right after it
                    // starts with ': this' or ': base' (spaced or not), the method returns without
                    // any change.
                    var closeParen = line.LastIndexOf(')', arrowIndex - 1);
                    if (closeParen > -1 && (StringHelper.StartsWithAt(line, closeParen + 1, ": this", true, true) || StringHelper.StartsWithAt(line, closeParen + 1, ":this", true, true) ||
                                            StringHelper.StartsWithAt(line, closeParen + 1, ": base", true, true) || StringHelper.StartsWithAt(line, closeParen + 1, ":base", true, true)))
                        return;
                }
                else if (SourceLanguage.IsJava)
                {
                    // When the arrow follows a ')' whose matching '(' starts the line, with only
                    // whitespace before it, and the first character inside those parentheses is
                    // '*', this arrow is skipped.
                    if (arrowIndex > 0 && StringHelper.PreviousNonSpaceChar(line, arrowIndex - 1) == ')')
                    {
                        var closeParen = line.LastIndexOf(')', arrowIndex - 1);
                        var openParen = BracketHelper.OpeningBracketIndex(line, closeParen);
                        if ((openParen == 0 || string.IsNullOrWhiteSpace(line.Substring(0, openParen))) && StringHelper.NextNonSpaceChar(line, openParen + 1) == '*')
                            continue;
                    }

                    // In Java the '->' also spells C++ member access, and a following first or
                    // second (the members of a std::pair) is taken as that case, not as a lambda
                    // body.
                    if (StringHelper.StartsWithAt(line, bodyIndex, "first", false, true) || StringHelper.StartsWithAt(line, bodyIndex, "second", false, true))
                        continue;
                }

                // A body that already starts with '{' is a block and needs no wrapping.
                if (StringHelper.NextNonSpaceChar(line, bodyIndex) == '{')
                    continue;

                // expressionStart equals bodyIndex because both arrows are two characters. The
                // scan ends the expression at the first ';' (kept in it), at a top-level ',' or at
                // a ')' or '}' that closes a bracket opened before the lambda (excluded). With
                // none of these, it runs to the end of the line.
                var expressionStart = arrowIndex + 2;
                var expressionEnd = line.Length - 1;
                var parenDepth = 0;
                var braceDepth = 0;

                // Example: in 'list.ForEach(x => Print(x));' the scan opens and closes the
                // parentheses of 'Print(x)', and the next ')' takes the depth to -1, so the
                // expression is ' Print(x)' and ');' is left after it.
                for (var j = expressionStart; j < line.Length; j++)
                {
                    if (line[j] == ';')
                    {
                        expressionEnd = j;
                        break;
                    }

                    // A comma ends the expression only outside all brackets, so the commas in
                    // 'f(a, b)' stay part of the body.
                    if (line[j] == ',' && parenDepth == 0 && braceDepth == 0)
                    {
                        expressionEnd = j - 1;
                        break;
                    }

                    if (line[j] == '(')
                        parenDepth++;
                    else if (line[j] == ')')
                    {
                        parenDepth--;
                        if (parenDepth < 0 && braceDepth == 0)
                        {
                            expressionEnd = j - 1;
                            break;
                        }
                    }
                    else if (line[j] == '{')
                        braceDepth++;
                    else if (line[j] == '}')
                    {
                        braceDepth--;
                        if (braceDepth < 0 && parenDepth == 0)
                        {
                            expressionEnd = j - 1;
                            break;
                        }
                    }
                }

                // The expression includes the character at expressionEnd, hence the 1 + in the
                // length.
                var expression = line.Substring(expressionStart, 1 + expressionEnd - expressionStart);

                // The body itself ends with an arrow, as in 'a => b =>', so the inner lambda's
                // block is on the following lines and has to be found there.
                if (TextHelper.EndsWithOrdinal(expression, arrow))
                {
                    var joined = "";
                    var foundBrace = false;

                    // Lines before the first one starting with '{' are passed over without being
                    // joined. From that line on, non-empty lines that are not block-comment
                    // starts, preprocessor lines or lines already set to 'ignore' are added to
                    // joined, with trailing comments removed.
                    for (var j = lineIndex + 1; j < lines.Count; j++)
                    {
                        var current = lines[j].TrimEnd();

                        if (!foundBrace && StringHelper.StartsWithAt(current, 0, '{', true))
                            foundBrace = true;

                        if (foundBrace && current.Length > 0 && !StringHelper.StartsWithAt(current, 0, CommentHelper.BlockCommentStart, true, true) && current.TrimStart()[0] != '#' && current != "ignore")
                        {
                            CommentHelper.SplitOffComment(ref current, out _);
                            joined += current;

                            var braceIndex = joined.IndexOf('{');
                            // Once the first '{' in the joined text has a matching '}', the block
                            // is complete, and j is the index of its last line.
                            if (BracketHelper.ClosingBracketIndex(joined, braceIndex) > -1)
                            {
                                var trailing = "";

                                // When the block's last line does not end with ';', the statement
                                // goes on below, for example with ');' closing an enclosing call.
                                // The following lines are pulled up and removed from the list
                                // until one ends with ';'.
                                if (!current.EndsWith(';'))
                                {
                                    var continuation = "";
                                    var nextIndex = j + 1;

                                    // nextIndex does not advance, because RemoveAt moves the
                                    // following line into the same slot.
                                    while (nextIndex < lines.Count)
                                    {
                                        var nextLine = lines[nextIndex].TrimEnd();
                                        CommentHelper.SplitOffComment(ref nextLine, out var comment);

                                        if (nextLine.EndsWith(';') && !StringHelper.StartsWithAt(nextLine, 0, CommentHelper.BlockCommentStart, true, true))
                                        {
                                            // trimmed holds every pulled-up line plus this last
                                            // one. The whole lambda text is rebuilt from it so
                                            // ExpressionAfter can tell where the lambda expression
                                            // stops.
                                            var trimmed = continuation + nextLine.TrimStart();
                                            var combined = expression + joined + trimmed;
                                            var fullExpression = ExpressionHelper.ExpressionAfter(combined, -1, OperatorPrecedence.None);

                                            // ExpressionAfter stops where the expression ends. The
                                            // number of characters it leaves out is cut from the
                                            // end of the pulled-up lines as trailing text. If the
                                            // combined text is 12 characters longer than the
                                            // expression, the last 12 characters of the pulled-up
                                            // lines become trailing text.
                                            if (fullExpression.Length < combined.Length)
                                            {
                                                continuation = trimmed.Substring(0, trimmed.Length - (combined.Length - fullExpression.Length));
                                                trailing = trimmed.Substring(continuation.Length);
                                            }
                                            else
                                                continuation = trimmed;

                                            // Comments cut from the intermediate lines are not
                                            // carried over; only the final line's comment is kept.
                                            lines.RemoveAt(nextIndex);

                                            // The kept comment is re-attached after the pulled-up
                                            // text as a line comment.
                                            if (comment.Length > 0)
                                                continuation = continuation + " " + CommentHelper.LineComment + comment;

                                            break;
                                        }

                                        continuation += nextLine.TrimStart();
                                        lines.RemoveAt(nextIndex);
                                    }

                                    // The block's last line takes the pulled-up text plus a ';'.
                                    // When everything pulled up was trailing text, continuation is
                                    // empty and the line stays as it was.
                                    if (continuation.Length > 0)
                                        lines[j] = current + continuation + ";";
                                }

                                // The line keeps everything up to and including the arrow; the
                                // body moves to the inserted lines.
                                line = line.Substring(0, bodyIndex);

                                var indentation = StringHelper.CurrentIndentation;
                                // The closing line is inserted after the block (at j + 1) before
                                // the two inserts at lineIndex + 1, because inserting above the
                                // block first would shift j.
                                if (trailing.Length > 0)
                                    lines.Insert(j + 1, indentation + "}" + trailing);
                                else
                                    lines.Insert(j + 1, indentation + "};");

                                // Both inserts use the same index, so the '{' inserted second ends
                                // up above the expression. The final order is the arrow line, '{',
                                // the expression, the block lines, and then the closing line.
                                lines.Insert(lineIndex + 1, indentation + Formatting.IndentUnit + expression.TrimStart());
                                lines.Insert(lineIndex + 1, indentation + "{");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Single-line case. The expression is located again in the line so that
                    // whatever follows it, such as ');' of an enclosing call, becomes the
                    // remainder placed after the closing brace.
                    var expressionPosition = TextHelper.IndexOfOrdinal(line, expression, arrowIndex + 2);

                    string remainder;
                    if (expressionPosition + expression.Length < line.Length)
                        remainder = line.Substring(expressionPosition + expression.Length);
                    else
                        remainder = "";

                    // The statement needs its own ';' inside the new block.
                    if (!expression.EndsWith(';'))
                        expression += ";";

                    // Only expressions not already starting with return are examined.
                    // ExpressionAfter from -1 gives the first complete operand. When that operand
                    // is the whole expression less its ';', a return is added only if TypeLookup
                    // can type it, so an expression of unknown type stays a plain statement.
                    if (!StringHelper.StartsWithAt(expression, 0, "return", true, true))
                    {
                        var trimmedExpression = expression.Trim();
                        var leading = ExpressionHelper.ExpressionAfter(trimmedExpression, -1, OperatorPrecedence.None).Trim();

                        if (leading.Length > 0)
                        {
                            var leadingLength = leading.Length;

                            if (leadingLength < trimmedExpression.Length)
                            {
                                var returnsValue = false;

                                if (leading == trimmedExpression.TrimEnd(';', ' '))
                                {
                                    if (TypeLookup.TryGetExpressionType(leading, out _, out _, out _, false, false))
                                        returnsValue = true;
                                }
                                else
                                {
                                    // For a single unparenthesized parameter, a body that begins
                                    // with that same name directly followed by ')' or ',' is taken
                                    // as returning the parameter.
                                    if (StringHelper.PreviousNonSpaceChar(line, arrowIndex - 1) != ')')
                                    {
                                        var parameter = IdentifierHelper.IdentifierBefore(line, arrowIndex - 1);
                                        if (StringHelper.StartsWithAt(line, bodyIndex, parameter, true, true))
                                        {
                                            var afterParameter = TextHelper.IndexOfOrdinal(line, parameter, arrowIndex) + parameter.Length;
                                            var nextChar = StringHelper.NextNonSpaceChar(line, afterParameter);
                                            if (nextChar == ')' || nextChar == ',')
                                                returnsValue = true;
                                        }
                                    }

                                    // Otherwise the first operator after the leading operand
                                    // decides. '==' returns a value, while a single '=' is an
                                    // assignment and does not. '+', '-', '*', '/', '&', '|' and
                                    // '^' return a value unless followed by '=' (a compound
                                    // assignment), and '!', '<', '>' and '~' always do. Example:
                                    // 'count += 1;' gets no return, 'a + b;' becomes 'return a +
                                    // b;'.
                                    if (!returnsValue)
                                    {
                                        var operatorChar = StringHelper.NextNonSpaceChar(trimmedExpression, leadingLength);
                                        switch (operatorChar)
                                        {
                                            case '=':
                                            {
                                                var equalsIndex = trimmedExpression.IndexOf(operatorChar, leadingLength);
                                                if (StringHelper.NextNonSpaceChar(trimmedExpression, equalsIndex + 1) == '=')
                                                    returnsValue = true;
                                                break;
                                            }
                                            case '&':
                                            case '*':
                                            case '+':
                                            case '-':
                                            case '/':
                                            case '^':
                                            case '|':
                                            {
                                                var operatorIndex = trimmedExpression.IndexOf(operatorChar, leadingLength);
                                                returnsValue = StringHelper.NextNonSpaceChar(trimmedExpression, operatorIndex + 1) != '=';
                                                break;
                                            }
                                            case '!':
                                            case '<':
                                            case '>':
                                            case '~':
                                                returnsValue = true;
                                                break;
                                        }
                                    }
                                }

                                if (returnsValue)
                                    expression = "return " + expression.TrimStart();
                            }
                        }
                    }

                    // As in the block case, the line keeps the text up to the arrow and the body
                    // moves below.
                    line = line.Substring(0, bodyIndex);

                    var indentation = StringHelper.CurrentIndentation;
                    // The remainder goes on the closing line so an enclosing call still closes.
                    // Example: 'list.ForEach(x => Print(x));' becomes 'list.ForEach(x =>', '{',
                    // the indented 'Print(x);' and '});'. With no remainder, the block ends with
                    // '};'.
                    if (!string.IsNullOrWhiteSpace(remainder))
                        lines.Insert(lineIndex + 1, indentation + "}" + remainder.TrimStart());
                    else
                        lines.Insert(lineIndex + 1, indentation + "};");

                    lines.Insert(lineIndex + 1, indentation + Formatting.IndentUnit + expression.TrimStart());
                    lines.Insert(lineIndex + 1, indentation + "{");
                }
            }
        }

        /// <summary>
        /// Splits a multi-declarator declaration into one per line. The type text is whatever comes
        /// before the first declarator's name, and each later declarator is prefixed with it: 'int
        /// a = 1, b, c = f(x, y);' gives 'int a = 1;', 'int b;' and 'int c = f(x, y);'. Commas
        /// inside brackets are not split points. The first declaration stays in line.
        /// </summary>
        public static void SplitMultipleDeclarations(ref string line, ref int lineIndex, List<string> lines)
        {
            var declarators = StringHelper.SplitTopLevel(line, ',', false);
            if (declarators.Count > 1)
            {
                string typePart;
                // With an initializer, the name is the identifier just before '=', and the type is
                // cut at that name's last occurrence before '='. This way 'Foo Foo = x' keeps 'Foo
                // ' as the type.
                var equalsIndex = declarators[0].IndexOf('=');
                if (equalsIndex > -1)
                {
                    var name = IdentifierHelper.IdentifierBefore(declarators[0].Substring(0, equalsIndex), -1);
                    var nameIndex = TextHelper.LastIndexOfOrdinal(declarators[0], name, equalsIndex);
                    typePart = declarators[0].Substring(0, nameIndex);
                }
                else
                {
                    var name = IdentifierHelper.IdentifierBefore(declarators[0], -1);
                    var nameIndex = TextHelper.LastIndexOfOrdinal(declarators[0], name);
                    typePart = declarators[0].Substring(0, nameIndex);
                }

                // The first declarator keeps its own initializer; a ';' is added because the split
                // removed the text after its comma.
                line = declarators[0] + ";";

                for (var i = 1; i < declarators.Count; i++)
                {
                    var declaration = typePart + declarators[i];
                    if (!declaration.EndsWith(';'))
                        declaration += ";";

                    // lineIndex is increased before each insert, so every new line goes after the
                    // previous one and lineIndex finally points at the last inserted declaration,
                    // where the caller resumes.
                    lineIndex++;
                    lines.Insert(lineIndex, declaration);
                }
            }
        }

        /// <summary>
        /// Puts braces around a case section that declares local variables, because C++ does not
        /// allow a jump to a later case label past an initialized declaration. A section whose next
        /// code line is already '{' is left alone. The '}' is inserted at endIndex first, so an
        /// insertIndex that lies below endIndex still points at the same line when the '{' goes in
        /// after it.
        /// </summary>
        public static void WrapCaseSectionInBraces(string line, List<string> lines, int lineIndex, ref int insertIndex)
        {
            int nextIndex;
            if (SourceLanguage.IsCSharp)
                nextIndex = ExpressionHelper.NextCodeLineIndex(lines, lineIndex + 1, true);
            else if (SourceLanguage.IsJava)
                nextIndex = ExpressionHelper.NextJavaCodeLineIndex(lines, lineIndex + 1);
            else
                return;

            if (nextIndex > -1)
            {
                var nextLine = lines[nextIndex].Trim();
                CommentHelper.SplitOffComment(ref nextLine, out _);

                // All three conditions must hold: no '{' yet, at least one declaration at section
                // level, and a section end that was found.
                if (nextLine != "{" && CaseSectionDeclaresVariables(lines, lineIndex, out var endIndex) && endIndex > -1)
                {
                    var indentation = StringHelper.LeadingWhitespace(line);
                    lines.Insert(endIndex, indentation + "}");
                    insertIndex++;
                    lines.Insert(insertIndex, indentation + "{");
                }
            }
        }

        /// <summary>
        /// Walks the lines after the case label with a brace counter that starts at depth 1, inside
        /// the switch body. The section ends at the next case or default at that depth, or where
        /// the switch's own '}' closes the counter, and endIndex is set to that line. Running off
        /// the end of the list leaves endIndex at -1, which the caller treats as nothing to wrap.
        /// </summary>
        private static bool CaseSectionDeclaresVariables(List<string> lines, int lineIndex, out int endIndex)
        {
            endIndex = -1;
            var declaresVariables = false;
            var braces = new BraceCounter(1);

            for (var i = lineIndex + 1; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || TextHelper.StartsWithOrdinal(line, CommentHelper.BlockCommentStart))
                    continue;

                CommentHelper.SplitOffComment(ref line, out _);

                // When the counter reports that it handled the line, only a close back out of the
                // switch ends the section. The other lines are checked for labels and
                // declarations.
                if (braces.ProcessLine(line, out var closed))
                {
                    if (closed)
                    {
                        endIndex = i;
                        return declaresVariables;
                    }
                }
                else if (braces.Depth == 1)
                {
                    if (StringHelper.StartsWithAt(line, 0, "case", false, true))
                    {
                        endIndex = i;
                        return declaresVariables;
                    }

                    if (StringHelper.StartsWithAt(line, 0, "default", false, true))
                    {
                        endIndex = i;
                        return declaresVariables;
                    }

                    // Declarations count only at depth 1, so a variable declared inside an inner
                    // block, such as an if body, does not make the section need braces.
                    if (SourceLanguage.IsCSharp)
                    {
                        if (ExpressionHelper.IsLocalDeclaration(line, out _))
                            declaresVariables = true;
                    }
                    else if (SourceLanguage.IsJava && ExpressionHelper.IsJavaLocalDeclaration(line))
                        declaresVariables = true;
                }
            }

            return declaresVariables;
        }

        /// <summary>
        /// Walks the fields from last to first and lets each field's property writer emit code into
        /// output, using the converted name when there is one. With writeAll every writer writes at
        /// the given indentation. Otherwise only fields declared at or after lineIndex write, with
        /// empty indentation and the caller's isLast, and earlier ones are told to Skip. wroteAny
        /// is passed by reference through every call.
        /// </summary>
        public static void WriteProperties(List<FieldSymbol> fields, int lineIndex, StringBuilder output, bool writeAll, string indentation, bool isLast)
        {
            var wroteAny = false;

            // Fields without a property writer are passed over and take part neither in writing
            // nor in Skip.
            for (var i = fields.Count - 1; i >= 0; i--)
            {
                if (fields[i].PropertyWriter == null)
                    continue;

                string name;
                if (fields[i].ConvertedName.Length > 0)
                    name = fields[i].ConvertedName;
                else
                    name = fields[i].Name;

                if (writeAll)
                    fields[i].PropertyWriter.Write(output, name, fields[i].Type.ArrayRank.Length > 0, ref wroteAny, writeAll, indentation, false, lineIndex);
                else if (fields[i].LineIndex >= lineIndex)
                    fields[i].PropertyWriter.Write(output, name, fields[i].Type.ArrayRank.Length > 0, ref wroteAny, false, "", isLast, lineIndex);
                else
                    fields[i].PropertyWriter.Skip();
            }
        }

        /// <summary>
        /// Builds the delete statements for the current class's destructor: 'delete[] name;' for
        /// array fields, unless arrays become std::vector, which frees its own storage, and 'delete
        /// name;' for fields whose type needs a pointer according to PointerSuffix. Returns null
        /// when the map is empty or has no entry for the current class, and an empty list when the
        /// class has no field that qualifies.
        /// </summary>
        public static IReadOnlyList<string> GetFieldDeletions(IReadOnlyDictionary<string, List<FieldSymbol>> fieldsByClass)
        {
            if (fieldsByClass.Count == 0)
                return null;

            var className = ConversionState.Current.CurrentClassFullName;
            if (fieldsByClass.ContainsKey(className))
            {
                var deletions = new List<string>();

                foreach (var field in fieldsByClass[className])
                {
                    // Static fields, the this and base entries, and any field that carries
                    // attributes get no delete.
                    if (field.IsStatic || field.Name == "this" || field.Name == "base" || field.Attributes.Count != 0)
                        continue;

                    // An array field counts even when its element type is a value type, because
                    // the array itself is a pointer in non-vector output.
                    if (field.Type.ArrayRank.Length > 0)
                    {
                        if (!Options.CPlusOptions.UseVectorsForArrays)
                        {
                            if (field.ConvertedName.Length > 0)
                                deletions.Add("delete[] " + field.ConvertedName + ";");
                            else
                                deletions.Add("delete[] " + field.Name + ";");
                        }
                    }
                    else if (PointerSuffix(field.Type.TypeName, false).Length > 0)
                    {
                        if (field.ConvertedName.Length > 0)
                            deletions.Add("delete " + field.ConvertedName + ";");
                        else
                            deletions.Add("delete " + field.Name + ";");
                    }
                }

                return deletions;
            }

            return null;
        }

        /// <summary>
        /// Puts one space on each side of an '&amp;' that is not part of '&amp;&amp;' or '&amp;='.
        /// Because the loop requires a result above 0, an '&amp;' at the very start of the line
        /// ends the loop. Example: 'a&amp;b' gets a space after ('a&amp; b') and then before ('a
        /// &amp; b'). The next search starts at the same '&amp;', now one position later, finds
        /// spaces on both sides and moves on.
        /// </summary>
        public static void SpaceAroundAmpersands(ref string line)
        {
            var index = -1;
            while ((index = StringHelper.IndexOfCode(line, '&', index + 1)) > 0)
            {
                if (index + 1 < line.Length)
                {
                    // For '&&' the index moves onto the second '&', so the next search starts
                    // after the pair and neither half is spaced.
                    if (line[index + 1] == '&')
                    {
                        index++;
                        continue;
                    }

                    if (line[index + 1] == '=')
                        continue;
                }

                // The space after is inserted first because inserting before would shift the index
                // of the '&'.
                if (index + 1 < line.Length && line[index + 1] != ' ')
                    line = line.Insert(index + 1, " ");

                if (line[index - 1] != ' ')
                    line = line.Insert(index, " ");
            }
        }

        /// <summary>
        /// Same spacing for '*', except that '*=' is skipped, and for Java so is a '*' directly
        /// before ';', as at the end of 'import a.b.*;'. A '*' at position 0, such as a leading
        /// dereference, ends the loop.
        /// </summary>
        public static void SpaceAroundAsterisks(ref string line)
        {
            var index = -1;
            while ((index = StringHelper.IndexOfCode(line, '*', index + 1)) > 0)
            {
                // The condition is true for a '*' at the end of the line, and otherwise when
                // neither exception applies.
                if (index + 1 >= line.Length || line[index + 1] != '=' && (!SourceLanguage.IsJava || line[index + 1] != ';'))
                {
                    if (index + 1 < line.Length && line[index + 1] != ' ')
                        line = line.Insert(index + 1, " ");

                    if (line[index - 1] != ' ')
                        line = line.Insert(index, " ");
                }
            }
        }

        /// <summary>
        /// Destructors are written only when the option asks for them and smart pointers are off;
        /// shared pointers release their objects without explicit delete statements.
        /// </summary>
        public static bool ShouldGenerateDestructor
        {
            get { return Options.CPlusOptions.GenerateDestructors && !Options.CPlusOptions.UseSmartPointers; }
        }

        /// <summary>
        /// Writes 'virtual ~Name()' with one line per entry of SymbolTable.Current.FieldDeletions,
        /// at most once per class. It needs a current class name, the destructor option, no
        /// destructor recorded yet and at least one deletion, and it records the class afterwards.
        /// The destructor is virtual so deleting through a base-class pointer runs it. Returns
        /// whether anything was written.
        /// </summary>
        public static bool AppendDestructor(StringBuilder output, ref string currentAccess, string indentation)
        {
            if (ConversionState.Current.CurrentClassName().Length > 0 && ShouldGenerateDestructor && !DestructorGenerated)
            {
                var deletions = SymbolTable.Current.FieldDeletions;
                if (deletions != null && deletions.Count > 0)
                {
                    var access = "public";
                    // A 'public:' label is written, one indent unit further out, only when the
                    // current section has another access. currentAccess is updated so the caller
                    // does not write the label again.
                    if (currentAccess != access)
                    {
                        var label = indentation + access + ":";
                        label = StringHelper.Outdent(label, Formatting.IndentUnit.Length);
                        output.Append("\r\n" + label);
                        currentAccess = access;
                    }

                    var className = ConversionState.Current.CurrentClassName();
                    // The renamed spelling is used when the class name is one the keyword renamer
                    // changes, so the destructor matches the emitted class name.
                    if (KeywordRenamer.TryGetRenamedIdentifier(className, out var renamed))
                        output.Append("\r\n" + indentation + "virtual ~" + renamed + "()\r\n" + indentation + "{");
                    else
                        output.Append("\r\n" + indentation + "virtual ~" + className + "()\r\n" + indentation + "{");

                    foreach (var deletion in deletions)
                        output.Append("\r\n" + indentation + Formatting.IndentUnit + deletion);

                    output.Append("\r\n" + indentation + "}\r\n");

                    // Recording the class here makes DestructorGenerated true for it, which blocks
                    // a second destructor and enables CommentOutBaseClose.
                    MarkDestructorGenerated();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// TryAdd creates the list only the first time the class is seen; afterwards the name is
        /// simply appended.
        /// </summary>
        public static void AddClassGenericParameter(string name)
        {
            var className = ConversionState.Current.CurrentClassFullName;
            ClassGenericParameters.TryAdd(className, new List<string>());
            ClassGenericParameters[className].Add(name);
        }

        /// <summary>
        /// False when the current class has no entry at all.
        /// </summary>
        public static bool IsClassGenericParameter(string name)
        {
            var className = ConversionState.Current.CurrentClassFullName;
            return ClassGenericParameters.ContainsKey(className) && ClassGenericParameters[className].Contains(name);
        }

        /// <summary>
        /// The class's only type parameter, or "" when it has none or more than one. Example: for a
        /// class with parameters T the result is 'T'; with K and V it is "".
        /// </summary>
        public static string SingleClassGenericParameter
        {
            get
            {
                var className = ConversionState.Current.CurrentClassFullName;
                if (ClassGenericParameters.ContainsKey(className) && ClassGenericParameters[className].Count == 1)
                    return ClassGenericParameters[className][0];

                return "";
            }
        }

        public static void ClearUsingSection()
        {
            UsingSection.Clear();
        }

        /// <summary>
        /// Appends without checking for repeats.
        /// </summary>
        public static void AddUsingAlias(string name)
        {
            UsingSection.Add(name);
        }

        /// <summary>
        /// Linear, case-sensitive lookup over the recorded aliases.
        /// </summary>
        public static bool IsUsingAlias(string name)
        {
            return UsingSection.Contains(name);
        }

        /// <summary>
        /// True when the position follows '=' and the identifier just before that '=' is a recorded
        /// using alias. Only the last '=' before index is looked at. Example: with alias Map
        /// recorded, the type text in 'Map = Dictionary&lt;...&gt;' gives true at the position
        /// after '='.
        /// </summary>
        public static bool FollowsUsingAliasAssignment(string line, int index)
        {
            if (StringHelper.PreviousNonSpaceChar(line, index - 1) == '=')
            {
                var equalsIndex = line.LastIndexOf('=', index - 1);
                var name = IdentifierHelper.IdentifierBefore(line, equalsIndex - 1);
                if (name.Length > 0 && IsUsingAlias(name))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True for numeric types, bool, wchar_t, the two char placeholder names and enums known to
        /// the symbol table. Any type that none of these checks accepts returns false.
        /// </summary>
        public static bool IsSimpleValueType(string type)
        {
            if (TypeLookup.IsNumericType(type))
                return true;
            if (type == "bool")
                return true;
            if (type == "wchar_t")
                return true;
            if (type == "DorbevoCoreTempSignedChar" || type == "DorbevoCoreTempUnsignedChar")
                return true;
            if (SymbolTable.Current.IsEnum(type))
                return true;

            return false;
        }

        /// <summary>
        /// Recording a class that is already recorded has no effect.
        /// </summary>
        public static void MarkDestructorGenerated()
        {
            var className = ConversionState.Current.CurrentClassFullName;
            if (!ClassesWithDestructor.Contains(className))
                ClassesWithDestructor.Add(className);
        }

        /// <summary>
        /// Read per current class, so a nested class or the next class starts with no destructor
        /// recorded.
        /// </summary>
        public static bool DestructorGenerated
        {
            get { return ClassesWithDestructor.Contains(ConversionState.Current.CurrentClassFullName); }
        }

        /// <summary>
        /// Removes ' override', ' final' and, for C#, ' new' together with the space before them,
        /// then 'virtual ' and 'static ' together with the space after. All are whole-word matches.
        /// Example: 'public virtual void F()' becomes 'public void F()', and 'void F() override'
        /// becomes 'void F()'.
        /// </summary>
        public static void RemoveMethodModifiers(ref string line)
        {
            line = StringHelper.ReplaceWord(line, " override", "", false, true);
            line = StringHelper.ReplaceWord(line, " final", "", false, true);

            if (SourceLanguage.IsCSharp)
                line = StringHelper.ReplaceWord(line, " new", "", false, true);

            line = StringHelper.ReplaceWord(line, "virtual ", "", false, true);
            line = StringHelper.ReplaceWord(line, "static ", "", false, true);
        }

        /// <summary>
        /// Only adds a note; the identifier itself is not renamed here.
        /// </summary>
        public static void CheckIdentifierIsKeyword(string identifier)
        {
            if (Keywords.IsCppKeyword(identifier))
                ConversionNotes.Add(NoteKind.IdentifierIsKeyword);
        }

        /// <summary>
        /// Recognizes overrides of the root object methods by name and parameter count. Equals or
        /// equals must have exactly one parameter; ToString and GetHashCode (C#) or toString,
        /// hashCode and clone (Java) must have none. The parameters are the text inside the first
        /// '(' of the line. Example: 'public override bool Equals(object obj)' is true, and
        /// 'Equals(A a, B b)' is false.
        /// </summary>
        public static bool IsObjectMethodOverride(string line, string methodName)
        {
            if (SourceLanguage.IsCSharp)
            {
                if (methodName == "Equals" || methodName == "ToString" || methodName == "GetHashCode")
                {
                    var openParen = line.IndexOf('(');
                    var parameters = BracketHelper.BracketContents(line, openParen);

                    if (methodName == "Equals")
                    {
                        if (parameters.Length > 0 && StringHelper.SplitTopLevel(parameters, ',', false).Count == 1)
                            return true;
                    }
                    else if (parameters.Length == 0)
                        return true;
                }
            }
            else if (SourceLanguage.IsJava)
            {
                if (methodName == "equals" || methodName == "toString" || methodName == "hashCode" || methodName == "clone")
                {
                    var openParen = line.IndexOf('(');
                    var parameters = BracketHelper.BracketContents(line, openParen);

                    if (methodName == "equals")
                    {
                        if (parameters.Length > 0 && StringHelper.SplitTopLevel(parameters, ',', false).Count == 1)
                            return true;
                    }
                    else if (parameters.Length == 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns 'this[i]' into 'this-&gt;operator[](i)', calling the class's own index operator
        /// explicitly. The rewritten text no longer contains 'this[', so the next search moves on.
        /// An unmatched '[' stops the method.
        /// </summary>
        public static void ConvertThisIndexer(ref string line)
        {
            var index = -1;
            while ((index = StringHelper.IndexOfCode(line, "this[", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var openBracket = line.IndexOf('[', index);
                var closeBracket = BracketHelper.ClosingBracketIndex(line, openBracket);
                if (closeBracket == -1)
                    return;

                var arguments = BracketHelper.BracketContents(line, openBracket, closeBracket);
                // The replacement starts at the '[', so the word this stays in front of the new
                // '->operator[]'.
                line = TextHelper.ReplaceAt(line, openBracket, 1 + closeBracket - openBracket, "->operator[](" + arguments + ")");
            }
        }

        /// <summary>
        /// First 'base[...]' becomes 'this-&gt;operator[](...)', replaced from the b of base. Then
        /// the remaining base references become the base class name with generic arguments removed
        /// and dots turned into '::', or __super (an MSVC keyword) when no base class is known.
        /// Example: with base class 'Shapes.Shape&lt;T&gt;', 'base.Draw()' becomes
        /// 'Shapes::Shape::Draw()'.
        /// </summary>
        public static void ConvertBaseReferences(ref string line)
        {
            var index = -1;
            while ((index = StringHelper.IndexOfCode(line, "base[", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var openBracket = line.IndexOf('[', index);
                var closeBracket = BracketHelper.ClosingBracketIndex(line, openBracket);
                if (closeBracket == -1)
                    return;

                var arguments = BracketHelper.BracketContents(line, openBracket, closeBracket);
                line = TextHelper.ReplaceAt(line, index, 1 + closeBracket - index, "this->operator[](" + arguments + ")");
            }

            // The base name comes from the conversion state, so this method depends on the caller
            // having set the current class's base beforehand.
            var baseClassName = ConversionState.Current.BaseClassName;
            string baseReference;
            if (baseClassName.Length > 0)
            {
                GenericsHelper.RemoveGenericArguments(ref baseClassName);
                baseReference = baseClassName.Replace(".", "::");
            }
            else
                baseReference = "__super";

            // 'base.' and 'base->' are replaced before the bare word, so the separator is swapped
            // for '::' and not left behind after the name.
            line = StringHelper.ReplaceWord(line, "base.", baseReference + "::", true, true);
            line = StringHelper.ReplaceWord(line, "base->", baseReference + "::", true, true);
            line = StringHelper.ReplaceWord(line, "base", baseReference, true, true);
        }

        /// <summary>
        /// Only records the type; nothing is emitted here.
        /// </summary>
        public static void AddNestedType(string outerTypeName, string typeName, string declaration, string modifiers, string baseTypes, bool isStatic, List<string> typeParameters)
        {
            NestedTypes.Add(new NestedTypeInfo(declaration, modifiers, baseTypes, outerTypeName, typeName, isStatic, typeParameters));
        }

        /// <summary>
        /// Wraps content in #ifndef/#define/#endif. The guard name is the prefix, then the file
        /// name up to its first dot in upper case, then the suffix. Example: with prefix 'P_' and
        /// suffix '_H', 'Shape.Core.h' gives the guard 'P_SHAPE_H'. Line breaks are CRLF.
        /// </summary>
        public static string AddHeaderGuard(string content, string fileName)
        {
            var dotIndex = fileName.IndexOf('.');
            string baseName;
            if (dotIndex == -1)
                baseName = fileName;
            else
                baseName = fileName.Substring(0, dotIndex);

            // ToUpper without arguments follows the current culture's casing rules.
            var guard = Options.CPlusOptions.HeaderGuardPrefix + baseName.ToUpper() + Options.CPlusOptions.HeaderGuardSuffix;
            return "#ifndef " + guard + "\r\n#define " + guard + "\r\n\r\n" + content + "\r\n\r\n#endif\t//#ifndef " + guard + "\r\n";
        }

        /// <summary>
        /// Inserts '.0' before an F suffix on an integer-looking literal ('5F' becomes '5.0F'),
        /// since C++ does not accept an F suffix on an integer literal. For each digit 0 to 9 it
        /// finds '&lt;digit&gt;F' in code and reads the numeric literal that ends at that digit.
        /// </summary>
        public static void FixFloatLiterals(ref string line)
        {
            for (var digit = 0; digit <= 9; digit++)
            {
                var suffix = digit.ToString() + "F";
                var index = -1;
                while ((index = StringHelper.FindInCode(line, suffix, index + 1, false)) > -1)
                {
                    if (AppCore.CancellationPending)
                        return;

                    // The literal is read from the text ending at the digit, so literalStart is
                    // where that numeric literal begins.
                    var literal = LiteralHelper.TrailingNumericLiteral(line.Substring(0, index + 1));
                    var literalStart = index + 1 - literal.Length;

                    if (literalStart > 0 && line[literalStart - 1] != '_')
                    {
                        // Allowed when the literal is signed or not preceded by an identifier
                        // character, so 'x5F' is left alone. Because a sign passes the test,
                        // 'a-5F' is still changed. A literal at the start of the line or right
                        // after '_' never is.
                        if (line[literalStart] == '-' || line[literalStart] == '+' || !IdentifierHelper.IsIdentifierChar(line[literalStart - 1]))
                        {
                            // Hex literals are skipped (there F is a digit), as are literals that
                            // already have a '.'. After an insert, the next search starts at the
                            // inserted '.'. The new '0F' is then found, but its literal '5.0'
                            // contains a '.', so nothing is inserted twice.
                            if (!(TextHelper.StartsWithOrdinal(literal, "0x") || TextHelper.StartsWithOrdinal(literal, "0X")) && literal.IndexOf('.') == -1)
                                line = line.Insert(index + 1, ".0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same steps for the D suffix: '2D' becomes '2.0D' under the same exclusions.
        /// </summary>
        public static void FixDoubleLiterals(ref string line)
        {
            for (var digit = 0; digit <= 9; digit++)
            {
                var suffix = digit.ToString() + "D";
                var index = -1;
                while ((index = StringHelper.FindInCode(line, suffix, index + 1, false)) > -1)
                {
                    if (AppCore.CancellationPending)
                        return;

                    var literal = LiteralHelper.TrailingNumericLiteral(line.Substring(0, index + 1));
                    var literalStart = index + 1 - literal.Length;

                    if (literalStart > 0 && line[literalStart - 1] != '_')
                    {
                        if (line[literalStart] == '-' || line[literalStart] == '+' || !IdentifierHelper.IsIdentifierChar(line[literalStart - 1]))
                        {
                            if (!(TextHelper.StartsWithOrdinal(literal, "0x") || TextHelper.StartsWithOrdinal(literal, "0X")) && literal.IndexOf('.') == -1)
                                line = line.Insert(index + 1, ".0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each registered nested type is asked in order, and the first one that reports found
        /// gives the outer type name. With no match, found is false and the result is "".
        /// </summary>
        public static string ResolveOuterType(string typeName, out bool found)
        {
            foreach (var nestedType in NestedTypes)
            {
                var outerType = nestedType.ResolveOuterType(typeName, out found);
                if (found)
                    return outerType;
            }

            found = false;
            return "";
        }

        /// <summary>
        /// Qualifies a nested type name at the start of a line when the line is inside the outer
        /// class or a class nested in it. Lines starting with 'void ' or 'array&lt;', built-in
        /// types and code outside any class are skipped. Example: in namespace 'App', class
        /// 'App.Outer' using 'Inner' gives 'App.Outer.Inner', shortened to 'Outer.Inner' and
        /// written 'Outer::Inner'.
        /// </summary>
        public static void QualifyNestedTypeName(ref string line)
        {
            if (StringHelper.StartsWithAt(line, 0, "void ", true, true) || StringHelper.StartsWithAt(line, 0, "array<", true, true))
                return;

            var typeName = IdentifierHelper.QualifiedIdentifierAt(line.TrimStart(), 0);
            if (typeName.Length == 0 || TypeLookup.IsBuiltInType(typeName) || ConversionState.Current.CurrentClassFullName.Length == 0)
                return;

            var outerType = ResolveOuterType(typeName, out var found);
            if (!found || outerType.Length == 0)
                return;

            var currentClass = ConversionState.Current.CurrentClassFullName;
            // The trailing dot in the prefix test keeps a class named 'OuterX' from counting as
            // nested in 'Outer'.
            if (currentClass == outerType || TextHelper.StartsWithOrdinal(currentClass, outerType + "."))
            {
                var nestedName = ExpressionHelper.TypeNameWithoutGenerics(typeName);
                if (nestedName.Length > 0)
                {
                    var qualified = outerType + "." + nestedName;
                    var currentNamespace = ConversionState.Current.CurrentNamespace;
                    if (TextHelper.StartsWithOrdinal(qualified, currentNamespace + "."))
                        qualified = qualified.Substring(currentNamespace.Length + 1);

                    // The word is replaced only when qualifying actually adds something, so a name
                    // that is already qualified is not replaced by itself.
                    if (qualified.Length > typeName.Length)
                        line = StringHelper.ReplaceWord(line, typeName, qualified.Replace(".", "::"), false, true);
                }
            }
        }

        private static bool IsFrameworkMethod(string name)
        {
            return FrameworkMethodNames.Contains(name);
        }

        /// <summary>
        /// True when the word 'new' comes before any '=' and any ':' in the line, or the line has
        /// neither. Example: 'new Foo().Run();' is true, while 'x = new Foo();' is false because
        /// '=' comes first.
        /// </summary>
        public static bool StartsWithNewExpression(string line)
        {
            var newIndex = StringHelper.IndexOfWord(line, "new", 0, true);
            if (newIndex > -1)
            {
                var equalsIndex = line.IndexOf('=');
                var colonIndex = line.IndexOf(':');
                if (equalsIndex == -1 || newIndex < equalsIndex)
                {
                    if (colonIndex == -1 || newIndex < colonIndex)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With the attach option the result is '* ' ('int* p' style); otherwise it is ' *' ('int
        /// *p' style).
        /// </summary>
        public static string PointerSpacing(string pointer)
        {
            if (Options.CPlusOptions.AttachPointerToType)
                return pointer + " ";

            return " " + pointer;
        }

        /// <summary>
        /// Decides what follows a type name in a declaration: "" for void, auto, value types and
        /// function types, and '*' for everything else. Trailing generic arguments are removed
        /// before the lookups, so 'List&lt;int&gt;' is judged as 'List'.
        /// </summary>
        public static string PointerSuffix(string type, bool isOutParameter)
        {
            if (type.EndsWith('>'))
            {
                var openAngle = BracketHelper.OpeningBracketIndex(type, type.Length - 1);
                if (openAngle > -1)
                    type = type.Substring(0, openAngle).TrimEnd();
            }

            // Out parameters become references so the callee can change the caller's variable: '&'
            // to a value type, '*&' (a reference to a pointer) otherwise.
            if (isOutParameter)
            {
                if (ValueTypes.IsValueType(type))
                    return "&";

                return "*&";
            }

            if (type == "void")
                return "";
            if (type == "auto")
                return "";
            if (ValueTypes.IsValueType(type))
                return "";
            if (FunctionPointers.IsFunctionType(type))
                return "";

            return "*";
        }

        /// <summary>
        /// Returns the first of public, private and protected found as a whole word anywhere in the
        /// line, in that checking order rather than in line order, so a line holding both private
        /// and public gives 'public'. Returns "" when none is found.
        /// </summary>
        public static string GetAccessModifier(string line)
        {
            var modifier = "public";
            if (StringHelper.IndexOfWord(line, modifier, 0, true) > -1)
                return modifier;

            modifier = "private";
            if (StringHelper.IndexOfWord(line, modifier, 0, true) > -1)
                return modifier;

            modifier = "protected";
            if (StringHelper.IndexOfWord(line, modifier, 0, true) > -1)
                return modifier;

            return "";
        }

        /// <summary>
        /// Matches only a C++ access label alone on its line, ignoring surrounding whitespace;
        /// 'public: int x;' does not match.
        /// </summary>
        public static bool IsAccessLabel(string line)
        {
            if (line.Trim() == "public:")
                return true;
            if (line.Trim() == "private:")
                return true;
            if (line.Trim() == "protected:")
                return true;

            return false;
        }

        /// <summary>
        /// Puts '*' before a 'this' whose next character is neither '.' nor '-', turning the
        /// pointer into the object: 'return this;' becomes 'return *this;'. A 'this' at the very
        /// end of the line fails the length check and is left as it is.
        /// </summary>
        public static void DereferenceThis(ref string line)
        {
            var index = -1;
            while ((index = StringHelper.IndexOfWord(line, "this", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                // Only the character right after the word is checked, with no skipping of spaces.
                if (index + "this".Length < line.Length && line[index + "this".Length] != '.' && line[index + "this".Length] != '-')
                {
                    line = line.Insert(index, "*");
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds the array&lt;&gt; spelling for a bracket suffix. Generic arguments are cut off
        /// the element type and genericArguments supplies them instead. No bracket group gives "".
        /// One group gives 'array&lt;T&gt;', with the rank as a second argument for C# rectangular
        /// arrays. Several groups nest arrays, and each inner array is held by pointer: 'int[][]'
        /// gives 'array&lt;array&lt;int&gt;*&gt;'.
        /// </summary>
        public static string ArrayTypeName(string elementType, string brackets, string genericArguments, string pointer)
        {
            if (elementType.EndsWith('>'))
            {
                var openAngle = BracketHelper.OpeningBracketIndex(elementType, elementType.Length - 1);
                if (openAngle > -1)
                    elementType = elementType.Substring(0, openAngle).TrimEnd();
            }

            var rank = BracketHelper.BracketGroupCount(brackets, BracketType.Square);
            if (rank == 0)
                return "";

            // Java has no rectangular arrays, so one group is always rank 1 there.
            if (rank == 1)
            {
                if (SourceLanguage.IsJava)
                    return "array<" + elementType.Replace(".", "::") + genericArguments + pointer + ">";

                // Dimensions are counted as commas plus one: '[' is removed and the rest is split
                // on top-level commas, so '[,]' gives two parts and 'array<T, 2>'.
                var dimensions = StringHelper.SplitTopLevel(brackets.Replace("[", ""), ',', false).Count;
                if (dimensions == 1)
                    return "array<" + elementType.Replace(".", "::") + genericArguments + pointer + ">";

                return "array<" + elementType.Replace(".", "::") + genericArguments + pointer + ", " + dimensions.ToString() + ">";
            }

            // Jagged case. The prefix opens one array< per group, and the suffix closes them from
            // the innermost out.
            var groups = BracketHelper.BracketGroups(brackets, BracketType.Square);
            var prefix = "";
            var suffix = "";

            for (var level = 1; level <= rank; level++)
            {
                prefix += "array<";
                if (level > 1)
                    suffix += "*";

                // Level 1 writes the innermost closing and reads the last group, so dimensions
                // follow C# reading order. Example: 'int[][,]' gives 'array<array<int, 2>*>'.
                var dimensions = StringHelper.SplitTopLevel(groups[rank - level].Replace("[", ""), ',', false).Count;
                if (dimensions > 1)
                    suffix = suffix + ", " + dimensions.ToString();

                suffix += ">";
            }

            return prefix + elementType.Replace(".", "::") + genericArguments + pointer + suffix;
        }

        /// <summary>
        /// Replaces each '.' in code with '::' (static, namespace or type access) or '-&gt;'
        /// (access through a pointer), or keeps it (a value-type member), judging by the expression
        /// before the dot. Fixed spellings are tried first, then fields and methods in the symbol
        /// table, then the inferred type of the qualifier, then name-based fallbacks. After a
        /// replacement the search resumes at dotIndex + 1, inside the inserted '::' or '-&gt;', and
        /// goes on from there.
        /// </summary>
        public static void ConvertMemberAccessOperators(ref string line)
        {
            var dotIndex = -1;
            while ((dotIndex = StringHelper.IndexOfCode(line, '.', dotIndex + 1)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                // A dot at the start of the line has nothing before it to judge.
                if (dotIndex == 0)
                    continue;

                // A dot after '>' follows a closed template argument list, as in
                // 'List<int>.Empty', and is treated as static access on the type.
                if (dotIndex > 0 && line[dotIndex - 1] == '>')
                {
                    line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    continue;
                }

                // Because dots are handled left to right, the qualifier may already contain '::'
                // or '->' from earlier replacements on the same line.
                var qualifier = ExpressionHelper.ExpressionBefore(line, dotIndex, OperatorPrecedence.None).Trim();
                if (qualifier.Length == 0)
                    continue;

                // A qualifier made of a cast followed by an identifier, like '(Foo)bar', is
                // reduced to 'bar' so the variable is what gets looked up.
                if (qualifier[0] == '(')
                {
                    var closeParen = BracketHelper.ClosingBracketIndex(qualifier, 0);
                    if (closeParen > -1 && closeParen < qualifier.Length - 1 && IdentifierHelper.IsIdentifierStartChar(StringHelper.NextNonSpaceChar(qualifier, closeParen + 1)))
                        qualifier = qualifier.Substring(closeParen + 1).TrimStart();
                }

                if (LiteralHelper.IsLiteral(qualifier))
                    continue;

                // For 'new Foo().X' the qualifier is looked up as 'Foo()'.
                if (TextHelper.StartsWithOrdinal(qualifier, "new "))
                    qualifier = qualifier.Substring("new ".Length);

                // this is a pointer in C++, so its members are always reached with '->'.
                if (qualifier == "this")
                {
                    line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                    continue;
                }

                if (qualifier == Keywords.StdNamespace)
                {
                    line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    continue;
                }

                if (qualifier == "Microsoft")
                {
                    line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    continue;
                }

                // 'System' alone, or a qualifier already turned into 'System::Windows...' by
                // earlier dots, is a namespace.
                if (TextHelper.StartsWithOrdinal(qualifier, "System") && (qualifier == "System" || TextHelper.StartsWithOrdinal(qualifier, "System::Windows")))
                {
                    line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    continue;
                }

                // A dot after a using alias is kept as written.
                if (UsingSection.Contains(qualifier))
                    continue;

                // The text after the dot must be a plain identifier; otherwise the dot stays.
                var member = IdentifierHelper.IdentifierAt(line, dotIndex + 1);
                if (member.Length == 0 || !IdentifierHelper.IsIdentifier(member))
                    continue;

                bool ambiguous;
                bool inherited;

                // Java enums: values, valueOf, enum constants and static methods declared on the
                // enum (found unambiguously and not inherited) use '::', and all other members
                // keep '.'. The enum case never reaches the checks below.
                if (SourceLanguage.IsJava && SymbolTable.Current.IsEnum(qualifier))
                {
                    if (member == "values" || member == "valueOf")
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    else if (SymbolTable.Current.IsEnumConstant(qualifier + "." + member))
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    else
                    {
                        var memberExpression = ExpressionHelper.ExpressionAfter(line, dotIndex, OperatorPrecedence.None);
                        if (memberExpression.Length > 0)
                        {
                            var enumMethod = SymbolTable.Current.FindMethod(memberExpression, true, out ambiguous, out inherited);
                            if (enumMethod != null && !ambiguous && !inherited && enumMethod.Declaration.IsStatic)
                                line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                        }
                    }

                    continue;
                }

                var memberName = IdentifierHelper.IdentifierAt(member, 0);
                var isIndexed = false;
                var isCall = false;
                string target;

                // A qualifier ending in ']' is an element access. The target is the indexed
                // expression without its brackets.
                if (qualifier.EndsWith(']'))
                {
                    var openBracket = BracketHelper.OpeningSquareBracketsIndex(qualifier, qualifier.Length - 1);
                    target = qualifier.Substring(0, openBracket).TrimEnd();
                    isIndexed = true;
                }
                else if (qualifier.EndsWith(')'))
                {
                    // A qualifier ending in ')' is a call unless the whole qualifier starts with
                    // '(', which makes it a parenthesized expression.
                    if (!qualifier.StartsWith('('))
                        isCall = true;

                    target = qualifier;
                }
                else
                {
                    target = qualifier;

                    // The name outerInstance is always reached through '->'.
                    if (qualifier == "outerInstance")
                    {
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                        continue;
                    }

                    // Static classes, known type names, Convert and primitive type names mean
                    // static access.
                    var isStaticAccess = false;
                    if (FrameworkTypes.IsStaticClass(qualifier))
                        isStaticAccess = true;
                    else if (SymbolTable.Current.IsTypeName(qualifier))
                        isStaticAccess = true;
                    else if (target == "Convert" || target == "System::Convert")
                        isStaticAccess = true;
                    else if (TypeLookup.GetPrimitiveType(qualifier) != PrimitiveType.None)
                        isStaticAccess = true;

                    // A variable that shares its name with a type, such as a field named Color of
                    // type Color, is treated as an instance, so its dot is not made static.
                    if (isStaticAccess && !SymbolTable.Current.IsVariable(qualifier))
                    {
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                        continue;
                    }
                }

                IdentifierHelper.LastIdentifier(target, -1);

                // The defaults assume a pointer; they change only when a field or method is found
                // below.
                var isPointer = true;
                var isStatic = false;
                var typeName = "";
                var isArray = false;
                var memberType = "";
                var found = false;

                // The field is looked up as 'qualifier.member' and used only when the match is
                // unambiguous and not inherited.
                var field = SymbolTable.Current.FindField(qualifier + "." + memberName, out ambiguous, out inherited);
                if (field != null && !ambiguous && !inherited)
                {
                    isStatic = field.IsStatic || field.IsConstant;
                    isPointer = field.Type.IsPointer;
                    typeName = field.Type.TypeName;
                    isArray = field.Type.ArrayRank.Length > 0;
                    found = true;
                    memberType = field.TypeName;
                }
                else
                {
                    // When '(' follows the member, the lookup includes the argument list, so
                    // 'obj.Add(1, 2)' is looked up as 'obj.Add(1, 2)' and overloads can be told
                    // apart.
                    var signature = "";
                    var afterMember = dotIndex + member.Length + 1;
                    if (afterMember < line.Length && StringHelper.NextNonSpaceChar(line, afterMember) == '(')
                    {
                        var openParen = line.IndexOf('(', afterMember);
                        var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                        if (closeParen > -1)
                            signature = member + line.Substring(openParen, 1 + closeParen - openParen);
                    }

                    if (signature.Length == 0)
                        signature = member;

                    // Same rule as for fields: an ambiguous or inherited method match is not used.
                    var method = SymbolTable.Current.FindMethod(qualifier + "." + signature, true, out ambiguous, out inherited);
                    if (method != null && !ambiguous && !inherited)
                    {
                        isStatic = method.Declaration.IsStatic;
                        if (method.ReturnType != null)
                        {
                            isPointer = method.ReturnType.IsPointer;
                            typeName = method.ReturnType.TypeName;
                        }

                        found = true;
                        memberType = method.TypeName;
                    }
                }

                // A found static member gets '::'. A found instance member gets '->' unless
                // memberType, the TypeName of the field or method found, is a value type, in which
                // case the dot stays.
                if (found)
                {
                    if (isStatic)
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    else if (!ValueTypes.IsValueType(memberType))
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                }
                else if (!TextHelper.StartsWithOrdinal(qualifier, "(std::string") && !TextHelper.StartsWithOrdinal(qualifier, "(std::wstring"))
                {
                    // Not found in the symbol table. Qualifiers starting with a cast to
                    // std::string or std::wstring skip this whole block and keep their dot. An
                    // element of something ending in '->Items' is taken as a pointer.
                    if (qualifier.EndsWith(']'))
                    {
                        var openBracket = BracketHelper.OpeningBracketIndex(qualifier, qualifier.Length - 1);
                        if (openBracket > -1 && TextHelper.EndsWithOrdinal(qualifier.Substring(0, openBracket).TrimEnd(), "->Items"))
                        {
                            line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                            continue;
                        }
                    }

                    // Otherwise the qualifier's type is inferred. A pointer means an array part or
                    // a type that is not a value type, and a value type keeps its dot.
                    TypeLookup.TryGetExpressionType(qualifier, out typeName, out _, out var arrayPart, false, false);

                    if (typeName.Length > 0)
                    {
                        isPointer = arrayPart.Length > 0 || !ValueTypes.IsValueType(typeName);

                        if (isArray && member == "Length")
                            line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                        else if (isPointer)
                            line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                    }
                    else if (!isCall && !isIndexed && FrameworkTypes.IsStaticClass(qualifier + "." + memberName))
                        line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                    else if (!line.Contains("::const_iterator") || memberName != "begin" && memberName != "end")
                    {
                        // Final fallbacks, in order: assigning to the member ('obj.x = ...') gives
                        // '->'; a C# call on GetType() gives '->'; a listed framework name gives
                        // '->', except C# ToString. Otherwise, unless the member is C# HasValue or
                        // GetValueOrDefault, a plain qualifier with no '->' outside brackets and
                        // no ')' before the dot gets '::', as for a namespace or type.
                        if (IsAssignmentTarget(line, dotIndex, memberName))
                            line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                        else if (SourceLanguage.IsCSharp && isCall && StringHelper.EndsWithAt(qualifier, qualifier.Length - 1, "GetType()", false, true))
                            line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                        else if (IsFrameworkMethod(memberName))
                        {
                            if (!SourceLanguage.IsCSharp || memberName != "ToString")
                                line = TextHelper.ReplaceCharAt(line, dotIndex, "->");
                        }
                        else if (!SourceLanguage.IsCSharp || memberName != "HasValue" && memberName != "GetValueOrDefault")
                        {
                            // Indexed and call qualifiers never reach '::' here, since their
                            // result is a value, not a type name.
                            if (!isIndexed && !isCall && !ContainsArrowOutsideBrackets(qualifier) && line[dotIndex - 1] != ')')
                                line = TextHelper.ReplaceCharAt(line, dotIndex, "::");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks at '-&gt;' occurrences from the end and returns true at the first that is outside
        /// round and square brackets. Example: 'a-&gt;b' is true, and 'f(a-&gt;b)' is false.
        /// </summary>
        private static bool ContainsArrowOutsideBrackets(string text)
        {
            var index = text.Length;
            while ((index = StringHelper.LastIndexOfCode(text, "->", index - 1, true)) > -1)
            {
                if (!BracketHelper.IsInsideBrackets(text, index, BracketType.Round) && !BracketHelper.IsInsideBrackets(text, index, BracketType.Square))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when the first non-space character after the dot and member name is '='. Example:
        /// in 'p.x = 5;' that character after 'x' is '=', so the result is true. Lines too short to
        /// hold anything after the member return false.
        /// </summary>
        private static bool IsAssignmentTarget(string line, int dotIndex, string memberName)
        {
            if (dotIndex + 1 >= line.Length)
                return false;

            if (dotIndex + memberName.Length + 1 >= line.Length)
                return false;

            return StringHelper.NextNonSpaceChar(line, dotIndex + memberName.Length + 1) == '=';
        }

        public static void BuildInitializerList(ref string line, List<string> lines, int bodyStart, int bodyEnd, out string initializerList)
        {
            initializerList = "";

            // With the option off, initializerList stays "" and no line is touched.
            if (Options.CPlusOptions.InitializerListMode == InitializerListOption.None)
                return;

            IReadOnlyList<string> fieldNames;
            if (Options.CPlusOptions.InitializerListMode == InitializerListOption.AllInstanceFields)
                fieldNames = SymbolTable.Current.InstanceFieldNames;
            else
                fieldNames = SymbolTable.Current.InitializedFieldNames;

            foreach (var fieldName in fieldNames)
            {
                // Fields come from the symbol table: all instance fields or only those with
                // initializers, depending on the option.
                if (!ExpressionHelper.FindLineStartingWith(lines, fieldName + " = ", bodyStart, bodyEnd - bodyStart, false, true, out var assignmentIndex) &&
                    !ExpressionHelper.FindLineStartingWith(lines, "this." + fieldName + " = ", bodyStart, bodyEnd - bodyStart, false, true, out assignmentIndex))
                    continue;

                // Depth 1 means the assignment runs every time the constructor does, which is what
                // an initializer list entry does too.
                if (BlockHelper.NestingDepth(lines, bodyStart, assignmentIndex) != 1)
                    continue;

                if (initializerList.Length > 0)
                    initializerList = initializerList + ", ";

                var assignment = lines[assignmentIndex].Trim();
                CommentHelper.SplitOffComment(ref assignment, out var comment);

                var equalsIndex = assignment.IndexOf('=');
                // An assignment of nullptr becomes 'name(nullptr)' for pointer and array fields.
                // For other fields it becomes a default-constructed value, 'name(Type<Args>())',
                // since nullptr cannot initialize a value. An unknown field gets nullptr.
                if (assignment.Substring(equalsIndex + 1).TrimStart().TrimEnd(';', ' ') == "nullptr")
                {
                    string initializer;
                    var field = SymbolTable.Current.FindField(fieldName);
                    if (field != null)
                    {
                        if (field.Type.IsPointer || field.Type.ArrayRank.Length > 0)
                            initializer = fieldName + "(nullptr)";
                        else
                            initializer = fieldName + "(" + field.Type.TypeName + field.Type.GenericArguments + "())";
                    }
                    else
                        initializer = fieldName + "(nullptr)";

                    initializerList = initializerList + initializer;
                }
                else
                {
                    // Other assignments are converted as a statement first, so the value is
                    // already C++. The text after its first '=', with the ';' removed, becomes the
                    // initializer.
                    var converted = StatementConverter.Convert(assignment, false, null, false);
                    equalsIndex = converted.IndexOf('=');
                    var value = converted.Substring(equalsIndex + 1).TrimStart().TrimEnd(';', ' ');
                    initializerList = initializerList + fieldName + "(" + value + ")";
                }

                // The assignment's trailing comment moves inside the list as a block comment,
                // because a line comment would swallow the rest of the list.
                if (comment.Length > 0)
                    initializerList = initializerList + "/* " + comment.Trim() + " */";

                lines[assignmentIndex] = "ignore";
            }
        }

        /// <summary>
        /// Gives the C++ type of a 'new' expression's type text. With an array part the result is
        /// an array&lt;&gt; type plus '*'. A generic type in std:: is returned without '*', since
        /// std containers are values, and other generic types get '*'. Non-generic types get their
        /// PointerSuffix. Example: a class Foo that maps to itself gives 'Foo*', and 'Foo[]' gives
        /// 'array&lt;Foo*&gt;*'.
        /// </summary>
        public static string ConvertNewTypeName(string typeExpression)
        {
            typeExpression = typeExpression.Trim();
            ExpressionHelper.SplitTypeName(typeExpression, out var typeName, out var genericPart, out var arrayPart);

            string convertedGenerics;
            bool isGeneric;
            if (genericPart.Length > 0)
            {
                isGeneric = true;
                // The arguments of array, dynamic_cast and static_cast are already C++ and are
                // kept as written.
                if (typeName != "array" && typeName != "dynamic_cast" && typeName != "static_cast")
                    convertedGenerics = GenericsHelper.ConvertGenericArguments(genericPart);
                else
                    convertedGenerics = genericPart;
            }
            else
            {
                isGeneric = false;
                convertedGenerics = "";
            }

            // A '*' on the input is removed so the pointer is decided below and not taken from the
            // input.
            if (typeName.EndsWith('*'))
                typeName = typeName.TrimEnd('*', ' ');

            var mappedType = ValueTypes.MapTypeName(typeName);

            if (arrayPart.Length > 0)
            {
                var pointer = PointerSuffix(mappedType, false);
                return ArrayTypeName(mappedType, arrayPart, convertedGenerics, pointer) + "*";
            }

            // A mapped name that already ends in '*' is used as is.
            if (mappedType.EndsWith('*'))
                return mappedType.Replace(".", "::");

            if (isGeneric)
            {
                if (TextHelper.StartsWithOrdinal(mappedType, "std::"))
                    return mappedType.Replace(".", "::") + convertedGenerics;

                return mappedType.Replace(".", "::") + convertedGenerics + "*";
            }

            return mappedType.Replace(".", "::") + PointerSuffix(mappedType, false);
        }

        /// <summary>
        /// For std containers and other std:: generics that are not arrays, reports whether the
        /// declaration copies a same-type variable. With an initializer, it must be a plain
        /// identifier whose inferred type equals typeName and is not an array. Example:
        /// 'std::vector&lt;int&gt; b;' followed by 'b = a;', where a is such a vector, gives
        /// newInitializer 'a', and the assignment line becomes 'ignore'.
        /// </summary>
        public static bool IsCopyInitialization(string variableName, string typeName, string genericArguments, string arrayPart, string initializer, out string newInitializer, List<string> lines, int lineIndex)
        {
            newInitializer = "";

            if (arrayPart.Length > 0)
                return false;

            // Only std types qualify; any other declaration returns false with newInitializer "".
            if (TypeCategories.IsStdContainer(typeName + genericArguments) || genericArguments.Length > 0 && TextHelper.StartsWithOrdinal(typeName, "std::"))
            {
                if (initializer.Length > 0)
                {
                    if (IdentifierHelper.IsIdentifier(initializer) && TypeLookup.TryGetExpressionType(initializer, out var initializerType, out _, out var initializerArray, true, false))
                        return initializerArray.Length == 0 && initializerType == typeName;
                }
                else if (lines != null && lineIndex < lines.Count - 1)
                {
                    // Without an initializer, only the next code line is checked, and it must
                    // start with exactly 'name = '.
                    var nextIndex = ExpressionHelper.NextCodeLineIndex(lines, lineIndex + 1, true);
                    if (nextIndex > -1)
                    {
                        var nextLine = lines[nextIndex].Trim();
                        if (TextHelper.StartsWithOrdinal(nextLine, variableName + " = "))
                        {
                            var equalsIndex = nextLine.IndexOf('=');
                            var value = nextLine.Substring(equalsIndex + 1).TrimStart().TrimEnd(';', ' ');

                            if (IdentifierHelper.IsIdentifier(value) && TypeLookup.TryGetExpressionType(value, out var valueType, out _, out var valueArray, true, false) &&
                                valueArray.Length == 0 && valueType == typeName)
                            {
                                newInitializer = value;
                                // Setting the line to 'ignore' folds the assignment into the
                                // declaration, so it is not emitted twice.
                                lines[nextIndex] = "ignore";
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// When notes are on and the class has a generated destructor, a line calling 'base.close('
        /// is commented out and a note is added. Returns whether this happened.
        /// </summary>
        public static bool CommentOutBaseClose(ref string line)
        {
            if (Options.Notes.Enabled && DestructorGenerated && StringHelper.IndexOfCode(line, "base.close(", 0, true) > -1)
            {
                ConversionNotes.Add(NoteKind.NoCallToBaseClassDestructor);
                line = CommentHelper.CommentOut(line);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves a C# or Java access modifier off a member line and into a C++ label. When a label
        /// is due, the first 'access ' word is removed from the line. Example: 'public int x;'
        /// after a private label writes 'public:' and leaves 'int x;'.
        /// </summary>
        public static void ProcessAccessModifier(ref string line, bool inInterface, bool inNestedInterface, bool suppressLabel, bool doubleIndent, bool forceLabel, StringBuilder output, ref string currentAccess)
        {
            var access = GetAccessModifier(line);
            if (access.Length == 0)
                return;

            // At the top level, interface members are not handled, and at level 1 members of a
            // nested interface are not; those lines return with the modifier still in place.
            bool handle;
            if (ConversionState.Current.DeclarationLevel == 0)
                handle = !inInterface;
            else if (ConversionState.Current.DeclarationLevel == 1)
                handle = !inNestedInterface;
            else
                handle = true;

            if (!handle)
                return;

            if (!suppressLabel)
            {
                // Inside an interface a label is written every time and currentAccess is reset to
                // "", so the next member writes its label again. Elsewhere a label is written only
                // when the access differs from currentAccess, which is then updated.
                if ((inInterface || access != currentAccess) | doubleIndent | forceLabel)
                {
                    bool writeLabel;
                    if (inInterface)
                    {
                        writeLabel = true;
                        currentAccess = "";
                    }
                    else
                    {
                        writeLabel = access != currentAccess;
                        currentAccess = access;
                    }

                    if (writeLabel)
                    {
                        var indentation = StringHelper.LeadingWhitespace(line);
                        // One indent unit of the line's own indentation: a tab, or TabSize spaces.
                        var unitLength = indentation.StartsWith('\t') ? 1 : Options.ConverterOptions.TabSize;

                        // Example with four-space units: 12 spaces of indentation leave 4 with
                        // doubleIndent, and 6 spaces lose one unit and leave 2. The label sits one
                        // or two units further out than the member line.
                        if (doubleIndent)
                        {
                            if (indentation.Length >= unitLength * 2)
                                indentation = indentation.Substring(unitLength * 2);
                            else if (indentation.Length >= unitLength)
                                indentation = indentation.Substring(unitLength);
                        }
                        else if (indentation.Length >= unitLength)
                            indentation = indentation.Substring(unitLength);

                        output.Append("\r\n" + indentation + access + ":");
                    }
                }
            }

            // Reached even when suppressLabel is set. Only the first occurrence and its trailing
            // space are removed.
            line = StringHelper.ReplaceFirst(line, access + " ", "", false, true);
        }

        /// <summary>
        /// Replaces the line's original indentation with the one for the current nesting level. A
        /// line that does not start with that indentation keeps its own leading text and still gets
        /// the new indent in front. Empty original indentation leaves the line unchanged, and level
        /// 0 just removes the old indentation.
        /// </summary>
        public static void Reindent(ref string line, string originalIndentation)
        {
            if (originalIndentation.Length > 0)
            {
                if (TextHelper.StartsWithOrdinal(line, originalIndentation))
                    line = line.Substring(originalIndentation.Length);

                if (ConversionState.Current.IndentLevel > 0)
                    line = StringHelper.IndentOf(ConversionState.Current.IndentLevel) + line;
            }
        }

        /// <summary>
        /// Names of non-static fields that have an initializer, in declaration order. The result is
        /// an empty list, not null, when the current class is unknown, unlike GetFieldDeletions.
        /// </summary>
        public static IReadOnlyList<string> GetInitializedInstanceFields(IReadOnlyDictionary<string, List<FieldSymbol>> fieldsByClass)
        {
            var names = new List<string>();
            if (fieldsByClass.Count > 0)
            {
                var className = ConversionState.Current.CurrentClassFullName;
                if (fieldsByClass.ContainsKey(className))
                {
                    var fields = fieldsByClass[className];
                    for (var i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].IsStatic && fields[i].HasInitializer)
                            names.Add(fields[i].Name);
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// All non-static field names of the current class, in declaration order. The result is
        /// empty, not null, when there are none.
        /// </summary>
        public static IReadOnlyList<string> GetInstanceFields(IReadOnlyDictionary<string, List<FieldSymbol>> fieldsByClass)
        {
            var names = new List<string>();
            if (fieldsByClass.Count > 0)
            {
                var className = ConversionState.Current.CurrentClassFullName;
                if (fieldsByClass.ContainsKey(className))
                {
                    var fields = fieldsByClass[className];
                    for (var i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].IsStatic)
                            names.Add(fields[i].Name);
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Wraps 'new T(...)' in parentheses when a '.' follows the argument list, so the member
        /// access applies to the created object: 'new Foo().Run()' becomes '(new Foo()).Run()'.
        /// Generic types work as well, as in 'new List&lt;int&gt;().Add(1)'. A construct that
        /// reaches the line's end or an unmatched bracket ends the method.
        /// </summary>
        public static void ParenthesizeNewExpressions(ref string line)
        {
            var newIndex = -1;
            while ((newIndex = StringHelper.IndexOfWord(line, "new", newIndex + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var afterNew = newIndex + "new".Length;
                if (afterNew == line.Length)
                    return;

                var typeName = IdentifierHelper.QualifiedIdentifierAt(line, afterNew);
                if (typeName.Length == 0)
                    continue;

                var afterType = TextHelper.IndexOfOrdinal(line, typeName, afterNew) + typeName.Length;
                if (afterType == line.Length)
                    return;

                var openParen = -1;
                // With type arguments, the '(' is looked for after the matching '>'. Without a '('
                // after the type, such as an array creation, nothing changes.
                if (StringHelper.NextNonSpaceChar(line, afterType) == '<')
                {
                    var openAngle = line.IndexOf('<', afterType);
                    var closeAngle = BracketHelper.ClosingAngleIndex(line, openAngle);
                    if (closeAngle == -1 || closeAngle == line.Length - 1)
                        return;

                    if (StringHelper.NextNonSpaceChar(line, closeAngle + 1) == '(')
                        openParen = line.IndexOf('(', closeAngle + 1);
                }
                else if (StringHelper.NextNonSpaceChar(line, afterType) == '(')
                    openParen = line.IndexOf('(', afterType);

                if (openParen > -1)
                {
                    var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                    if (closeParen == -1 || closeParen == line.Length - 1)
                        return;

                    // The ')' is inserted first because inserting the '(' first would shift
                    // closeParen.
                    if (line[closeParen + 1] == '.')
                    {
                        line = line.Insert(closeParen + 1, ")");
                        line = line.Insert(newIndex, "(");
                        // newIndex moves past the inserted '(' so the same 'new' is not found
                        // again.
                        newIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Decides const and pass-by-reference for a parameter. forceConstReference settles both at
        /// once. const is considered only for parameters the method does not modify, and comes from
        /// the type's own classification, then strings or structs under their const-reference
        /// options, then std generics when constForStdTypes is set.
        /// </summary>
        public static void GetParameterQualifiers(string type, bool isString, bool isStdGeneric, bool unused, bool isModified, bool constForStdTypes, bool forceConstReference, out bool isConst, out bool passByReference)
        {
            if (forceConstReference)
            {
                isConst = true;
                passByReference = true;
                return;
            }

            isConst = false;

            // constCandidate and referenceCandidate come from the type's classification, and the
            // options below add more cases.
            TypeCategories.Classify(type, out var constCandidate, out var referenceCandidate);
            var isStruct = TypeLookup.IsStructType(type);

            if (!isModified)
            {
                if (constCandidate)
                    isConst = true;
                else if (isString && Options.CPlusOptions.PassStringsByConstReference)
                    isConst = true;
                else if (isStruct && Options.CPlusOptions.PassValueTypesByConstReference)
                    isConst = true;
                else if (isStdGeneric & constForStdTypes)
                    isConst = true;
            }

            // '|' and '&' evaluate both sides, but the operands are plain variables, so the result
            // is the same as with '||' and '&&'. References follow the classification or std
            // generics, then the same string and struct options.
            if (referenceCandidate | isStdGeneric)
                passByReference = true;
            else if (isString && Options.CPlusOptions.PassStringsByConstReference)
                passByReference = true;
            else
                passByReference = isStruct && Options.CPlusOptions.PassValueTypesByConstReference;
        }

        /// <summary>
        /// ConvertArrayTypes recognizes this text followed by '::' in front of a declared name.
        /// </summary>
        public static string MissingClassDefinition
        {
            get { return "<missing_class_definition>"; }
        }

        /// <summary>
        /// The marker travels inside modifiers until MoveInnerClassExtendingOuter sees it.
        /// </summary>
        public static void MarkInnerClassExtendingOuter(ref string modifiers)
        {
            modifiers = modifiers + InnerClassExtendingOuterMarker;
        }

        /// <summary>
        /// Moves a nested class that derives from its enclosing class out of it, since C++ cannot
        /// derive from an incomplete type. The current line becomes a forward declaration, and the
        /// extracted class lines are appended to the end of the list, one unit further out, with
        /// the header written as 'class Base::Name'. Without a ':' on the line, only the marker is
        /// removed.
        /// </summary>
        public static void MoveInnerClassExtendingOuter(ref string line, List<string> lines, int lineIndex, ref string modifiers)
        {
            if (modifiers.Length > 0 && TextHelper.IndexOfOrdinal(modifiers, InnerClassExtendingOuterMarker) > -1)
            {
                modifiers = modifiers.Replace(InnerClassExtendingOuterMarker, "");

                // The first ':' separates the name from the base list, and everything after it is
                // taken as the base class text.
                var colonIndex = line.IndexOf(':');
                if (colonIndex > -1)
                {
                    var baseClass = line.Substring(colonIndex + 1).TrimStart();
                    var declaration = line.Substring(0, colonIndex).TrimEnd();

                    // A trailing final is dropped, because a forward declaration cannot carry it.
                    if (TextHelper.EndsWithOrdinal(declaration, " final"))
                        declaration = declaration.Substring(0, declaration.Length - (1 + "final".Length));

                    declaration += ";";

                    var classLines = new List<string>();
                    // ExtractClass moves the class's lines into classLines and changes line; line
                    // is then overwritten with the declaration.
                    BlockExtractor.ExtractClass(ref line, lines, lineIndex, classLines);
                    line = declaration;

                    var header = classLines[0];
                    // Qualifying the header with the base name defines the class as a member of
                    // that type outside its body.
                    header = StringHelper.ReplaceWord(header, "class ", "class " + baseClass + "::", false, true);
                    classLines[0] = header;

                    for (var i = 0; i < classLines.Count; i++)
                    {
                        var classLine = classLines[i];
                        // One indent unit less, since the lines no longer sit inside the enclosing
                        // class.
                        classLine = StringHelper.Outdent(classLine, Formatting.IndentUnit.Length);
                        lines.Add(classLine);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites a 'new' of a multi-dimensional array for vector output. Sizes ending in '[0]'
        /// become nested empty vectors. Otherwise each bracket's size is collected and the creation
        /// becomes a call to the rectangular-vector helper, which is registered so it is emitted,
        /// and a note is added. Example: sizes 3 and 4 give a call ending in '(3, 4)'.
        /// </summary>
        public static void ConvertRectangularArrayCreation(ref string line, int newIndex, string brackets, int bracketStart, int bracketEnd, string elementType, string genericArguments)
        {
            // Example: rank 2 ending in '[0]' gives 'std::vector<std::vector<T>>(0)'.
            if (TextHelper.EndsWithOrdinal(brackets, "[0]"))
            {
                var rank = BracketHelper.BracketGroupCount(brackets, BracketType.Square);
                line = TextHelper.ReplaceAt(line, newIndex, 1 + bracketEnd - newIndex, StringHelper.Repeat(rank, "std::vector<") + elementType + genericArguments + StringHelper.Repeat(rank, ">") + "(0)");
                return;
            }

            var openBracket = BracketHelper.OpeningBracketIndex(line, bracketEnd);
            var contents = BracketHelper.BracketContents(line, openBracket, bracketEnd);

            // Nothing changes when the line's last bracket pair holds no size (nothing but commas),
            // or when a brace initializer follows.
            if (contents.Length == 0 || StringHelper.ConsistsOf(contents, ","))
                return;

            // Nothing changes when the last bracket pair holds no size, or when a brace
            // initializer follows, since the initializer supplies the contents.
            if (bracketEnd + 1 != line.Length && StringHelper.NextNonSpaceChar(line, bracketEnd + 1) == '{')
                return;

            var hasZeroDimension = false;
            var dimensions = new List<string>();
            var bracketIndex = brackets.IndexOf('[');

            while (bracketIndex > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var closeBracket = BracketHelper.ClosingBracketIndex(brackets, bracketIndex);
                if (closeBracket > -1)
                {
                    var dimension = BracketHelper.BracketContents(brackets, bracketIndex);
                    if (dimension == "0")
                    {
                        hasZeroDimension = true;
                        break;
                    }

                    // A Java dimension left empty, as in 'new int[3][]', is passed as -1.
                    if (SourceLanguage.IsJava && dimension.Length == 0)
                        dimension = "-1";

                    dimensions.Add(dimension);

                    if (closeBracket == brackets.Length - 1)
                        bracketIndex = -1;
                    else
                        bracketIndex = brackets.IndexOf('[', closeBracket);
                }
                else
                    bracketIndex = -1;
            }

            if (!hasZeroDimension)
            {
                // A '0' in any earlier dimension leaves the line untouched.
                var call = RectangularVectors.ClassName + "::" + RectangularVectors.MethodName(elementType) + genericArguments + "(";
                for (var i = 1; i <= dimensions.Count; i++)
                {
                    if (i > 1)
                        call += ", ";

                    call += dimensions[i - 1];
                }

                call += ")";

                line = TextHelper.ReplaceAt(line, newIndex, 1 + bracketEnd - newIndex, call);
                // Registering records the element type and the dimensions used, so the helper
                // exists for this call.
                RectangularVectors.Register(elementType, genericArguments, dimensions);
                ConversionNotes.Add(NoteKind.RectangularVectorInitialization);
            }
        }

        /// <summary>
        /// Turns a jagged array creation into raw-pointer form by inserting stars before the
        /// brackets. Rank is the number of bracket groups. There is one star per level plus one per
        /// comma, less one for value-type elements, which the last level stores directly. Example:
        /// 'new int[3][]' has rank 2 and one star: trailing '[]' is dropped and '*' inserted,
        /// giving 'new int*[3]'.
        /// </summary>
        public static void ConvertJaggedArrayCreation(ref string line, int newIndex, string brackets, int bracketStart, int bracketEnd, string elementType, string genericArguments)
        {
            // Generic element types never count as value elements.
            var isValueElement = genericArguments.Length == 0 && ValueTypes.IsValueType(elementType);
            var rank = 1 + StringHelper.SubstringCount(brackets, "][");

            int pointerCount;
            if (isValueElement)
                pointerCount = rank - 1 + StringHelper.CharCount(brackets, ',');
            else
                pointerCount = rank + StringHelper.CharCount(brackets, ',');

            // A one-level array of a value type, such as 'new int[5]', is already valid C++.
            if (rank == 1 & isValueElement)
                return;

            if (rank > 1)
            {
                var trimmed = RemoveTrailingEmptyRanks(brackets);
                if (trimmed != brackets)
                {
                    // When only '[]' is left before a brace initializer, the initializer's element
                    // count fills it in: '{a, b}' gives '[2]'.
                    if (trimmed == "[]" && bracketEnd + 1 < line.Length && StringHelper.NextNonSpaceChar(line, bracketEnd + 1) == '{')
                    {
                        var braceIndex = line.IndexOf('{', bracketEnd + 1);
                        trimmed = InitializerRank(line, braceIndex);
                    }

                    line = TextHelper.ReplaceAt(line, bracketStart, brackets.Length, trimmed);
                }
            }

            // The stars go at bracketStart, after the element type and before the sizes.
            line = line.Insert(bracketStart, StringHelper.Repeat(pointerCount, "*"));
        }

        /// <summary>
        /// '[2][][]' gives '[2]'. A lone '[]' is kept because it does not end with '][]'.
        /// </summary>
        private static string RemoveTrailingEmptyRanks(string brackets)
        {
            while (TextHelper.EndsWithOrdinal(brackets, "][]"))
                brackets = brackets.Substring(0, brackets.Length - "[]".Length);

            return brackets;
        }

        /// <summary>
        /// Integral types, bool, wchar_t and simple structs count; any other type returns false.
        /// </summary>
        public static bool IsPassByValueType(string type)
        {
            if (TypeLookup.IsIntegralType(type))
                return true;
            if (type == "bool" || type == "wchar_t")
                return true;
            if (TypeCategories.IsSimpleStruct(type))
                return true;

            return false;
        }

        /// <summary>
        /// Replaces a constructor call from index to argumentsEnd with '&amp;temp' and declares
        /// 'Type&lt;Args&gt; temp(args);' before it, since C++ cannot take the address of a
        /// temporary. Nothing is done with smart pointers on or when the argument bounds are
        /// missing.
        /// </summary>
        public static void ExtractTemporaryForAddressOf(ref string line, ref int index, string typeName, string genericArguments, int argumentsStart, int argumentsEnd)
        {
            if (Options.CPlusOptions.UseSmartPointers)
                return;

            if (argumentsStart == -1 || argumentsEnd == -1)
                return;

            // The type is registered so its header gets included.
            RequiredIncludes.AddType(typeName, TypeNames.Normalize(genericArguments));

            var tempName = Formatting.TempVariable;
            var arguments = line.Substring(argumentsStart, 1 + argumentsEnd - argumentsStart);
            var declaration = StringHelper.LeadingWhitespace(line) + typeName.Replace(".", "::") + genericArguments + " " + tempName + arguments + ";\r\n";

            // The replacement happens before the declaration is inserted, while index still refers
            // to the original text.
            line = TextHelper.ReplaceAt(line, index, 1 + argumentsEnd - index, "&" + tempName);

            // When the line already contains a CRLF before index, the declaration goes after that
            // break, so it sits just before the statement that uses it; otherwise it goes at the
            // start.
            var lineBreak = StringHelper.IndexOfCode(line, "\r\n", 0, true);
            if (lineBreak > -1 && index > lineBreak)
                line = line.Substring(0, lineBreak) + "\r\n" + declaration + line.Substring(lineBreak + "\r\n".Length);
            else
                line = declaration + line;

            // index is shifted by the declaration's length, so it still points at '&temp'.
            index = index + declaration.Length;
        }

        /// <summary>
        /// Default-value text for a primitive type: '0' for integral types, an empty string
        /// literal, '0.0D' or '0.0F', false, a null character for char, and nullptr or std::any()
        /// for object depending on the option. Only for C#, decimal, date and pointer-sized
        /// integers have their own values. Everything else gives nullptr.
        /// </summary>
        public static string GetDefaultValue(PrimitiveType type)
        {
            if (TypeLookup.IsIntegralType(type))
                return "0";

            switch (type)
            {
                case PrimitiveType.String:
                    return "\"\"";
                case PrimitiveType.Double:
                    return "0.0D";
                case PrimitiveType.Float:
                    return "0.0F";
                case PrimitiveType.Boolean:
                    return "false";
                case PrimitiveType.Object:
                    if (Options.CPlusOptions.UseStdAny)
                        return "std::any()";
                    return "nullptr";
                case PrimitiveType.Char:
                    return "'\\0'";
                default:
                    if (SourceLanguage.IsCSharp)
                    {
                        switch (type)
                        {
                            case PrimitiveType.Decimal:
                                return "0";
                            case PrimitiveType.Date:
                                return "DateTime::MinValue";
                            case PrimitiveType.IntPtr:
                                return "System::IntPtr::Zero";
                            case PrimitiveType.UIntPtr:
                                return "System::UIntPtr::Zero";
                        }
                    }

                    return "nullptr";
            }
        }

        /// <summary>
        /// Primitive types come first unless skipPrimitiveCheck is set, so callers that already
        /// tried them avoid a second lookup.
        /// </summary>
        public static string GetDefaultValue(string typeName, string genericArguments, bool skipPrimitiveCheck)
        {
            if (!skipPrimitiveCheck)
            {
                var primitive = TypeLookup.GetPrimitiveType(typeName);
                if (primitive != PrimitiveType.None)
                    return GetDefaultValue(primitive);
            }

            if (TextHelper.StartsWithOrdinal(typeName, "std::"))
            {
                // std::optional gets std::nullopt. Other std types get a value-initialized object,
                // such as 'std::vector<int>()'.
                if (typeName == "std::optional")
                    return "std::nullopt";

                return typeName.Replace(".", "::") + genericArguments.Replace(".", "::") + "()";
            }

            // Enums get 0 cast to the enum, user value types a default construction, and all other
            // types nullptr.
            if (SymbolTable.Current.IsEnum(typeName))
                return "static_cast<" + typeName + ">(0)";

            if (ConversionState.Current.IsUserValueType(typeName))
                return typeName + "()";

            return "nullptr";
        }

        /// <summary>
        /// Rewrites an array declaration's parts into std::vector. The element becomes the
        /// innermost of rank nested vectors and keeps its pointer suffix. Example: C# 'Foo[,]' for
        /// a class Foo gives elementType 'std::vector', genericArguments
        /// '&lt;std::vector&lt;Foo*&gt;&gt;' and brackets "".
        /// </summary>
        public static void ConvertArrayToVector(ref string brackets, ref string elementType, ref string genericArguments)
        {
            int rank;
            // Java ranks are bracket counts; C# adds commas, because '[,]' is one group of rank 2.
            if (SourceLanguage.IsJava)
                rank = StringHelper.CharCount(brackets, '[');
            else
                rank = StringHelper.CharCount(brackets, '[') + StringHelper.CharCount(brackets, ',');

            var pointer = PointerSuffix(elementType, false);
            if (rank == 1)
                genericArguments = "<" + elementType + genericArguments + pointer + ">";
            else
                genericArguments = "<" + StringHelper.Repeat(rank - 1, "std::vector<") + elementType + genericArguments + pointer + StringHelper.Repeat(rank - 1, ">") + ">";

            elementType = "std::vector";
            brackets = "";
        }

        /// <summary>
        /// Same as the overload above, and also rewrites the source-language spelling: nested
        /// ArrayList for Java or List for C#. The pointer suffix is not added to
        /// originalGenericArguments.
        /// </summary>
        public static void ConvertArrayToVector(ref string brackets, ref string elementType, ref string originalType, ref string genericArguments, ref string originalGenericArguments)
        {
            int rank;
            if (SourceLanguage.IsJava)
                rank = StringHelper.CharCount(brackets, '[');
            else
                rank = StringHelper.CharCount(brackets, '[') + StringHelper.CharCount(brackets, ',');

            var pointer = PointerSuffix(elementType, false);
            if (rank == 1)
            {
                genericArguments = "<" + elementType + genericArguments + pointer + ">";
                originalGenericArguments = "<" + originalType + originalGenericArguments + ">";
            }
            else
            {
                genericArguments = "<" + StringHelper.Repeat(rank - 1, "std::vector<") + elementType + genericArguments + pointer + StringHelper.Repeat(rank - 1, ">") + ">";

                // The source-language type is rebuilt with the same nesting, so 'Foo[][]' in Java
                // gives '<ArrayList<Foo>>' with originalType 'ArrayList'.
                if (SourceLanguage.IsJava)
                    originalGenericArguments = "<" + StringHelper.Repeat(rank - 1, "ArrayList<") + originalType + originalGenericArguments + StringHelper.Repeat(rank - 1, ">") + ">";
                else
                    originalGenericArguments = "<" + StringHelper.Repeat(rank - 1, "List<") + originalType + originalGenericArguments + StringHelper.Repeat(rank - 1, ">") + ">";
            }

            brackets = "";
            elementType = "std::vector";

            if (SourceLanguage.IsJava)
            {
                originalType = "ArrayList";
                return;
            }

            originalType = "System.Collections.Generic.List";
        }

        public static string NoPublicClassesForModulesMessage
        {
            get { return "For the 'modules' output option, the 'export' keyword is applied to classes, but no public classes were found in the original code."; }
        }

        /// <summary>
        /// Counts the top-level elements of the brace initializer at braceIndex: '{1, 2, 3}' gives
        /// '[3]', and an empty or unmatched brace gives '[]'.
        /// </summary>
        public static string InitializerRank(string line, int braceIndex)
        {
            var closeBrace = BracketHelper.ClosingBracketIndex(line, braceIndex);
            if (closeBrace > -1)
            {
                var contents = BracketHelper.BracketContents(line, braceIndex, closeBrace);
                if (contents.Length > 0)
                    return "[" + StringHelper.SplitTopLevel(contents, ',', false).Count.ToString() + "]";
            }

            return "[]";
        }

        public static string StaticConstructorClassName
        {
            get { return "StaticConstructor"; }
        }

        /// <summary>
        /// Models a static constructor as a private nested class whose constructor holds the body,
        /// plus a private static member of that class. The lines are written in source-language
        /// form ('private class', 'public StaticConstructor()') and inserted right after lineIndex.
        /// </summary>
        public static void InsertStaticConstructorClass(string line, List<string> lines, int lineIndex)
        {
            var body = new List<string>();
            BlockExtractor.ExtractBody(lines, lineIndex, body);

            var indentation = StringHelper.LeadingWhitespace(line);
            var classLines = new List<string>();

            // The class, its constructor and the field share the indentation of the original line.
            classLines.Add(indentation + "private class " + StaticConstructorClassName);
            classLines.Add(indentation + "{");
            classLines.Add(indentation + Formatting.IndentUnit + "public " + StaticConstructorClassName + "()");
            classLines.Add(indentation + Formatting.IndentUnit + "{");

            // Body lines get one more indent unit, since they now sit inside two levels of braces.
            for (var i = 0; i < body.Count; i++)
                classLines.Add(Formatting.IndentUnit + body[i]);

            classLines.Add(indentation + Formatting.IndentUnit + "}");
            classLines.Add(indentation + "}");
            classLines.Add("");

            // The field's type is qualified with the current class name when one is known.
            if (ConversionState.Current.CurrentClassName().Length > 0)
                classLines.Add(indentation + "private static " + ConversionState.Current.CurrentClassName() + "." + StaticConstructorClassName + " staticConstructor;");
            else
                classLines.Add(indentation + "private static " + StaticConstructorClassName + " staticConstructor;");

            classLines.Add("");

            // All lines are inserted after lineIndex in one step, so the caller's index to the
            // original line stays valid.
            lines.InsertRange(lineIndex + 1, classLines);
        }

        /// <summary>
        /// With fixed-width integers, short, int and the DorbevoCoreTemp names become std::intN_t
        /// or std::uintN_t types. Otherwise short and int stay, and the 64-bit names become "long
        /// long", which is at least 64 bits while long may be 32.
        /// </summary>
        public static void ConvertIntegerTypes(ref string line)
        {
            // HardCodedSolutions spells the same placeholders CvtCoreTemp...
            line = line.Replace("CvtCoreTemp", "DorbevoCoreTemp");
            if (Options.CPlusOptions.UseFixedWidthIntegers)
            {
                line = StringHelper.ReplaceWord(line, "short", "std::int16_t", true, true);
                line = StringHelper.ReplaceWord(line, "int", "std::int32_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempSignedChar", "std::int8_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedChar", "std::uint8_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempLong", "std::int64_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedShort", "std::uint16_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedInt", "std::uint32_t", true, true);
                line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedLong", "std::uint64_t", true, true);
                return;
            }

            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempSignedChar", "signed char", true, true);
            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedChar", "unsigned char", true, true);
            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempLong", "long long", true, true);
            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedShort", "unsigned short", true, true);
            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedInt", "unsigned int", true, true);
            line = StringHelper.ReplaceWord(line, "DorbevoCoreTempUnsignedLong", "unsigned long long", true, true);
        }

        /// <summary>
        /// Plain text replacement, not whole-word, using the names TypeLookup gives for each
        /// primitive, so the result follows that mapping rather than the fixed-width option. None
        /// of the six placeholder names contains another, so the order of replacement does not
        /// matter.
        /// </summary>
        public static void ReplaceTemporaryIntegerTypes(ref string line)
        {
            line = line.Replace("DorbevoCoreTempSignedChar", TypeLookup.CppTypeName(PrimitiveType.SByte));
            line = line.Replace("DorbevoCoreTempUnsignedChar", TypeLookup.CppTypeName(PrimitiveType.Byte));
            line = line.Replace("DorbevoCoreTempLong", TypeLookup.CppTypeName(PrimitiveType.Long));
            line = line.Replace("DorbevoCoreTempUnsignedShort", TypeLookup.CppTypeName(PrimitiveType.UnsignedShort));
            line = line.Replace("DorbevoCoreTempUnsignedInt", TypeLookup.CppTypeName(PrimitiveType.UnsignedInt));
            line = line.Replace("DorbevoCoreTempUnsignedLong", TypeLookup.CppTypeName(PrimitiveType.UnsignedLong));
        }

        /// <summary>
        /// With smart pointers on, turns raw pointers used as template arguments into
        /// std::shared_ptr. A '*' counts when the next character is '&gt;', a '(' whose group is
        /// followed by '&gt;', or a ',' inside an angle list. Example: 'std::vector&lt;Foo*&gt;'
        /// loses the star and becomes 'std::vector&lt;std::shared_ptr&lt;Foo&gt;&gt;'.
        /// </summary>
        public static void ConvertPointersToSharedPointers(ref string line, HeaderRequirements requirements)
        {
            if (!Options.CPlusOptions.UseSmartPointers)
                return;

            var starIndex = -1;
            // A '*' that is the last character of the line ends the loop.
            while ((starIndex = StringHelper.IndexOfCode(line, '*', starIndex + 1)) > -1 && starIndex != line.Length - 1)
            {
                if (AppCore.CancellationPending)
                    return;

                var next = StringHelper.NextNonSpaceChar(line, starIndex + 1);
                var openingAngle = -1;

                // For '>' and '(' the opening '<' of the enclosing list is found from the '>'. For
                // ',' the enclosing '<' is looked for directly.
                if (next == '>')
                {
                    var angleIndex = line.IndexOf('>', starIndex + 1);
                    openingAngle = BracketHelper.OpeningAngleIndex(line, angleIndex);
                }
                else if (next == '(')
                {
                    var openParen = line.IndexOf('(', starIndex + 1);
                    var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                    if (closeParen > -1 && StringHelper.NextNonSpaceChar(line, closeParen + 1) == '>')
                    {
                        var angleIndex = line.IndexOf('>', closeParen + 1);
                        openingAngle = BracketHelper.OpeningAngleIndex(line, angleIndex);
                    }
                }
                else if (next == ',' && line.IndexOf('>', starIndex + 1) > starIndex)
                    openingAngle = BracketHelper.EnclosingOpeningIndex(line, starIndex, BracketType.Angle);

                if (openingAngle <= -1)
                    continue;

                // The star is removed whenever an angle list was found, even in the cases below
                // that then add no wrapper.
                line = line.Remove(starIndex, 1);

                // Arguments starting with array< keep the removal but are not wrapped.
                if (StringHelper.StartsWithAt(line, openingAngle + 1, "array<", true, true))
                    continue;

                var beforeAngle = line.Substring(0, openingAngle).TrimEnd();
                // Casts become the shared-pointer casts, so 'static_cast<Foo*>(p)' becomes
                // 'std::static_pointer_cast<Foo>(p)'.
                if (TextHelper.EndsWithOrdinal(beforeAngle, "static_cast"))
                {
                    var castIndex = TextHelper.LastIndexOfOrdinal(line, "static_cast", openingAngle);
                    line = TextHelper.ReplaceAt(line, castIndex, "static_cast".Length, "std::static_pointer_cast");
                    if (requirements != null)
                        requirements.RequireMemoryHeader();
                }
                else if (TextHelper.EndsWithOrdinal(beforeAngle, "dynamic_cast"))
                {
                    var castIndex = TextHelper.LastIndexOfOrdinal(line, "dynamic_cast", openingAngle);
                    line = TextHelper.ReplaceAt(line, castIndex, "dynamic_cast".Length, "std::dynamic_pointer_cast");
                    if (requirements != null)
                        requirements.RequireMemoryHeader();
                }
                else if (!TextHelper.EndsWithOrdinal(beforeAngle, "enable_shared_from_this") && !TextHelper.EndsWithOrdinal(beforeAngle, "std::shared_ptr"))
                {
                    // After the removal, starIndex points at the character that followed the star.
                    // The '>' goes there and 'std::shared_ptr<' before the type name, inserted in
                    // that order so pointeeIndex stays valid. Lists of enable_shared_from_this or
                    // std::shared_ptr itself are not wrapped.
                    var pointee = IdentifierHelper.IdentifierBefore(line, starIndex - 1);
                    if (pointee.Length > 0)
                    {
                        var pointeeIndex = TextHelper.LastIndexOfOrdinal(line, pointee, starIndex - 1);
                        line = line.Insert(starIndex, ">");
                        line = line.Insert(pointeeIndex, "std::shared_ptr<");
                        if (requirements != null)
                            requirements.RequireMemoryHeader();
                    }
                }
            }
        }

        /// <summary>
        /// Pointers to the root object type become std::any, held by value so the star goes, or
        /// void*, depending on the option.
        /// </summary>
        public static void ConvertObjectPointers(ref string line)
        {
            if (Options.CPlusOptions.UseStdAny)
            {
                line = StringHelper.ReplaceWord(line, "Object *", "std::any ", true, true);
                line = StringHelper.ReplaceWord(line, "Object*", "std::any", true, true);
            }
            else
            {
                line = StringHelper.ReplaceWord(line, "Object *", "void *", true, true);
                line = StringHelper.ReplaceWord(line, "Object*", "void*", true, true);
            }

            // Lower-case object is a C# keyword, so it is replaced only for C#.
            if (SourceLanguage.IsCSharp)
            {
                if (Options.CPlusOptions.UseStdAny)
                {
                    line = StringHelper.ReplaceWord(line, "object *", "std::any ", true, true);
                    line = StringHelper.ReplaceWord(line, "object*", "std::any", true, true);
                }
                else
                {
                    line = StringHelper.ReplaceWord(line, "object *", "void *", true, true);
                    line = StringHelper.ReplaceWord(line, "object*", "void*", true, true);
                }
            }

            // A shared pointer to Object becomes a shared pointer to void.
            line = StringHelper.ReplaceWord(line, "std::shared_ptr<Object>", "std::shared_ptr<void>", true, true);
        }

        /// <summary>
        /// Replaces each standalone this, as IsStandaloneThis defines it, with shared_from_this()
        /// when smart pointers are on.
        /// </summary>
        public static void ConvertThisToSharedFromThis(ref string line, bool inConstructor)
        {
            if (!Options.CPlusOptions.UseSmartPointers)
                return;

            var index = -1;
            while ((index = StringHelper.IndexOfWord(line, "this", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                if (IsStandaloneThis(line, index))
                    line = TextHelper.ReplaceAt(line, index, "this".Length, "shared_from_this()");
            }

            // A note is added because shared_from_this() cannot be used in a constructor: no
            // shared_ptr owns the object yet.
            if (inConstructor && TextHelper.IndexOfOrdinal(line, "shared_from_this()") > -1)
                ConversionNotes.Add(NoteKind.CantUseSharedThisPointerInConstructor);
        }

        /// <summary>
        /// For a derived class in smart-pointer mode, writes a protected shared_from_this() that
        /// casts the base class's result to std::shared_ptr of this class, so code in the class
        /// gets its own type and not the base type. Classes without a base get nothing.
        /// </summary>
        public static void AppendSharedFromThisOverride(string indentation, StringBuilder output, string className, string baseClassName, List<string> lines, int lineIndex)
        {
            if (!Options.CPlusOptions.UseSmartPointers)
                return;

            if (baseClassName.Length == 0)
                return;

            output.Append("\r\n\r\n" + indentation + "protected:");
            output.Append("\r\n" + indentation + Formatting.IndentUnit + "std::shared_ptr<" + className + "> shared_from_this()");
            output.Append("\r\n" + indentation + Formatting.IndentUnit + "{");
            output.Append("\r\n" + indentation + Formatting.IndentUnit + Formatting.IndentUnit + "return std::static_pointer_cast<" + className + ">(" + baseClassName.Replace(".", "::") + "::shared_from_this());");
            output.Append("\r\n" + indentation + Formatting.IndentUnit + "}");
        }

        /// <summary>
        /// The cheap test for 'std::' comes first; then any of the listed call prefixes, such as
        /// 'std::sort(', must appear.
        /// </summary>
        public static bool ContainsAlgorithmCall(string line)
        {
            return TextHelper.IndexOfOrdinal(line, "std::") > -1 && TextHelper.ContainsAny(line, FrameworkAlgorithmMethods);
        }

        /// <summary>
        /// Adds the prefix for the chosen string type (u8, L, u or U) before each character
        /// literal. Narrow std::string needs none.
        /// </summary>
        private static void PrefixCharLiterals(ref string line)
        {
            if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                return;

            var index = -1;
            // The index < Length - 1 test stops the loop once the last literal reached the final
            // character.
            while (index < line.Length - 1 && (index = StringHelper.IndexOfCode(line, "'", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var end = StringHelper.CharLiteralEnd(line, index);
                if (end == -1)
                    return;

                // index is set to the literal's end shifted by the prefix length, 2 for u8 and 1
                // otherwise, so the next search starts after the closing quote.
                if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                {
                    line = line.Insert(index, "u8");
                    index = end + 2;
                }
                else
                {
                    if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                        line = line.Insert(index, "L");
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                        line = line.Insert(index, "u");
                    else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                        line = line.Insert(index, "U");

                    index = end + 1;
                }
            }
        }

        /// <summary>
        /// For a string operand at operandStart..operandEnd in a '+' chain, converts the
        /// neighbouring non-string operands so the chain concatenates. Numeric operands become
        /// std::to_wstring(x) unless the string type is u8, u16 or u32. Other operands get
        /// ToString()/toString() when NeedsToStringConversion says so. The walk goes left, then
        /// right, and stops at the first operand that needs nothing.
        /// </summary>
        public static void ConvertStringConcatenationOperands(ref string line, string stringOperand, ref int operandStart, ref int operandEnd)
        {
            string toStringCall;
            if (SourceLanguage.IsJava)
                toStringCall = ".toString()";
            else
                toStringCall = ".ToString()";

            char nextChar;
            // A '.' right after the string operand means a member call on it, so nothing is
            // converted.
            if (operandEnd < line.Length)
            {
                nextChar = StringHelper.NextNonSpaceChar(line, operandEnd);
                if (nextChar == '.')
                    return;
            }
            else
                nextChar = '\0';

            // Leftward walk. Example: in 'x + y + "s"' the operand before the last '+' is y; an
            // int y becomes std::to_wstring(y), and the walk then moves on to x.
            if (operandStart > 0 && StringHelper.PreviousNonSpaceChar(line, operandStart - 1) == '+')
            {
                var previousChar = '+';
                var searchIndex = operandStart - 1;

                while (previousChar == '+')
                {
                    if (AppCore.CancellationPending)
                        return;

                    var plusIndex = line.LastIndexOf('+', searchIndex);
                    // A '+' at position 0 has no operand before it.
                    if (plusIndex == 0)
                        break;

                    // Multiplicative precedence stops the operand at the next '+' or '-', so 'a *
                    // b' is taken whole.
                    var operand = ExpressionHelper.ExpressionBefore(line, plusIndex, OperatorPrecedence.Multiplicative).Trim();
                    if (operand.Length == 0 || operand.StartsWith('+'))
                        break;

                    var operandIndex = TextHelper.LastIndexOfOrdinal(line, operand, plusIndex);
                    var operandType = TypeLookup.GetExpressionPrimitiveType(operand);

                    if (TypeLookup.IsNumericType(operandType) && Options.CPlusOptions.StringType != StringTypeOption.StdU8String &&
                        Options.CPlusOptions.StringType != StringTypeOption.StdU16String && Options.CPlusOptions.StringType != StringTypeOption.StdU32String)
                    {
                        var originalLength = operand.Length;
                        operand = ExpressionHelper.RemoveRedundantParentheses(operand);
                        line = TextHelper.ReplaceAt(line, operandIndex, originalLength, "std::to_wstring(" + operand + ")");
                        // The string operand is found again after the replacement, because the new
                        // text differs in length from the old.
                        operandStart = TextHelper.IndexOfOrdinal(line, stringOperand, operandIndex + ("std::to_wstring(" + operand + ")").Length);
                        operandEnd = operandStart + stringOperand.Length;
                    }
                    else
                    {
                        if (!NeedsToStringConversion(operandType))
                            break;

                        if (ExpressionHelper.NeedsParentheses(operand))
                        {
                            line = TextHelper.ReplaceAt(line, operandIndex, operand.Length, "(" + operand + ")" + toStringCall);
                            // Parentheses add two characters and the call adds its length, all
                            // before the string operand, so both positions move by that sum.
                            operandStart = operandStart + (toStringCall.Length + 2);
                            operandEnd = operandEnd + (toStringCall.Length + 2);
                        }
                        else
                        {
                            line = line.Insert(operandIndex + operand.Length, toStringCall);
                            operandStart = operandStart + toStringCall.Length;
                            operandEnd = operandEnd + toStringCall.Length;
                        }
                    }

                    // Reaching the start of the line ends the walk.
                    if (operandIndex == 0)
                        break;

                    searchIndex = operandIndex - 1;
                    previousChar = StringHelper.PreviousNonSpaceChar(line, searchIndex);
                }
            }

            // Rightward walk. A '+=' after the operand is a compound assignment, not a '+' chain,
            // and is skipped.
            if (operandEnd < line.Length && !StringHelper.StartsWithAt(line, operandEnd, "+=", true, true))
            {
                var position = operandEnd;

                while (nextChar == '+')
                {
                    if (AppCore.CancellationPending)
                        return;

                    var plusIndex = line.IndexOf('+', position);
                    // A '+' that is the last character has no right operand.
                    if (plusIndex == line.Length - 1)
                        break;

                    var operand = ExpressionHelper.ExpressionAfter(line, plusIndex, OperatorPrecedence.Multiplicative).Trim();
                    if (operand.Length == 0)
                        break;

                    var operandIndex = TextHelper.IndexOfOrdinal(line, operand, position);
                    var afterOperand = operandIndex + operand.Length;
                    var operandType = TypeLookup.GetExpressionPrimitiveType(operand);

                    if (TypeLookup.IsNumericType(operandType) && Options.CPlusOptions.StringType != StringTypeOption.StdU8String &&
                        Options.CPlusOptions.StringType != StringTypeOption.StdU16String && Options.CPlusOptions.StringType != StringTypeOption.StdU32String)
                    {
                        var originalLength = operand.Length;
                        operand = ExpressionHelper.RemoveRedundantParentheses(operand);
                        line = TextHelper.ReplaceAt(line, operandIndex, originalLength, "std::to_wstring(" + operand + ")");
                        // position moves to the end of the rewritten operand: the old end plus the
                        // length of 'std::to_wstring()'. Example: '5' ending at 7 becomes
                        // 'std::to_wstring(5)', which ends at 24.
                        position = afterOperand + "std::to_wstring()".Length;
                    }
                    else
                    {
                        if (!NeedsToStringConversion(operandType))
                            break;

                        if (ExpressionHelper.NeedsParentheses(operand))
                        {
                            line = TextHelper.ReplaceAt(line, operandIndex, operand.Length, "(" + operand + ")" + toStringCall);
                            position = afterOperand + 2 + toStringCall.Length;
                        }
                        else
                        {
                            line = line.Insert(afterOperand, toStringCall);
                            position = afterOperand + toStringCall.Length;
                        }
                    }

                    if (position == line.Length)
                        break;

                    nextChar = StringHelper.NextNonSpaceChar(line, position);
                }
            }
        }

        /// <summary>
        /// Adds L, u8, u or U before each string literal to match the string type. Nothing is added
        /// when a user type mapping replaces the source string type; the mapping decides the
        /// literal type then.
        /// </summary>
        private static void PrefixStringLiterals(ref string line)
        {
            if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
                return;

            // Java and C# string types are mapped under different names.
            if (SourceLanguage.IsJava)
            {
                if (TypeMappings.GetReplacement("java.lang.String").Length > 0)
                    return;
            }
            else if (TypeMappings.GetReplacement("System.String").Length > 0)
                return;

            var index = -1;
            while (index < line.Length - 1 && (index = StringHelper.IndexOfCode(line, "\"", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var end = StringHelper.StringLiteralEnd(line, index);
                if (end == -1)
                    return;

                // Literals that are arguments of std::format or of a recognized format method are
                // not prefixed. The same holds when the identifier before the called method's name
                // is itself a format method.
                if (index > 0)
                {
                    var openParen = BracketHelper.EnclosingOpeningIndex(line, index, BracketType.Round);
                    if (openParen > 0)
                    {
                        var methodName = IdentifierHelper.IdentifierBefore(line, openParen - 1);
                        if (methodName.Length > 0)
                        {
                            if (methodName == "std::format")
                                continue;

                            // For a format method, the search jumps to its closing parenthesis, so
                            // none of its literals are prefixed.
                            if (FormatMethods.IsFormatMethod(methodName))
                            {
                                var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                                if (closeParen <= -1)
                                    continue;

                                index = closeParen;
                                continue;
                            }

                            var methodIndex = TextHelper.LastIndexOfOrdinal(line, methodName, openParen);
                            if (methodIndex > 0)
                            {
                                var qualifier = IdentifierHelper.IdentifierBefore(line, methodIndex - 1);
                                if (qualifier.Length > 0 && FormatMethods.IsFormatMethod(qualifier))
                                    continue;
                            }
                        }
                    }
                }

                // index then moves past the literal. The prefix shifts the closing quote by its
                // length, so end + 1 lies inside or on that quote, and the next search goes on
                // from there.
                if (Options.CPlusOptions.StringType == StringTypeOption.StdWString)
                    line = line.Insert(index, "L");
                else if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
                    line = line.Insert(index, "u8");
                else if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
                    line = line.Insert(index, "u");
                else if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
                    line = line.Insert(index, "U");

                index = end + 1;
            }
        }

        /// <summary>
        /// Appends the 's' literal suffix after each string literal's closing quote ('"abc"'
        /// becomes '"abc"s'), making it a std::basic_string, not a char array. suffixAdded tells
        /// the caller that at least one suffix was added.
        /// </summary>
        private static void AppendStringLiteralSuffixes(ref string line, ref bool suffixAdded)
        {
            var index = -1;
            while (index < line.Length - 1 && (index = StringHelper.IndexOfCode(line, "\"", index + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var end = StringHelper.StringLiteralEnd(line, index);
                if (end <= -1)
                    break;

                // Inserting after the quote does not move the quote, so end + 1 points at the new
                // 's'.
                line = line.Insert(end + 1, "s");
                index = end + 1;
                suffixAdded = true;
            }
        }

        /// <summary>
        /// Applies the chosen string type to a line: suffixes first, then literal prefixes for
        /// every type except narrow, then renaming of the wide names written by earlier steps
        /// (std::wstring, wchar_t and others). With the wide type itself nothing is renamed.
        /// </summary>
        public static void ConvertStringTypes(ref string line, ref bool suffixAdded)
        {
            if (Options.CPlusOptions.UseStringLiteralSuffix)
                AppendStringLiteralSuffixes(ref line, ref suffixAdded);

            if (Options.CPlusOptions.StringType != StringTypeOption.StdString)
            {
                PrefixStringLiterals(ref line);
                PrefixCharLiterals(ref line);
            }

            // Only the narrow case also renames the conversion and console names (to_wstring,
            // wcout, wcin, getwchar). The u8, u16 and u32 cases rename only the string and
            // character types.
            if (Options.CPlusOptions.StringType == StringTypeOption.StdString)
            {
                line = StringHelper.ReplaceWord(line, "std::wstring", "std::string", true, true);
                line = StringHelper.ReplaceWord(line, "wchar_t", "char", true, true);
                line = StringHelper.ReplaceWord(line, "std::wstring::npos", "std::string::npos", true, true);
                line = StringHelper.ReplaceWord(line, "std::to_wstring", "std::to_string", true, true);
                line = StringHelper.ReplaceWord(line, "std::wcout", "std::cout", true, true);
                line = StringHelper.ReplaceWord(line, "std::wcin", "std::cin", true, true);
                line = StringHelper.ReplaceWord(line, "std::getwchar", "std::getchar", true, true);
                return;
            }

            if (Options.CPlusOptions.StringType == StringTypeOption.StdU8String)
            {
                line = StringHelper.ReplaceWord(line, "std::wstring", "std::u8string", true, true);
                line = StringHelper.ReplaceWord(line, "wchar_t", "char8_t", true, true);
                line = StringHelper.ReplaceWord(line, "std::wstring::npos", "std::u8string::npos", true, true);
                return;
            }

            if (Options.CPlusOptions.StringType == StringTypeOption.StdU16String)
            {
                line = StringHelper.ReplaceWord(line, "std::wstring", "std::u16string", true, true);
                line = StringHelper.ReplaceWord(line, "wchar_t", "char16_t", true, true);
                line = StringHelper.ReplaceWord(line, "std::wstring::npos", "std::u16string::npos", true, true);
                return;
            }

            if (Options.CPlusOptions.StringType == StringTypeOption.StdU32String)
            {
                line = StringHelper.ReplaceWord(line, "std::wstring", "std::u32string", true, true);
                line = StringHelper.ReplaceWord(line, "wchar_t", "char32_t", true, true);
                line = StringHelper.ReplaceWord(line, "std::wstring::npos", "std::u32string::npos", true, true);
            }
        }

        /// <summary>
        /// C++ throws exception objects by value, so 'throw new X(...)' loses its new. A line that
        /// is just finally only adds a note, since C++ has no finally clause.
        /// </summary>
        public static void ConvertThrow(ref string line)
        {
            line = StringHelper.ReplaceWord(line, "throw new ", "throw ", true, true);

            if (line.Trim() == "finally")
                ConversionNotes.Add(NoteKind.NoEquivalentToFinallyClause);
        }

        /// <summary>
        /// Adds public before each base in a class header, since class inheritance in C++ is
        /// private by default: 'class A : B, C' becomes 'class A : public B, public C'. Template
        /// lines, enum class and lines without the word class or a ':' are left alone.
        /// </summary>
        public static void MakeBaseClassesPublic(ref string line)
        {
            if (StringHelper.IndexOfWord(line, "class", 0, true) <= -1 || StringHelper.StartsWithAt(line, 0, "template<", true, true) || TextHelper.IndexOfOrdinal(line, "enum class") != -1)
                return;

            var colonIndex = line.IndexOf(':');
            if (colonIndex <= -1)
                return;

            // When the first colon starts a '::', as in 'class Outer::Inner : Base', the search
            // continues after it to reach the base-list colon.
            if (colonIndex + 1 < line.Length && line[colonIndex + 1] == ':')
                colonIndex = line.IndexOf(':', colonIndex + 2);

            if (colonIndex > -1)
            {
                var baseTypes = StringHelper.SplitTopLevel(line.Substring(colonIndex + 1).Trim(), ',', false);
                var publicBases = "";
                for (var i = 0; i < baseTypes.Count; i++)
                {
                    if (i > 0)
                        publicBases += ", ";

                    publicBases = publicBases + "public " + baseTypes[i].Trim();
                }

                line = line.Substring(0, colonIndex).TrimEnd() + " : " + publicBases;
            }
        }

        /// <summary>
        /// Builds 'class Name;', inside a one-line namespace block when a namespace is given: 'A.B'
        /// and 'Foo' give 'namespace A::B { class Foo; }', using the C++17 nested namespace form.
        /// With renameKeywords, the class name and each namespace part go through the keyword
        /// renamer.
        /// </summary>
        public static string ForwardDeclaration(string namespaceName, string className, string templatePrefix, bool renameKeywords)
        {
            if (renameKeywords && KeywordRenamer.TryGetRenamedIdentifier(className, out var renamed))
                className = renamed;

            if (namespaceName.Length > 0)
            {
                var declaration = "namespace ";
                // A template prefix goes right before class, on the same line inside a namespace
                // and on a line of its own otherwise.
                var parts = namespaceName.Split('.', StringSplitOptions.None);

                for (var i = 0; i < parts.Length; i++)
                {
                    if (renameKeywords)
                    {
                        if (i > 0)
                            declaration += "::";

                        declaration += KeywordRenamer.RenameIdentifier(parts[i].Trim());
                    }
                    else
                    {
                        if (i > 0)
                            declaration += "::";

                        declaration += parts[i].Trim();
                    }
                }

                declaration += " { ";
                if (templatePrefix.Length > 0)
                    declaration += templatePrefix;

                declaration = declaration + "class " + className + ";";
                declaration += " }";
                return declaration;
            }

            if (templatePrefix.Length > 0)
                return templatePrefix + "\r\nclass " + className + ";";

            return "class " + className + ";";
        }

        /// <summary>
        /// A method marked override or final needs no virtual in C++, so the word is removed when
        /// either appears as a whole word anywhere in the line.
        /// </summary>
        public static void RemoveVirtualFromOverrides(ref string line)
        {
            if (StringHelper.IndexOfWord(line, "override", 0, true) > -1 || StringHelper.IndexOfWord(line, "final", 0, true) > -1)
                line = StringHelper.ReplaceWord(line, "virtual ", "", false, true);
        }

        /// <summary>
        /// The sizeof idiom, total size over element size. It gives an element count only when
        /// arrayName names a built-in array in scope, not a pointer.
        /// </summary>
        public static string ArrayLengthExpression(string arrayName)
        {
            return "(sizeof(" + arrayName + ") / sizeof(" + arrayName + "[0]))";
        }

        /// <summary>
        /// Removes a container construction that repeats the declared type, when both template
        /// argument lists are identical text. Example: 'std::vector&lt;int&gt; v =
        /// std::vector&lt;int&gt;();' becomes 'std::vector&lt;int&gt; v;', and '... =
        /// std::vector&lt;int&gt;(10);' becomes 'std::vector&lt;int&gt; v(10);'.
        /// </summary>
        public static void RemoveRedundantContainerConstruction(ref string line)
        {
            var endsWithCall = TextHelper.EndsWithOrdinal(line, ");");
            // && binds tighter than ||, so the '>' end counts as an initializer end even when the
            // line also ends with ');'.
            var endsWithInitializer = !endsWithCall && TextHelper.EndsWithOrdinal(line, "};") || StringHelper.EndsWithAt(line, line.Length - 1, '>', true);

            if (!(endsWithCall | endsWithInitializer))
                return;

            foreach (var containerType in ListTypes)
            {
                var assignmentIndex = StringHelper.IndexOfWord(line, "= " + containerType + "<", 0, true);
                if (assignmentIndex <= -1)
                    continue;

                var declaration = line.Substring(0, assignmentIndex).Trim();
                // The left side must be exactly the same container type, optionally static,
                // followed by a single identifier.
                if (!TextHelper.StartsWithOrdinal(declaration, containerType + "<") && !TextHelper.StartsWithOrdinal(declaration, "static " + containerType + "<"))
                    continue;

                var declarationOpen = declaration.IndexOf('<', 0);
                var declarationClose = BracketHelper.ClosingAngleIndex(declaration, declarationOpen);
                if (declarationClose <= -1 || !IdentifierHelper.IsIdentifier(declaration.Substring(declarationClose + 1).Trim()))
                    continue;

                var valueOpen = line.IndexOf('<', assignmentIndex);
                var valueClose = BracketHelper.ClosingAngleIndex(line, valueOpen);
                // The template argument text must match character for character, so
                // 'std::vector<int>' and 'std::vector<int >' do not match.
                if (valueClose <= -1 || BracketHelper.BracketContents(declaration, declarationOpen, declarationClose) != BracketHelper.BracketContents(line, valueOpen, valueClose))
                    continue;

                // 'v = std::vector<int>();' drops everything from '=' to the last ')'. Arguments
                // such as '(10)' keep their parentheses, and the space before the removed '=' is
                // removed too.
                if (endsWithCall)
                {
                    if (TextHelper.EndsWithOrdinal(TextHelper.RemoveSpaces(line), "();"))
                    {
                        var lastParen = line.LastIndexOf(')');
                        line = line.Remove(assignmentIndex, 1 + lastParen - assignmentIndex);
                    }
                    else
                        line = line.Remove(assignmentIndex, 1 + valueClose - assignmentIndex);

                    if (line[assignmentIndex - 1] == ' ')
                        line = line.Remove(assignmentIndex - 1, 1);
                }
                else if (endsWithInitializer)
                {
                    // With a brace initializer only the type after '=' is removed: '=
                    // std::vector<int>{1, 2};' becomes '= {1, 2};'.
                    var typeIndex = TextHelper.IndexOfOrdinal(line, containerType, assignmentIndex);
                    line = line.Remove(typeIndex, 1 + valueClose - typeIndex);
                    StringHelper.NormalizeSpaces(ref line);
                }
            }
        }

        /// <summary>
        /// Creation expressions are rewritten first, removing every 'new array&lt;' spelling, so
        /// the type pass only sees array&lt;&gt; in declarations.
        /// </summary>
        public static void ConvertArrays(ref string line, List<string> lines, int lineIndex)
        {
            ConvertNewArrays(ref line, lines, lineIndex);
            ConvertArrayTypes(ref line);
        }

        /// <summary>
        /// Rewrites array&lt;T&gt; and array&lt;T, N&gt; types. With vectors and at most two
        /// arguments they become std::vector&lt;T&gt; or N nested vectors. Otherwise the result is
        /// C-style: element type, one '*' per level past the first (one more for pointer elements)
        /// and '[]' after the name. Example: 'array&lt;int&gt; a' gives 'int a[]' and
        /// 'array&lt;int, 2&gt; a' gives 'int *a[]'.
        /// </summary>
        public static void ConvertArrayTypes(ref string line)
        {
            var arrayIndex = -1;
            while ((arrayIndex = StringHelper.IndexOfWord(line, "array<", arrayIndex + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var openAngle = arrayIndex + "array".Length;
                var arguments = StringHelper.SplitTopLevel(BracketHelper.BracketContents(line, openAngle), ',', false);

                // More than two arguments, or the option off, take the C-style branch below.
                if (Options.CPlusOptions.UseVectorsForArrays && arguments.Count <= 2)
                {
                    var closeAngle = BracketHelper.ClosingAngleIndex(line, openAngle);
                    if (closeAngle == -1)
                        return;

                    if (closeAngle + 1 < line.Length)
                    {
                        var nextChar = StringHelper.NextNonSpaceChar(line, closeAngle + 1);
                        if (nextChar == '*')
                        {
                            var starIndex = line.IndexOf(nextChar, closeAngle + 1);

                            // Inside a parameter list the pointer becomes a reference:
                            // 'array<int>* a' becomes 'std::vector<int>& a', and a const right
                            // after the star is removed.
                            if (BracketHelper.IsInsideBrackets(line, arrayIndex, BracketType.Round) && !BracketHelper.IsInsideBrackets(line, arrayIndex, BracketType.Angle))
                            {
                                line = TextHelper.ReplaceCharAt(line, starIndex, '&');
                                if (StringHelper.StartsWithAt(line, starIndex + 1, "const ", true, true))
                                {
                                    var constIndex = TextHelper.IndexOfOrdinal(line, "const", starIndex + 1);
                                    line = line.Remove(constIndex, "const".Length + 1);
                                }
                            }
                            else if (!IdentifierHelper.IsIdentifierStartChar(StringHelper.NextNonSpaceChar(line, starIndex + 1)))
                                line = line.Remove(starIndex, 1);
                            else
                            {
                                // A declarator list after the type loses the leading stars of each
                                // name, since vectors are held by value: '*a, *b' becomes 'a, b'.
                                var declarators = line.Substring(closeAngle + 1).Trim();
                                var parts = StringHelper.SplitTopLevel(declarators, ',', false);
                                var cleaned = "";

                                for (var i = 0; i < parts.Count; i++)
                                {
                                    var part = parts[i].Trim();
                                    if (i > 0)
                                        cleaned += ", ";

                                    cleaned += part.TrimStart('*', ' ');
                                }

                                if (cleaned != declarators)
                                    line = line.Substring(0, closeAngle + 1) + " " + cleaned;
                            }
                        }
                    }

                    // An integer second argument is the rank and gives nested vectors. Any other
                    // second argument just renames array to std::vector and keeps the arguments.
                    if (arguments.Count == 1)
                        line = TextHelper.ReplaceAt(line, arrayIndex, "array".Length, "std::vector");
                    else if (int.TryParse(arguments[1].Trim(), out var vectorRank))
                    {
                        var vectorType = StringHelper.Repeat(vectorRank, "std::vector<") + arguments[0].Trim() + StringHelper.Repeat(vectorRank, ">");
                        line = TextHelper.ReplaceAt(line, arrayIndex, 1 + closeAngle - arrayIndex, vectorType);
                    }
                    else
                        line = TextHelper.ReplaceAt(line, arrayIndex, "array".Length, "std::vector");
                }
                else
                {
                    // The element counts as a pointer when it has a '<' that does not belong to a
                    // nested array. For a nested array it counts when it has a '*' not right after
                    // a '>', and otherwise when it ends in '*'.
                    var isPointerElement = false;
                    var angleIndex = -1;
                    while ((angleIndex = arguments[0].IndexOf('<', angleIndex + 1)) > -1)
                    {
                        if (!TextHelper.EndsWithOrdinal(arguments[0].Substring(0, angleIndex).TrimEnd(), "array"))
                        {
                            isPointerElement = true;
                            break;
                        }
                    }

                    if (!isPointerElement && TextHelper.StartsWithOrdinal(arguments[0], "array"))
                    {
                        var starIndex = -1;
                        while ((starIndex = arguments[0].IndexOf('*', starIndex + 1)) > -1)
                        {
                            if (StringHelper.PreviousNonSpaceChar(arguments[0], starIndex - 1) != '>')
                            {
                                isPointerElement = true;
                                break;
                            }
                        }
                    }
                    else
                        isPointerElement = arguments[0].EndsWith('*');

                    var elementType = arguments[0].Trim().TrimEnd('*', ' ');
                    var nestedRank = 0;

                    // A nested array<> element is converted first by recursion. When that produces
                    // a trailing '[]', the brackets are removed and count as one more rank.
                    if (elementType.Contains("array<"))
                    {
                        if (AppCore.CancellationPending)
                            return;

                        ConvertArrayTypes(ref elementType);

                        if (elementType.EndsWith(']'))
                        {
                            var bracketStart = BracketHelper.OpeningSquareBracketsIndex(elementType, elementType.Length - 1);
                            if (bracketStart > -1)
                            {
                                nestedRank = 1;
                                elementType = elementType.Substring(0, bracketStart).TrimEnd('*', ' ');
                            }
                        }
                    }

                    // A second argument adds its value as rank, and a single argument adds 1.
                    var rank = nestedRank;
                    if (arguments.Count == 2)
                        rank += LiteralHelper.ToInt(arguments[1].Trim());
                    else
                        rank++;

                    var isReference = false;
                    var closeAngle = BracketHelper.ClosingAngleIndex(line, openAngle);
                    // Stars and spaces after the '>' are dropped, since the pointer count below
                    // decides them again. A '&' is remembered and put back before the name.
                    var rest = line.Substring(closeAngle + 1).TrimStart('*', ' ');

                    if (!string.IsNullOrWhiteSpace(rest))
                    {
                        if (StringHelper.StartsWithAt(rest, 0, "::", true, true) || StringHelper.StartsWithAt(rest, 0, ">", true, true))
                            line = line.Substring(0, closeAngle + 1) + rest;
                        else
                        {
                            if (StringHelper.StartsWithAt(rest, 0, '&', true))
                            {
                                rest = rest.TrimStart('&', ' ');
                                isReference = true;
                            }

                            if (rest.StartsWith(')'))
                                line = line.Substring(0, closeAngle + 1) + rest;
                            else
                                line = line.Substring(0, closeAngle + 1) + " " + rest;
                        }
                    }

                    // pointerCount is the rank for pointer elements and one less otherwise,
                    // because the last level is the '[]' itself.
                    var brackets = "[]";
                    int pointerCount;
                    if (isPointerElement)
                        pointerCount = rank;
                    else
                        pointerCount = rank - 1;

                    var pointers = StringHelper.Repeat(pointerCount, "*");
                    var declaredName = IdentifierHelper.QualifiedIdentifierAt(line.Substring(closeAngle + 1).TrimStart('*', ' '), 0);

                    // A name written after the placeholder class name and '::' is taken as the
                    // declared name in full.
                    if (declaredName.Length == 0 && StringHelper.StartsWithAt(line, closeAngle + 1, MissingClassDefinition + "::", true, true))
                    {
                        var nameStart = TextHelper.IndexOfOrdinal(line, MissingClassDefinition) + MissingClassDefinition.Length + "::".Length;
                        var name = IdentifierHelper.QualifiedIdentifierAt(line, nameStart).TrimStart('*', ' ');
                        declaredName = MissingClassDefinition + "::" + name;
                    }

                    if (declaredName.Length == 0)
                        line = TextHelper.ReplaceAt(line, arrayIndex, 1 + closeAngle - arrayIndex, elementType + pointers + brackets);
                    else
                    {
                        var nameIndex = TextHelper.IndexOfOrdinal(line, declaredName, closeAngle + 1);
                        var nameEnd = nameIndex + declaredName.Length;
                        var afterName = StringHelper.NextNonSpaceChar(line, nameEnd);

                        // A name followed by '(', '[' or '{' (a function or initialized
                        // declaration) gets stars on the type instead of '[]'. Example with the
                        // attach option: 'array<int> f()' becomes 'int* f()'.
                        if (afterName == '(' || afterName == '[' || afterName == '{')
                        {
                            var pointerText = PointerSpacing(StringHelper.Repeat(pointerCount + 1, "*"));
                            line = TextHelper.ReplaceAt(line, arrayIndex, 1 + closeAngle - arrayIndex, elementType + pointerText);
                            line = StringHelper.ReplaceFirst(line, elementType + pointerText + " ", elementType + pointerText, true, true);
                        }
                        else
                        {
                            // The '[]' goes in before the stars, since inserting at nameIndex
                            // first would shift nameEnd.
                            line = line.Insert(nameEnd, brackets);
                            line = line.Insert(nameIndex, pointers);
                            if (isReference)
                                line = line.Insert(nameIndex, "&");

                            line = TextHelper.ReplaceAt(line, arrayIndex, 1 + closeAngle - arrayIndex, elementType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites 'new array&lt;T&gt;...' creations. With vectors: braces holding only '{', '}'
        /// and ',' become '()', other brace and size forms are simplified, and otherwise 'new
        /// array' becomes std::vector or nested vectors. Without vectors: 'new array&lt;T&gt;(3,
        /// 4)' becomes 'new T[3][4]', and without sizes the rank gives empty brackets.
        /// </summary>
        private static void ConvertNewArrays(ref string line, List<string> lines, int lineIndex)
        {
            // String types lose their star first, because strings are values in the output.
            line = StringHelper.ReplaceWord(line, "std::string*", "std::string", true, true);
            line = StringHelper.ReplaceWord(line, "std::wstring*", "std::wstring", true, true);

            var newIndex = -1;
            while ((newIndex = StringHelper.IndexOfWord(line, "new array", newIndex + 1, true)) > -1)
            {
                if (AppCore.CancellationPending)
                    return;

                var keywordLength = "new array".Length;
                var afterKeyword = newIndex + keywordLength;
                // 'new array' not followed by '<' is some other word and is skipped.
                if (afterKeyword == line.Length || StringHelper.NextNonSpaceChar(line, afterKeyword) != '<')
                    continue;

                var openAngle = line.IndexOf('<', afterKeyword);
                var closeAngle = BracketHelper.ClosingAngleIndex(line, openAngle);
                if (closeAngle == -1)
                    return;

                var typeArguments = BracketHelper.BracketContents(line, openAngle, closeAngle);
                if (typeArguments.Length == 0)
                    return;

                var arguments = StringHelper.SplitTopLevel(typeArguments, ',', false);
                // More than two type arguments are skipped.
                if (arguments.Count > 2)
                    continue;

                if (Options.CPlusOptions.UseVectorsForArrays)
                {
                    if (closeAngle + 1 < line.Length)
                    {
                        var nextChar = StringHelper.NextNonSpaceChar(line, closeAngle + 1);
                        if (nextChar == '{')
                        {
                            var openBrace = line.IndexOf('{', closeAngle + 1);
                            var closeBrace = BracketHelper.ClosingBracketIndex(line, openBrace);
                            // An initializer made only of braces and commas, such as '{{},{}}',
                            // holds no values and becomes '()', an empty vector.
                            if (closeBrace > -1 && StringHelper.ConsistsOf(BracketHelper.BracketContents(line, openBrace, closeBrace), "{},"))
                                line = TextHelper.ReplaceAt(line, openBrace, 1 + closeBrace - openBrace, "()");
                        }
                        else if (nextChar == '(')
                        {
                            var openParen = line.IndexOf('(', closeAngle + 1);
                            var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);

                            if (closeParen + 1 == line.Length)
                            {
                                // Sizes that end the line, with a '{' starting the next line. For
                                // auto declarations and return, the '(...)' is dropped and the
                                // type becomes a vector, so the braces on the next line initialize
                                // it. Otherwise the line is cut at 'new', leaving 'Type name = '
                                // for those braces.
                                if (lineIndex + 1 < lines.Count && StringHelper.StartsWithAt(lines[lineIndex + 1], 0, '{', true))
                                {
                                    if (StringHelper.StartsWithAt(line, 0, "auto ", true, true) || line.Substring(0, newIndex).Trim() == "return")
                                    {
                                        line = line.Remove(openParen, 1 + closeParen - openParen);

                                        if (arguments.Count == 2 && int.TryParse(arguments[1].Trim(), out var initializedRank))
                                        {
                                            var vectorType = StringHelper.Repeat(initializedRank, "std::vector<") + arguments[0].Trim() + StringHelper.Repeat(initializedRank, ">");
                                            line = TextHelper.ReplaceAt(line, newIndex, 1 + closeAngle - newIndex, vectorType);
                                            continue;
                                        }

                                        line = TextHelper.ReplaceAt(line, newIndex, keywordLength, "std::vector");
                                        continue;
                                    }

                                    // Without a length, Remove cuts from newIndex to the end of
                                    // the line.
                                    line = line.Remove(newIndex);
                                    continue;
                                }
                            }
                            else if (closeParen > -1 && StringHelper.NextNonSpaceChar(line, closeParen + 1) == '{')
                            {
                                var openBrace = line.IndexOf('{', closeParen + 1);
                                var closeBrace = BracketHelper.ClosingBracketIndex(line, openBrace);
                                if (closeBrace > -1)
                                {
                                    // 'new array<T>(n) {}' with empty braces: the braces go, the
                                    // size stays, and the type becomes std::vector.
                                    if (BracketHelper.BracketContents(line, openBrace, closeBrace).Length == 0)
                                    {
                                        line = line.Remove(openBrace, 1 + closeBrace - openBrace);
                                        if (openBrace > 0 && line[openBrace - 1] == ' ')
                                            line = line.Remove(openBrace - 1, 1);

                                        line = TextHelper.ReplaceAt(line, newIndex, keywordLength, "std::vector");
                                        continue;
                                    }

                                    // Braces with contents: the text from new up to the brace is
                                    // removed, so only the brace initializer remains.
                                    line = line.Remove(newIndex, openBrace - newIndex);
                                    continue;
                                }
                            }
                        }
                    }

                    if (arguments.Count == 1)
                        line = TextHelper.ReplaceAt(line, newIndex, keywordLength, "std::vector");
                    else if (int.TryParse(arguments[1].Trim(), out var vectorRank))
                    {
                        var vectorType = StringHelper.Repeat(vectorRank, "std::vector<") + arguments[0].Trim() + StringHelper.Repeat(vectorRank, ">");
                        line = TextHelper.ReplaceAt(line, newIndex, 1 + closeAngle - newIndex, vectorType);
                    }
                    else
                        line = TextHelper.ReplaceAt(line, newIndex, keywordLength, "std::vector");
                }
                else
                {
                    // Non-vector output: the element type loses any trailing star, because the
                    // dimensions are written as brackets.
                    var elementType = arguments[0].Trim().TrimEnd('*', ' ');
                    string dimensions;
                    int endIndex;

                    if (closeAngle + 1 < line.Length && StringHelper.NextNonSpaceChar(line, closeAngle + 1) == '(')
                    {
                        var openParen = StringHelper.IndexOfCode(line, '(', closeAngle);
                        var sizes = StringHelper.SplitTopLevel(BracketHelper.BracketContents(line, openParen), ',', false);

                        dimensions = "[";
                        for (var i = 0; i < sizes.Count; i++)
                        {
                            if (i > 0)
                                dimensions += "][";

                            dimensions += sizes[i].Trim();
                        }

                        dimensions += "]";
                        endIndex = BracketHelper.ClosingBracketIndex(line, openParen);
                    }
                    else
                    {
                        // Without sizes, the second type argument gives the number of '[]' groups;
                        // a missing or non-positive rank gives '[]'.
                        var parts = StringHelper.SplitTopLevel(typeArguments, ',', false);
                        if (parts.Count == 1)
                            dimensions = "[]";
                        else
                        {
                            var rank = LiteralHelper.ToInt(parts[1].Trim());
                            if (rank > 0)
                                dimensions = StringHelper.Repeat(rank, "[]");
                            else
                                dimensions = "[]";
                        }

                        endIndex = closeAngle;
                    }

                    // When brackets already follow, as in 'new array<int>(3)[2]', the new
                    // dimensions are inserted after them.
                    if (StringHelper.NextNonSpaceChar(line, endIndex + 1) == '[')
                    {
                        var openBracket = line.IndexOf('[', endIndex + 1);
                        var closeBracket = BracketHelper.ClosingSquareBracketsIndex(line, openBracket);
                        line = line.Insert(closeBracket + 1, dimensions);
                        line = TextHelper.ReplaceAt(line, newIndex, 1 + endIndex - newIndex, "new " + elementType);
                    }
                    else
                        line = TextHelper.ReplaceAt(line, newIndex, 1 + endIndex - newIndex, "new " + elementType + dimensions);
                }
            }
        }

        /// <summary>
        /// For an IndexOf-style call at methodIndex, removes a C# StringComparison.Ordinal argument
        /// and turns a following found or not-found comparison into a comparison with
        /// std::wstring::npos: 's.find(x) &gt;= 0' becomes 's.find(x) != std::wstring::npos'.
        /// Without such a comparison, '(int)' goes before the expression so the unsigned result can
        /// be used as a signed number, and both indexes move by 5.
        /// </summary>
        public static void ConvertIndexOfComparison(ref string line, ref int expressionStart, ref int methodIndex)
        {
            var openParen = line.IndexOf('(', methodIndex);
            var closeParen = BracketHelper.ClosingBracketIndex(line, openParen);

            if (closeParen > -1 && closeParen <= line.Length - 1)
            {
                // Only the ordinal comparison argument is removed, and only for two or three
                // arguments. closeParen is found again because the argument text got shorter.
                if (SourceLanguage.IsCSharp)
                {
                    var arguments = StringHelper.SplitTopLevel(BracketHelper.BracketContents(line, openParen, closeParen), ',', false);
                    if (arguments.Count == 2)
                    {
                        if (arguments[1].Trim() == "StringComparison.Ordinal" || arguments[1].Trim() == "System.StringComparison.Ordinal")
                        {
                            line = TextHelper.ReplaceAt(line, openParen + 1, closeParen - openParen - 1, arguments[0].Trim());
                            closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                        }
                    }
                    else if (arguments.Count == 3)
                    {
                        if (arguments[2].Trim() == "StringComparison.Ordinal" || arguments[2].Trim() == "System.StringComparison.Ordinal")
                        {
                            line = TextHelper.ReplaceAt(line, openParen + 1, closeParen - openParen - 1, arguments[0].Trim() + ", " + arguments[1].Trim());
                            closeParen = BracketHelper.ClosingBracketIndex(line, openParen);
                        }
                    }
                }

                // The text after the call is matched against the found spellings first, then the
                // not-found ones.
                var rest = line.Substring(closeParen + 1).TrimStart();

                foreach (var comparison in FoundComparisons)
                {
                    if (TextHelper.StartsWithOrdinal(rest, comparison))
                    {
                        var comparisonIndex = TextHelper.IndexOfOrdinal(line, comparison, methodIndex);
                        line = TextHelper.ReplaceAt(line, comparisonIndex, comparison.Length, "!= std::wstring::npos");
                        return;
                    }
                }

                foreach (var comparison in NotFoundComparisons)
                {
                    if (TextHelper.StartsWithOrdinal(rest, comparison))
                    {
                        var comparisonIndex = TextHelper.IndexOfOrdinal(line, comparison, methodIndex);
                        line = TextHelper.ReplaceAt(line, comparisonIndex, comparison.Length, "== std::wstring::npos");
                        return;
                    }
                }
            }

            // Reached both when no comparison matched and when the call has no matching ')'.
            line = line.Insert(expressionStart, "(int)");
            expressionStart = expressionStart + "(int)".Length;
            methodIndex = methodIndex + "(int)".Length;
        }

        /// <summary>
        /// "while (it.MoveNext())" (Java "hasNext") gives the increment "it++;" indented one unit.
        /// Nothing is produced when the text between the first '(' and the call is not a plain
        /// identifier of an iterator variable.
        /// </summary>
        public static void GetIteratorIncrement(string line, out string increment)
        {
            increment = "";

            string method;
            if (SourceLanguage.IsJava)
                method = "hasNext";
            else
                method = "MoveNext";

            // The line must end exactly with the call and the loop's ')', so a trailing brace or
            // comment on that line gives no increment.
            if (TextHelper.EndsWithOrdinal(line, "." + method + "())"))
            {
                var methodIndex = TextHelper.LastIndexOfOrdinal(line, "." + method);
                var openParen = line.IndexOf('(');
                var iterator = line.Substring(openParen + 1, methodIndex - openParen - 1).Trim();

                var typeInfo = ConversionSymbolTable.Instance.FindVariable(iterator);
                if (IdentifierHelper.IsIdentifier(iterator) && typeInfo != null && typeInfo.Type.IsIterator)
                    increment = "\r\n" + StringHelper.LeadingWhitespace(line) + Formatting.IndentUnit + iterator + "++;";
            }
        }

        /// <summary>
        /// Types the expression, then applies the rule below.
        /// </summary>
        public static bool NeedsToStringConversion(string expression)
        {
            return NeedsToStringConversion(TypeLookup.GetExpressionPrimitiveType(expression));
        }

        /// <summary>
        /// char and bool always need a conversion, and numeric types do too, except decimal.
        /// </summary>
        public static bool NeedsToStringConversion(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Char:
                case PrimitiveType.Boolean:
                    return true;
            }

            return TypeLookup.IsNumericType(type) && type != PrimitiveType.Decimal;
        }

        /// <summary>
        /// 'x == nullptr' becomes 'x.method()' and 'x != nullptr' becomes '!x.method()'. The '!' is
        /// inserted at expressionStart and both indexes move by one. The '!=' form is also accepted
        /// without a space. Returns whether the line changed.
        /// </summary>
        public static bool ConvertNullComparisonToMethodCall(ref string line, ref int expressionStart, ref int expressionEnd, string methodName)
        {
            if (expressionEnd >= line.Length)
                return false;

            var next = StringHelper.NextNonSpaceChar(line, expressionEnd);
            if (next == '=')
            {
                if (StringHelper.StartsWithAt(line, expressionEnd, "== nullptr", true, true))
                {
                    var nullEnd = TextHelper.IndexOfOrdinal(line, "nullptr", expressionEnd) + "nullptr".Length;
                    line = TextHelper.ReplaceAt(line, expressionEnd, nullEnd - expressionEnd, "." + methodName + "()");
                    return true;
                }
            }
            else if (next == '!')
            {
                // The '!' goes in front of the expression, so expressionEnd must move with it.
                if (StringHelper.StartsWithAt(line, expressionEnd, "!= nullptr", true, true) || StringHelper.StartsWithAt(line, expressionEnd, "!=nullptr", true, true))
                {
                    var nullEnd = TextHelper.IndexOfOrdinal(line, "nullptr", expressionEnd) + "nullptr".Length;
                    line = TextHelper.ReplaceAt(line, expressionEnd, nullEnd - expressionEnd, "." + methodName + "()");
                    line = line.Insert(expressionStart, "!");
                    expressionStart = expressionStart + 1;
                    expressionEnd = expressionEnd + 1;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rewrites comparisons of a std::any expression: '== nullptr' becomes '!x.has_value()' and
        /// '!= nullptr' becomes 'x.has_value()'. A comparison with an operand of pointer type
        /// becomes a type check plus any_cast. Returns true only for the two nullptr forms.
        /// </summary>
        public static bool ConvertOptionalComparison(ref string line, ref int expressionStart, ref int expressionEnd)
        {
            if (expressionEnd >= line.Length)
                return false;

            var expression = line.Substring(expressionStart, expressionEnd - expressionStart);
            var next = StringHelper.NextNonSpaceChar(line, expressionEnd);
            if (next == '=')
            {
                if (StringHelper.StartsWithAt(line, expressionEnd, "== nullptr", true, true))
                {
                    var nullEnd = TextHelper.IndexOfOrdinal(line, "nullptr", expressionEnd) + "nullptr".Length;
                    line = TextHelper.ReplaceAt(line, expressionEnd, nullEnd - expressionEnd, ".has_value()");
                    line = line.Insert(expressionStart, "!");
                    expressionStart = expressionStart + 1;
                    expressionEnd = expressionEnd + 1;
                    return true;
                }

                // Example: 'x == p' with p of class type Foo becomes 'x.type() == typeid(Foo) &&
                // std::any_cast<Foo>(x) == p'. With smart pointers the type is
                // std::shared_ptr<Foo>.
                var equalsIndex = line.IndexOf('=', expressionEnd);
                if (StringHelper.StartsWithAt(line, equalsIndex, "==", false, true))
                {
                    var operandStart = equalsIndex + "==".Length;
                    var operand = ExpressionHelper.ExpressionAfter(line, operandStart, OperatorPrecedence.None);

                    if (operand.Length > 0 && TypeLookup.TryGetExpressionType(operand, out var typeName, out var genericPart, out var arrayPart, false, false) && PointerSuffix(typeName, false) == "*")
                    {
                        var operandEnd = TextHelper.IndexOfOrdinal(line, operand, operandStart) + operand.Length;
                        var fullType = typeName + genericPart + arrayPart;

                        // The cast is only tried after typeid matches, because std::any_cast on
                        // the wrong type throws.
                        if (Options.CPlusOptions.UseSmartPointers)
                            line = TextHelper.ReplaceAt(line, expressionStart, operandEnd - expressionStart, expression + ".type() == typeid(std::shared_ptr<" + fullType + ">) && std::any_cast<std::shared_ptr<" + fullType + ">>(" + expression + ") == " + operand);
                        else
                            line = TextHelper.ReplaceAt(line, expressionStart, operandEnd - expressionStart, expression + ".type() == typeid(" + fullType + ") && std::any_cast<" + fullType + ">(" + expression + ") == " + operand);
                    }
                }
            }
            else if (next == '!')
            {
                if (StringHelper.StartsWithAt(line, expressionEnd, "!= nullptr", true, true))
                {
                    var nullEnd = TextHelper.IndexOfOrdinal(line, "nullptr", expressionEnd) + "nullptr".Length;
                    line = TextHelper.ReplaceAt(line, expressionEnd, nullEnd - expressionEnd, ".has_value()");
                    return true;
                }

                var notIndex = line.IndexOf('!', expressionEnd);
                if (StringHelper.StartsWithAt(line, notIndex, "!=", false, true))
                {
                    var operandStart = notIndex + "!=".Length;
                    var operand = ExpressionHelper.ExpressionAfter(line, operandStart, OperatorPrecedence.None);

                    if (operand.Length > 0 && TypeLookup.TryGetExpressionType(operand, out var typeName, out var genericPart, out var arrayPart, false, false) && PointerSuffix(typeName, false) == "*")
                    {
                        var operandEnd = TextHelper.IndexOfOrdinal(line, operand, operandStart) + operand.Length;
                        var fullType = typeName + genericPart + arrayPart;

                        if (Options.CPlusOptions.UseSmartPointers)
                            line = TextHelper.ReplaceAt(line, expressionStart, operandEnd - expressionStart, expression + ".type() != typeid(std::shared_ptr<" + fullType + ">) || std::any_cast<std::shared_ptr<" + fullType + ">>(" + expression + ") != " + operand);
                        else
                            line = TextHelper.ReplaceAt(line, expressionStart, operandEnd - expressionStart, expression + ".type() != typeid(" + fullType + ") || std::any_cast<" + fullType + ">(" + expression + ") != " + operand);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True for std:: types with generic arguments, except std::shared_ptr when smart pointers
        /// are on, since those stand for pointers in that mode.
        /// </summary>
        public static bool IsStdGenericType(string typeName, bool hasGenericArguments)
        {
            if (hasGenericArguments && TextHelper.StartsWithOrdinal(typeName, "std::"))
            {
                if (!Options.CPlusOptions.UseSmartPointers || !TextHelper.StartsWithOrdinal(typeName, "std::shared_ptr"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the C++ parameter type for a source type. Whether it is a reference type is
        /// decided from the name before mapping; const and by-reference come from
        /// GetParameterQualifiers with const allowed for std generics. In smart-pointer mode
        /// reference types become std::shared_ptr&lt;T&gt;; otherwise the type gets '&amp;' when
        /// passed by reference, '*' for a reference type and nothing for a value.
        /// </summary>
        public static string ParameterTypeName(string type)
        {
            var isReferenceType = !ValueTypes.IsValueType(type);
            type = ValueTypes.MapTypeName(type);

            var isString = type == "std::wstring";
            ExpressionHelper.SplitTypeName(type, out var typeName, out var genericPart, out _);
            var isStdGeneric = !isString && IsStdGenericType(typeName, genericPart.Length > 0);

            GetParameterQualifiers(type, isString, isStdGeneric, false, false, true, false, out var isConst, out var byReference);

            // In smart-pointer mode only const is kept; the shared pointer is passed by value
            // without '&'.
            if (isReferenceType && Options.CPlusOptions.UseSmartPointers)
                return (isConst ? "const " : "") + "std::shared_ptr<" + type + ">";

            return (isConst ? "const " : "") + type + (byReference ? "&" : isReferenceType ? "*" : "");
        }

        /// <summary>
        /// True only for B, X, b, d, o and x. Case matters, so 'D' and 'O' return false.
        /// </summary>
        public static bool IsNumericPrefixChar(char value)
        {
            switch (value)
            {
                case 'B':
                case 'X':
                case 'b':
                case 'd':
                case 'o':
                case 'x':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Initialize does exactly what Reset does.
        /// </summary>
        public static void Initialize() => Reset();
        /// <summary>
        /// Clears JavaToCPlus.CodeMap only; none of this class's own collections are touched.
        /// </summary>
        public static void Release() => JavaToCPlus.CodeMap.Clear();
        /// <summary>
        /// The members from here to the end pass their arguments unchanged to the methods above and
        /// behave exactly like them.
        /// </summary>
        public static string GetPointerSymbol(string type, bool isOutParameter) => PointerSuffix(type, isOutParameter);
        public static string FormatSymbol(string pointer) => PointerSpacing(pointer);
        public static string GetArrayType(string elementType, string brackets, string genericArguments, string pointer) => ArrayTypeName(elementType, brackets, genericArguments, pointer);
        public static bool SkipsOverride(string line, string methodName) => IsObjectMethodOverride(line, methodName);
        public static bool IsPassedByReference(string typeName, bool hasGenericArguments) => IsStdGenericType(typeName, hasGenericArguments);
        public static void GetParameterPassing(string type, bool isString, bool isStdGeneric, bool unused, bool isModified, bool constForStdTypes, bool forceConstReference, out bool isConst, out bool passByReference) => GetParameterQualifiers(type, isString, isStdGeneric, unused, isModified, constForStdTypes, forceConstReference, out isConst, out passByReference);
    }
}
