/*
 * Turns a Java enum declaration into a C++ `enum class` and then writes a companion helper class
 * that gives C++ code `values`, `enumName`, `ordinal` and `enumFromString` lookups.
 * ConvertEnumHeader rewrites the header line, clears the member list and pushes an enum block onto
 * the pass's block stack. ProcessEnumBodyStatement handles each body statement and hands it to
 * ParseEnumStatement, which records member names in EnumMemberList and appends the converted
 * member lines to the output. Members are read until a statement ends with ';'. After that,
 * fields, methods and constructors in the enum are commented out and counted as issues.
 * WriteEnumHelperClass uses the collected names and then clears all three fields, so one instance
 * can be reused for the next enum.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JavaToCPlusLogic;
using LorriVik;
using BlockKind = LorriVik.BlockType;
using BlockInfo = BlockState;
using FinalPassContext = JavaToCPlusLogic.ConversionContext;
using StatementKind = LorriVik.StatementCategory;
using ConversionProblemType = LorriVik.ConversionIssue;
using BlockHandling = JavaToCPlusLogic.CodeBlockHelper;
using IdentifierParser = IdentifierHelper;
using CommentHandling = CommentHelper;

/// <summary>
/// Holds the state of one enum at a time. The same instance fills its fields through
/// ConvertEnumHeader and the body statements, and WriteEnumHelperClass empties them again.
/// </summary>
internal sealed class EnumConverter
{
    /// <summary>
    /// Name taken from the enum header. It is pasted into every type and scope reference in the
    /// generated helper class, and it is empty between enums.
    /// </summary>
    string EnumName = "";
    /// <summary>
    /// Member names in declaration order. The generated `pairs()` lists them in this order, so the
    /// C++ `ordinal` of a member is its index here.
    /// </summary>
    List<string> EnumMemberList = new List<string>();
    /// <summary>
    /// False while statements are still read as enum members. It becomes true once a member
    /// statement ends with ';', and from then on the parser classifies statements as fields,
    /// methods and so on.
    /// </summary>
    bool EnumMembersComplete = false;

    public EnumConverter DeepCopy
    {
        get
        {
            // MemberwiseClone copies the name and the flag, but it shares the list reference. The
            // list is therefore replaced with the result of CollectionHelper.DeepCopy.
            EnumConverter copy = (EnumConverter)this.MemberwiseClone();
            copy.EnumMemberList = CollectionHelper.DeepCopy<string>(this.EnumMemberList, (Func<string, string>)null);
            return copy;
        }
    }

    /// <summary>
    /// Appends the helper class to `result` only when at least one member was recorded. The reset
    /// at the end runs in every case, including when no helper is written.
    /// </summary>
    public void WriteEnumHelperClass(string leadingWhiteSpace, FinalPassContext finalPass, StringBuilder result)
    {
        if (this.EnumMemberList.Count > 0)
        {
            finalPass.Includes.MarkUsed();

            // Indentation of the helper class, taken from the given leading whitespace. Nested
            // lines add `OutputFormat.tabReplacement` once per level.
            string outerWhiteSpace = TextUtility.GetLeadingWhiteSpace(leadingWhiteSpace);

            result.Append("\r\n");
            result.Append("\r\n" + outerWhiteSpace + "class " + HelperClasses.EnumHelperClassName(this.EnumName));
            result.Append("\r\n" + outerWhiteSpace + "{");
            result.Append("\r\n" + outerWhiteSpace + "private:");
            // `pairs()` is private and is the single table that the public helpers search. Every
            // public method rebuilds it on each call.
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "static std::vector<std::pair<" + EnumName + ", std::wstring>> pairs()");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "{");

            // For an enum Color with members RED and GREEN this builds `return { {Color::RED,
            // "RED"}, {Color::GREEN, "GREEN"} };`. The ", " separator goes only before the second
            // and later members.
            String pairs = "return { ";
            for (int i = 0; i < EnumMemberList.Count; i++)
            {
                if (i > 0)
                    pairs += ", ";
                String member = EnumMemberList[i];
                pairs += ("{" + EnumName + "::" + member + ", \"" + member + "\"}");
            }
            pairs += " };";

            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + pairs + "");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            result.Append("\r\n" + outerWhiteSpace + "public:");

            // `values()` copies the first element of each pair, so it returns the members in
            // declaration order.
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "static std::vector<" + this.EnumName + "> values()");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "std::vector<" + this.EnumName + "> temp;");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "for (auto pair : pairs())");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "temp.push_back(pair.first);");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "}");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "return temp;");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            // `enumName` is a linear search over the pairs. A value that matches no pair falls
            // through to the `throw` written below.
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "static std::wstring enumName(" + this.EnumName + " value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "for (auto pair : pairs())");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "if (pair.first == value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "return pair.second;");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "throw std::runtime_error(\"Enum not found.\");");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            // `ordinal` returns the position in `pairs()`. In the Color example, GREEN gives 1.
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "static int ordinal(" + this.EnumName + " value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "std::vector<std::pair<" + this.EnumName + ", std::wstring>> temp = pairs();");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "for (std::size_t i = 0; i < temp.size(); i++)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "if (temp[i].first == value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "return i;");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "throw std::runtime_error(\"Enum not found.\");");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            // `enumFromString` compares the whole text against each member name. Only an exact
            // match returns, and anything else reaches the `throw`.
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "static " + this.EnumName + " enumFromString(std::wstring value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "for (auto pair : pairs())");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "{");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "if (pair.second == value)");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "return pair.first;");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "}");

            result.Append("\r\n");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + OutputFormat.tabReplacement + "throw std::runtime_error(\"Enum not found.\");");
            result.Append("\r\n" + outerWhiteSpace + OutputFormat.tabReplacement + "}");

            result.Append("\r\n" + outerWhiteSpace + "};");
            result.Append("\r\n");
        }

        // Clearing here means a later enum never sees the previous enum's members, even when
        // nothing was written.
        this.EnumName = "";
        this.EnumMembersComplete = false;
        this.EnumMemberList.Clear();
    }

    /// <summary>
    /// Rewrites the enum header line in place and starts a new enum. The member list is cleared
    /// here as well, so leftovers from an enum whose helper was never written are dropped.
    /// </summary>
    public void ConvertEnumHeader(ref string sourceLine, FinalPassContext finalPass)
    {
        string enumName = DeclarationParser.ExtractTypeName(sourceLine);
        this.EnumName = enumName;
        this.EnumMemberList.Clear();

        // Registers the enum's name with ConversionHelpers.
        ConversionHelpers.RegisterEnumName(this.EnumName);

        // An enum counts as top level at nesting level 0, or, in a snippet conversion, when it
        // sits directly inside an interface type at level 1. This decides how the access modifier
        // is removed and whether `export` is added.
        bool isTopLevelEnum = (TypeContext.Current.NestingLevel == 0) || (ConversionSettings.IsSnippetConversion && (TypeContext.Current.NestingLevel == 1) && (TypeContext.Current.NestedTypeKind == TypeKind.InterfaceType));

        // Drops `LanguageConstant.ModifierKeyword` together with its trailing space.
        sourceLine = TextUtility.ReplaceName(sourceLine, LanguageConstant.ModifierKeyword + " ", "", false, true);
        bool isPrivate;
        FinalPassMethods.RemoveAccessModifier(ref sourceLine, isTopLevelEnum, out isPrivate);
        // `enum` becomes `enum class`, a scoped enumeration. Members must then be written as
        // `Name::member`, which is the form the helper class uses.
        sourceLine = TextUtility.ReplaceToken(sourceLine, LanguageConstant.EnumKeyword, LanguageConstant.EnumKeyword + " " + LanguageConstant.ClassKeyword, false, true);

        // Everything from the first '{' outside literals is cut off. Body statements arrive
        // separately through ProcessEnumBodyStatement.
        int indexOfLeftCurlyBrace = TextUtility.IndexOfOutsideLiterals(sourceLine, LanguageConstant.LeftCurlyBrace, 0, true);
        if (indexOfLeftCurlyBrace > -1)
        {
            sourceLine = sourceLine.Substring(0, indexOfLeftCurlyBrace).TrimEnd();
        }

        // The enum block is pushed with the header's indentation before `export` is added. The
        // indentation is the same either way, because `export` is inserted after the leading
        // whitespace.
        finalPass.BlockStack.Push(new BlockInfo(BlockKind.EnumBlock, finalPass, TextUtility.GetLeadingWhiteSpace(sourceLine)));
        // `export` is added only when modules are on, the enum is top level and it was not
        // private.
        if (ConversionSettings.UseModules & isTopLevelEnum && !isPrivate)
        {
            sourceLine = TextUtility.GetLeadingWhiteSpace(sourceLine) + "export " + sourceLine.TrimStart();
        }

        // Records the declared name, dot-qualified by the enclosing type when there is one. For
        // example, Color inside Outer becomes `Outer.Color`, and a top-level enum stays `Color`.
        finalPass.DeclaredTypeNames.Add((TypeContext.Current.QualifiedName.Length > 0 ? TypeContext.Current.QualifiedName + "." : "") + enumName);

        string qualifiedEnumName;
        // When QualifiedNames knows a qualified form of the name, that form replaces the bare name
        // in the header.
        if (QualifiedNames.TryGetQualifiedName(enumName, out qualifiedEnumName))
        {
            sourceLine = TextUtility.ReplaceName(sourceLine, enumName, qualifiedEnumName, false, true);
        }
    }

    /// <summary>
    /// Handles one statement of an enum body. Statements inside a method body are left alone.
    /// ParseEnumStatement runs first, and the statement kind and flags it reports then decide what
    /// gets commented out and which issue counters go up.
    /// </summary>
    public void ProcessEnumBodyStatement(ref string statement, FinalPassContext finalPass, List<string> blockStatements, int blockIndex, ref string pendingComment, ref bool conversionComplete, ref bool skipFurtherConversion)
    {
        if (finalPass.InMethodBody == false)
        {
            StatementKind statementKind;
            bool isClassInitialization, isLambdaInInitialization;

            ParseEnumStatement(ref statement, blockStatements, blockIndex, ref pendingComment, finalPass.Output, out conversionComplete, out skipFurtherConversion, out statementKind, out isClassInitialization, out isLambdaInInitialization);
            // Enum fields cannot be carried into a C++ `enum class`, so the line is commented out,
            // counted, and excluded from further conversion.
            if (statementKind == StatementKind.FieldDeclaration)
            {
                StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.EnumField);
                statement = CommentHandling.CommentOutLine(statement);
                skipFurtherConversion = true;
            }
            else if (statementKind == StatementKind.StandardMethodHeader || statementKind == StatementKind.ConstructorMethodHeader) // method in enum
            {
                StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.EnumMethod);
                // For a method without a body only this line is commented out. Any other method or
                // constructor has the whole block starting here commented out.
                if (statement.TrimEnd().EndsWith(';'))
                {
                    statement = CommentHandling.CommentOutLine(statement);
                }
                else
                {
                    BlockHandling.CommentOutBlock(ref statement, blockStatements, blockIndex);
                }
                skipFurtherConversion = true;
            }

            // A member with its own class body, or with a lambda in its constructor arguments, is
            // commented out as a single line. Each kind has its own counter.
            if (isClassInitialization || isLambdaInInitialization)
            {
                if (isClassInitialization)
                {
                    StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.EnumMemberValueSpecificClassBody);
                    statement = CommentHandling.CommentOutLine(statement);
                }
                else if (isLambdaInInitialization)
                {
                    StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.EnumMemberLambdaInConstructorCall);
                    statement = CommentHandling.CommentOutLine(statement);
                }
                skipFurtherConversion = true;
            }
            // Kind None covers a member line with constructor arguments. For `LOW(1),` the text
            // between the parentheses is "1", which parses as an integer, so nothing is flagged.
            // `RED("r")` fails to parse, so it is counted and trailing ';' and spaces are trimmed
            // from the statement.
            if (statementKind == StatementKind.None)
            {
                string trimmedLine = statement.TrimEnd(',', ';', ' ');
                if (trimmedLine.EndsWith(')'))
                {
                    int rightParenthesisIndex = trimmedLine.Length - 1;
                    int leftParenthesisIndex = ParenthesisMatcher.FindMatchingLeftParenthesis(trimmedLine, rightParenthesisIndex);
                    int number;
                    if (int.TryParse(ParenthesisMatcher.GetContentsBetween(trimmedLine, leftParenthesisIndex, rightParenthesisIndex), out number) == false) // then arguments are not an integer; we can't use an integer to construct an enum member
                    {
                        StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.NonOrdinalEnumValueConstruction);
                        statement = statement.TrimEnd(';', ' ');
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses one enum-body statement and reports what it was through the out parameters. While
    /// members are being read, it appends one output line per member to `result` and sets
    /// `conversionComplete`.
    /// </summary>
    private void ParseEnumStatement(ref string statement, List<string> blockStatements, int blockIndex, ref string pendingComment, StringBuilder result, out bool conversionComplete, out bool skipFurtherConversion, out StatementKind statementKind, out bool isClassInitialization, out bool isLambdaInInitialization)
    {
        conversionComplete = false;
        skipFurtherConversion = false;
        // This default is returned unchanged for blank lines, lone braces and class-body or lambda
        // members. None of those counts as a field, method or None kind in the caller.
        statementKind = StatementKind.MethodLogic;
        isClassInitialization = false;
        isLambdaInInitialization = false;

        if (!string.IsNullOrWhiteSpace(statement) && statement.Trim() != "{" && statement.Trim() != "}")
        {
            if (this.EnumMembersComplete == false) // the enum members are parsed first, then the rest
            {
                // Only checked while members are still being read. A '{' or "=>" in code marks a
                // member with a class body or a lambda argument. It counts as a lambda when "=>"
                // is present and the statement ends with ");" or "),", and otherwise as a class
                // body. Such a statement returns before the member loop, so no name from it is
                // recorded.
                if (TextUtility.IndexOfCode(statement, '{', 0) > -1 || TextUtility.IndexOfCode(statement, "=>", 0, true) > -1) // found a class body or lambda expression
                {
                    if (TextUtility.IndexOfCode(statement, "=>", 0, true) > -1 && (OrdinalText.EndsWith(statement, ");") || OrdinalText.EndsWith(statement, "),")))
                    {
                        isLambdaInInitialization = true;
                    }
                    else
                    {
                        isClassInitialization = true;
                    }
                    // A trailing ';' still ends the member list, so the statements that follow are
                    // classified as ordinary declarations.
                    if (statement.EndsWith(';'))
                    {
                        this.EnumMembersComplete = true;
                    }
                    return;
                }
            }

            List<string> commaDelimitedEnumMembers;
            bool endOfEnum;

            // The parser splits the statement into comma-delimited member pieces and reports
            // whether it closes the enum and what kind of statement it is. It is told whether
            // members are already complete.
            EnumStatementParser.Parse(ref statement, blockStatements, blockIndex, out commaDelimitedEnumMembers, out endOfEnum, out statementKind, this.EnumMembersComplete);

            // A statement that closes the enum produces no output here.
            if (endOfEnum)
            {
                skipFurtherConversion = true;
                return;
            }

            // Once members are complete, a statement of kind None produces no output, and
            // `conversionComplete` stays false.
            if (statementKind == StatementKind.None && this.EnumMembersComplete)
            {
                return;
            }

            // A record declared inside the enum has its whole block commented out.
            if (statementKind == StatementKind.RecordHeader)
            {
                StatisticsCollector.StatisticsCollector.IncrementResultFlagCount(ConversionProblemType.RecordsNotConverted);
                BlockHandling.CommentOutBlock(ref statement, blockStatements, blockIndex);
                skipFurtherConversion = true;
                return;
            }

            // Every member line written for this statement reuses the statement's own indentation.
            string leadingWhiteSpaceForEnumMember = TextUtility.GetLeadingWhiteSpace(statement);
            for (int i = 0; i < commaDelimitedEnumMembers.Count; i++)
            {
                // The ';' test runs on the untrimmed piece, before the trim below removes it.
                if (commaDelimitedEnumMembers[i].EndsWith(';'))
                {
                    this.EnumMembersComplete = true;
                }

                // Pieces that are empty after trimming whitespace and ';' are skipped. They add
                // neither an output line nor a name.
                string enumMember = commaDelimitedEnumMembers[i].Trim().TrimEnd(';', ' ');

                if (enumMember.Length == 0)
                {
                    continue;
                }

                string memberComment, memberName;
                // A piece starting with "@@" has its annotations removed into `memberComment`.
                // That comment is written on its own line above the member.
                if (OrdinalText.StartsWith(enumMember, "@@"))
                {
                    bool returnCalled, isConstructorChainCall;
                    FinalPassMethods.ExtractAnnotations(ref enumMember, out memberComment, out returnCalled, out isConstructorChainCall);
                }
                else
                {
                    memberComment = "";
                }
                // The member name is the identifier at position 0. It is recorded before any
                // initializer is rewritten.
                memberName = IdentifierParser.GetIdentifierAt(enumMember, 0);

                this.EnumMemberList.Add(memberName);

                // An explicit `=` initializer is converted by two helpers, one after the other.
                if (enumMember.IndexOf('=') > -1)
                {
                    FinalPassMethods.ConvertMemberInitializer(ref enumMember);
                    ConversionHelpers.ConvertEnumMemberInitializer(ref enumMember);
                }

                // Constructor-argument form becomes an initializer: `LOW(1)` gives `LOW = 1`, and
                // `RED("r")` gives `RED = "r"`. If no matching '(' is found, the piece is written
                // unchanged.
                if (enumMember.EndsWith(')'))
                {
                    int tempLeftParenthesisIndex = ParenthesisMatcher.FindMatchingLeftParenthesis(enumMember, enumMember.Length - 1);
                    if (tempLeftParenthesisIndex > -1)
                    {
                        string tempParameters = ParenthesisMatcher.GetContentsBetween(enumMember, tempLeftParenthesisIndex, enumMember.Length - 1);
                        enumMember = memberName + " = " + tempParameters;
                    }
                }

                if (memberComment.Length > 0)
                {
                    result.Append("\r\n" + leadingWhiteSpaceForEnumMember + memberComment);
                }

                // Every piece except the last one in this statement gets a trailing comma. For the
                // pieces A and B, the lines are `A,` and `B`.
                if (i < commaDelimitedEnumMembers.Count - 1)
                {
                    result.Append("\r\n" + leadingWhiteSpaceForEnumMember + enumMember + ",");
                }
                else
                {
                    result.Append("\r\n" + leadingWhiteSpaceForEnumMember + enumMember);
                }
            }

            // A pending comment goes at the end of the last member line written, and it is then
            // cleared so it is not written twice.
            if (pendingComment.Length > 0)
            {
                result.Append(" " + CommentHandling.CommentPrefix + pendingComment);
                pendingComment = "";
            }
            // Tells the caller that this statement's output has already been written to `result`.
            conversionComplete = true;
        }
    }
}
