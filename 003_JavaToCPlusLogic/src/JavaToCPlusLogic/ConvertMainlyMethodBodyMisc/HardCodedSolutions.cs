/*
 * Rewrites single lines of Java method-body text into C++ by string surgery rather than by
 * parsing. Fixed tables cover Math and Character calls. Two static dictionaries, filled once by
 * the static constructor and refreshed by AddObjectEntryToJavaToCHardCodedEntries, map Java class
 * names to their C++ replacements. The public routines take the line by ref and rewrite it in
 * place. Those that also take startIndex/endIndex work on one occurrence of a variable and move
 * the indices to the variable's new position, so the caller can keep scanning. Loops quit when
 * AppCore.StopRequested is set. Needed helper classes are registered through RequiredHelpers, and
 * constructs with no translation are recorded through TranslationRisk.AddComment.
 */
namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JavaToCPlusTranslator;
using TypeConverter = TypeLookup;

//This class supports some hard-coded solutions that are applied within the method body scope.
internal static class HardCodedSolutions
{
    //This helps convert Math.sin, Math.cos, etc.
    private static readonly Dictionary<string, string> MathOneToOneMethodsDictionary = new Dictionary<string, string>()
    {
        { "abs", "std::abs" },
        { "acos", "std::acos" },
        { "asin", "std::asin" },
        { "atan", "std::atan" },
        { "atan2", "std::atan2" },
        { "cbrt", "std::cbrt" },
        { "ceil", "std::ceil" },
        { "cos", "std::cos" },
        { "cosh", "std::cosh" },
        { "exp", "std::exp" },
        { "expm1", "std::expm1" },
        { "floor", "std::floor" },
        { "hypot", "std::hypot" },
        { "IEEEremainder", "std::remainder" },
        { "log", "std::log" },
        { "log10", "std::log10" },
        { "log1p", "std::log1p" },
        { "max", "std::max" },
        { "min", "std::min" },
        { "pow", "std::pow" },
        { "sin", "std::sin" },
        { "sinh", "std::sinh" },
        { "sqrt", "std::sqrt" },
        { "tan", "std::tan" },
        { "tanh", "std::tanh" },
    };

    /// <summary>
    /// Maps Java Character static method names to the std:: classification and case functions that
    /// replace them. ConvertCharacterMethods first qualifies bare names when Character is
    /// statically imported, then swaps each whole-word "Character." + key for the value. For
    /// example, Character.isLetter(c) becomes std::isalpha(c).
    /// </summary>
    private static readonly Dictionary<string, string> CharacterMethodsDictionary = new Dictionary<string, string>()
    {
        { "isDigit", "std::isdigit" },
        { "isISOControl", "std::iscntrl" },
        { "isLetter", "std::isalpha" },
        { "isLetterOrDigit", "std::isalnum" },
        { "isLowerCase", "std::islower" },
        { "isUpperCase", "std::isupper" },
        { "isWhitespace", "std::isspace" },
        { "toLowerCase", "std::tolower" },
        { "toUpperCase", "std::toupper" },
    };

    /// <summary>
    /// Keyed by fully qualified Java name such as "java.util.ArrayList". Each value is the
    /// NodeConvertedExpression built from the package, the qualified name, the simple class name
    /// and the C++ replacement. AddJavaToCHardCodedEntries overwrites an existing key, so the last
    /// registration for a name wins.
    /// </summary>
    private static readonly Dictionary<string, NodeConvertedExpression> ExpressionPackageNameToUsedDictionary = new Dictionary<string, NodeConvertedExpression>();
    /// <summary>
    /// Maps a simple class name back to its qualified key, so GetConvertedTypeName resolves
    /// "ArrayList" as well as "java.util.ArrayList". Entries are added with TryAdd, so the first
    /// qualified name registered for a simple name is the one kept.
    /// </summary>
    private static readonly Dictionary<string, string> ExpressionClassNameToHeaderDictionary = new Dictionary<string, string>();

    /// <summary>
    /// ConvertStringBuilderMethods writes this name in place of a StringBuilder's toString(). It
    /// has no lowercase "toString" in it, so the toString scans in ConvertParseAndValueOf pass over
    /// those calls and neither rewrite nor flag them. That method's last step turns the name back
    /// into "toString".
    /// </summary>
    private const string StringBuilderToStringName = "stringBuilderToString";

    /// <summary>
    /// The Object entry reads Options.CPlusOptions.UseStdAny. ConversionLifecycle.Initialize calls
    /// AddObjectEntryToJavaToCHardCodedEntries at the start of each conversion, which replaces it.
    /// </summary>
    static HardCodedSolutions()
    {
        // Both name dictionaries are filled here, before any static member can read them.
        AddJavaToCHardCodedEntries();
    }

    /// <summary>
    /// Returns true only when concepts are enabled and the line contains "requires" together with
    /// std::derived_from, std::default_constructible or std::default_initializable as a whole word.
    /// For example, "requires std::derived_from&lt;T, Base&gt;" gives true, but the same line with
    /// UseConcepts off gives false.
    /// </summary>
    public static bool UndefinedRequiresMethodForBase(string lineStr)
    {
        // The plain Contains test runs first, so the three whole-word scans only run on lines that
        // can match.
        if (Options.CPlusOptions.UseConcepts && lineStr.Contains("requires"))
        {
            if (Util.IndexOfWholeWord(lineStr, "std::derived_from", 0, true) > -1 || Util.IndexOfWholeWord(lineStr, "std::default_constructible", 0, true) > -1 || Util.IndexOfWholeWord(lineStr, "std::default_initializable", 0, true) > -1)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Splits the qualified name at the first dot that is followed by an uppercase letter. Trace
    /// for "java.util.ArrayList": the dot at 4 precedes 'u' and is skipped; the dot at 9 precedes
    /// 'A', giving package "java.util" and class "ArrayList". A name with no such dot leaves both
    /// parts empty, and nothing is registered.
    /// </summary>
    private static void AddJavaToCHardCodedEntries(string javaPackageClassName, string cPlusHeader)
    {
        string packageName = "";
        string className = "";
        int index = -1;
        while ((index = javaPackageClassName.IndexOf('.', index + 1)) > -1)
        {
            if (char.IsUpper(javaPackageClassName[index + 1]))
            {
                packageName = javaPackageClassName.Substring(0, index);
                className = javaPackageClassName.Substring(index + 1);
                break;
            }
        }

        if (packageName.Length > 0 && className.Length > 0)
        {
            // Overwriting rather than calling Add lets java.lang.Object be registered again on
            // each conversion without a duplicate-key exception.
            if (ExpressionPackageNameToUsedDictionary.ContainsKey(javaPackageClassName))
                ExpressionPackageNameToUsedDictionary[javaPackageClassName] = new NodeConvertedExpression(packageName, javaPackageClassName, className, cPlusHeader);
            else
                ExpressionPackageNameToUsedDictionary.Add(javaPackageClassName, new NodeConvertedExpression(packageName, javaPackageClassName, className, cPlusHeader));
            // TryAdd leaves an existing simple-name entry alone. A re-registered class keeps
            // pointing at the same qualified key, whose value was just replaced above.
            ExpressionClassNameToHeaderDictionary.TryAdd(className, javaPackageClassName);
        }
    }

    /// <summary>
    /// Several Java names share one C++ target. For example, ArrayList, Vector, List and Iterable
    /// all become std::vector, and StringBuffer shares StringBuilder's target. Object is registered
    /// first through its own method because its target depends on an option.
    /// </summary>
    private static void AddJavaToCHardCodedEntries()
    {
        AddObjectEntryToJavaToCHardCodedEntries();

        AddJavaToCHardCodedEntries("java.lang.Class", "std::type_info");
        AddJavaToCHardCodedEntries("java.util.Optional", "std::optional");
        AddJavaToCHardCodedEntries("java.lang.RuntimeException", "std::runtime_error");
        AddJavaToCHardCodedEntries("java.lang.Throwable", "std::runtime_error");
        AddJavaToCHardCodedEntries("java.lang.Exception", "std::runtime_error");
        AddJavaToCHardCodedEntries("java.lang.IllegalArgumentException", "std::invalid_argument");
        AddJavaToCHardCodedEntries("java.lang.IndexOutOfBoundsException", "std::out_of_range");
        AddJavaToCHardCodedEntries("java.lang.ArrayIndexOutOfBoundsException", "std::out_of_range");
        AddJavaToCHardCodedEntries("java.lang.StringBuilder", "StringBuilder");
        AddJavaToCHardCodedEntries("java.lang.StringBuffer", "StringBuilder");
        AddJavaToCHardCodedEntries("java.util.TreeMap", "std::map");
        AddJavaToCHardCodedEntries("java.util.ArrayList", "std::vector");
        AddJavaToCHardCodedEntries("java.util.Vector", "std::vector");
        AddJavaToCHardCodedEntries("java.util.List", "std::vector");
        AddJavaToCHardCodedEntries("java.lang.Iterable", "std::vector");
        AddJavaToCHardCodedEntries("java.util.LinkedList", "std::list");
        AddJavaToCHardCodedEntries("java.util.Deque", "std::list");
        AddJavaToCHardCodedEntries("java.util.Queue", "std::list");
        AddJavaToCHardCodedEntries("java.util.ArrayDeque", "std::list");
        AddJavaToCHardCodedEntries("java.util.Hashtable", "std::unordered_map");
        AddJavaToCHardCodedEntries("java.util.HashMap", "std::unordered_map");
        AddJavaToCHardCodedEntries("java.util.Map", "std::unordered_map");
        AddJavaToCHardCodedEntries("java.util.Stack", "std::stack");
        AddJavaToCHardCodedEntries("java.util.TreeSet", "std::set");
        AddJavaToCHardCodedEntries("java.util.HashSet", "std::unordered_set");
        AddJavaToCHardCodedEntries("java.lang.String", "std::wstring");
    }

    /// <summary>
    /// Picks std::any or Object as the target according to UseStdAny. Since registration
    /// overwrites, calling this again after the option changes replaces the earlier Object target
    /// in the qualified-name map.
    /// </summary>
    public static void AddObjectEntryToJavaToCHardCodedEntries()
    {
        if (Options.CPlusOptions.UseStdAny)
        {
            AddJavaToCHardCodedEntries("java.lang.Object", "std::any");
            return;
        }

        AddJavaToCHardCodedEntries("java.lang.Object", "Object");
    }

    /// <summary>
    /// Tries the qualified name first, then the simple class name. For "HashMap", the class map
    /// gives "java.util.HashMap", whose expression then converts the name. An empty result means no
    /// hard-coded mapping exists, so callers must check for it.
    /// </summary>
    public static string GetConvertedTypeName(string name)
    {
        if (ExpressionPackageNameToUsedDictionary.ContainsKey(name))
            return ExpressionPackageNameToUsedDictionary[name].GetConvertedName(name);

        // The second lookup relies on every simple-name entry having a qualified entry. This holds
        // because both are written in the same registration step.
        if (ExpressionClassNameToHeaderDictionary.ContainsKey(name))
        {
            string javaPackageClassName = ExpressionClassNameToHeaderDictionary[name];
            return ExpressionPackageNameToUsedDictionary[javaPackageClassName].GetConvertedName(name);
        }

        return "";
    }

    /// <summary>
    /// Runs every registered expression's rewrite over the line in turn. Each one sees the text as
    /// left by the ones before it.
    /// </summary>
    public static void ConvertHardCodedEntries(ref string mStr)
    {
        foreach (string key in ExpressionPackageNameToUsedDictionary.Keys)
        {
            if (AppCore.StopRequested)
                return;

            ExpressionPackageNameToUsedDictionary[key].ConvertExpression(ref mStr);
        }
    }

    /// <summary>
    /// Works in two passes. First, each whole-word occurrence of every known string variable goes
    /// through ConvertStringInstanceMethods. Then each string literal is swapped for a placeholder
    /// identifier so the same instance-method conversions can treat the literal like a variable,
    /// after which the literal is put back.
    /// </summary>
    public static void ConvertStringMethods(ref string mStr)
    {
        foreach (string variableName in LocalVariables.StringVariableNames)
        {
            int index = -1;
            // ConvertStringInstanceMethods moves index to the variable's position in the rewritten
            // line, so the next search starts just past it instead of rescanning text that was
            // replaced.
            while ((index = Util.IndexOfWholeWord(mStr, variableName, index + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                int endIndex = index + variableName.Length;
                // Identity checks are turned off here, so == and != after a string variable are
                // not reported in this pass.
                ConvertStringInstanceMethods(ref mStr, variableName, ref index, ref endIndex, true);
            }
        }

        int quoteIndex = -1;
        while ((quoteIndex = Util.IndexOfOutsideQuotes(mStr, "\"", quoteIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int closingQuoteIndex = Util.IndexOfClosingQuote(mStr, quoteIndex);
            // A literal that ends the line has nothing after it to convert. The scan then just
            // jumps past its closing quote.
            if (closingQuoteIndex + 1 < mStr.Length)
            {
                bool followedByDot = mStr[closingQuoteIndex + 1] == '.';
                // A literal followed by ".ToString()" only loses that call, because the literal is
                // already string text. The scan resumes at the closing quote.
                if (followedByDot && Util.StartsWith(mStr, closingQuoteIndex + 1, ".ToString()", false, true))
                {
                    mStr = mStr.Remove(closingQuoteIndex + 1, ".ToString()".Length);
                    quoteIndex = closingQuoteIndex;
                    continue;
                }

                string literal = mStr.Substring(quoteIndex, 1 + closingQuoteIndex - quoteIndex);
                // The placeholder lets the identifier-based conversions match a literal. For
                // example, "abc".startsWith(p) is handled as uniquetempvar.startsWith(p).
                mStr = StringUtil.ReplaceRange(mStr, quoteIndex, literal.Length, "uniquetempvar");
                int tempEndIndex = quoteIndex + "uniquetempvar".Length;
                int tempStartIndex = quoteIndex;
                ConvertStringInstanceMethods(ref mStr, "uniquetempvar", ref tempStartIndex, ref tempEndIndex, true);
                // A member access left on the placeholder becomes one on a constructed
                // std::wstring, because a C++ literal has no members. For example,
                // uniquetempvar.find(x) becomes (std::wstring("abc")).find(x). Every other
                // placeholder, such as one moved into a helper call's arguments, gets the bare
                // literal back.
                mStr = Util.ReplaceWholeWord(mStr, "uniquetempvar.", "(std::wstring(" + literal + ")).", true, true);
                mStr = mStr.Replace("uniquetempvar", literal);
                // Rewriting may move the literal, so the opening quote is searched for again from
                // the same start. The closing quote is then computed from the literal's known
                // length rather than searched for.
                quoteIndex = Util.IndexOfOutsideQuotes(mStr, "\"", quoteIndex, true);
                closingQuoteIndex = quoteIndex + literal.Length - 1;
                if (followedByDot)
                    continue;
            }

            // Continuing after the closing quote keeps the literal's contents from being scanned
            // as code.
            quoteIndex = closingQuoteIndex;
        }
    }

    /// <summary>
    /// Converts System.in.read to std::getwchar. An assignment from new
    /// Scanner(System.in).nextLine() becomes std::getline(std::wcin, var). For a declaration, the
    /// declaration without its initializer goes into extraLines, because getline needs an existing
    /// variable. Trace: "String s = new Scanner(System.in).nextLine();" adds "\r\nString s;" to
    /// extraLines and leaves "std::getline(std::wcin, s);".
    /// </summary>
    public static void ConvertSystemInRead(ref string mStr, bool usingStaticSystemImplied, bool isDeclaration, StringBuilder extraLines)
    {
        // Every pattern handled here contains a dot, so lines without one are returned untouched.
        if (mStr.IndexOf('.') == -1)
            return;

        // With System statically imported, bare "in.read" is qualified first, so the next
        // replacement covers both spellings.
        if (usingStaticSystemImplied)
            mStr = Util.ReplaceWholeWord(mStr, "in.read", "System.in.read", false, true);
        mStr = Util.ReplaceWholeWord(mStr, "System.in.read", "std::getwchar", true, true);
        // The fully qualified Scanner form is reduced to the short form, so the single search
        // below finds both.
        mStr = Util.ReplaceWholeWord(mStr, "new java.util.Scanner(System.in).nextLine()", "new Scanner(System.in).nextLine()", true, true);

        int scannerIndex = Util.IndexOfWholeWord(mStr, "new Scanner(System.in).nextLine()", 0, true);
        // Only the assignment form, with '=' just before "new Scanner", is converted. A Scanner
        // read used any other way, such as inside a call, keeps its Java text.
        if (scannerIndex > -1 && Util.PreviousNonWhiteSpaceChar(mStr, scannerIndex - 1) == '=')
        {
            int equalsIndex = mStr.LastIndexOf('=', scannerIndex);
            string target = mStr.Substring(0, equalsIndex).Trim();
            string variableName;
            if (isDeclaration)
                variableName = IdentifierUtil.GetDeclaredVariableName(target, -1);
            else
                variableName = target;

            if (variableName.Length > 0)
            {
                // Searching back from the '=' for the target text finds where the assignment
                // starts, so leading indentation before it is kept.
                int startIndex = StringUtil.LastIndexOfOrdinal(mStr, target, equalsIndex);
                int endIndex = StringUtil.IndexOfOrdinal(mStr, "nextLine()", scannerIndex) + "nextLine()".Length;
                if (isDeclaration)
                {
                    // The text before '=' still carries the indentation and the declared type, so
                    // it is reused as the standalone declaration.
                    string declaration = mStr.Substring(0, equalsIndex).TrimEnd() + ";";
                    extraLines.Append("\r\n" + declaration);
                }

                mStr = StringUtil.ReplaceRange(mStr, startIndex, endIndex - startIndex, "std::getline(std::wcin, " + variableName + ")");
            }
        }
    }

    /// <summary>
    /// Acts only on lines that begin with System.out.print( or System.out.println(. A single
    /// argument becomes a wide-stream insertion: System.out.println("x=" + x) turns into std::wcout
    /// &lt;&lt; "x=" &lt;&lt; x &lt;&lt; std::endl. An empty println() becomes just std::wcout
    /// &lt;&lt; std::endl, an empty print() is left alone, and two or more arguments only get the
    /// call renamed.
    /// </summary>
    public static void ConvertSystemOutPrint(ref string mStr, bool usingStaticSystemImplied)
    {
        // Under a static import of System, bare out.print and out.println are qualified first, so
        // the checks below see the full form.
        if (usingStaticSystemImplied)
        {
            mStr = Util.ReplaceWholeWord(mStr, "out.print", "System.out.print", false, true);
            mStr = Util.ReplaceWholeWord(mStr, "out.println", "System.out.println", false, true);
        }

        // The '(' right after the name keeps the two flags exclusive, since "print(" is not a
        // prefix of "println(".
        bool isPrint = Util.StartsWith(mStr, 0, "System.out.print(", true, true);
        bool isPrintln = Util.StartsWith(mStr, 0, "System.out.println(", true, true);
        if (isPrint || isPrintln)
        {
            int printIndex = StringUtil.IndexOfOrdinal(mStr, "System.out.print");
            int openParenIndex = mStr.IndexOf('(', printIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            // An unbalanced call, such as one that continues on the next line, leaves the line
            // unchanged.
            if (closeParenIndex == -1)
                return;

            string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
            if (parameters.Length == 0)
            {
                if (isPrintln)
                    mStr = Util.LeadingWhiteSpace(mStr) + "std::wcout << std::endl;";
                return;
            }

            List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
            if (paramList.Count == 1)
            {
                string argument = paramList[0].Trim();
                int plusIndex = -1;
                // Each '+' outside quotes becomes "<<". A "++" pair is stepped over as a whole, so
                // an increment never turns into "<<<<". A '+' inside square or round brackets is
                // arithmetic within a subexpression and stays. For example, "sum " + (a + b)
                // becomes "sum " << (a + b).
                while ((plusIndex = Util.IndexOfOutsideQuotes(argument, '+', plusIndex + 1)) > -1)
                {
                    if (AppCore.StopRequested)
                        return;

                    if (plusIndex + 1 < argument.Length && argument[plusIndex + 1] == '+')
                        plusIndex++;
                    else if (!MiscUtil.IsWithinBrackets(argument, plusIndex, BracketType.Square) && !MiscUtil.IsWithinBrackets(argument, plusIndex, BracketType.Round))
                        argument = StringUtil.ReplaceCharAt(argument, plusIndex, "<<");
                }

                string output = "std::wcout << " + argument;
                if (isPrintln)
                    output += " << std::endl";
                // The range runs from the start of "System.out.print" through the call's ')', so
                // any trailing ';' and the indentation survive.
                mStr = StringUtil.ReplaceRange(mStr, printIndex, 1 + closeParenIndex - printIndex, output);
                return;
            }

            // Calls with several arguments are not regrouped. Only the name is swapped, and the
            // argument list is kept as written.
            if (paramList.Count >= 2)
            {
                if (Util.IndexOfWholeWord(mStr, "System.out.print", 0, true) > -1)
                    mStr = Util.ReplaceWholeWord(mStr, "System.out.print", "std::wcout.put", true, true);
                if (Util.IndexOfWholeWord(mStr, "System.out.println", 0, true) > -1)
                    mStr = Util.ReplaceWholeWord(mStr, "System.out.println", "puts", true, true);
            }
        }
    }

    /// <summary>
    /// Reports each explicit argument index in a Java format string. For "%2$s", the digits run
    /// from just after '%' to the '$', and "2$" goes into the translation-risk comment. A "%%"
    /// escape loses its second '%' in this local copy, so it is not read as the start of a
    /// specifier. The caller's string is never changed.
    /// </summary>
    private static void CheckFormatArgumentIndexes(string formatString)
    {
        int percentIndex = -1;
        while ((percentIndex = StringUtil.IndexOfOrdinal(formatString, "%", percentIndex + 1)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            if (formatString[percentIndex + 1] == '%')
            {
                formatString = formatString.Remove(percentIndex + 1, 1);
            }
            else
            {
                for (int i = percentIndex + 1; i < formatString.Length; i++)
                {
                    if (!char.IsDigit(formatString[i]))
                    {
                        // The first non-digit ends the check. Only a '$' marks an index, so in
                        // "%5d" the 5 is read as a width and nothing is reported.
                        if (formatString[i] != '$')
                            break;

                        string argumentIndex = formatString.Substring(percentIndex + 1, i - percentIndex);
                        TranslationRisk.AddComment(ExceptionMessageStrings.NotAllowedToSpecifyArgumentIndexInFormatSpecifiers, argumentIndex);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Renames System.out.printf to C's printf and leaves the arguments as written. The only other
    /// step is the argument-index check, which runs when the first argument is a quoted literal and
    /// at least one more argument follows it.
    /// </summary>
    public static void ConvertSystemOutPrintf(ref string mStr, bool usingStaticSystemImplied)
    {
        if (usingStaticSystemImplied)
            mStr = Util.ReplaceWholeWord(mStr, "out.printf", "System.out.printf", false, true);

        int printfIndex = Util.IndexOfWholeWord(mStr, "System.out.printf", 0, true);
        if (printfIndex > -1)
        {
            mStr = Util.ReplaceWholeWord(mStr, "System.out.printf", "printf", false, true);
            // After the rename, printf starts at printfIndex, so this position lies just past the
            // new name, where the '(' should be.
            if (Util.NextNonWhiteSpaceChar(mStr, printfIndex + "printf".Length) == '(')
            {
                int openParenIndex = mStr.IndexOf('(', printfIndex);
                string parameters = MiscUtil.GetTextWithinParens(mStr, openParenIndex);
                if (parameters.Length > 0)
                {
                    List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
                    if (paramList.Count > 1 && StringUtil.StartsWithOrdinal(paramList[0].TrimStart(), "\""))
                        CheckFormatArgumentIndexes(paramList[0].Trim());
                }
            }
        }
    }

    /// <summary>
    /// For each table key under a static import, a bare "isDigit(" is first turned into
    /// "Character.isDigit(", so one replacement then handles both spellings.
    /// </summary>
    public static void ConvertCharacterMethods(ref string mStr, bool usingStaticCharacterImplied)
    {
        // With no dot and no static import there can be no "Character." reference, so the line is
        // skipped.
        if (mStr.IndexOf('.') == -1 && !usingStaticCharacterImplied)
            return;

        if (Util.IndexOfWholeWord(mStr, "Character.", 0, true) > -1 || usingStaticCharacterImplied)
        {
            foreach (string key in CharacterMethodsDictionary.Keys)
            {
                if (usingStaticCharacterImplied)
                    mStr = Util.ReplaceWholeWord(mStr, key + "(", "Character." + key + "(", true, true);
                if (Util.IndexOfWholeWord(mStr, "Character." + key, 0, true) > -1)
                    mStr = Util.ReplaceWholeWord(mStr, "Character." + key, CharacterMethodsDictionary[key], true, true);
            }
        }
    }

    /// <summary>
    /// With one argument, the "String.format" name and its parentheses are removed and the argument
    /// stays, so String.format("abc") becomes "abc". With more arguments and a quoted format
    /// string, the specifiers are rewritten and the call is renamed std::format. A non-literal
    /// format string leaves the call unchanged.
    /// </summary>
    public static void ConvertStringFormat(ref string mStr)
    {
        int index = -1;
        while ((index = Util.IndexOfWholeWord(mStr, "String.format(", index + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', index);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex == -1)
                return;

            string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
            // An empty String.format() is skipped, and the search continues after it.
            if (parameters.Length == 0)
                continue;

            List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
            if (paramList.Count == 1)
            {
                // The removals go from right to left, so each index still points at its character
                // when its turn comes.
                mStr = mStr.Remove(closeParenIndex, 1);
                mStr = mStr.Remove(openParenIndex, 1);
                mStr = mStr.Remove(index, "String.format".Length); //just remove "String.format" and keep rest
            }
            else
            {
                string formatString = paramList[0].Trim();

                if (TypeInference.IsStringExpression(formatString) && Util.IsQuotedString(formatString))
                {
                    string formatString2 = ConvertJavaFormatSpecifiersToCSharp(formatString);
                    // The literal lies after index, so replacing it first leaves index still
                    // pointing at "String.format" for the rename.
                    mStr = Util.ReplaceText(mStr, formatString, formatString2, false, true);

                    mStr = StringUtil.ReplaceRange(mStr, index, "String.format".Length, "std::format");
                }
            }
        }
    }

    /// <summary>
    /// Literal braces are doubled first, so "{x}" becomes "{{x}}" and std::format does not read it
    /// as a field. Each %-specifier is parsed by ConversionHelper.ProcessSpecifier and replaced by
    /// a "{index:spec}" field. A conversion letter with no mapping returns the string as it stood
    /// before that specifier, so earlier specifiers stay converted, and adds a risk comment. A stop
    /// request returns an empty string.
    /// </summary>
    private static string ConvertJavaFormatSpecifiersToCSharp(string formatString)
    {
        string resultString = formatString;

        resultString = resultString.Replace("{", "{{");
        resultString = resultString.Replace("}", "}}");

        int formatNum = 1;
        int specifierIndex = -1;
        while ((specifierIndex = resultString.IndexOf('%', specifierIndex + 1)) > -1)
        {
            if (AppCore.StopRequested)
                return "";

            if (specifierIndex + 1 < resultString.Length)
            {
                if (resultString[specifierIndex + 1] == '%')
                {
                    // Removing the second '%' of "%%" leaves a single '%'. The next search starts
                    // past it, so it is not read again as a specifier.
                    resultString = resultString.Remove(specifierIndex + 1, 1);
                }
                else
                {
                    // This snapshot is what the default branch returns if the conversion letter
                    // turns out to be unsupported.
                    string testResultString = resultString;

                    ConversionHelper.ProcessSpecifier(ref resultString, specifierIndex, formatNum,
                        out int specifierEndIndex, out bool leftJust, out int argumentIndex, out string width, out string precision, out bool fillWithZeroes, out char conversion);

                    char conversion2;
                    switch (conversion)
                    {
                        // A specifier whose conversion comes back as '\0' is emitted as 's'.
                        case '\0':
                            conversion2 = 's';
                            break;
                        case 'a':
                        case 'A':
                        case 'b':
                        case 'B':
                        case 'c':
                        case 'd':
                        case 'e':
                        case 'E':
                        case 'f':
                        case 'g':
                        case 'G':
                        case 'o':
                        case 's':
                        case 'x':
                        case 'X':
                            conversion2 = conversion;
                            break;
                        default:
                            TranslationRisk.AddComment(ExceptionMessageStrings.JavaFormatSpecifierCannotBeConverted);
                            return testResultString;
                    }

                    //now convert it into a std::format specifier
                    string conversionSpecifier = "{" + (argumentIndex - 1);
                    // ProcessSpecifier is given formatNum, which starts at 1, and std::format
                    // fields count from 0, hence the minus one. For example, with argument 1
                    // reported, the field begins "{0".
                    conversionSpecifier += ":";

                    // Zero fill, or a conversion that CommonConversions counts as numeric, gets
                    // '<' for left-justified or '>' otherwise, preceded by fill '0' only for zero
                    // fill. The width and precision then follow the std::format fill-and-align part.
                    if (fillWithZeroes || CommonConversions.IsNumericConversion(conversion2))
                    {
                        if (fillWithZeroes)
                            conversionSpecifier += "0";
                        if (leftJust)
                            conversionSpecifier += "<";
                        else
                            conversionSpecifier += ">";
                    }

                    // Trace, assuming argument 1 and that 'f' counts as numeric: "%8.2f" becomes
                    // "{0:>8.2f}", "%-8.2f" becomes "{0:<8.2f}", and "%08.2f" becomes
                    // "{0:0>8.2f}".
                    if (width.Length > 0)
                        conversionSpecifier += width;

                    if (precision.Length > 0)
                        conversionSpecifier += "." + precision;

                    if (conversion2 != '\0')
                        conversionSpecifier += conversion2;

                    conversionSpecifier += "}";

                    // The range runs from the '%' through specifierEndIndex inclusive. The next
                    // search starts inside the new field, which holds no '%'.
                    resultString = StringUtil.ReplaceRange(resultString, specifierIndex, (1 + specifierEndIndex) - specifierIndex, conversionSpecifier);

                    // Only real specifiers advance the count; a "%%" escape does not.
                    formatNum++;
                }
            }
        }

        return resultString;
    }

    /// <summary>
    /// Runs only when wrapper types are held as std::optional. For each getter in
    /// WrapperTypes.OptionalGetters, an occurrence of "." + getter is replaced by ".value()" when
    /// the object before it is a variable whose basic type equals the type that getter maps to.
    /// Getters on other types, or on unknown objects, are left as written.
    /// </summary>
    private static void ConvertOptionalGetters(ref string mStr)
    {
        if (!Options.JavaToCSharpConversionOptions.UseStdOptionalForWrapperTypes)
            return;

        foreach (string getterName in WrapperTypes.OptionalGetters.Keys)
        {
            int index = -1;
            while ((index = Util.IndexOfOutsideQuotes(mStr, "." + getterName, index + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                // index + 1 skips the dot, so the object text is read from just before the member
                // name.
                string target = ExpressionScanner.GetObjectBefore(mStr, index + 1);
                if (target.Length > 0 && TypeInference.TryGetVariableType(target, out string targetType, out string targetTypeArguments, out string targetPointer, false, false))
                {
                    BasicType optionalType = WrapperTypes.OptionalGetters[getterName];
                    if (TypeInference.GetBasicType(targetType) == optionalType)
                        mStr = StringUtil.ReplaceRange(mStr, index, ("." + getterName).Length, ".value()");
                }
            }
        }
    }

    /// <summary>
    /// Works in this order: the NaN and infinity names, Math.round, Math.rint, the constants Math.E
    /// and Math.PI, then the one-to-one table. A cmath include is recorded whenever a replacement
    /// comes from cmath. requiresMathDefines is set when the M_E or M_PI macros are emitted, so the
    /// caller knows the line needs them.
    /// </summary>
    public static void ConvertMathMethods(ref string mStr, bool usingStaticMathImplied, IncludeTracker includes, ref bool requiresMathDefines)
    {
        if (mStr.IndexOf('.') == -1 && !usingStaticMathImplied)
            return;

        // The Double and Float spellings map to the same C names, so one loop covers both.
        foreach ((string javaName, string cPlusName) in new[] { ("Double.NaN", "NAN"), ("Float.NaN", "NAN"), ("Double.isNaN", "std::isnan"), ("Float.isNaN", "std::isnan"), ("Double.isInfinite", "std::isinf"), ("Float.isInfinite", "std::isinf") })
        {
            if (Util.IndexOfWholeWord(mStr, javaName, 0, true) > -1)
            {
                mStr = Util.ReplaceWholeWord(mStr, javaName, cPlusName, true, true);
                includes.AddCMathInclude();
            }
        }

        if (usingStaticMathImplied)
            mStr = Util.ReplaceWholeWord(mStr, "round(", "Math.round(", true, true);

        int roundIndex = -1;
        // Java's round returns int for a float argument and long for a double. The cast follows
        // the inferred argument type: Math.round(x) first becomes Math.round(x)), with an extra
        // ')' added, then static_cast<int>(std::round(x)) or
        // static_cast<CvtCoreTempLong>(std::round(x)). The ')' goes in before the name is
        // replaced, because the name lies earlier in the line and so closeParenIndex stays valid.
        while ((roundIndex = Util.IndexOfWholeWord(mStr, "Math.round(", roundIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', roundIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                mStr = mStr.Insert(closeParenIndex, ")");
                if (TypeInference.InferBasicType(argument) == BasicType.Float)
                    mStr = StringUtil.ReplaceRange(mStr, roundIndex, "Math.round".Length, "static_cast<int>(std::round");
                else
                    mStr = StringUtil.ReplaceRange(mStr, roundIndex, "Math.round".Length, "static_cast<CvtCoreTempLong>(std::round");
                includes.AddCMathInclude();
            }
        }

        // Java's rint rounds halves to the even neighbour. The call keeps its argument list and
        // only changes to the banker's-rounding helper's round, which is registered as required.
        int rintIndex = -1;
        while ((rintIndex = Util.IndexOfWholeWord(mStr, "Math.rint(", rintIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', rintIndex);
            if (MiscUtil.IndexOfEndingParen(mStr, openParenIndex) > -1)
            {
                mStr = StringUtil.ReplaceRange(mStr, rintIndex, "Math.rint".Length, HelperClasses.BankersRoundingHelperClassName + "::round");
                RequiredHelpers.Add(HelperType.BankersRounding);
            }
        }

        if (Util.IndexOfWholeWord(mStr, "Math.E", 0, true) > -1)
        {
            // With std::numbers enabled, the C++20 constant is used and no macro is needed.
            // Otherwise M_E is emitted, which needs the cmath include and the math-defines flag.
            if (Options.CPlusOptions.UseStdNumbers)
            {
                mStr = Util.ReplaceWholeWord(mStr, "Math.E", "std::numbers::e", true, true);
            }
            else
            {
                mStr = Util.ReplaceWholeWord(mStr, "Math.E", "M_E", true, true);
                includes.AddCMathInclude();
                requiresMathDefines = true;
            }
        }

        if (Util.IndexOfWholeWord(mStr, "Math.PI", 0, true) > -1)
        {
            if (Options.CPlusOptions.UseStdNumbers)
            {
                mStr = Util.ReplaceWholeWord(mStr, "Math.PI", "std::numbers::pi", true, true);
            }
            else
            {
                mStr = Util.ReplaceWholeWord(mStr, "Math.PI", "M_PI", true, true);
                includes.AddCMathInclude();
                requiresMathDefines = true;
            }
        }

        // Under a static import of Math, bare names are qualified first, so "sqrt(x)" becomes
        // "Math.sqrt(x)" and then "std::sqrt(x)". Whole-word matching keeps "Math.log" from
        // matching inside "Math.log10".
        if (Util.IndexOfWholeWord(mStr, "Math.", 0, true) > -1 || usingStaticMathImplied)
        {
            foreach (string key in MathOneToOneMethodsDictionary.Keys)
            {
                if (usingStaticMathImplied)
                    mStr = Util.ReplaceWholeWord(mStr, key + "(", "Math." + key + "(", true, true);
                if (Util.IndexOfWholeWord(mStr, "Math." + key, 0, true) > -1)
                {
                    // max and min are not counted as needing the cmath include.
                    if (key != "max" && key != "min")
                        includes.AddCMathInclude();
                    mStr = Util.ReplaceWholeWord(mStr, "Math." + key, MathOneToOneMethodsDictionary[key], true, true);
                }
            }
        }
    }

    /// <summary>
    /// Each Java SIZE constant becomes a sizeof of the mapped C++ type. Thread.sleep and
    /// System.exit, each with one argument, become delay and exit. Lines without a dot cannot hold
    /// any of these and are skipped.
    /// </summary>
    public static void ConvertSizeConstantsAndSystemMethods(ref string mStr)
    {
        if (mStr.IndexOf('.') == -1)
            return;

        mStr = Util.ReplaceWholeWord(mStr, "Character.SIZE", "sizeof(wchar_t)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Double.SIZE", "sizeof(double)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Float.SIZE", "sizeof(float)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Byte.SIZE", "sizeof(CvtCoreTempSignedChar)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Integer.SIZE", "sizeof(int)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Long.SIZE", "sizeof(CvtCoreTempLong)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Short.SIZE", "sizeof(short)", true, true);
        MethodReplacer.ReplaceStaticMethod(ref mStr, "Thread.sleep", "delay", 1);
        MethodReplacer.ReplaceStaticMethod(ref mStr, "System.exit", "exit", 1);
    }

    /// <summary>
    /// Java's infinities map to numeric_limits infinity(), with a leading minus for the negative
    /// ones. Double.MIN_VALUE and Float.MIN_VALUE are the smallest positive values in Java, so they
    /// map to DBL_TRUE_MIN and FLT_TRUE_MIN rather than to numeric_limits min(). The integer
    /// MIN_VALUE constants, which are the most negative values, do use numeric_limits min().
    /// </summary>
    public static void ConvertNumericLimits(ref string mStr)
    {
        if (mStr.IndexOf('.') == -1)
            return;

        mStr = Util.ReplaceWholeWord(mStr, "Double.POSITIVE_INFINITY", "std::numeric_limits<double>::infinity()", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Float.POSITIVE_INFINITY", "std::numeric_limits<float>::infinity()", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Double.NEGATIVE_INFINITY", "-std::numeric_limits<double>::infinity()", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Float.NEGATIVE_INFINITY", "-std::numeric_limits<float>::infinity()", true, true);

        // A plain substring test gates each group, so lines without MAX_VALUE or MIN_VALUE skip
        // the seven whole-word replacements.
        if (StringUtil.IndexOfOrdinal(mStr, "MAX_VALUE") > -1)
        {
            mStr = Util.ReplaceWholeWord(mStr, "Byte.MAX_VALUE", "std::numeric_limits<CvtCoreTempSignedChar>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Integer.MAX_VALUE", "std::numeric_limits<int>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Long.MAX_VALUE", "std::numeric_limits<CvtCoreTempLong>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Short.MAX_VALUE", "std::numeric_limits<short>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Character.MAX_VALUE", "std::numeric_limits<wchar_t>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Double.MAX_VALUE", "std::numeric_limits<double>::max()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Float.MAX_VALUE", "std::numeric_limits<float>::max()", true, true);
        }

        if (StringUtil.IndexOfOrdinal(mStr, "MIN_VALUE") > -1)
        {
            mStr = Util.ReplaceWholeWord(mStr, "Double.MIN_VALUE", "DBL_TRUE_MIN", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Float.MIN_VALUE", "FLT_TRUE_MIN", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Byte.MIN_VALUE", "std::numeric_limits<CvtCoreTempSignedChar>::min()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Character.MIN_VALUE", "std::numeric_limits<wchar_t>::min()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Integer.MIN_VALUE", "std::numeric_limits<int>::min()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Long.MIN_VALUE", "std::numeric_limits<CvtCoreTempLong>::min()", true, true);
            mStr = Util.ReplaceWholeWord(mStr, "Short.MIN_VALUE", "std::numeric_limits<short>::min()", true, true);
        }
    }

    /// <summary>
    /// Rewrites java.util helpers on one line. Objects.equals(a, b) becomes a == b, and
    /// !Objects.equals(a, b) becomes a != b with the '!' consumed. This is followed by the
    /// isNull/nonNull checks, the epoch-second and Optional calls, iterator calls, Optional
    /// getters, Arrays.copyOfRange, and new ArrayList(x.subList(a, b)). Calls with the wrong
    /// argument count or unbalanced parentheses are left as written.
    /// </summary>
    public static void ConvertUtilityMethods(ref string mStr)
    {
        int equalsIndex = -1;
        while ((equalsIndex = Util.IndexOfWholeWord(mStr, "Objects.equals(", equalsIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', equalsIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (parameters.Length > 0)
                {
                    List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
                    if (paramList.Count == 2)
                    {
                        if (equalsIndex > 0 && Util.PreviousNonWhiteSpaceChar(mStr, equalsIndex - 1) == '!')
                        {
                            // The '!' is the nearest one before the call, so the replaced range
                            // starts there and the negation is folded into "!=".
                            int notIndex = mStr.LastIndexOf('!', equalsIndex - 1);
                            mStr = StringUtil.ReplaceRange(mStr, notIndex, 1 + closeParenIndex - notIndex, paramList[0].Trim() + " != " + paramList[1].Trim());
                        }
                        else
                        {
                            mStr = StringUtil.ReplaceRange(mStr, equalsIndex, 1 + closeParenIndex - equalsIndex, paramList[0].Trim() + " == " + paramList[1].Trim());
                        }
                    }
                }
            }
        }

        // nonNull is handled by the same routine with the two comparisons swapped. So
        // !Objects.nonNull(x) becomes x == null-keyword, and Objects.isNull(x) becomes x ==
        // null-keyword.
        ConvertNullCheck(ref mStr, "Objects.isNull(", " == ", " != ");
        if (AppCore.StopRequested)
            return;
        ConvertNullCheck(ref mStr, "Objects.nonNull(", " != ", " == ");
        if (AppCore.StopRequested)
            return;

        mStr = Util.ReplaceWholeWord(mStr, "java.time.Instant.now().getEpochSecond()", "time(NULL)", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Instant.now().getEpochSecond()", "time(NULL)", true, true);
        // The fully qualified forms are replaced before the short ones, so "java.util." is
        // consumed together with the call instead of being left in front of the C++ name.
        mStr = Util.ReplaceWholeWord(mStr, "java.util.Optional.empty()", "std::nullopt", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Optional.empty()", "std::nullopt", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "java.util.Optional.of", "std::make_optional", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Optional.of", "std::make_optional", true, true);
        // Plain text replacement, not whole-word, so any ".iterator()" call becomes ".begin()"
        // whatever it is called on.
        mStr = Util.ReplaceText(mStr, ".iterator()", ".begin()", true, true);
        mStr = Util.ReplaceText(mStr, ".listIterator()", ".begin()", true, true);
        ConvertOptionalGetters(ref mStr);

        // Runs only when arrays are vectors. It needs the source's type arguments to name the new
        // vector. If a is known with type arguments "<int>", Arrays.copyOfRange(a, 0, a.length)
        // becomes std::vector<int>(a.cbegin(), a.cend()), and Arrays.copyOfRange(a, 2, 5) becomes
        // std::vector<int>(a.cbegin() + 2, a.cbegin() + 5).
        if (Options.CPlusOptions.UseVectorsForArrays)
        {
            mStr = Util.ReplaceWholeWord(mStr, "java.util.Arrays.copyOfRange", "Arrays.copyOfRange", true, true);
            int copyIndex = -1;
            while ((copyIndex = Util.IndexOfWholeWord(mStr, "Arrays.copyOfRange(", copyIndex + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                int openParenIndex = mStr.IndexOf('(', copyIndex);
                int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                if (closeParenIndex > -1)
                {
                    string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                    if (parameters.Length > 0)
                    {
                        List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
                        if (paramList.Count == 3)
                        {
                            string source = paramList[0].Trim();
                            if (TypeInference.TryGetVariableType(source, out string sourceType, out string sourceTypeArguments, out string sourcePointer, false, false) && sourceTypeArguments.Length > 0)
                            {
                                string from = paramList[1].Trim();
                                string to = paramList[2].Trim();
                                // A zero start needs no offset, and an end of a.length or a.size()
                                // is exactly cend(). Any other bound becomes an offset from
                                // cbegin().
                                string rangeStart = from == "0" ? source + ".cbegin()" : source + ".cbegin() + " + from;
                                string rangeEnd = to == source + ".length" || to == source + ".size()" ? source + ".cend()" : source + ".cbegin() + " + to;
                                mStr = StringUtil.ReplaceRange(mStr, copyIndex, 1 + closeParenIndex - copyIndex, "std::vector" + sourceTypeArguments + "(" + rangeStart + ", " + rangeEnd + ")");
                            }
                        }
                    }
                }
            }
        }

        // When the source is a std::vector, new ArrayList(v.subList(a, b)) keeps "new ArrayList"
        // and has its argument replaced by an iterator range. For example, new
        // ArrayList<>(v.subList(1, v.size())) becomes new ArrayList<>(v.cbegin() + 1, v.cend()).
        mStr = Util.ReplaceWholeWord(mStr, "new java.util.ArrayList", "new ArrayList", true, true);
        int newListIndex = -1;
        while ((newListIndex = Util.IndexOfWholeWord(mStr, "new ArrayList", newListIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', newListIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
                {
                    int subListIndex = Util.IndexOfOutsideQuotes(argument, ".subList(", 0, true);
                    if (subListIndex > -1)
                    {
                        int subListOpenIndex = argument.IndexOf('(', subListIndex);
                        int subListCloseIndex = MiscUtil.IndexOfEndingParen(argument, subListOpenIndex);
                        // The subList call must close at the end of the argument. Something like
                        // v.subList(0, 2).stream() is left alone.
                        if (subListCloseIndex == argument.Length - 1)
                        {
                            string source = argument.Substring(0, subListIndex);
                            if (TypeInference.TryGetVariableType(source, out string sourceType, out string sourceTypeArguments, out string sourcePointer, false, false) && sourceType == "std::vector")
                            {
                                string subListArguments = MiscUtil.GetTextWithin(argument, subListOpenIndex, subListCloseIndex);
                                if (subListArguments.Length > 0)
                                {
                                    List<string> rangeList = Util.GetParameterListFromParameterSet(subListArguments, ',', false);
                                    if (rangeList.Count == 2)
                                    {
                                        string from = rangeList[0].Trim();
                                        string to = rangeList[1].Trim();
                                        string rangeStart = from == "0" ? source + ".cbegin()" : source + ".cbegin() + " + from;
                                        string rangeEnd = to == source + ".size()" ? source + ".cend()" : source + ".cbegin() + " + to;
                                        mStr = StringUtil.ReplaceRange(mStr, openParenIndex + 1, closeParenIndex - openParenIndex - 1, rangeStart + ", " + rangeEnd);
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
    /// Replaces a one-argument null-check call with a comparison against CPlusKeywords.Null. A
    /// preceding '!' is consumed and the negated comparison is used instead. The argument text is
    /// used as written, without trimming.
    /// </summary>
    private static void ConvertNullCheck(ref string mStr, string methodStart, string comparison, string negatedComparison)
    {
        int index = -1;
        while ((index = Util.IndexOfWholeWord(mStr, methodStart, index + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int openParenIndex = mStr.IndexOf('(', index);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
                {
                    if (index > 0 && Util.PreviousNonWhiteSpaceChar(mStr, index - 1) == '!')
                    {
                        int notIndex = mStr.LastIndexOf('!', index - 1);
                        mStr = StringUtil.ReplaceRange(mStr, notIndex, 1 + closeParenIndex - notIndex, argument + negatedComparison + CPlusKeywords.Null);
                    }
                    else
                    {
                        mStr = StringUtil.ReplaceRange(mStr, index, 1 + closeParenIndex - index, argument + comparison + CPlusKeywords.Null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects static calls already written with "::", such as "Integer::parseInt". It first folds
    /// each parse method into valueOf on the C++ type name. Each T::valueOf(arg) is then rewritten
    /// by case, and toString() calls on numbers are converted. Remaining toString calls with no
    /// translation get one risk comment, and finally the StringBuilder placeholder is restored.
    /// </summary>
    public static void ConvertParseAndValueOf(ref string mStr)
    {
        // After this block, Integer::parseInt(s) reads int::valueOf(s), and Long::valueOf(s) reads
        // CvtCoreTempLong::valueOf(s). The cases below then only need to look at valueOf.
        mStr = Util.ReplaceWholeWord(mStr, "Boolean::parseBoolean", "Boolean::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Byte::parseByte", "CvtCoreTempSignedChar::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Byte::valueOf", "CvtCoreTempSignedChar::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Short::parseShort", "short::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Short::valueOf", "short::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Integer::parseInt", "int::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Integer::valueOf", "int::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Long::parseLong", "CvtCoreTempLong::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Long::valueOf", "CvtCoreTempLong::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Double::parseDouble", "Double::valueOf", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "Float::parseFloat", "Float::valueOf", true, true);

        if (mStr.Contains("valueOf"))
        {
            int index = -1;
            while ((index = Util.IndexOfOutsideQuotes(mStr, "::valueOf", index + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                // typeName is the identifier just before "::valueOf". When none can be read, the
                // occurrence is skipped and the search moves on.
                string typeName = IdentifierUtil.GetIdentifierEndingAt(mStr, index - 1);
                if (typeName.Length == 0)
                    continue;

                int openParenIndex = mStr.IndexOf('(', index);
                if (openParenIndex == -1)
                    continue;

                int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                if (closeParenIndex == -1)
                    continue;

                string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (parameters.Length == 0)
                    continue;

                List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
                // A radix of 16 is the only two-argument form converted. Any other two-argument
                // call, or one with more arguments, only gets a risk comment.
                bool isHexRadix = paramList.Count == 2 && paramList[1].Trim() == "16";
                if (paramList.Count == 1 || isHexRadix)
                {
                    string argument = paramList[0].Trim();
                    BasicType argumentType = TypeInference.InferBasicType(argument);
                    // Searching back from "::valueOf" for the type name gives the start of
                    // "T::valueOf". Each replacement below swaps everything from there up to the
                    // '(' and keeps the argument list.
                    int typeStartIndex = StringUtil.LastIndexOfOrdinal(mStr, typeName, index);
                    if (!isHexRadix)
                    {
                        if (typeName == "String" || typeName == "java::lang::String" || typeName == "std::wstring")
                        {
                            // For String::valueOf(n) with a numeric n, the call becomes
                            // std::to_wstring(n), except for the UTF-8, UTF-16 and UTF-32 string
                            // types. Other arguments use the string helper's toString, but only
                            // when CommonConversions.CanUseToStringHelper accepts them.
                            if (TypeLookup.IsNumericType(argumentType) && Options.CPlusOptions.StringType != StringType.StdU8String && Options.CPlusOptions.StringType != StringType.StdU16String && Options.CPlusOptions.StringType != StringType.StdU32String)
                            {
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "std::to_wstring");
                                continue;
                            }

                            if (!CommonConversions.CanUseToStringHelper(parameters))
                                continue;

                            mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, HelperClasses.StringHelperClassName + "::toString");
                            RequiredHelpers.Add(HelperType.StringHelper);
                            continue;
                        }
                    }

                    // A user class keeps its own valueOf, so only library types are rewritten.
                    if (!ConversionContext.Current.IsUserClass(typeName))
                    {
                        bool convertedFromString = false;
                        if (argumentType == BasicType.String)
                        {
                            if (typeName == "int")
                            {
                                // The argument list is rewritten before the name because it lies
                                // after the name. So int::valueOf(s, 16) becomes std::stoi(s,
                                // nullptr, 16) with openParenIndex still valid for the second
                                // replacement.
                                if (isHexRadix)
                                    mStr = StringUtil.ReplaceRange(mStr, openParenIndex + 1, closeParenIndex - openParenIndex - 1, argument + ", nullptr, 16");
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "std::stoi");
                                continue;
                            }

                            if (typeName == "CvtCoreTempLong")
                            {
                                if (isHexRadix)
                                    mStr = StringUtil.ReplaceRange(mStr, openParenIndex + 1, closeParenIndex - openParenIndex - 1, argument + ", nullptr, 16");
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "std::stoll");
                                continue;
                            }

                            if (!isHexRadix && typeName == "Float")
                            {
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "std::stof");
                                continue;
                            }

                            if (!isHexRadix && typeName == "Double")
                            {
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "std::stod");
                                continue;
                            }

                            // Any other type parsed from a string becomes the string helper's
                            // fromString<T>, where T is the C++ form of the primitive type; a
                            // wrapper name is first mapped to its primitive. For example,
                            // short::valueOf(s) becomes <helper>::fromString<short>(s).
                            if (!isHexRadix)
                            {
                                convertedFromString = true;
                                string javaTypeName;
                                if (ConversionHelper.IsWrapperType(typeName))
                                    javaTypeName = ConversionHelper.GetPrimitiveType(typeName);
                                else
                                    javaTypeName = typeName;
                                string cPlusTypeName = TypeConverter.ToCPlusType(javaTypeName);
                                mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, HelperClasses.StringHelperClassName + "::fromString<" + cPlusTypeName + ">");
                                RequiredHelpers.Add(HelperType.StringHelper);
                            }
                        }

                        // A non-string argument becomes a plain cast. For example, int::valueOf(c)
                        // with a char c becomes static_cast<int>(c).
                        if (!convertedFromString)
                            mStr = StringUtil.ReplaceRange(mStr, typeStartIndex, openParenIndex - typeStartIndex, "static_cast<" + typeName + ">");
                    }
                }
                else
                {
                    TranslationRisk.AddComment(ExceptionMessageStrings.OnlySingleArgumentParseAndValueOfMethodsConverted);
                }
            }
        }

        int toStringIndex = -1;
        // Handles toString() reached through '.' or '->'. A numeric target becomes
        // std::to_wstring(target), and others become the helper's toString(target) when
        // CanUseToStringHelper allows it. The range replaced ends at the first ')' after the
        // access, which closes the empty toString(). For example, (a + b).toString() has its outer
        // parentheses dropped and becomes std::to_wstring(a + b).
        while ((toStringIndex = Util.IndexOfOutsideQuotes(mStr, "toString()", toStringIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            int accessIndex;
            if (mStr[toStringIndex - 1] == '.')
                accessIndex = toStringIndex - 1;
            else if (Util.EndsWith(mStr, toStringIndex - 1, "->", false, true))
                accessIndex = toStringIndex - 2;
            else
                accessIndex = -1;

            if (accessIndex > -1)
            {
                string target = ExpressionUtil.GetExpressionBefore(mStr, accessIndex, ExpressionBoundary.None).Trim();
                if (target.Length > 0)
                {
                    int targetStartIndex = StringUtil.LastIndexOfOrdinal(mStr, target, accessIndex);
                    int closeParenIndex = mStr.IndexOf(')', accessIndex);
                    target = ExpressionUtil.RemoveOuterParentheses(target);
                    if (TypeLookup.IsNumericType(TypeLookup.GetExpressionPrimitiveType(target)) && Options.CPlusOptions.StringType != StringType.StdU8String && Options.CPlusOptions.StringType != StringType.StdU16String && Options.CPlusOptions.StringType != StringType.StdU32String)
                    {
                        mStr = StringUtil.ReplaceRange(mStr, targetStartIndex, 1 + closeParenIndex - targetStartIndex, "std::to_wstring(" + target + ")");
                    }
                    else if (CommonConversions.CanUseToStringHelper(target))
                    {
                        mStr = StringUtil.ReplaceRange(mStr, targetStartIndex, 1 + closeParenIndex - targetStartIndex, HelperClasses.StringHelperClassName + "::toString(" + target + ")");
                        RequiredHelpers.Add(HelperType.StringHelper);
                    }
                }
            }
        }

        // The next three scans only decide whether any toString call is left without a
        // translation. A ".toString(" on a non-wrapper target sets the flag. A wrapper's
        // "->toString(" is changed to "." and any other "->toString(" sets the flag. A
        // "::toString(" not qualified by the string helper also sets the flag. Each scan runs only
        // while nothing has been flagged, so once a dot call is flagged the arrow-to-dot rewrite
        // is skipped.
        bool unconvertedToString = false;
        int dotToStringIndex = -1;
        while ((dotToStringIndex = Util.IndexOfOutsideQuotes(mStr, ".toString(", dotToStringIndex + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return;

            string target = ExpressionUtil.GetExpressionBefore(mStr, dotToStringIndex, ExpressionBoundary.None);
            // The wrapper test uses dotted names, so "java::lang::Integer" is checked as
            // "java.lang.Integer".
            if (target.Length > 0 && !WrapperTypes.IsWrapperClass(target.Replace("::", ".")))
                unconvertedToString = true;
        }

        if (!unconvertedToString)
        {
            int arrowToStringIndex = -1;
            while ((arrowToStringIndex = Util.IndexOfOutsideQuotes(mStr, "->toString(", arrowToStringIndex + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                string target = ExpressionUtil.GetExpressionBefore(mStr, arrowToStringIndex, ExpressionBoundary.None);
                if (target.Length > 0)
                {
                    if (WrapperTypes.IsWrapperClass(target.Replace("::", ".")))
                        mStr = StringUtil.ReplaceRange(mStr, arrowToStringIndex, "->".Length, ".");
                    else
                        unconvertedToString = true;
                }
            }
        }

        if (!unconvertedToString)
        {
            int staticToStringIndex = -1;
            while ((staticToStringIndex = Util.IndexOfOutsideQuotes(mStr, "::toString(", staticToStringIndex + 1, true)) > -1)
            {
                if (AppCore.StopRequested)
                    return;

                if (IdentifierUtil.GetIdentifierEndingAt(mStr, staticToStringIndex - 1) != HelperClasses.StringHelperClassName)
                    unconvertedToString = true;
            }
        }

        if (unconvertedToString)
            TranslationRisk.AddComment(ExceptionMessageStrings.NoEquivalentForToString);

        // The placeholder is restored only after every toString scan has run, so StringBuilder
        // results are neither rewritten nor flagged.
        mStr = mStr.Replace(StringBuilderToStringName, "toString");
    }

    /// <summary>
    /// System::lineSeparator() becomes the literal "\r\n". The remaining steps run only when the
    /// program defines no java.lang.String class of its own. substring is renamed substr, with its
    /// arguments unchanged, and indexOf and lastIndexOf become find and rfind. The lastIndexOf pass
    /// is skipped if a stop is requested during the indexOf pass.
    /// </summary>
    public static void ConvertStringClassMethods(ref string mStr)
    {
        mStr = Util.ReplaceWholeWord(mStr, "System::lineSeparator()", "\"\\r\\n\"", true, true);
        if (UserClasses.GetDefinition("java.lang.String").Length == 0)
        {
            mStr = Util.ReplaceText(mStr, ".substring(", ".substr(", true, true);
            mStr = Util.ReplaceText(mStr, "->substring(", "->substr(", true, true);
            if (!ConvertIndexOfMethods(ref mStr, "indexOf", "find"))
                return;
            ConvertIndexOfMethods(ref mStr, "lastIndexOf", "rfind");
        }
    }

    /// <summary>
    /// Renames only instance calls whose name is not preceded by ':', so a "X::indexOf" reference
    /// is skipped. Calls with one or two arguments are renamed; any other count gets a risk
    /// comment. Returns false only when a stop is requested.
    /// </summary>
    private static bool ConvertIndexOfMethods(ref string mStr, string javaMethod, string cPlusMethod)
    {
        int index = -1;
        while ((index = Util.IndexOfOutsideQuotes(mStr, javaMethod + "(", index + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return false;

            if (IdentifierUtil.IsInstanceMethodCall(mStr, index) && mStr[index - 1] != ':')
            {
                int openParenIndex = mStr.IndexOf('(', index);
                int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                List<string> paramList = Util.GetParameterListFromParameterSet(MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex), ',', false);
                if (paramList.Count == 1 || paramList.Count == 2)
                    mStr = StringUtil.ReplaceRange(mStr, index, javaMethod.Length, cPlusMethod);
                else
                    TranslationRisk.AddComment(ExceptionMessageStrings.NoEquivalentToJavaStringMethod);
            }
        }

        return true;
    }

    /// <summary>
    /// Acts only when the option is on and the trimmed line is exactly "var.close();". It becomes
    /// "delete var;" with the original indentation, and the indices are moved to the name in the
    /// new line.
    /// </summary>
    public static void ConvertCloseToDelete(ref string mStr, string variableName, ref int startIndex, ref int endIndex)
    {
        if (Options.JavaToCSharpConversionOptions.ConvertCloseableCloseToDestructor && mStr.Trim() == variableName + ".close();")
        {
            mStr = Util.LeadingWhiteSpace(mStr) + "delete " + variableName + ";";
            startIndex = Util.LastIndexOfWholeWord(mStr, variableName, -1, true);
            endIndex = startIndex + variableName.Length;
        }
    }

    /// <summary>
    /// Replaces the text from the variable through the call's ')' with a call on the string helper
    /// and registers the helper. ConvertChainedCall then handles anything chained after the new
    /// call, treating the result as a java.lang.String. For example, s.toLowerCase().equals(t)
    /// becomes &lt;helper&gt;::toLower(s).equals(t) before the chain is handled. Finally the
    /// indices move to the variable, which now sits inside the helper's argument list.
    /// </summary>
    private static void ReplaceWithStringHelperCall(ref string mStr, string variableName, ref int startIndex, ref int endIndex, int closeParenIndex, string helperCall)
    {
        mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, HelperClasses.StringHelperClassName + "::" + helperCall);
        RequiredHelpers.Add(HelperType.StringHelper);
        // The chain search starts just past the helper class name, so the first '(' it finds
        // belongs to the new helper call.
        int helperEndIndex = startIndex + HelperClasses.StringHelperClassName.Length;
        ConvertChainedCall(ref mStr, "java.lang.String", ref startIndex, ref helperEndIndex);
        startIndex = Util.IndexOfWholeWord(mStr, variableName, startIndex, true);
        endIndex = startIndex + variableName.Length;
    }

    /// <summary>
    /// Looks at the text right after one occurrence of a string variable, at endIndex, and rewrites
    /// at most one method call there; each handled branch returns. Concatenation operands and
    /// length go first because they can move the indices the later checks depend on. When the
    /// variable survives a rewrite, startIndex and endIndex are moved to its new position so the
    /// caller can continue its scan.
    /// </summary>
    public static void ConvertStringInstanceMethods(ref string mStr, string variableName, ref int startIndex, ref int endIndex, bool skipIdentityComparisons = false)
    {
        JavaConversion.ConvertStringConcatenationOperands(ref mStr, variableName, ref startIndex, ref endIndex);
        CommonConversions.ConvertStringLength(ref mStr, variableName, ref startIndex, ref endIndex);
        // A name at the very end of the line has no member access after it to convert.
        if (endIndex >= mStr.Length)
            return;

        ExpressionUtil.PrepareVariableAccess(ref mStr, variableName);
        // charAt is handed to MethodReplacer.ReplaceGetterWithIndexer. If that reports a change,
        // nothing else runs for this occurrence.
        if (MethodReplacer.ReplaceGetterWithIndexer(ref mStr, variableName, startIndex, "charAt"))
            return;

        // With vectors for arrays, s.toCharArray() becomes std::vector<wchar_t>(s.begin(),
        // s.end()). The first ')' after the name is the one in "toCharArray()".
        if (Options.CPlusOptions.UseVectorsForArrays && StringHelper.StartsWithAt(mStr, endIndex, ".toCharArray()", false, true))
        {
            int closeParenIndex = mStr.IndexOf(')', endIndex);
            mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, "std::vector<wchar_t>(" + variableName + ".begin(), " + variableName + ".end())");
            return;
        }

        // Only a split with one string argument is converted, to <helper>::split(s, arg). The
        // branch returns even when the call is left as written.
        if (Util.StartsWith(mStr, endIndex, ".split(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (Util.GetParameterListFromParameterSet(parameters, ',', false).Count == 1 && TypeInference.IsStringArgument(parameters))
                {
                    mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, HelperClasses.StringHelperClassName + "::split(" + variableName + ", " + parameters + ")");
                    startIndex = Util.IndexOfWholeWord(mStr, variableName, startIndex, true);
                    endIndex = startIndex + variableName.Length;
                    RequiredHelpers.Add(HelperType.StringHelper);
                }
            }
            return;
        }

        if (Util.StartsWith(mStr, endIndex, ".toLowerCase()", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
                ReplaceWithStringHelperCall(ref mStr, variableName, ref startIndex, ref endIndex, closeParenIndex, "toLower(" + variableName + ")");
            return;
        }

        if (Util.StartsWith(mStr, endIndex, ".toUpperCase()", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
                ReplaceWithStringHelperCall(ref mStr, variableName, ref startIndex, ref endIndex, closeParenIndex, "toUpper(" + variableName + ")");
            return;
        }

        // Only replace with exactly two arguments is converted, to <helper>::replace(s, a, b).
        if (Util.StartsWith(mStr, endIndex, ".replace(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string parameters = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (parameters.Length > 0 && Util.GetParameterListFromParameterSet(parameters, ',', false).Count == 2)
                    ReplaceWithStringHelperCall(ref mStr, variableName, ref startIndex, ref endIndex, closeParenIndex, "replace(" + variableName + ", " + parameters + ")");
            }
            return;
        }

        // With the option on, s.startsWith(p) becomes the member s.starts_with(p). A call that
        // does not match the one-argument form falls through to the endsWith check. With the
        // option off, a one-argument call becomes <helper>::startsWith(s, p).
        if (Options.CPlusOptions.UseStartsWith)
        {
            if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "startsWith", "starts_with", 1))
                return;
        }
        else if (Util.StartsWith(mStr, endIndex, ".startsWith(", false, true))
        {
            ConvertToStringHelperPredicate(ref mStr, variableName, ref startIndex, ref endIndex, "startsWith");
            return;
        }

        if (Options.CPlusOptions.UseStartsWith)
        {
            if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "endsWith", "ends_with", 1))
                return;
        }
        else if (Util.StartsWith(mStr, endIndex, ".endsWith(", false, true))
        {
            ConvertToStringHelperPredicate(ref mStr, variableName, ref startIndex, ref endIndex, "endsWith");
            return;
        }

        // trim and strip both map to the helper's trim, and stripLeading and stripTrailing to
        // trimStart and trimEnd. Each is converted only when the argument list is empty.
        if (Util.StartsWith(mStr, endIndex, ".trim(", false, true) || Util.StartsWith(mStr, endIndex, ".strip(", false, true))
        {
            ConvertToStringHelperTrim(ref mStr, variableName, ref startIndex, ref endIndex, "trim");
            return;
        }

        if (Util.StartsWith(mStr, endIndex, ".stripLeading(", false, true))
        {
            ConvertToStringHelperTrim(ref mStr, variableName, ref startIndex, ref endIndex, "trimStart");
            return;
        }

        if (Util.StartsWith(mStr, endIndex, ".stripTrailing(", false, true))
        {
            ConvertToStringHelperTrim(ref mStr, variableName, ref startIndex, ref endIndex, "trimEnd");
            return;
        }

        // The first ')' after the name closes "isBlank()", so the call becomes
        // <helper>::isEmptyOrWhiteSpace(s).
        if (Util.StartsWith(mStr, endIndex, ".isBlank()", false, true))
        {
            int closeParenIndex = mStr.IndexOf(')', endIndex);
            mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, HelperClasses.StringHelperClassName + "::isEmptyOrWhiteSpace(" + variableName + ")");
            startIndex = Util.IndexOfWholeWord(mStr, variableName, startIndex, true);
            endIndex = startIndex + variableName.Length;
            RequiredHelpers.Add(HelperType.StringHelper);
            return;
        }

        // Java's == and != on strings compare references, while the C++ operators compare
        // contents. The line is never rewritten here. A risk comment is added unless a string
        // literal follows the operator, and the later checks are skipped.
        if (!skipIdentityComparisons)
        {
            if (Util.StartsWith(mStr, endIndex, "==", true, true))
            {
                int operatorIndex = StringUtil.IndexOfOrdinal(mStr, "==", endIndex);
                if (Util.NextNonWhiteSpaceChar(mStr, operatorIndex + "==".Length) != '"')
                    TranslationRisk.AddComment(ExceptionMessageStrings.StringIdentityNotConverted);
                return;
            }

            if (Util.StartsWith(mStr, endIndex, "!=", true, true))
            {
                int operatorIndex = StringUtil.IndexOfOrdinal(mStr, "!=", endIndex);
                if (Util.NextNonWhiteSpaceChar(mStr, operatorIndex + "!=".Length) != '"')
                    TranslationRisk.AddComment(ExceptionMessageStrings.StringIdentityNotConverted);
                return;
            }
        }

        // s.equals(t) becomes s == t. When a '!' comes before the variable, the call becomes "s !=
        // t" and the '!' is removed. The call is replaced first because it lies after the '!', so
        // removing the '!' afterwards does not shift it. For example, if (!s.equals(t)) becomes if
        // (s != t).
        if (Util.StartsWith(mStr, endIndex, ".equals(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
            if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
            {
                if (Util.PreviousNonWhiteSpaceChar(mStr, startIndex - 1) == '!')
                {
                    mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, " != " + argument);
                    int notIndex = mStr.LastIndexOf('!', startIndex - 1);
                    mStr = mStr.Remove(notIndex, 1);
                    startIndex = Util.IndexOfWholeWord(mStr, variableName, notIndex, true);
                    endIndex = startIndex + variableName.Length;
                    return;
                }

                mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, " == " + argument);
            }
            return;
        }

        // Case-insensitive comparisons have no conversion here. They are left unchanged with a
        // risk comment.
        if (Util.StartsWith(mStr, endIndex, ".equalsIgnoreCase(", false, true))
        {
            TranslationRisk.AddComment(ExceptionMessageStrings.StringCaseInsensitiveMethodsNotConverted);
            return;
        }

        if (Util.StartsWith(mStr, endIndex, ".compareToIgnoreCase(", false, true))
        {
            TranslationRisk.AddComment(ExceptionMessageStrings.StringCaseInsensitiveMethodsNotConverted);
            return;
        }

        // insert is converted only when the call is the whole statement, either alone or as "s =
        // s.insert(...);". In the second form the "s =" prefix is dropped, leaving the bare call
        // with its indentation, and the indices move to the name's new position. Other insert uses
        // on a simple identifier get a risk comment unless the line starts with "s =".
        if (Util.StartsWith(mStr, endIndex, ".insert(", false, true))
        {
            if (startIndex == 0 || string.IsNullOrWhiteSpace(mStr.Substring(0, startIndex)) || mStr.Substring(0, startIndex).Trim() == variableName + " =")
            {
                int openParenIndex = mStr.IndexOf('(', endIndex);
                int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                if (ExpressionUtil.IsEndOfStatement(mStr, closeParenIndex + 1))
                {
                    if (mStr.Substring(0, startIndex).Trim() == variableName + " =")
                    {
                        mStr = Util.LeadingWhiteSpace(mStr) + mStr.Substring(startIndex);
                        startIndex = StringUtil.IndexOfOrdinal(mStr, variableName);
                        endIndex = startIndex + variableName.Length;
                    }

                    ConvertChainedCall(ref mStr, "java.lang.String", ref startIndex, ref endIndex);
                    return;
                }

                if (IdentifierUtil.IsSimpleIdentifier(variableName) && !StringUtil.StartsWithOrdinal(mStr.TrimStart(), variableName + " ="))
                {
                    TranslationRisk.AddComment(ExceptionMessageStrings.NoEquivalentForStringInsertUnlessAssigningToString);
                    return;
                }
            }
            else if (IdentifierUtil.IsSimpleIdentifier(variableName) && !StringUtil.StartsWithOrdinal(mStr.TrimStart(), variableName + " ="))
            {
                TranslationRisk.AddComment(ExceptionMessageStrings.NoEquivalentForStringInsertUnlessAssigningToString);
            }
            return;
        }

        // There is no return after a substring chain, so the compareTo, indexOf and later checks
        // still run for this occurrence.
        if (Util.StartsWith(mStr, endIndex, ".substring(", false, true))
            ConvertChainedCall(ref mStr, "java.lang.String", ref startIndex, ref endIndex);

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "compareTo", "compare"))
            return;

        // find and rfind report a miss with std::wstring::npos rather than Java's -1. So once a
        // one- or two-argument indexOf or lastIndexOf is renamed, the comparison around it goes to
        // CommonConversions.ConvertFindResultComparison.
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "indexOf", "find", 1) || MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "indexOf", "find", 2) || MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "lastIndexOf", "rfind", 1) || MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "lastIndexOf", "rfind", 2))
        {
            CommonConversions.ConvertFindResultComparison(ref mStr, ref startIndex, ref endIndex);
            return;
        }

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "iterator()", "begin()"))
            return;

        // Java's matches tests the whole string, as std::regex_match does. The pattern text is
        // passed to std::regex as written.
        if (Util.StartsWith(mStr, endIndex, ".matches(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string pattern = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, "std::regex_match(" + variableName + ", std::regex(" + pattern + "))");
                startIndex = Util.IndexOfWholeWord(mStr, variableName, startIndex, true);
                endIndex = startIndex + variableName.Length;
                return;
            }
        }

        // With the option on, only a one-argument contains is renamed, to the member of the same
        // name. The branch returns either way, so the find-based form below never runs.
        if (Options.CPlusOptions.UseStringContains)
        {
            MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "contains", "contains", 1);
            return;
        }

        // s.contains(x) becomes s.find(x) != std::wstring::npos. With a '!' before the variable,
        // the '!' is consumed and "== std::wstring::npos" is used instead.
        if (Util.StartsWith(mStr, endIndex, ".contains(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (startIndex > 0 && Util.PreviousNonWhiteSpaceChar(mStr, startIndex - 1) == '!')
                {
                    int notIndex = mStr.LastIndexOf('!', startIndex);
                    mStr = StringUtil.ReplaceRange(mStr, notIndex, 1 + closeParenIndex - notIndex, variableName + ".find(" + argument + ") == std::wstring::npos");
                    return;
                }

                mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, variableName + ".find(" + argument + ") != std::wstring::npos");
            }
        }
    }

    /// <summary>
    /// Only a one-argument call is converted, to &lt;helper&gt;::method(s, arg). The indices then
    /// move to the variable inside the helper call. Any other argument count leaves the line and
    /// the indices as they were.
    /// </summary>
    private static void ConvertToStringHelperPredicate(ref string mStr, string variableName, ref int startIndex, ref int endIndex, string helperMethod)
    {
        int openParenIndex = mStr.IndexOf('(', endIndex);
        int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
        if (closeParenIndex > -1)
        {
            string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
            if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
            {
                mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, HelperClasses.StringHelperClassName + "::" + helperMethod + "(" + variableName + ", " + argument + ")");
                startIndex = Util.IndexOfWholeWord(mStr, variableName, startIndex, true);
                endIndex = startIndex + variableName.Length;
                RequiredHelpers.Add(HelperType.StringHelper);
            }
        }
    }

    /// <summary>
    /// The string helper is used only for an empty argument list, so a call such as trim(x) is left
    /// as written.
    /// </summary>
    private static void ConvertToStringHelperTrim(ref string mStr, string variableName, ref int startIndex, ref int endIndex, string helperMethod)
    {
        int openParenIndex = mStr.IndexOf('(', endIndex);
        int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
        if (closeParenIndex > -1 && MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex).Length == 0)
            ReplaceWithStringHelperCall(ref mStr, variableName, ref startIndex, ref endIndex, closeParenIndex, helperMethod + "(" + variableName + ")");
    }

    /// <summary>
    /// Each listed File method becomes a call on the file-system helper, for variables typed either
    /// java.io.File or File. separatorChar becomes the helper's preferredSeparator(). The helper is
    /// registered when any reference to it appears in the line, including one that was there before
    /// this call.
    /// </summary>
    public static void ConvertFileMethods(ref string mStr)
    {
        foreach ((string javaMethod, string helperMethod) in new[] { ("mkdirs()", "createDirectory"), ("mkdir()", "createDirectory"), ("exists()", "pathExists"), ("isFile()", "fileExists"), ("isDirectory()", "directoryExists"), ("getAbsolutePath()", "getFullPath"), ("getName()", "getFileName"), ("getParent()", "getDirectoryName") })
        {
            MethodReplacer.ReplaceInstanceMethodWithStatic(ref mStr, javaMethod, HelperClasses.FileSystemHelperClassName + "." + helperMethod, "java.io.File", 1);
            MethodReplacer.ReplaceInstanceMethodWithStatic(ref mStr, javaMethod, HelperClasses.FileSystemHelperClassName + "." + helperMethod, "File", 1);
        }

        mStr = Util.ReplaceWholeWord(mStr, "java.io.File.separatorChar", HelperClasses.FileSystemHelperClassName + ".preferredSeparator()", true, true);
        mStr = Util.ReplaceWholeWord(mStr, "File.separatorChar", HelperClasses.FileSystemHelperClassName + ".preferredSeparator()", true, true);
        if (Util.IndexOfWholeWord(mStr, HelperClasses.FileSystemHelperClassName + ".", 0, true) > -1)
            RequiredHelpers.Add(HelperType.FileSystem);
    }

    /// <summary>
    /// The first rewrite that matches wins. isEmpty becomes empty, get(k) becomes an indexer,
    /// two-argument put and putIfAbsent become emplace and try_emplace, and containsKey becomes
    /// contains or a find-against-end test. After those come entrySet().iterator(), remove, and
    /// "size() == 0".
    /// </summary>
    public static void ConvertMapMethods(ref string mStr, string variableName, ref int startIndex, ref int endIndex)
    {
        if (CommonConversions.ConvertIsEmpty(ref mStr, ref startIndex, ref endIndex, "empty"))
            return;
        if (MethodReplacer.ReplaceGetterWithIndexer(ref mStr, variableName, startIndex, "get"))
            return;
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "put", "emplace", 2))
            return;
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "putIfAbsent", "try_emplace", 2))
            return;

        if (Options.CPlusOptions.UseMapContains)
        {
            if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "containsKey", "contains", 1))
                return;
        }
        else if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".containsKey(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string key = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                // !m.containsKey(k) becomes m.find(k) == m.end() with the '!' consumed. The new
                // text starts where the '!' was, so startIndex moves there.
                if (startIndex - 1 > 0 && Util.PreviousNonWhiteSpaceChar(mStr, startIndex - 1) == '!')
                {
                    int notIndex = mStr.LastIndexOf('!', startIndex - 1);
                    mStr = StringUtil.ReplaceRange(mStr, notIndex, 1 + closeParenIndex - notIndex, variableName + ".find(" + key + ") == " + variableName + ".end()");
                    startIndex = notIndex;
                    endIndex = startIndex + variableName.Length;
                    return;
                }

                // The map name is kept and only the call is replaced, so m.containsKey(k) becomes
                // m.find(k) != m.end().
                mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".find(" + key + ") != " + variableName + ".end()");
                return;
            }
        }

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "entrySet().iterator()", "begin()"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "remove", "erase"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "size() == 0", "empty()"))
            return;
        MethodReplacer.ReplaceMethod(ref mStr, endIndex, "isEmpty()", "empty()");
    }

    /// <summary>
    /// Both getMessage() and toString() become what(), the message accessor of the standard
    /// exception classes these types map to.
    /// </summary>
    public static void ConvertExceptionMethods(ref string mStr, ref int startIndex, ref int endIndex)
    {
        if (endIndex >= mStr.Length)
            return;

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "getMessage()", "what()"))
            return;
        MethodReplacer.ReplaceMethod(ref mStr, endIndex, "toString()", "what()");
    }

    /// <summary>
    /// The indices are taken by value, so the caller's startIndex and endIndex are not updated by
    /// these rewrites. isEmpty() and "length == 0" become empty(), and length becomes size().
    /// System.arraycopy with this array as its source becomes std::copy_n, with zero offsets
    /// dropped. For example, System.arraycopy(a, 0, b, 2, n) becomes std::copy_n(a.begin(), n,
    /// b.begin() + 2).
    /// </summary>
    public static void ConvertArrayMethods(ref string mStr, string variableName, int startIndex, int endIndex)
    {
        if (CommonConversions.ConvertIsEmpty(ref mStr, ref startIndex, ref endIndex, "empty"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "length == 0", "empty()"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "length", "size()"))
            return;

        // The variable must come right after "System.arraycopy(", as the source argument, and the
        // check on args[0] confirms it is the same text.
        if (startIndex > 0 && Util.EndsWith(mStr, startIndex - 1, "System.arraycopy(", false, true))
        {
            int openParenIndex = mStr.LastIndexOf('(', startIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                int copyIndex = Util.IndexOfWholeWord(mStr, "System.arraycopy(", 0, true);
                if (copyIndex > -1)
                {
                    List<string> args = Util.GetParameterListFromParameterSet(MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex), ',', false);
                    if (args.Count == 5 && args[0].Trim() == variableName)
                    {
                        string sourceOffset = args[1].Trim() == "0" ? "" : " + " + args[1].Trim();
                        string destinationOffset = args[3].Trim() == "0" ? "" : " + " + args[3].Trim();
                        mStr = StringUtil.ReplaceRange(mStr, copyIndex, 1 + closeParenIndex - copyIndex, "std::copy_n(" + args[0].Trim() + ".begin()" + sourceOffset + ", " + args[4].Trim() + ", " + args[2].Trim() + ".begin()" + destinationOffset + ")");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shared by the set, list, queue and stack routines. Collections.reverse and Collections.sort
    /// on this collection become std::reverse and std::sort over begin()/end(), and x.contains(v)
    /// becomes std::find(...) != x.end(). Returns true once a handled pattern is found, even if
    /// nothing was rewritten, so callers try nothing else.
    /// </summary>
    private static bool ConvertCollectionMethods(ref string mStr, string argument, ref int argsStart, ref int argsEnd)
    {
        if (MethodReplacer.ReplaceMethod(ref mStr, argsEnd, "iterator()", "begin()"))
            return true;
        if (MethodReplacer.ReplaceMethod(ref mStr, argsEnd, "size() == 0", "empty()"))
            return true;
        if (MethodReplacer.ReplaceMethod(ref mStr, argsEnd, "isEmpty()", "empty()"))
            return true;

        if (argsStart > 0 && Util.EndsWith(mStr, argsStart - 1, "Collections.reverse(", false, true))
        {
            int m = mStr.LastIndexOf('(', argsStart);
            int endingIndex = MiscUtil.IndexOfEndingParen(mStr, m);
            // reverse is converted only when the whole argument text equals the collection text.
            if (endingIndex > -1 && MiscUtil.GetTextWithin(mStr, m, endingIndex) == argument)
            {
                int startIndex;
                // The replaced range starts at "java" for the fully qualified call, or at
                // "Collections" for the short one.
                if (Util.EndsWith(mStr, argsStart - 1, "java.util.Collections.reverse(", false, true))
                    startIndex = StringUtil.LastIndexOfOrdinal(mStr, "java", argsStart);
                else
                    startIndex = StringUtil.LastIndexOfOrdinal(mStr, "Collections", argsStart);

                mStr = StringUtil.ReplaceRange(mStr, startIndex, (1 + endingIndex) - startIndex, "std::reverse(" + argument + ".begin(), " + argument + ".end())");

                return true;
            }
        }

        if (argsStart > 0 && Util.EndsWith(mStr, argsStart - 1, "Collections.sort(", false, true))
        {
            int m = mStr.LastIndexOf('(', argsStart);
            int endingIndex = MiscUtil.IndexOfEndingParen(mStr, m);
            if (endingIndex > -1)
            {
                string text = MiscUtil.GetTextWithin(mStr, m, endingIndex);
                int startIndex;
                if (Util.EndsWith(mStr, argsStart - 1, "java.util.Collections.sort(", false, true))
                    startIndex = StringUtil.LastIndexOfOrdinal(mStr, "java", argsStart);
                else
                    startIndex = StringUtil.LastIndexOfOrdinal(mStr, "Collections", argsStart);

                if (text == argument)
                {
                    mStr = StringUtil.ReplaceRange(mStr, startIndex, (1 + endingIndex) - startIndex, "std::sort(" + argument + ".begin(), " + argument + ".end())");
                    // The rewritten text repeats the collection name, so both indices move to the
                    // end of the line and the caller's scan does not revisit those copies.
                    argsStart = mStr.Length - 1;
                    argsEnd = mStr.Length;
                }
                else
                {
                    List<string> args = Util.GetParameterListFromParameterSet(text, ',', false);
                    if (args.Count == 2)
                    {
                        // The comparator is passed through as std::sort's third argument. A Java
                        // Comparator returns an int, while std::sort expects a bool less-than
                        // predicate, which is why the risk comment is added.
                        TranslationRisk.AddComment(ExceptionMessageStrings.NoEquivalentToCompareParameterOfSort);
                        string argument2 = args[1].Trim();
                        mStr = StringUtil.ReplaceRange(mStr, startIndex, (1 + endingIndex) - startIndex, "std::sort(" + argument + ".begin(), " + argument + ".end(), " + argument2 + ")");
                        argsStart = mStr.Length - 1;
                        argsEnd = mStr.Length;
                    }
                }

                return true;
            }
        }

        // Only a one-argument contains is rewritten, but true is returned whenever ".contains("
        // follows the collection.
        if (argsEnd < mStr.Length && Util.StartsWith(mStr, argsEnd, ".contains(", false, true))
        {
            int m = mStr.IndexOf('(', argsEnd);
            int endingParenIndex = MiscUtil.IndexOfEndingParen(mStr, m);
            if (endingParenIndex > -1)
            {
                string parameters = MiscUtil.GetTextWithin(mStr, m, endingParenIndex);
                if (parameters.Length > 0 && Util.GetParameterListFromParameterSet(parameters, ',', false).Count == 1)
                {
                    mStr = StringUtil.ReplaceRange(mStr, argsStart, (1 + endingParenIndex) - argsStart, "std::find(" + argument + ".begin(), " + argument + ".end(), " + parameters + ") != " +
                                                                                                        argument + ".end()");
                    argsStart = mStr.Length - 1;
                    argsEnd = mStr.Length;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// getClass() with no arguments becomes type(). With std::any enabled,
    /// CommonConversions.ConvertObjectCast is tried first. After that, a static_cast&lt;T&gt;(obj)
    /// whose parentheses hold only this variable becomes std::any_cast&lt;T&gt;(obj). For example,
    /// static_cast&lt;int&gt;(o) becomes std::any_cast&lt;int&gt;(o).
    /// </summary>
    public static void ConvertObjectMethods(ref string mStr, string argument, ref int argsStart, ref int argsEnd)
    {
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, argsEnd, "getClass", "type", 0))
            return;

        if (Options.CPlusOptions.UseStdAny)
        {
            if (CommonConversions.ConvertObjectCast(ref mStr, ref argsStart, ref argsEnd))
                return;

            if (argsStart > 0 && Util.PreviousNonWhiteSpaceChar(mStr, argsStart - 1) == '(' && argsEnd < mStr.Length && Util.NextNonWhiteSpaceChar(mStr, argsEnd) == ')')
            {
                // Walks back from the variable: the '(' before it, the '>' before that, the
                // matching '<', and finally "static_cast" just before the '<'.
                int castStart = mStr.LastIndexOf('(', argsStart - 1);
                if (castStart > 0 && Util.PreviousNonWhiteSpaceChar(mStr, castStart - 1) == '>')
                {
                    int castBlockStart = mStr.LastIndexOf('>', castStart - 1);
                    int staticCastStart = MiscUtil.IndexOfStartingAngleBracket(mStr, castBlockStart);
                    if (staticCastStart > 0 && Util.EndsWith(mStr, staticCastStart - 1, "static_cast", true, true))
                    {
                        string castString = MiscUtil.GetTextWithin(mStr, staticCastStart, castBlockStart);
                        if (castString.Length > 0)
                        {
                            int startIndex = StringUtil.LastIndexOfOrdinal(mStr, "static_cast", staticCastStart - 1);
                            int endingIndex = mStr.IndexOf(')', argsEnd);
                            mStr = StringUtil.ReplaceRange(mStr, startIndex, (1 + endingIndex) - startIndex, "std::any_cast<" + castString + ">(" + argument + ")");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// java.lang.Class is registered with std::type_info as its target, and these two calls map to
    /// that type's hash_code() and name() members.
    /// </summary>
    public static void ConvertClassMethods(ref string mStr, ref int argsStart, ref int argsEnd)
    {
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, argsEnd, "hashCode", "hash_code", 0))
            return;
        MethodReplacer.ReplaceMethodWithArgCount(ref mStr, argsEnd, "getSimpleName", "name", 0);
    }

    /// <summary>
    /// add becomes insert, as std::set uses. Anything else falls to the shared collection rewrites.
    /// </summary>
    public static void ConvertSetMethods(ref string mStr, string argument, ref int argsStart, ref int argsEnd)
    {
        if (MethodReplacer.ReplaceMethod(ref mStr, argsEnd, "add", "insert"))
            return;
        ConvertCollectionMethods(ref mStr, argument, ref argsStart, ref argsEnd);
    }

    public static void ConvertSortedSetMethods(ref string mStr, string argument, ref int argsStart, ref int argsEnd)
    {
        if (MethodReplacer.ReplaceMethod(ref mStr, argsEnd, "add", "insert"))
            return;
        ConvertCollectionMethods(ref mStr, argument, ref argsStart, ref argsEnd);
    }

    /// <summary>
    /// With vectors for arrays, the array rewrites run first. They take the indices by value, so
    /// startIndex and endIndex here stay as they were while the list checks run on the possibly
    /// changed line. The list rewrites that follow stop at the first match.
    /// </summary>
    public static void ConvertListMethods(ref string mStr, string variableName, string elementType, ref int startIndex, ref int endIndex)
    {
        if (Options.CPlusOptions.UseVectorsForArrays)
            ConvertArrayMethods(ref mStr, variableName, startIndex, endIndex);

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "add", "push_back"))
            return;

        // The rewrite repeats both expressions, so only target and argument texts without a ')'
        // are accepted. For example, a.addAll(b) becomes a.insert(a.end(), b.begin(), b.end()).
        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".addAll(", false, true))
        {
            if (variableName.IndexOf(')') == -1)
            {
                int openParenIndex = mStr.IndexOf('(', endIndex);
                int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                if (closeParenIndex > -1)
                {
                    string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                    if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1 && argument.IndexOf(')') == -1)
                    {
                        string target = ExpressionUtil.NeedsParentheses(variableName) ? "(" + variableName + ")" : variableName;
                        string source = ExpressionUtil.NeedsParentheses(argument) ? "(" + argument + ")" : argument;
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".insert(" + target + ".end(), " + source + ".begin(), " + source + ".end())");
                    }
                }
            }
            return;
        }

        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".indexOf(", false, true))
        {
            ConvertToVectorHelperCall(ref mStr, variableName, startIndex, endIndex, "indexOf");
            return;
        }

        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".lastIndexOf(", false, true))
        {
            ConvertToVectorHelperCall(ref mStr, variableName, startIndex, endIndex, "lastIndexOf");
            return;
        }

        // Only the unspaced form "x.size()-1" is respaced, to "x.size() - 1".
        mStr = Util.ReplaceText(mStr, variableName + ".size()-1", variableName + ".size() - 1", true, true);

        // Java's List.remove takes either an index or an element, so the argument decides. A last
        // index becomes pop_back() and "0" removes begin(). A boxed or newly created object is not
        // converted. For integer element types, only a plain integer variable counts as an index,
        // and other integer expressions count as one only when the elements are not integers. For
        // example, v.remove(i) on a String list with int i becomes v.erase(v.begin() + i).
        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".remove(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
                {
                    string eraseAtIndex = ".erase(" + variableName + ".begin() + " + argument + ")";

                    // The second test covers a nested list. With variableName "m.get(k)", the
                    // argument "m.get(k).size() - 1" starts with "m.get(" and, with whitespace
                    // removed, ends with ").size()-1", so it becomes pop_back().
                    if (StringUtil.RemoveWhiteSpace(argument) == variableName + ".size()-1" || StringUtil.StartsWithOrdinal(argument, IdentifierUtil.GetIdentifierStartingAt(variableName, 0) + ".get(") && StringUtil.EndsWithOrdinal(StringUtil.RemoveWhiteSpace(argument), ").size()-1"))
                    {
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".pop_back()");
                        return;
                    }

                    if (argument == "0")
                    {
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".erase(" + variableName + ".begin())");
                        return;
                    }

                    if (StringUtil.StartsWithOrdinal(argument, "Integer.valueOf") || StringUtil.StartsWithOrdinal(argument, "Short.valueOf") || StringUtil.StartsWithOrdinal(argument, "Long.valueOf") || StringUtil.StartsWithOrdinal(argument, "new "))
                    {
                        TranslationRisk.AddComment(ExceptionMessageStrings.JavaCollectionRemoveObjectMethodNotConverted);
                        return;
                    }

                    if (elementType.Length > 0)
                    {
                        string elementCPlusType = TypeMapper.MapJavaType(elementType);
                        // When the elements are integers, Java picks remove(int index) only for a
                        // primitive int argument. So only a known variable of plain short, int or
                        // long type, with no type arguments and no pointer, becomes erase at that
                        // index; anything else gets a risk comment.
                        if (elementCPlusType == "short" || elementCPlusType == "int" || elementCPlusType == "CvtCoreTempLong")
                        {
                            if (TypeInference.TryGetVariableType(argument, out string argumentType, out string argumentTypeArguments, out string argumentPointer, false, false))
                            {
                                if (argumentTypeArguments.Length > 0 || argumentPointer.Length > 0)
                                {
                                    TranslationRisk.AddComment(ExceptionMessageStrings.JavaCollectionRemoveObjectMethodNotConverted);
                                    return;
                                }

                                if (argumentType == "short" || argumentType == "int" || argumentType == "CvtCoreTempLong")
                                {
                                    mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, eraseAtIndex);
                                    return;
                                }
                            }

                            TranslationRisk.AddComment(ExceptionMessageStrings.JavaCollectionRemoveObjectMethodNotConverted);
                            return;
                        }
                    }

                    if (TypeInference.IsIntegerExpression(argument))
                    {
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, eraseAtIndex);
                        return;
                    }

                    TranslationRisk.AddComment(ExceptionMessageStrings.JavaCollectionRemoveObjectMethodNotConverted);
                }
            }
            return;
        }

        if (CommonConversions.ConvertIsEmpty(ref mStr, ref startIndex, ref endIndex, "empty"))
            return;
        if (MethodReplacer.ReplaceSetterWithIndexer(ref mStr, variableName, "set"))
            return;
        if (MethodReplacer.ReplaceGetterWithIndexer(ref mStr, variableName, startIndex, "get"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "ensureCapacity", "reserve"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "listIterator()", "begin()"))
            return;
        if (ConvertCollectionMethods(ref mStr, variableName, ref startIndex, ref endIndex))
            return;

        if (endIndex < mStr.Length)
        {
            // firstElement() becomes "[0]" and lastElement() becomes "[v.size() - 1]" on the same
            // name.
            if (Util.StartsWith(mStr, endIndex, ".firstElement()", false, true))
            {
                mStr = StringUtil.ReplaceRange(mStr, endIndex, ".firstElement()".Length, "[0]");
                return;
            }

            if (Util.StartsWith(mStr, endIndex, ".lastElement()", false, true))
            {
                mStr = StringUtil.ReplaceRange(mStr, endIndex, ".lastElement()".Length, "[" + variableName + ".size() - 1]");
                return;
            }
        }

        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "addElement", "push_back"))
            return;

        // Vector.setElementAt takes the element first and the index second. Swapping the two
        // arguments lets the setter-to-indexer rewrite below treat it like set(index, element).
        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".setElementAt(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            string parameters = MiscUtil.GetTextWithinParens(mStr, openParenIndex);
            if (parameters.Length > 0)
            {
                List<string> paramList = Util.GetParameterListFromParameterSet(parameters, ',', false);
                if (paramList.Count == 2)
                {
                    string swappedParameters = paramList[1].Trim() + ", " + paramList[0].Trim();
                    int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
                    mStr = StringUtil.ReplaceRange(mStr, openParenIndex + 1, closeParenIndex - openParenIndex - 1, swappedParameters);
                }
            }
        }

        if (MethodReplacer.ReplaceSetterWithIndexer(ref mStr, variableName, "setElementAt"))
            return;
        if (MethodReplacer.ReplaceGetterWithIndexer(ref mStr, variableName, startIndex, "elementAt"))
            return;
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "removeAllElements", "clear"))
            return;

        // removeElementAt always takes an index, so there is no element case. A last index becomes
        // pop_back(), "0" erases begin(), and any other index erases begin() + index.
        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".removeElementAt(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
                if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
                {
                    if (StringUtil.RemoveWhiteSpace(argument) == variableName + ".size()-1")
                    {
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".pop_back()");
                        return;
                    }

                    if (argument == "0")
                    {
                        mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".erase(" + variableName + ".begin())");
                        return;
                    }

                    mStr = StringUtil.ReplaceRange(mStr, endIndex, 1 + closeParenIndex - endIndex, ".erase(" + variableName + ".begin() + " + argument + ")");
                }
            }
        }
    }

    /// <summary>
    /// v.indexOf(x) becomes &lt;vector helper&gt;::indexOf(v, x), and lastIndexOf is handled the
    /// same way. The indices are taken by value and are not updated.
    /// </summary>
    private static void ConvertToVectorHelperCall(ref string mStr, string variableName, int startIndex, int endIndex, string helperMethod)
    {
        int openParenIndex = mStr.IndexOf('(', endIndex);
        int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
        if (closeParenIndex > -1)
        {
            string argument = MiscUtil.GetTextWithin(mStr, openParenIndex, closeParenIndex);
            if (argument.Length > 0 && Util.GetParameterListFromParameterSet(argument, ',', false).Count == 1)
            {
                RequiredHelpers.Add(HelperType.VectorHelper);
                mStr = StringUtil.ReplaceRange(mStr, startIndex, 1 + closeParenIndex - startIndex, HelperClasses.VectorHelperClassName + "::" + helperMethod + "(" + variableName + ", " + argument + ")");
            }
        }
    }

    /// <summary>
    /// The table is tried in order and the first replacement that succeeds ends the call. Entries
    /// written with "()" are zero-argument calls; the rest change only the name and keep the
    /// argument list. push becomes push_front because a Java Deque pushes at its head.
    /// </summary>
    public static void ConvertQueueMethods(ref string mStr, string variableName, ref int startIndex, ref int endIndex)
    {
        if (CommonConversions.ConvertIsEmpty(ref mStr, ref startIndex, ref endIndex, "empty"))
            return;

        (string JavaMethod, string CPlusMethod)[] queueMethods =
        {
            ("poll()", "pop_front()"),
            ("remove()", "pop_front()"),
            ("offer", "push_back"),
            ("peek()", "front()"),
            ("element()", "front()"),
            ("pop()", "pop_front()"),
            ("push", "push_front"),
            ("offerLast", "push_back"),
            ("pollFirst()", "pop_front()"),
            ("peekFirst()", "front()"),
            ("addLast", "push_back"),
            ("addFirst", "push_front"),
            ("removeLast()", "pop_back()"),
            ("removeFirst()", "pop_front()"),
            ("getLast()", "back()"),
            ("getFirst()", "front()"),
            ("listIterator()", "begin()"),
        };

        foreach ((string javaMethod, string cPlusMethod) in queueMethods)
        {
            if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, javaMethod, cPlusMethod))
                return;
        }

        // Only an add with exactly one argument becomes push_back. Other add calls are left as
        // written.
        if (Util.StartsWith(mStr, endIndex, ".add(", false, true))
        {
            int openParenIndex = mStr.IndexOf('(', endIndex);
            string parameters = MiscUtil.GetTextWithinParens(mStr, openParenIndex);
            if (parameters.Length > 0 && Util.GetParameterListFromParameterSet(parameters, ',', false).Count == 1)
                mStr = StringUtil.ReplaceRange(mStr, endIndex, ".add".Length, ".push_back");
            return;
        }

        ConvertCollectionMethods(ref mStr, variableName, ref startIndex, ref endIndex);
    }

    /// <summary>
    /// std::stack reads its top element with top(), so peek() maps there. Everything else goes to
    /// the shared collection rewrites.
    /// </summary>
    public static void ConvertStackMethods(ref string mStr, string variableName, ref int startIndex, ref int endIndex)
    {
        if (MethodReplacer.ReplaceMethod(ref mStr, endIndex, "peek()", "top()"))
            return;
        ConvertCollectionMethods(ref mStr, variableName, ref startIndex, ref endIndex);
    }

    /// <summary>
    /// A two-argument delete becomes remove and the rest of the chain is handled as a
    /// StringBuilder. toString() becomes the placeholder name, and the rest of the chain is handled
    /// as a java.lang.String, since that is what it returns.
    /// </summary>
    public static void ConvertStringBuilderMethods(ref string mStr, ref int startIndex, ref int endIndex)
    {
        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "delete", "remove", 2))
        {
            ConvertChainedCall(ref mStr, "StringBuilder", ref startIndex, ref endIndex);
            return;
        }

        if (MethodReplacer.ReplaceMethodWithArgCount(ref mStr, endIndex, "toString", StringBuilderToStringName, 0))
            ConvertChainedCall(ref mStr, "java.lang.String", ref startIndex, ref endIndex);
    }

    /// <summary>
    /// Changes the declared type of an iterator variable initialized from coll.iterator() or
    /// coll.listIterator(), optionally through .entrySet(). The new type is the collection's C++
    /// type plus its type arguments plus "::const_iterator", and the separate type arguments are
    /// cleared. For example, if names is known as "std::vector" with "&lt;std::wstring&gt;", then
    /// Iterator&lt;String&gt; it = names.iterator() gets type
    /// std::vector&lt;std::wstring&gt;::const_iterator.
    /// </summary>
    public static void ConvertIteratorDeclarationType(ref string typeName, ref string typeArguments, string initializer)
    {
        if (initializer.Length == 0)
            return;

        if (ConversionHelper.IsIteratorType(typeName))
        {
            int iteratorIndex = StringUtil.IndexOfOrdinal(initializer, ".iterator()");
            if (iteratorIndex == -1)
                iteratorIndex = StringUtil.IndexOfOrdinal(initializer, ".listIterator()");

            if (iteratorIndex > -1)
            {
                string collectionName;
                string collectionExpression = initializer.Substring(0, iteratorIndex);
                // For m.entrySet().iterator(), the name read is the map before ".entrySet()", so
                // the iterator takes the map's type.
                if (StringUtil.EndsWithOrdinal(collectionExpression, ".entrySet()"))
                {
                    int entrySetIndex = StringUtil.LastIndexOfOrdinal(collectionExpression, ".entrySet()");
                    collectionName = IdentifierUtil.GetIdentifierEndingAt(collectionExpression.Substring(0, entrySetIndex), -1);
                }
                else
                {
                    collectionName = IdentifierUtil.GetIdentifierEndingAt(collectionExpression, -1);
                }

                // An unknown collection name or type leaves the declared type unchanged.
                if (collectionName.Length > 0)
                {
                    ConversionContext.Current.GetVariableType(collectionName, out string collectionType, out string collectionTypeArguments, out string collectionPointer);
                    if (collectionType.Length > 0)
                    {
                        typeName = collectionType + collectionTypeArguments + "::const_iterator";
                        typeArguments = "";
                    }
                }
            }
        }
    }

    /// <summary>
    /// mStr is a local copy, so the preparation step changes nothing for the caller. Returns true
    /// for a plain assignment whose right side ends in .iterator(), .listIterator() or .begin().
    /// collectionName receives the text before the last dot, without a trailing .entrySet(). For
    /// example, it = map.entrySet().iterator() gives "map".
    /// </summary>
    public static bool IsIteratorAssignment(string mStr, string variableName, ref string collectionName, int endIndex)
    {
        ExpressionUtil.PrepareVariableAccess(ref mStr, variableName);
        if (endIndex < mStr.Length && Util.NextNonWhiteSpaceChar(mStr, endIndex) == '=')
        {
            int equalsIndex = mStr.IndexOf('=', endIndex);
            // A second '=' means a comparison, not an assignment.
            if (mStr[equalsIndex + 1] != '=')
            {
                string value = ExpressionUtil.GetExpressionAfter(mStr, equalsIndex, ExpressionBoundary.None).Trim();
                if (value.Length > 0)
                {
                    if (StringUtil.EndsWithOrdinal(value, ".iterator()") || StringUtil.EndsWithOrdinal(value, ".listIterator()") || StringUtil.EndsWithOrdinal(value, ".begin()"))
                    {
                        int dotIndex = value.LastIndexOf('.');
                        collectionName = value.Substring(0, dotIndex);
                        if (StringUtil.EndsWithOrdinal(collectionName, ".entrySet()"))
                            collectionName = collectionName.Substring(0, collectionName.Length - ".entrySet()".Length);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rewrites nothing. next() and hasNext() calls always get the iterator risk comment. getKey()
    /// and getValue() on map iterators get it only on lines that do not start with for or while.
    /// </summary>
    public static void CheckIteratorMethods(ref string mStr, CollectionType collectionType, ref int startIndex, ref int endIndex)
    {
        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".next()", false, true))
        {
            TranslationRisk.AddComment(ExceptionMessageStrings.IteratorContext);
            return;
        }

        if (endIndex < mStr.Length && Util.StartsWith(mStr, endIndex, ".hasNext()", false, true))
        {
            TranslationRisk.AddComment(ExceptionMessageStrings.IteratorContext);
            return;
        }

        if (!Util.StartsWith(mStr, 0, JavaKeywords.For, true, true) && !Util.StartsWith(mStr, 0, JavaKeywords.While, true, true))
        {
            if (collectionType == CollectionType.DictionaryType && Util.StartsWith(mStr, endIndex, ".getKey()", false, true))
            {
                TranslationRisk.AddComment(ExceptionMessageStrings.IteratorContext);
                return;
            }

            if (collectionType == CollectionType.DictionaryType && Util.StartsWith(mStr, endIndex, ".getValue()", false, true))
                TranslationRisk.AddComment(ExceptionMessageStrings.IteratorContext);
        }
    }

    /// <summary>
    /// Finds the first call at or after endIndex. If text follows its ')' that is not ';' or ')',
    /// that text is converted as a usage of javaTypeName through Type.ConvertUsage. The Type is
    /// built from javaTypeName and its C++ name from TypeLookup.ToCPlusType.
    /// </summary>
    private static void ConvertChainedCall(ref string mStr, string javaTypeName, ref int startIndex, ref int endIndex)
    {
        int openParenIndex = mStr.IndexOf('(', endIndex);
        if (openParenIndex > -1)
        {
            int closeParenIndex = MiscUtil.IndexOfEndingParen(mStr, openParenIndex);
            if (closeParenIndex > -1)
            {
                int afterCallIndex = closeParenIndex + 1;
                // Nothing is chained when the call ends the line, ends the statement, or closes an
                // enclosing call.
                if (afterCallIndex == mStr.Length || mStr[afterCallIndex] == ';' || mStr[afterCallIndex] == ')')
                    return;

                int originalStartIndex = startIndex;
                Copyright_LorriVik.Type.ConvertUsage(new Copyright_LorriVik.Type(javaTypeName, TypeConverter.ToCPlusType(javaTypeName), "", "", false, false, false, false, false), ref mStr, ref startIndex, ref afterCallIndex);
                // Type.ConvertUsage can move startIndex, and endIndex shifts by the same amount to
                // keep its distance from the start. For example, if startIndex moves from 4 to 10,
                // endIndex grows by 6.
                endIndex = endIndex + (startIndex - originalStartIndex);
            }
        }
    }

    /// <summary>
    /// Turns java.util.function types into std::function signatures. When the package is imported,
    /// or a snippet conversion assumes the import, bare names are handled too. Generic interfaces
    /// are converted only with the expected number of type arguments, and a stop request during any
    /// of them ends the whole routine. For example, Function&lt;A, R&gt; becomes
    /// std::function&lt;R(P)&gt;, where P is the parameter form of A from
    /// CommonConversions.ToParameterType.
    /// </summary>
    public static void ConvertFunctionalInterfaces(ref string mStr, IncludeTracker includes)
    {
        bool assumeJavaUtilFunction = ImportManager.IsImported("java.util.function") || ConversionSettings.IsSnippetConversion && Options.ConversionOptions.AssumeJavaUtilFunctionImportForSnippets;

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "Consumer", 1, (text, list) => "std::function<void(" + CommonConversions.ToParameterType(text) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "BiConsumer", 2, (text, list) => "std::function<void(" + JoinParameterTypes(list, list.Count) + ")>"))
            return;
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntConsumer", "std::function<void(int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleConsumer", "std::function<void(double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongConsumer", "std::function<void(long)>");
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ObjIntConsumer", 1, (text, list) => "std::function<void(" + CommonConversions.ToParameterType(text) + ", int)>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ObjDoubleConsumer", 1, (text, list) => "std::function<void(" + CommonConversions.ToParameterType(text) + ", double)>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ObjLongConsumer", 1, (text, list) => "std::function<void(" + CommonConversions.ToParameterType(text) + ", long)>"))
            return;

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "Predicate", 1, (text, list) => "std::function<bool(" + CommonConversions.ToParameterType(text) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "BiPredicate", 2, (text, list) => "std::function<bool(" + JoinParameterTypes(list, list.Count) + ")>"))
            return;
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntPredicate", "std::function<bool(int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoublePredicate", "std::function<bool(double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongPredicate", "std::function<bool(long)>");

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "Supplier", 1, (text, list) => "std::function<" + GetFunctionReturnType(text) + "()>"))
            return;
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "BooleanSupplier", "std::function<bool()>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntSupplier", "std::function<int()>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleSupplier", "std::function<double()>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongSupplier", "std::function<long()>");

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "BinaryOperator", 1, (text, list) =>
            {
                string parameterType = CommonConversions.ToParameterType(text);
                return "std::function<" + GetFunctionReturnType(text) + "(" + parameterType + ", " + parameterType + ")>";
            }))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "UnaryOperator", 1, (text, list) => "std::function<" + GetFunctionReturnType(text) + "(" + CommonConversions.ToParameterType(text) + ")>"))
            return;
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleBinaryOperator", "std::function<double(double, double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleUnaryOperator", "std::function<double(double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntBinaryOperator", "std::function<int(int, int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntUnaryOperator", "std::function<int(int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongBinaryOperator", "std::function<long(long, long)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongUnaryOperator", "std::function<long(long)>");

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "Function", 2, (text, list) => "std::function<" + GetFunctionReturnType(list[1].Trim()) + "(" + CommonConversions.ToParameterType(list[0].Trim()) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "BiFunction", 3, (text, list) => "std::function<" + GetFunctionReturnType(list[2].Trim()) + "(" + JoinParameterTypes(list, list.Count - 1) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntFunction", 1, (text, list) => "std::function<" + GetFunctionReturnType(list[0].Trim()) + "(int)>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleFunction", 1, (text, list) => "std::function<" + GetFunctionReturnType(list[0].Trim()) + "(double)>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongFunction", 1, (text, list) => "std::function<" + GetFunctionReturnType(list[0].Trim()) + "(long)>"))
            return;
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleToIntFunction", "std::function<int(double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "DoubleToLongFunction", "std::function<long(double)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntToDoubleFunction", "std::function<double(int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "IntToLongFunction", "std::function<long(int)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongToDoubleFunction", "std::function<double(long)>");
        ReplaceFunctionalInterface(ref mStr, assumeJavaUtilFunction, "LongToIntFunction", "std::function<int(long)>");

        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToDoubleBiFunction", 2, (text, list) => "std::function<double(" + JoinParameterTypes(list, list.Count) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToDoubleFunction", 1, (text, list) => "std::function<double(" + CommonConversions.ToParameterType(text) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToIntBiFunction", 2, (text, list) => "std::function<int(" + JoinParameterTypes(list, list.Count) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToIntFunction", 1, (text, list) => "std::function<int(" + CommonConversions.ToParameterType(text) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToLongBiFunction", 2, (text, list) => "std::function<long(" + JoinParameterTypes(list, list.Count) + ")>"))
            return;
        if (!ConvertGenericFunctionalInterface(ref mStr, assumeJavaUtilFunction, "ToLongFunction", 1, (text, list) => "std::function<long(" + CommonConversions.ToParameterType(text) + ")>"))
            return;

        // Includes are added for whatever the fully rewritten line now contains, such as
        // std::function.
        includes.AddIncludesFor(mStr);
    }

    /// <summary>
    /// When the import is assumed, every bare whole-word name is qualified first, even one not
    /// followed by '&lt;'. Each "java.util.function.Name&lt;...&gt;" with exactly typeArgumentCount
    /// type arguments is then replaced by createReplacement, which receives the raw argument text
    /// and the split list. Other counts are left qualified. Returns false only when a stop is
    /// requested.
    /// </summary>
    private static bool ConvertGenericFunctionalInterface(ref string mStr, bool assumeJavaUtilFunction, string interfaceName, int typeArgumentCount, Func<string, List<string>, string> createReplacement)
    {
        if (assumeJavaUtilFunction)
            mStr = Util.ReplaceWholeWord(mStr, interfaceName, "java.util.function." + interfaceName, true, true);

        string qualifiedStart = "java.util.function." + interfaceName + "<";
        int index = -1;
        while ((index = Util.IndexOfWholeWord(mStr, qualifiedStart, index + 1, true)) > -1)
        {
            if (AppCore.StopRequested)
                return false;

            int openAngleIndex = mStr.IndexOf('<', index);
            int closeAngleIndex = MiscUtil.IndexOfEndingAngleBracket(mStr, openAngleIndex);
            if (closeAngleIndex > -1)
            {
                string typeArguments = MiscUtil.GetTextWithin(mStr, openAngleIndex, closeAngleIndex);
                if (typeArguments.Length > 0)
                {
                    List<string> typeArgumentList = Util.GetParameterListFromParameterSet(typeArguments, ',', false);
                    if (typeArgumentList.Count == typeArgumentCount)
                        mStr = StringUtil.ReplaceRange(mStr, index, 1 + closeAngleIndex - index, createReplacement(typeArguments, typeArgumentList));
                }
            }
        }

        return true;
    }

    /// <summary>
    /// For the non-generic interfaces the signature is fixed, so the qualified name, and the bare
    /// name when the import is assumed, are replaced directly.
    /// </summary>
    private static void ReplaceFunctionalInterface(ref string mStr, bool assumeJavaUtilFunction, string interfaceName, string replacement)
    {
        mStr = Util.ReplaceWholeWord(mStr, "java.util.function." + interfaceName, replacement, true, true);
        if (assumeJavaUtilFunction)
            mStr = Util.ReplaceWholeWord(mStr, interfaceName, replacement, true, true);
    }

    /// <summary>
    /// Joins the first count type arguments, each trimmed and converted by ToParameterType, with ",
    /// ". BiFunction passes Count - 1 so its last argument, the return type, is left out.
    /// </summary>
    private static string JoinParameterTypes(List<string> typeArguments, int count)
    {
        string result = "";
        for (int i = 0; i < count; i++)
        {
            if (i > 0)
                result += ", ";
            result += CommonConversions.ToParameterType(typeArguments[i].Trim());
        }

        return result;
    }

    /// <summary>
    /// Trailing '*' and spaces are stripped, then one '*' is added back only when GetPointerSuffix
    /// reports "*" for the stripped name. For example, "Foo * " becomes "Foo", and comes back as
    /// "Foo*" only if GetPointerSuffix says "*" for "Foo".
    /// </summary>
    private static string GetFunctionReturnType(string typeText)
    {
        string returnType = typeText.TrimEnd(new char[] { '*', ' ' });
        bool isPointer = CommonConversions.GetPointerSuffix(returnType, false) == "*";
        return returnType + (isPointer ? "*" : "");
    }
}
