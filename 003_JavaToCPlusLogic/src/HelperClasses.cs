internal static class HelperClasses
{
    /// <summary>
    /// Builds the helper class name for an enum by appending a fixed suffix, so "Color" becomes
    /// "ColorHelper"; a null enumName yields just "Helper", because C# string concatenation treats
    /// null as an empty string.
    /// </summary>
    public static string EnumHelperClassName(string enumName)
    {
        return enumName + "Helper";
    }

    /// <summary>
    /// Header file name for the exception helper; the getter returns the same literal on every
    /// read.
    /// </summary>
    public static string ExceptionHelperFileName
    {
        get { return "dorbevo_exception_helper.h"; }
    }

    /// <summary>
    /// Class name emitted in BankersRoundingHelperClassText; that getter concatenates this property
    /// into its class line, so renaming here renames the generated C++ class without editing the
    /// text.
    /// </summary>
    public static string BankersRoundingHelperClassName
    {
        get { return "BankersRounding"; }
    }

    /// <summary>
    /// Header file name paired with the bankers' rounding class name and text.
    /// </summary>
    public static string BankersRoundingHelperClassFileName
    {
        get { return "dorbevo_bankers_rounding.h"; }
    }

    /// <summary>
    /// C++ text for a class with one static method, round, which rounds a double to the nearest
    /// whole value with ties going to the even neighbour and returns the result as a double;
    /// &lt;cfenv&gt; supplies the rounding-mode calls and &lt;cmath&gt; supplies std::rint.
    /// </summary>
    public static string BankersRoundingHelperClassText
    {
        get
        {
            // std::rint rounds by the current floating-point rounding mode, so the emitted round
            // saves the mode with fegetround, sets FE_TONEAREST, rounds, and then restores the
            // saved mode; without the restore, the caller's later arithmetic would keep running in
            // to-nearest mode. Under FE_TONEAREST halves go to the even neighbour: 2.5 gives 2.0,
            // 3.5 gives 4.0 and -2.5 gives -2.0, while 2.6 gives 3.0. The result stays a double,
            // so values far beyond int range come back without any integer conversion.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to perform bankers' rounding in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <cfenv>\r" +
                   "#include <cmath>\r\r" +
                   "class " + BankersRoundingHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic double round(double value)\r" +
                   "\t{\r" +
                   "\t\tint currentRoundingMode = std::fegetround();\r" +
                   "\t\tstd::fesetround(FE_TONEAREST);\r" +
                   "\t\tdouble returnValue = std::rint(value);\r" +
                   "\t\tstd::fesetround(currentRoundingMode);\r" +
                   "\t\treturn returnValue;\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// Header file name for the Closeable interface text.
    /// </summary>
    public static string CloseableInterfaceFileName
    {
        get { return "dorbevo_closeable_interface.h"; }
    }

    /// <summary>
    /// Name spliced into the emitted Closeable class declaration.
    /// </summary>
    public static string CloseableInterfaceClassName
    {
        get { return "Closeable"; }
    }

    /// <summary>
    /// C++ text for an abstract class whose only member is a pure virtual close method; a class
    /// derived from it cannot be instantiated until it overrides close.
    /// </summary>
    public static string CloseableInterfaceClassText
    {
        get
        {
            return "class " + CloseableInterfaceClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tvirtual void close() = 0;\r" +
                   "};";
        }
    }

    /// <summary>
    /// Class name shared by all five StringHelper text variants; each variant splices it into its
    /// class line, so whichever variant is emitted, the C++ class has this name.
    /// </summary>
    public static string StringHelperClassName
    {
        get { return "StringHelper"; }
    }

    /// <summary>
    /// Header file name shared by all five StringHelper text variants.
    /// </summary>
    public static string StringHelperClassFileName
    {
        get { return "dorbevo_string_helper.h"; }
    }

    /// <summary>
    /// StringHelper text for std::wstring, with static functions for case changes, trimming,
    /// replacing every occurrence, prefix and suffix tests, splitting on one character,
    /// stream-based conversion to and from strings, and an empty-or-whitespace test. The emitted
    /// replace moves pos past each inserted text, so a substitution's own output is not searched
    /// again: replacing "a" with "ab" in "aaa" gives "ababab". isEmptyOrWhiteSpace returns true for
    /// "" and " \t", and returns false for " a " at the first character std::isspace rejects.
    /// </summary>
    public static string StringHelperClassTextForWideStringOption
    {
        // The emitted toLower and toUpper run std::transform over the by-value copy, so the
        // caller's string is untouched; each wchar_t is mapped on its own through towlower or
        // towupper, which follow the current C locale, and is cast back because those functions
        // return wint_t. startsWith and endsWith return false when value is longer than source; in
        // endsWith that check also keeps source.length() - value.length() from wrapping around as
        // an unsigned size_t. An empty value matches any source, because comparing zero characters
        // yields 0.
        get
        {
            // The trim defaults are written with doubled backslashes so the C++ literal holds
            // escapes for space, tab, newline, carriage return, vertical tab and form feed.
            // trimStart erases up to the first character not in trimChars; if there is none,
            // find_first_not_of returns npos and erase(0, npos) clears the string. trimEnd erases
            // after the last kept character; if none is kept, npos + 1 wraps to 0 and the string
            // is cleared. trim calls trimEnd first, so "  ab  " becomes "  ab" and then "ab".
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some string methods, including\r" +
                   "// conversions to or from strings.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r" +
                   "#include <cwctype>\r\r" +
                   "class " + StringHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic std::wstring toLower(std::wstring source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](wchar_t c){ return static_cast<wchar_t>(std::towlower(c)); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring toUpper(std::wstring source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](wchar_t c){ return static_cast<wchar_t>(std::towupper(c)); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring trimStart(std::wstring source, const std::wstring &trimChars = L\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(0, source.find_first_not_of(trimChars));\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring trimEnd(std::wstring source, const std::wstring &trimChars = L\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(source.find_last_not_of(trimChars) + 1);\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring trim(std::wstring source, const std::wstring &trimChars = L\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn trimStart(trimEnd(source, trimChars), trimChars);\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring replace(std::wstring source, const std::wstring &find, const std::wstring &replace)\r" +
                   "\t{\r" +
                   "\t\tstd::size_t pos = 0;\r" +
                   "\t\twhile ((pos = source.find(find, pos)) != std::wstring::npos)\r" +
                   "\t\t{\r" +
                   "\t\t\tsource.replace(pos, find.length(), replace);\r" +
                   "\t\t\tpos += replace.length();\r" +
                   "\t\t}\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic bool startsWith(const std::wstring &source, const std::wstring &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(0, value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic bool endsWith(const std::wstring &source, const std::wstring &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(source.length() - value.length(), value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic std::vector<std::wstring> split(const std::wstring &source, wchar_t delimiter)\r" +
                   "\t{\r" +
                   "\t\tstd::vector<std::wstring> output;\r" +
                   "\t\tstd::wistringstream ss(source);\r" +
                   "\t\tstd::wstring nextItem;\r\r" +
                   "\t\twhile (std::getline(ss, nextItem, delimiter))\r" +
                   "\t\t{\r" +
                   "\t\t\toutput.push_back(nextItem);\r" +
                   "\t\t}\r\r" +
                   "\t\treturn output;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::wstring toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::wostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\treturn ss.str();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic T fromString(const std::wstring &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::wistringstream ss(subject);\r" +
                   "\t\tT target;\r" +
                   "\t\tss >> target;\r" +
                   "\t\treturn target;\r" +
                   "\t}\r\r" +
                   "\tstatic bool isEmptyOrWhiteSpace(const std::wstring &source)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() == 0)\r" +
                   "\t\t\treturn true;\r" +
                   "\t\telse\r" +
                   "\t\t{\r" +
                   "\t\t\tfor (std::size_t index = 0; index < source.length(); index++)\r" +
                   "\t\t\t{\r" +
                   "\t\t\t\tif (!std::isspace(source[index]))\r" +
                   "\t\t\t\t\treturn false;\r" +
                   "\t\t\t}\r\r" +
                   "\t\t\treturn true;\r" +
                   "\t\t}\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringHelper text for std::string. It matches the wide variant function for function, with
    /// char in place of wchar_t and narrow streams, and it omits &lt;cwctype&gt; because case
    /// mapping here uses std::tolower and std::toupper.
    /// </summary>
    public static string StringHelperClassTextForNarrowStringOption
    {
        // The case lambdas take unsigned char because std::tolower and std::toupper expect a value
        // that fits in unsigned char or equals EOF; a plain char holding a byte above 127 would
        // otherwise arrive as a negative int. The int each call returns is stored back into the
        // string's char elements.
        get
        {
            // In split, std::getline ends a piece at each delimiter and stops at the end of input,
            // so with ',' the source "a,,b" yields "a", "", "b"; "a," yields only "a", and an
            // empty source yields an empty vector. toString streams with default formatting, so
            // 3.14159265 becomes "3.14159" and true becomes "1". fromString default-constructs T
            // and reads one whitespace-delimited item: read as int, "12abc" gives 12 and "abc"
            // gives 0, because a failed numeric extraction stores zero.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some string methods, including\r" +
                   "// conversions to or from strings.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r\r" +
                   "class " + StringHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic std::string toLower(std::string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](unsigned char c){ return std::tolower(c); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::string toUpper(std::string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](unsigned char c){ return std::toupper(c); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::string trimStart(std::string source, const std::string &trimChars = \" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(0, source.find_first_not_of(trimChars));\r" +
                   "\t}\r\r" +
                   "\tstatic std::string trimEnd(std::string source, const std::string &trimChars = \" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(source.find_last_not_of(trimChars) + 1);\r" +
                   "\t}\r\r" +
                   "\tstatic std::string trim(std::string source, const std::string &trimChars = \" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn trimStart(trimEnd(source, trimChars), trimChars);\r" +
                   "\t}\r\r" +
                   "\tstatic std::string replace(std::string source, const std::string &find, const std::string &replace)\r" +
                   "\t{\r" +
                   "\t\tstd::size_t pos = 0;\r" +
                   "\t\twhile ((pos = source.find(find, pos)) != std::string::npos)\r" +
                   "\t\t{\r" +
                   "\t\t\tsource.replace(pos, find.length(), replace);\r" +
                   "\t\t\tpos += replace.length();\r" +
                   "\t\t}\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic bool startsWith(const std::string &source, const std::string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(0, value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic bool endsWith(const std::string &source, const std::string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(source.length() - value.length(), value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic std::vector<std::string> split(const std::string &source, char delimiter)\r" +
                   "\t{\r" +
                   "\t\tstd::vector<std::string> output;\r" +
                   "\t\tstd::istringstream ss(source);\r" +
                   "\t\tstd::string nextItem;\r\r" +
                   "\t\twhile (std::getline(ss, nextItem, delimiter))\r" +
                   "\t\t{\r" +
                   "\t\t\toutput.push_back(nextItem);\r" +
                   "\t\t}\r\r" +
                   "\t\treturn output;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::string toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\treturn ss.str();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic T fromString(const std::string &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::istringstream ss(subject);\r" +
                   "\t\tT target;\r" +
                   "\t\tss >> target;\r" +
                   "\t\treturn target;\r" +
                   "\t}\r\r" +
                   "\tstatic bool isEmptyOrWhiteSpace(const std::string &source)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() == 0)\r" +
                   "\t\t\treturn true;\r" +
                   "\t\telse\r" +
                   "\t\t{\r" +
                   "\t\t\tfor (std::size_t index = 0; index < source.length(); index++)\r" +
                   "\t\t\t{\r" +
                   "\t\t\t\tif (!std::isspace(source[index]))\r" +
                   "\t\t\t\t\treturn false;\r" +
                   "\t\t\t}\r\r" +
                   "\t\t\treturn true;\r" +
                   "\t\t}\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// In this variant toString writes into a narrow std::ostringstream, because operator&lt;&lt;
    /// produces char output. wstring_convert then turns that UTF-8 text into UTF-16. from_bytes
    /// throws std::range_error when the bytes are not valid UTF-8. The extra includes
    /// &lt;codecvt&gt; and &lt;locale&gt; exist only for this conversion and for split and fromString.
    /// </summary>
    public static string StringHelperClassTextForU16StringOption
    {
        // In the emitted split, the UTF-16 source is turned into UTF-8 with to_bytes, cut with
        // std::getline on the delimiter copied into a char, and each piece is turned back with
        // from_bytes. With an ASCII delimiter such as ',', this gives the same pieces as cutting
        // the UTF-16 text directly, because the UTF-8 bytes of other characters never equal an
        // ASCII byte. to_bytes throws std::range_error if the conversion fails.
        get
        {
            // fromString converts the UTF-16 text to UTF-8 before extracting, so numbers parse
            // exactly as in the narrow variant; toLower and toUpper pass each char16_t unit on its
            // own to towlower or towupper and cast the wint_t result back to char16_t.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some string methods, including\r" +
                   "// conversions to or from strings.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r" +
                   "#include <cwctype>\r\r" +
                   "class " + StringHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic std::u16string toLower(std::u16string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](char16_t c){ return static_cast<char16_t>(std::towlower(c)); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string toUpper(std::u16string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](char16_t c){ return static_cast<char16_t>(std::towupper(c)); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string trimStart(std::u16string source, const std::u16string &trimChars = u\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(0, source.find_first_not_of(trimChars));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string trimEnd(std::u16string source, const std::u16string &trimChars = u\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(source.find_last_not_of(trimChars) + 1);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string trim(std::u16string source, const std::u16string &trimChars = u\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn trimStart(trimEnd(source, trimChars), trimChars);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string replace(std::u16string source, const std::u16string &find, const std::u16string &replace)\r" +
                   "\t{\r" +
                   "\t\tstd::size_t pos = 0;\r" +
                   "\t\twhile ((pos = source.find(find, pos)) != std::u16string::npos)\r" +
                   "\t\t{\r" +
                   "\t\t\tsource.replace(pos, find.length(), replace);\r" +
                   "\t\t\tpos += replace.length();\r" +
                   "\t\t}\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic bool startsWith(const std::u16string &source, const std::u16string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(0, value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic bool endsWith(const std::u16string &source, const std::u16string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(source.length() - value.length(), value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic std::vector<std::u16string> split(const std::u16string &source, char16_t delimiter)\r" +
                   "\t{\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> convert;\r" +
                   "\t\tstd::string stdstring = convert.to_bytes(source);\r" +
                   "\t\tstd::vector<std::u16string> output;\r" +
                   "\t\tstd::istringstream ss(stdstring);\r" +
                   "\t\tstd::string nextItem;\r" +
                   "\t\tchar charDelimiter(delimiter);\r\r" +
                   "\t\twhile (std::getline(ss, nextItem, charDelimiter))\r" +
                   "\t\t{\r" +
                   "\t\t\tstd::u16string convertedString = convert.from_bytes(nextItem);\r" +
                   "\t\t\toutput.push_back(convertedString);\r" +
                   "\t\t}\r\r" +
                   "\t\treturn output;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u16string toString(const T& subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> convert;\r" +
                   "\t\treturn convert.from_bytes(ss.str());\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic T fromString(const std::u16string &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> convert;\r" +
                   "\t\tstd::istringstream ss(convert.to_bytes(subject));\r" +
                   "\t\tT target;\r" +
                   "\t\tss >> target;\r" +
                   "\t\treturn target;\r" +
                   "\t}\r\r" +
                   "\tstatic bool isEmptyOrWhiteSpace(const std::u16string &source)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() == 0)\r" +
                   "\t\t\treturn true;\r" +
                   "\t\telse\r" +
                   "\t\t{\r" +
                   "\t\t\tfor (std::size_t index = 0; index < source.length(); index++)\r" +
                   "\t\t\t{\r" +
                   "\t\t\t\tif (!std::isspace(source[index]))\r" +
                   "\t\t\t\t\treturn false;\r" +
                   "\t\t\t}\r\r" +
                   "\t\t\treturn true;\r" +
                   "\t\t}\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringHelper text for std::u32string, with the same functions as the other variants; its
    /// conversions to and from narrow streams use wstring_convert with
    /// codecvt_utf8&lt;char32_t&gt;, which maps UTF-8 directly to UTF-32 code points rather than to
    /// UTF-16 pairs.
    /// </summary>
    public static string StringHelperClassTextForU32StringOption
    {
        // In the emitted toLower and toUpper, each char32_t is cast to std::wint_t and back, and
        // the character goes to towlower or towupper only when that round trip returns the same
        // value; otherwise it is returned unchanged. Where wint_t is narrower than char32_t, a
        // code point too large for it would be truncated before mapping, and the guard makes such
        // a code point keep its case instead.
        get
        {
            // split and fromString go through UTF-8 as in the UTF-16 variant: to_bytes produces
            // the bytes, std::getline cuts them on the delimiter copied into a char, and
            // from_bytes turns each piece back into UTF-32. toString streams the value into a
            // narrow ostringstream and converts that text with from_bytes, so 42 becomes U"42",
            // two code points.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some string methods, including\r" +
                   "// conversions to or from strings.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r" +
                   "#include <cwctype>\r\r" +
                   "class " + StringHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic std::u32string toLower(std::u32string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](char32_t c){ return static_cast<char32_t>(static_cast<std::wint_t>(c)) == c ? static_cast<char32_t>(std::towlower(static_cast<std::wint_t>(c))) : c; });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string toUpper(std::u32string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](char32_t c){ return static_cast<char32_t>(static_cast<std::wint_t>(c)) == c ? static_cast<char32_t>(std::towupper(static_cast<std::wint_t>(c))) : c; });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string trimStart(std::u32string source, const std::u32string &trimChars = U\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(0, source.find_first_not_of(trimChars));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string trimEnd(std::u32string source, const std::u32string &trimChars = U\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(source.find_last_not_of(trimChars) + 1);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string trim(std::u32string source, const std::u32string &trimChars = U\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn trimStart(trimEnd(source, trimChars), trimChars);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string replace(std::u32string source, const std::u32string &find, const std::u32string &replace)\r" +
                   "\t{\r" +
                   "\t\tstd::size_t pos = 0;\r" +
                   "\t\twhile ((pos = source.find(find, pos)) != std::u32string::npos)\r" +
                   "\t\t{\r" +
                   "\t\t\tsource.replace(pos, find.length(), replace);\r" +
                   "\t\t\tpos += replace.length();\r" +
                   "\t\t}\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic bool startsWith(const std::u32string &source, const std::u32string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(0, value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic bool endsWith(const std::u32string &source, const std::u32string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(source.length() - value.length(), value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic std::vector<std::u32string> split(const std::u32string &source, char32_t delimiter)\r" +
                   "\t{\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8<char32_t>, char32_t> convert;\r" +
                   "\t\tstd::string stdstring = convert.to_bytes(source);\r" +
                   "\t\tstd::vector<std::u32string> output;\r" +
                   "\t\tstd::istringstream ss(stdstring);\r" +
                   "\t\tstd::string nextItem;\r" +
                   "\t\tchar charDelimiter(delimiter);\r\r" +
                   "\t\twhile (std::getline(ss, nextItem, charDelimiter))\r" +
                   "\t\t{\r" +
                   "\t\t\tstd::u32string convertedString = convert.from_bytes(nextItem);\r" +
                   "\t\t\toutput.push_back(convertedString);\r" +
                   "\t\t}\r\r" +
                   "\t\treturn output;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u32string toString(const T& subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8<char32_t>, char32_t> convert;\r" +
                   "\t\treturn convert.from_bytes(ss.str());\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic T fromString(const std::u32string &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8<char32_t>, char32_t> convert;\r" +
                   "\t\tstd::istringstream ss(convert.to_bytes(subject));\r" +
                   "\t\tT target;\r" +
                   "\t\tss >> target;\r" +
                   "\t\treturn target;\r" +
                   "\t}\r\r" +
                   "\tstatic bool isEmptyOrWhiteSpace(const std::u32string &source)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() == 0)\r" +
                   "\t\t\treturn true;\r" +
                   "\t\telse\r" +
                   "\t\t{\r" +
                   "\t\t\tfor (std::size_t index = 0; index < source.length(); index++)\r" +
                   "\t\t\t{\r" +
                   "\t\t\t\tif (!std::isspace(source[index]))\r" +
                   "\t\t\t\t\treturn false;\r" +
                   "\t\t\t}\r\r" +
                   "\t\t\treturn true;\r" +
                   "\t\t}\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringHelper text for std::u8string. std::u8string and std::string both hold byte-sized code
    /// units, so split, toString and fromString move data between them by copying through iterator
    /// ranges, byte for byte, with no encoding conversion.
    /// </summary>
    public static string StringHelperClassTextForU8StringOption
    {
        // In the emitted split, the source bytes are copied into a std::string, cut with
        // std::getline on the delimiter copied into a char, and each piece is copied back into a
        // std::u8string; with ',' the source u8"a,b" yields u8"a" and u8"b".
        get
        {
            // toLower and toUpper read each code unit as unsigned char and map it with
            // std::tolower or std::toupper; in the default "C" locale only ASCII letters change,
            // so the bytes of multi-byte UTF-8 characters come back as they were.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some string methods, including\r" +
                   "// conversions to or from strings.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r\r" +
                   "class " + StringHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic std::u8string toLower(std::u8string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](unsigned char c){ return std::tolower(c); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string toUpper(std::u8string source)\r" +
                   "\t{\r" +
                   "\t\tstd::transform(source.begin(), source.end(), source.begin(), [](unsigned char c){ return std::toupper(c); });\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string trimStart(std::u8string source, const std::u8string &trimChars = u8\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(0, source.find_first_not_of(trimChars));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string trimEnd(std::u8string source, const std::u8string &trimChars = u8\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn source.erase(source.find_last_not_of(trimChars) + 1);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string trim(std::u8string source, const std::u8string &trimChars = u8\" \\t\\n\\r\\v\\f\")\r" +
                   "\t{\r" +
                   "\t\treturn trimStart(trimEnd(source, trimChars), trimChars);\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string replace(std::u8string source, const std::u8string &find, const std::u8string &replace)\r" +
                   "\t{\r" +
                   "\t\tstd::size_t pos = 0;\r" +
                   "\t\twhile ((pos = source.find(find, pos)) != std::u8string::npos)\r" +
                   "\t\t{\r" +
                   "\t\t\tsource.replace(pos, find.length(), replace);\r" +
                   "\t\t\tpos += replace.length();\r" +
                   "\t\t}\r" +
                   "\t\treturn source;\r" +
                   "\t}\r\r" +
                   "\tstatic bool startsWith(const std::u8string &source, const std::u8string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(0, value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic bool endsWith(const std::u8string &source, const std::u8string &value)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() < value.length())\r" +
                   "\t\t\treturn false;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn source.compare(source.length() - value.length(), value.length(), value) == 0;\r" +
                   "\t}\r\r" +
                   "\tstatic std::vector<std::u8string> split(const std::u8string &source, char8_t delimiter)\r" +
                   "\t{\r" +
                   "\t\tstd::string stdstring(source.begin(), source.end());\r" +
                   "\t\tstd::vector<std::u8string> output;\r" +
                   "\t\tstd::istringstream ss(stdstring);\r" +
                   "\t\tstd::string nextItem;\r" +
                   "\t\tchar charDelimiter(delimiter);\r\r" +
                   "\t\twhile (std::getline(ss, nextItem, charDelimiter))\r" +
                   "\t\t{\r" +
                   "\t\t\tstd::u8string convertedString(nextItem.begin(), nextItem.end());\r" +
                   "\t\t\toutput.push_back(convertedString);\r" +
                   "\t\t}\r\r" +
                   "\t\treturn output;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u8string toString(const T& subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::string stdstring = ss.str();\r" +
                   "\t\treturn std::u8string(stdstring.begin(), stdstring.end());\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic T fromString(const std::u8string &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::istringstream ss(std::string(subject.begin(), subject.end()));\r" +
                   "\t\tT target;\r" +
                   "\t\tss >> target;\r" +
                   "\t\treturn target;\r" +
                   "\t}\r\r" +
                   "\tstatic bool isEmptyOrWhiteSpace(const std::u8string &source)\r" +
                   "\t{\r" +
                   "\t\tif (source.length() == 0)\r" +
                   "\t\t\treturn true;\r" +
                   "\t\telse\r" +
                   "\t\t{\r" +
                   "\t\t\tfor (std::size_t index = 0; index < source.length(); index++)\r" +
                   "\t\t\t{\r" +
                   "\t\t\t\tif (!std::isspace(source[index]))\r" +
                   "\t\t\t\t\treturn false;\r" +
                   "\t\t\t}\r\r" +
                   "\t\t\treturn true;\r" +
                   "\t\t}\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// Class name spliced into every FileSystem text variant.
    /// </summary>
    public static string FileSystemHelperClassName
    {
        get { return "FileSystem"; }
    }

    /// <summary>
    /// Header file name shared by the five FileSystem text variants.
    /// </summary>
    public static string FileSystemHelperClassFileName
    {
        get { return "dorbevo_filesystem.h"; }
    }

    /// <summary>
    /// FileSystem text for std::wstring paths: thin static wrappers over std::filesystem that
    /// create a directory, test existence and whether a path is a regular file or directory, build
    /// an absolute path, take the last component or the parent, and read the platform separator.
    /// Each public function first turns its argument into a std::filesystem::path through the
    /// private pathFromString.
    /// </summary>
    public static string FileSystemHelperClassTextForWideStringOption
    {
        // The emitted pathFromString builds the path from a pointer to the first character, so the
        // path text ends at the first null character; for an empty string &path[0] refers to the
        // terminating null, which gives an empty path. createDirectory creates only the last
        // component and discards the bool reporting whether it was created, so an existing
        // directory is not an error. The overloads used here take no error_code and report
        // failures by throwing std::filesystem::filesystem_error.
        get
        {
            // getFullPath, getFileName and getDirectoryName return the generic form, which uses
            // '/' as separator even on Windows. For "dir/sub/file.txt", getFileName gives
            // "file.txt" and getDirectoryName gives "dir/sub". For "file.txt" the directory name
            // is empty, and for "dir/sub/" the file name is empty because the path ends in a
            // separator. getFullPath prefixes a relative path with the current working directory
            // and does not need the path to exist. preferredSeparator returns '\' on Windows and
            // '/' elsewhere.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some Java file and folder method calls\r" +
                   "// with std::filesystem method calls.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <filesystem>\r\r" +
                   "class " + FileSystemHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic void createDirectory(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\tstd::filesystem::create_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool pathExists(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::exists(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool fileExists(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_regular_file(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool directoryExists(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring getFullPath(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::absolute(pathFromString(path)).generic_wstring();\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring getFileName(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).filename().generic_wstring();\r" +
                   "\t}\r\r" +
                   "\tstatic std::wstring getDirectoryName(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).parent_path().generic_wstring();\r" +
                   "\t}\r\r" +
                   "\tstatic wchar_t preferredSeparator()\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path::preferred_separator;\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\tstatic std::filesystem::path pathFromString(const std::wstring &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(&path[0]);\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// FileSystem text for std::string paths, the same as the wide variant except that results come
    /// from generic_string and preferredSeparator returns char.
    /// </summary>
    public static string FileSystemHelperClassTextForNarrowStringOption
    {
        // On Windows, std::filesystem::path stores wide text, so building it from a char pointer
        // and reading generic_string converts through the active narrow code page; on POSIX
        // systems the bytes pass through unchanged.
        get
        {
            // preferredSeparator converts path::preferred_separator, whose type is
            // path::value_type, to char; on Windows the wide '\' narrows to the same character.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some Java file and folder method calls\r" +
                   "// with std::filesystem method calls.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <filesystem>\r\r" +
                   "class " + FileSystemHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic void createDirectory(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\tstd::filesystem::create_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool pathExists(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::exists(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool fileExists(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_regular_file(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool directoryExists(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic std::string getFullPath(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::absolute(pathFromString(path)).generic_string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::string getFileName(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).filename().generic_string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::string getDirectoryName(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).parent_path().generic_string();\r" +
                   "\t}\r\r" +
                   "\tstatic char preferredSeparator()\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path::preferred_separator;\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\tstatic std::filesystem::path pathFromString(const std::string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(&path[0]);\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// FileSystem text for std::u16string paths; std::filesystem::path accepts char16_t text as
    /// UTF-16 and converts it to its native encoding, and generic_u16string converts results back
    /// to UTF-16.
    /// </summary>
    public static string FileSystemHelperClassTextForU16StringOption
    {
        // pathFromString passes a const char16_t pointer, which path reads as a null-terminated
        // UTF-16 sequence, so the same first-null cut-off as in the other variants applies.
        get
        {
            // The returned separator is path::preferred_separator converted to char16_t, so it is
            // u'/' or u'\' depending on the platform.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some Java file and folder method calls\r" +
                   "// with std::filesystem method calls.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <filesystem>\r\r" +
                   "class " + FileSystemHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic void createDirectory(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\tstd::filesystem::create_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool pathExists(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::exists(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool fileExists(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_regular_file(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool directoryExists(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string getFullPath(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::absolute(pathFromString(path)).generic_u16string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string getFileName(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).filename().generic_u16string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u16string getDirectoryName(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).parent_path().generic_u16string();\r" +
                   "\t}\r\r" +
                   "\tstatic char16_t preferredSeparator()\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path::preferred_separator;\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\tstatic std::filesystem::path pathFromString(const std::u16string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(&path[0]);\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// FileSystem text for std::u32string paths; path converts char32_t text from UTF-32 to its
    /// native encoding, and generic_u32string converts results back to UTF-32.
    /// </summary>
    public static string FileSystemHelperClassTextForU32StringOption
    {
        // pathFromString takes a pointer to the first char32_t, so the path reads up to the first
        // null code point, and an empty string produces an empty path.
        get
        {
            // preferredSeparator returns path::preferred_separator converted to char32_t.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some Java file and folder method calls\r" +
                   "// with std::filesystem method calls.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <filesystem>\r\r" +
                   "class " + FileSystemHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic void createDirectory(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\tstd::filesystem::create_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool pathExists(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::exists(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool fileExists(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_regular_file(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool directoryExists(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string getFullPath(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::absolute(pathFromString(path)).generic_u32string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string getFileName(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).filename().generic_u32string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u32string getDirectoryName(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).parent_path().generic_u32string();\r" +
                   "\t}\r\r" +
                   "\tstatic char32_t preferredSeparator()\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path::preferred_separator;\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\tstatic std::filesystem::path pathFromString(const std::u32string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(&path[0]);\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// FileSystem text for std::u8string paths; char8_t input is read as UTF-8 whatever the locale
    /// or code page, unlike plain char input on Windows, and generic_u8string returns a
    /// std::u8string with '/' separators.
    /// </summary>
    public static string FileSystemHelperClassTextForU8StringOption
    {
        // pathFromString passes a const char8_t pointer, so the same first-null cut-off and
        // empty-string behaviour as in the other variants apply.
        get
        {
            // getFileName on u8"dir/é.txt" returns u8"é.txt" with its UTF-8 bytes intact, because
            // both the conversion in and the conversion out use UTF-8.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace some Java file and folder method calls\r" +
                   "// with std::filesystem method calls.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <filesystem>\r\r" +
                   "class " + FileSystemHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic void createDirectory(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\tstd::filesystem::create_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool pathExists(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::exists(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool fileExists(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_regular_file(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic bool directoryExists(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::is_directory(pathFromString(path));\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string getFullPath(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::absolute(pathFromString(path)).generic_u8string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string getFileName(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).filename().generic_u8string();\r" +
                   "\t}\r\r" +
                   "\tstatic std::u8string getDirectoryName(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(pathFromString(path)).parent_path().generic_u8string();\r" +
                   "\t}\r\r" +
                   "\tstatic char8_t preferredSeparator()\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path::preferred_separator;\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\tstatic std::filesystem::path pathFromString(const std::u8string &path)\r" +
                   "\t{\r" +
                   "\t\treturn std::filesystem::path(&path[0]);\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// Class name spliced into VectorHelperClassText.
    /// </summary>
    public static string VectorHelperClassName
    {
        get { return "VectorHelper"; }
    }

    /// <summary>
    /// Header file name paired with the vector helper class name and text.
    /// </summary>
    public static string VectorHelperClassFileName
    {
        get { return "dorbevo_vector_helper.h"; }
    }

    /// <summary>
    /// C++ text for two function templates that search a std::vector with operator== through
    /// std::find and return a position as int, or -1 when the item is absent; the vector is taken
    /// by non-const reference and the item by value, so T must be copyable and comparable with ==.
    /// </summary>
    public static string VectorHelperClassText
    {
        // indexOf searches from the front and turns the iterator into an index with std::distance
        // from begin: in {5, 7, 5}, item 5 gives 0, 7 gives 1 and 9 gives -1, and an empty vector
        // gives -1.
        get
        {
            // lastIndexOf searches with reverse iterators, so its first hit is the last
            // occurrence. std::distance(it, rend()) counts from that hit to the reverse end
            // inclusive, and subtracting 1 turns the count into a forward index. In {5, 7, 5},
            // item 5 is found at rbegin, the distance to rend is 3, and the result is 2.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to assist conversion of lists to vectors.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <vector>\r" +
                   "#include <algorithm>\r\r" +
                   "class " + VectorHelperClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic int indexOf(std::vector<T> &list, T item)\r" +
                   "\t{\r" +
                   "\t\ttypename std::vector<T>::iterator it = std::find(list.begin(), list.end(), item);\r" +
                   "\t\tif (it != list.end())\r" +
                   "\t\t\treturn std::distance(list.begin(), it);\r" +
                   "\t\telse\r" +
                   "\t\t\treturn -1;\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic int lastIndexOf(std::vector<T> &list, T item)\r" +
                   "\t{\r" +
                   "\t\ttypename std::vector<T>::reverse_iterator it = std::find(list.rbegin(), list.rend(), item);\r" +
                   "\t\tif (it != list.rend())\r" +
                   "\t\t\treturn std::distance(it, list.rend()) - 1;\r" +
                   "\t\telse\r" +
                   "\t\t\treturn -1;\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// Class name for the StringBuilder helper; the StringBuilder texts write "StringBuilder"
    /// literally rather than splicing this property, so changing it alone does not rename the
    /// emitted class.
    /// </summary>
    public static string StringBuilderHelperClassName
    {
        get { return "StringBuilder"; }
    }

    /// <summary>
    /// Header file name shared by the five StringBuilder text variants.
    /// </summary>
    public static string StringBuilderHelperClassFileName
    {
        get { return "dorbevo_stringbuilder.h"; }
    }

    /// <summary>
    /// StringBuilder text for std::wstring, for objects owned by std::shared_ptr. It derives from
    /// std::enable_shared_from_this, so append, insert, remove and replace can return a shared_ptr
    /// to the same object, which lets calls be chained. shared_from_this works only for an object
    /// already owned by a shared_ptr, such as one made with std::make_shared; it cannot yield a
    /// valid pointer for a plain stack object.
    /// </summary>
    public static string StringBuilderHelperClassTextForWideStringOptionSmartPointerVersion
    {
        // The three constructors start empty, copy an initial string, or reserve a capacity; the
        // capacity constructor only reserves, so length() stays 0. charAt uses operator[] with no
        // bounds check, so index must be below length(). toString returns a copy of the stored
        // text, and length and capacity report the stored string's own values.
        get
        {
            // remove and replace take a start and an exclusive end and pass end - start as the
            // count: on "abcdefg", remove(2, 5) leaves "abfg" and replace(1, 3, L"XY") gives
            // "aXYdefg". setLength truncates when shrinking and pads with null characters when
            // growing. The template append and insert format other values through the private
            // toString with a wide string stream, so append(42) adds L"42"; a std::wstring
            // argument picks the non-template overload instead.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace the Java StringBuilder in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <memory>\r\r" +
                   "class StringBuilder : public std::enable_shared_from_this<StringBuilder>\r" +
                   "{\r" +
                   "private:\r" +
                   "\tstd::wstring privateString;\r\r" +
                   "public:\r" +
                   "\tStringBuilder()\r" +
                   "\t{\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(const std::wstring &initialString)\r" +
                   "\t{\r" +
                   "\t\tprivateString = initialString;\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(std::size_t capacity)\r" +
                   "\t{\r" +
                   "\t\tensureCapacity(capacity);\r" +
                   "\t}\r\r" +
                   "\twchar_t charAt(std::size_t index)\r" +
                   "\t{\r" +
                   "\t\treturn privateString[index];\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const std::wstring &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toAppend;\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const T &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toString(toAppend);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const std::wstring &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toInsert);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const T &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toString(toInsert));\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::wstring toString()\r" +
                   "\t{\r" +
                   "\t\treturn privateString;\r" +
                   "\t}\r\r" +
                   "\tstd::size_t length()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.length();\r" +
                   "\t}\r\r" +
                   "\tvoid setLength(std::size_t newLength)\r" +
                   "\t{\r" +
                   "\t\tprivateString.resize(newLength);\r" +
                   "\t}\r\r" +
                   "\tstd::size_t capacity()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.capacity();\r" +
                   "\t}\r\r" +
                   "\tvoid ensureCapacity(std::size_t minimumCapacity)\r" +
                   "\t{\r" +
                   "\t\tprivateString.reserve(minimumCapacity);\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> remove(std::size_t start, std::size_t end)\r" +
                   "\t{\r" +
                   "\t\tprivateString.erase(start, end - start);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> replace(std::size_t start, std::size_t end, const std::wstring &newString)\r" +
                   "\t{\r" +
                   "\t\tprivateString.replace(start, end - start, newString);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::wstring toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::wostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\treturn ss.str();\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringBuilder text for std::string, matching the wide variant with char elements and
    /// std::ostringstream formatting.
    /// </summary>
    public static string StringBuilderHelperClassTextForNarrowStringOptionSmartPointerVersion
    {
        // A string literal passed to append matches the template overload with T deduced as a char
        // array, an exact match, rather than the std::string overload, which needs a conversion;
        // the stream then writes the literal's characters, so the appended text is the same either
        // way.
        get
        {
            // ensureCapacity calls reserve, so capacity() is at least the requested value
            // afterwards and may be larger; the capacity constructor relies on the same call.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace the Java StringBuilder in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <memory>\r\r" +
                   "class StringBuilder : public std::enable_shared_from_this<StringBuilder>\r" +
                   "{\r" +
                   "private:\r" +
                   "\tstd::string privateString;\r\r" +
                   "public:\r" +
                   "\tStringBuilder()\r" +
                   "\t{\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(const std::string &initialString)\r" +
                   "\t{\r" +
                   "\t\tprivateString = initialString;\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(std::size_t capacity)\r" +
                   "\t{\r" +
                   "\t\tensureCapacity(capacity);\r" +
                   "\t}\r\r" +
                   "\tchar charAt(std::size_t index)\r" +
                   "\t{\r" +
                   "\t\treturn privateString[index];\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const std::string &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toAppend;\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const T &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toString(toAppend);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const std::string &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toInsert);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const T &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toString(toInsert));\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::string toString()\r" +
                   "\t{\r" +
                   "\t\treturn privateString;\r" +
                   "\t}\r\r" +
                   "\tstd::size_t length()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.length();\r" +
                   "\t}\r\r" +
                   "\tvoid setLength(std::size_t newLength)\r" +
                   "\t{\r" +
                   "\t\tprivateString.resize(newLength);\r" +
                   "\t}\r\r" +
                   "\tstd::size_t capacity()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.capacity();\r" +
                   "\t}\r\r" +
                   "\tvoid ensureCapacity(std::size_t minimumCapacity)\r" +
                   "\t{\r" +
                   "\t\tprivateString.reserve(minimumCapacity);\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> remove(std::size_t start, std::size_t end)\r" +
                   "\t{\r" +
                   "\t\tprivateString.erase(start, end - start);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> replace(std::size_t start, std::size_t end, const std::string &newString)\r" +
                   "\t{\r" +
                   "\t\tprivateString.replace(start, end - start, newString);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::string toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\treturn ss.str();\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringBuilder text for std::u16string. Its private toString formats a value with a narrow
    /// std::ostringstream and converts the resulting UTF-8 text to UTF-16 with wstring_convert and
    /// codecvt_utf8_utf16, because the standard streams have no char16_t form.
    /// </summary>
    public static string StringBuilderHelperClassTextForU16StringOptionSmartPointerVersion
    {
        // <codecvt> and <locale> are included for that conversion; from_bytes throws
        // std::range_error if the formatted text is not valid UTF-8, which cannot happen for the
        // ASCII output that numbers produce.
        get
        {
            // charAt returns one UTF-16 code unit, so a character outside the Basic Multilingual
            // Plane occupies two positions, length() counts both, and remove or replace positions
            // are in code units.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace the Java StringBuilder in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r" +
                   "#include <memory>\r\r" +
                   "class StringBuilder : public std::enable_shared_from_this<StringBuilder>\r" +
                   "{\r" +
                   "private:\r" +
                   "\tstd::u16string privateString;\r\r" +
                   "public:\r" +
                   "\tStringBuilder()\r" +
                   "\t{\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(const std::u16string &initialString)\r" +
                   "\t{\r" +
                   "\t\tprivateString = initialString;\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(std::size_t capacity)\r" +
                   "\t{\r" +
                   "\t\tensureCapacity(capacity);\r" +
                   "\t}\r\r" +
                   "\tchar16_t charAt(std::size_t index)\r" +
                   "\t{\r" +
                   "\t\treturn privateString[index];\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const std::u16string &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toAppend;\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const T &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toString(toAppend);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const std::u16string &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toInsert);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const T &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toString(toInsert));\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::u16string toString()\r" +
                   "\t{\r" +
                   "\t\treturn privateString;\r" +
                   "\t}\r\r" +
                   "\tstd::size_t length()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.length();\r" +
                   "\t}\r\r" +
                   "\tvoid setLength(std::size_t newLength)\r" +
                   "\t{\r" +
                   "\t\tprivateString.resize(newLength);\r" +
                   "\t}\r\r" +
                   "\tstd::size_t capacity()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.capacity();\r" +
                   "\t}\r\r" +
                   "\tvoid ensureCapacity(std::size_t minimumCapacity)\r" +
                   "\t{\r" +
                   "\t\tprivateString.reserve(minimumCapacity);\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> remove(std::size_t start, std::size_t end)\r" +
                   "\t{\r" +
                   "\t\tprivateString.erase(start, end - start);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> replace(std::size_t start, std::size_t end, const std::u16string &newString)\r" +
                   "\t{\r" +
                   "\t\tprivateString.replace(start, end - start, newString);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u16string toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> convert;\r" +
                   "\t\treturn convert.from_bytes(ss.str());\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringBuilder text for std::u32string; the private toString converts narrow stream output
    /// with codecvt_utf8&lt;char32_t&gt;, giving one char32_t per code point.
    /// </summary>
    public static string StringBuilderHelperClassTextForU32StringOptionSmartPointerVersion
    {
        // Because each element is a whole code point, charAt, length, remove and replace count
        // code points here, whereas in the UTF-16 variant a supplementary character takes two
        // positions.
        get
        {
            // As an example, append(3.5) streams "3.5", converts it to U"3.5" of three char32_t
            // elements, and so grows length() by 3.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace the Java StringBuilder in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r" +
                   "#include <memory>\r\r" +
                   "class StringBuilder : public std::enable_shared_from_this<StringBuilder>\r" +
                   "{\r" +
                   "private:\r" +
                   "\tstd::u32string privateString;\r\r" +
                   "public:\r" +
                   "\tStringBuilder()\r" +
                   "\t{\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(const std::u32string &initialString)\r" +
                   "\t{\r" +
                   "\t\tprivateString = initialString;\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(std::size_t capacity)\r" +
                   "\t{\r" +
                   "\t\tensureCapacity(capacity);\r" +
                   "\t}\r\r" +
                   "\tchar32_t charAt(std::size_t index)\r" +
                   "\t{\r" +
                   "\t\treturn privateString[index];\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const std::u32string &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toAppend;\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const T &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toString(toAppend);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const std::u32string &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toInsert);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const T &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toString(toInsert));\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::u32string toString()\r" +
                   "\t{\r" +
                   "\t\treturn privateString;\r" +
                   "\t}\r\r" +
                   "\tstd::size_t length()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.length();\r" +
                   "\t}\r\r" +
                   "\tvoid setLength(std::size_t newLength)\r" +
                   "\t{\r" +
                   "\t\tprivateString.resize(newLength);\r" +
                   "\t}\r\r" +
                   "\tstd::size_t capacity()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.capacity();\r" +
                   "\t}\r\r" +
                   "\tvoid ensureCapacity(std::size_t minimumCapacity)\r" +
                   "\t{\r" +
                   "\t\tprivateString.reserve(minimumCapacity);\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> remove(std::size_t start, std::size_t end)\r" +
                   "\t{\r" +
                   "\t\tprivateString.erase(start, end - start);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> replace(std::size_t start, std::size_t end, const std::u32string &newString)\r" +
                   "\t{\r" +
                   "\t\tprivateString.replace(start, end - start, newString);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u32string toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::wstring_convert<std::codecvt_utf8<char32_t>, char32_t> convert;\r" +
                   "\t\treturn convert.from_bytes(ss.str());\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// StringBuilder text for std::u8string; the private toString copies the narrow stream's bytes
    /// into a std::u8string through an iterator range instead of converting them.
    /// </summary>
    public static string StringBuilderHelperClassTextForU8StringOptionSmartPointerVersion
    {
        // Because the elements are bytes, charAt returns a single UTF-8 code unit and length
        // counts bytes: appending u8"é" adds 2 to length().
        get
        {
            // Positions for insert, remove and replace are byte offsets, so a start or end inside
            // a multi-byte sequence splits that character; chaining through shared_from_this
            // follows the same ownership rule as in the other StringBuilder variants.
            return "// ----------------------------------------------------------------------------------------\r" +
                   "// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Brightfield Codeworks Ltd.\r" +
                   "// This class can be used by anyone provided that the copyright notice remains intact.\r" +
                   "//\r" +
                   "// This class is used to replace the Java StringBuilder in C++.\r" +
                   "// ----------------------------------------------------------------------------------------\r" +
                   "#include <string>\r" +
                   "#include <sstream>\r" +
                   "#include <codecvt>\r" +
                   "#include <locale>\r" +
                   "#include <memory>\r\r" +
                   "class StringBuilder : public std::enable_shared_from_this<StringBuilder>\r" +
                   "{\r" +
                   "private:\r" +
                   "\tstd::u8string privateString;\r\r" +
                   "public:\r" +
                   "\tStringBuilder()\r" +
                   "\t{\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(const std::u8string &initialString)\r" +
                   "\t{\r" +
                   "\t\tprivateString = initialString;\r" +
                   "\t}\r\r" +
                   "\tStringBuilder(std::size_t capacity)\r" +
                   "\t{\r" +
                   "\t\tensureCapacity(capacity);\r" +
                   "\t}\r\r" +
                   "\tchar8_t charAt(std::size_t index)\r" +
                   "\t{\r" +
                   "\t\treturn privateString[index];\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const std::u8string &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toAppend;\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> append(const T &toAppend)\r" +
                   "\t{\r" +
                   "\t\tprivateString += toString(toAppend);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const std::u8string &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toInsert);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstd::shared_ptr<StringBuilder> insert(std::size_t position, const T &toInsert)\r" +
                   "\t{\r" +
                   "\t\tprivateString.insert(position, toString(toInsert));\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::u8string toString()\r" +
                   "\t{\r" +
                   "\t\treturn privateString;\r" +
                   "\t}\r\r" +
                   "\tstd::size_t length()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.length();\r" +
                   "\t}\r\r" +
                   "\tvoid setLength(std::size_t newLength)\r" +
                   "\t{\r" +
                   "\t\tprivateString.resize(newLength);\r" +
                   "\t}\r\r" +
                   "\tstd::size_t capacity()\r" +
                   "\t{\r" +
                   "\t\treturn privateString.capacity();\r" +
                   "\t}\r\r" +
                   "\tvoid ensureCapacity(std::size_t minimumCapacity)\r" +
                   "\t{\r" +
                   "\t\tprivateString.reserve(minimumCapacity);\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> remove(std::size_t start, std::size_t end)\r" +
                   "\t{\r" +
                   "\t\tprivateString.erase(start, end - start);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "\tstd::shared_ptr<StringBuilder> replace(std::size_t start, std::size_t end, const std::u8string &newString)\r" +
                   "\t{\r" +
                   "\t\tprivateString.replace(start, end - start, newString);\r" +
                   "\t\treturn shared_from_this();\r" +
                   "\t}\r\r" +
                   "private:\r" +
                   "\ttemplate<typename T>\r" +
                   "\tstatic std::u8string toString(const T &subject)\r" +
                   "\t{\r" +
                   "\t\tstd::ostringstream ss;\r" +
                   "\t\tss << subject;\r" +
                   "\t\tstd::string stdstring = ss.str();\r" +
                   "\t\treturn std::u8string(stdstring.begin(), stdstring.end());\r" +
                   "\t}\r" +
                   "};";
        }
    }

    /// <summary>
    /// Requests a helper class for the current conversion (HelperClassManager.AddHelperClass).
    /// </summary>
    public static void Require(LorriVik.HelperClass helperClass) => HelperClassManager.AddHelperClass(helperClass);

    /// <summary>
    /// A method mangler rule that rewrites a Java library call into a call of the C++ StringHelper
    /// requests that helper class.
    /// </summary>
    public static void FlagRequired() => HelperClassManager.AddHelperClass(LorriVik.HelperClass.StringHelper);
}
