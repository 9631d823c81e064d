/*
 * Tracks the exception types that converted code uses and generates C++ classes for the custom
 * ones. AddIfSystemOrCustomException filters out standard exceptions, names in
 * ExceptionHelper.SystemCustomSet and SuperClass subtypes. It renames the remaining custom
 * exception names in the source to generated class names and records them in ExceptionsUsed.
 * NewCPlusExceptionClass then emits one std::exception subclass for each recorded name.
 * ExceptionsUsed is static and keeps growing across calls until ClearExceptionsUsed empties it.
 * ConstructorHandled checks the argument list passed to a standard exception constructor and cuts
 * it down to one argument.
 */
using System.Collections.Generic;
using System.Linq;
using static StringHelper;
using static SourceHelper;
using static CodeFormatter;

internal static class Exceptions
{
        private static readonly HashSet<string> ExceptionsUsed = new HashSet<string>();
        /// <summary>
        /// Chosen once, when the type is first initialized, from
        /// StandardExceptionSettings.BasicOnly; std::overflow_error is included only when BasicOnly
        /// is false. IsSystemException, CatchesAnySystemException and ConstructorHandled all test
        /// against this list.
        /// </summary>
        private static readonly List<string> ExceptionsWithExplicitMessageConstructor = StandardExceptionSettings.BasicOnly ? new List<string> { "std::exception", "std::invalid_argument", "std::out_of_range", "std::runtime_error" } : new List<string> { "std::exception", "std::invalid_argument", "std::out_of_range", "std::runtime_error", "std::overflow_error" };

        public static void ClearExceptionsUsed()
        {
            ExceptionsUsed.Clear();
        }

        public static bool IsSystemException(string statement)
        {
            return ExceptionsWithExplicitMessageConstructor.Contains(statement);
        }

        public static bool IsOneOfTheSupportingExceptions(string s)
        {
            return ExceptionsUsed.Contains(s);
        }

        public static bool CatchesAnySystemException(string s)
        {

            // Uses substring tests, so a catch text such as "const std::runtime_error &e" matches.
            // The "std::" check skips the list scan for text that has no standard-library name.
            if (IndexOf(s, "std::") > -1)
            {
                foreach (string ex in ExceptionsWithExplicitMessageConstructor)
                {
                    if (IndexOf(s, ex) > -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void AddIfSystemOrCustomException(ref string source, string name, ConvertIfStatement ex, string initializingValue = "")
        {
            // The checks run in order: the custom-exception option must be on, and the name must
            // not be standard, not in SystemCustomSet and not a SuperClass type or subtype. Any
            // failed check leaves source unchanged.
            if (!Options.CPlusOptions.SupportCustomExceptions)
            {
                return;
            }

            if (IsSystemException(name))
            {
                return;
            }

            if (ExceptionHelper.SystemCustomSet.Contains(name))
            {
                return;
            }

            if (SuperClass.IsTypeOrSubType(name))
            {
                return;
            }

            string className = ClassHelper.GenerateClassName(name);
            // With no initializing value, the name is always registered. With a value, it is
            // registered only when the value is a single comma-separated item that
            // LiteralHelper.IsCharacters accepts; any other value changes nothing. ex may be null,
            // in which case it is simply not marked.
            if (initializingValue.Length == 0)
            {
                HelperClasses.Require(HelperClassType.ExceptionHelper);
                if (ex != null)
                {
                    ex.IsExceptionType();
                }
                // Whole-word replacement swaps every occurrence of the name for the generated
                // class name. The name is then recorded so that NewCPlusExceptionClass emits a
                // definition for it.
                source = ReplaceWholeWord(source, name, className, false, true);
                if (!ExceptionsUsed.Contains(className))
                {
                    ExceptionsUsed.Add(className);
                }
                }
            else if (Split(initializingValue, ',', false).Count == 1 && LiteralHelper.IsCharacters(initializingValue))
            {
                HelperClasses.Require(HelperClassType.ExceptionHelper);
                if (ex != null)
                {
                    ex.IsExceptionType();
                }
                source = ReplaceWholeWord(source, name, className, false, true);
                if (!ExceptionsUsed.Contains(className))
                {
                    ExceptionsUsed.Add(className);
                }
            }
        }

        public static string NewCPlusExceptionClass
        {
            get
            {
                // With nothing recorded, no includes or classes are emitted at all.
                if (ExceptionsUsed.Count == 0)
                {
                    return "";
                }

                string c = "";

                c += "#include <string>";
                c += "\r\n#include <exception>";
                // The wide-string constructors generated below use std::wstring_convert, so
                // <codecvt> and <locale> are included only for those string types.
                if (Options.CPlusOptions.StringType == WStringType.StdWString || Options.CPlusOptions.StringType == WStringType.StdU16String || Options.CPlusOptions.StringType == WStringType.StdU32String)
                {
                    c += "\r\n#include <codecvt>";
                    c += "\r\n#include <locale>";
                }

                // Sorting makes the output order independent of the order in which the names were
                // recorded.
                foreach (string className in ExceptionsUsed.OrderBy(s => s))
                {
                    c += "\r\n";
                    c += "\r\nclass " + className + " : public std::exception";
                    c += "\r\n{";
                    c += "\r\nprivate:";
                    c += "\r\n" + Indent + "std::string msg;";
                    c += "\r\n";
                    c += "\r\npublic:";
                    // The default argument lets the class be thrown without a message. The text is
                    // stored as a narrow std::string, and any extra wide constructor below
                    // converts its argument to UTF-8 into that same member.
                    c += "\r\n" + Indent + className + "(const std::string &message = \"\") : msg(message)";
                    c += "\r\n" + Indent + "{";
                    c += "\r\n" + Indent + "}";
                    c += "\r\n";

                    if (Options.CPlusOptions.StringType == WStringType.StdWString)
                    {
                        c += "\r\n" + Indent + className + "(const std::wstring &message)";
                        c += "\r\n" + Indent + "{";
                        c += "\r\n" + Indent + Indent + "msg = std::wstring_convert<std::codecvt_utf8<wchar_t>, wchar_t>().to_bytes(message);";
                        c += "\r\n" + Indent + "}";
                        c += "\r\n";
                    }
                    else if (Options.CPlusOptions.StringType == WStringType.StdU16String)
                    {
                        c += "\r\n" + Indent + className + "(const std::u16string &message)";
                        c += "\r\n" + Indent + "{";
                        c += "\r\n" + Indent + Indent + "msg = std::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t>{}.to_bytes(message);";
                        c += "\r\n" + Indent + "}";
                        c += "\r\n";
                    }
                    else if (Options.CPlusOptions.StringType == WStringType.StdU32String)
                    {
                        c += "\r\n" + Indent + className + "(const std::u32string &message)";
                        c += "\r\n" + Indent + "{";
                        c += "\r\n" + Indent + Indent + "msg = std::wstring_convert<std::codecvt_utf8<char32_t>, char32_t>{}.to_bytes(message);";
                        c += "\r\n" + Indent + "}";
                        c += "\r\n";
                    }

                    // what() returns a pointer into msg, which stays valid only while the
                    // exception object exists.
                    c += "\r\n" + Indent + "const char * what() const noexcept";
                    c += "\r\n" + Indent + "{";
                    c += "\r\n" + Indent + Indent + "return msg.c_str();";
                    c += "\r\n" + Indent + "}";
                    c += "\r\n};";
                }
                return c;
            }
        }

        /// <summary>
        /// Returns true for any name in the standard list, even when no "(" follows it, and false
        /// otherwise. The search for the name starts at isoIndex, and beginCtorArgListIndex is set
        /// to the position of the "(". When more than one argument is passed, an error is recorded
        /// and the list is cut to the first argument, trimmed: std::runtime_error(a, b) becomes
        /// std::runtime_error(a). An empty list records an error and leaves source unchanged.
        /// </summary>
        public static bool ConstructorHandled(ref string source, string statement, int isoIndex, ref int beginCtorArgListIndex)
        {

            if (ExceptionsWithExplicitMessageConstructor.Contains(statement))
            {
                int nextIsoIndex = IndexOf(source, statement, isoIndex) + statement.Length;
                if (GetCharAtIndex(source, nextIsoIndex) == '(')
                {
                beginCtorArgListIndex = nextIsoIndex;
                int endCtorArgListIndex = ConvertMethodHelper.IndexOfEndArgList(source, beginCtorArgListIndex);
                if (endCtorArgListIndex > -1)
                {
                    string ctorArgList = ConvertMethodHelper.GetSourceCodeBetween(source, beginCtorArgListIndex, endCtorArgListIndex);
                    if (ctorArgList.Length > 0)
                    {
                        var leftRightSplitter = Split(ctorArgList, ',', false);
                        if (leftRightSplitter.Count > 1)
                        {
                            Messages.AddError(ErrorType.StandardExceptionConstructorRequiresOnlyOneArgument);
                            // The replaced span runs from just after beginCtorArgListIndex up to
                            // endCtorArgListIndex, so the surrounding characters stay in place.
                            source = ReplaceBetweenIndexes(source, beginCtorArgListIndex + 1, endCtorArgListIndex - beginCtorArgListIndex - 1, leftRightSplitter[0].Trim());
                        }
                    }
                    else
                    {
                        Messages.AddError(ErrorType.StandardExceptionConstructorRequiresAnArgument);
                    }
                }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        // Type.cs asks whether a type is one of these standard exceptions as LibraryTypes.IsMapped.
        public static bool IsMapped(string typeName) => IsSystemException(typeName);
}
