/// <summary>
/// Helper class that stands in for java.util.Scanner reading standard input.
/// </summary>
internal static class Scanner
{
    /// <summary>
    /// The C++ class name that SourceText splices into its class declaration, so the generated
    /// header and this property always name the same class.
    /// </summary>
    public static string ClassName
    {
        get { return "Scanner"; }
    }

    public static string FileName
    {
        get { return "dorbevo_scanner.h"; }
    }

    /// <summary>
    /// Tokens are separated by whitespace as in Java. nextLine returns the rest of the current
    /// line, so after nextInt it gives the remainder of that line, as Java does.
    /// </summary>
    public static string SourceText
    {
        get
        {
            // The generated header separates lines with '\r' only. hasNext consumes leading
            // whitespace, line breaks included, through std::ws and is false only at end of input.
            // hasNextLine peeks and consumes nothing. nextInt, nextLong and nextDouble parse the
            // next token with stoi, stoll and stod: these throw std::invalid_argument on a
            // non-numeric token and std::out_of_range on overflow, and they parse a leading
            // prefix, so "12abc" gives 12. nextBoolean lowercases the token, so "TRUE" gives true,
            // and any other token gives false without throwing. close has no effect.
            return "#include <iostream>\r" +
                   "#include <string>\r" +
                   "#include <cwctype>\r\r" +
                   "class " + ClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tbool hasNext()\r" +
                   "\t{\r" +
                   "\t\treturn !(std::wcin >> std::ws).eof();\r" +
                   "\t}\r\r" +
                   "\tbool hasNextLine()\r" +
                   "\t{\r" +
                   "\t\treturn std::wcin.peek() != std::char_traits<wchar_t>::eof();\r" +
                   "\t}\r\r" +
                   "\tstd::wstring next()\r" +
                   "\t{\r" +
                   "\t\tstd::wstring token;\r" +
                   "\t\tstd::wcin >> token;\r" +
                   "\t\treturn token;\r" +
                   "\t}\r\r" +
                   "\tstd::wstring nextLine()\r" +
                   "\t{\r" +
                   "\t\tstd::wstring line;\r" +
                   "\t\tstd::getline(std::wcin, line);\r" +
                   "\t\treturn line;\r" +
                   "\t}\r\r" +
                   "\tint nextInt()\r" +
                   "\t{\r" +
                   "\t\treturn std::stoi(next());\r" +
                   "\t}\r\r" +
                   "\tlong long nextLong()\r" +
                   "\t{\r" +
                   "\t\treturn std::stoll(next());\r" +
                   "\t}\r\r" +
                   "\tdouble nextDouble()\r" +
                   "\t{\r" +
                   "\t\treturn std::stod(next());\r" +
                   "\t}\r\r" +
                   "\tbool nextBoolean()\r" +
                   "\t{\r" +
                   "\t\tstd::wstring token = next();\r" +
                   "\t\tfor (auto &c : token)\r" +
                   "\t\t\tc = std::towlower(c);\r" +
                   "\t\treturn token == L\"true\";\r" +
                   "\t}\r\r" +
                   "\tvoid close()\r" +
                   "\t{\r" +
                   "\t}\r" +
                   "};";
        }
    }
}
