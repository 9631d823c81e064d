/// <summary>
/// Text rewrites shared by the helper class texts.
/// </summary>
internal static class HelperTextUtilities
{
    /// <summary>
    /// Turns a helper text written for smart pointers into its raw pointer form: the memory include
    /// and the enable_shared_from_this base are dropped, "std::shared_ptr&lt;T&gt;" becomes "T*",
    /// "std::make_shared&lt;T&gt;(" becomes "new T(" and "shared_from_this()" becomes "this".
    /// </summary>
    public static string ConvertToRawPointerVersion(string text)
    {
        text = text.Replace("#include <memory>\r", "");
        text = ReplaceTemplateUse(text, " : public std::enable_shared_from_this<", "", "");
        text = ReplaceTemplateUse(text, "std::shared_ptr<", "", "*");
        text = ReplaceTemplateUse(text, "std::make_shared<", "new ", "");
        return text.Replace("shared_from_this()", "this");
    }

    /// <summary>
    /// Replaces each "prefix" + T + "&gt;" with before + T + after, where T may hold nested angle
    /// brackets.
    /// </summary>
    private static string ReplaceTemplateUse(string text, string prefix, string before, string after)
    {
        int start = text.IndexOf(prefix, System.StringComparison.Ordinal);
        while (start > -1)
        {
            int depth = 1;
            int i = start + prefix.Length;
            for (; i < text.Length && depth > 0; i++)
            {
                if (text[i] == '<')
                    depth++;
                else if (text[i] == '>')
                    depth--;
            }
            if (depth > 0)
                break;

            string argument = text.Substring(start + prefix.Length, i - 1 - start - prefix.Length);
            string replacement = before.Length == 0 && after.Length == 0 ? "" : before + argument + after;
            text = text.Substring(0, start) + replacement + text.Substring(i);
            start = text.IndexOf(prefix, start + replacement.Length, System.StringComparison.Ordinal);
        }
        return text;
    }

    /// <summary>
    /// The C++ entry point for a converted program: it passes the command line arguments, without
    /// the program name, to the converted Java main method as a vector of strings.
    /// </summary>
    public static string MainFunctionText
    {
        get
        {
            return "#include <string>\r\n" +
                   "#include <vector>\r\n\r\n" +
                   "int main(int argc, char **argv)\r\n" +
                   "{\r\n" +
                   "\tstd::vector<std::wstring> args;\r\n" +
                   "\tfor (int i = 1; i < argc; i++)\r\n" +
                   "\t{\r\n" +
                   "\t\tstd::string arg = argv[i];\r\n" +
                   "\t\targs.push_back(std::wstring(arg.begin(), arg.end()));\r\n" +
                   "\t}\r\n\r\n" +
                   "\t" + JavaToCPlusLogic.MainEntryPoint.MainClassName + "::main(args);\r\n" +
                   "\treturn 0;\r\n" +
                   "}";
        }
    }

    /// <summary>
    /// Wraps the text in the namespace given by the folders of the converted file's path, so
    /// "util/text/dorbevo_string_helper.h" gives "namespace util::text". A file at the project root,
    /// or no path, leaves the text as it is.
    /// </summary>
    public static string WrapInNamespace(string text, string? convertedClassFilePath)
    {
        if (string.IsNullOrEmpty(convertedClassFilePath))
            return text;

        string folder = System.IO.Path.GetDirectoryName(convertedClassFilePath.Replace('\\', '/')) ?? "";
        string namespaceName = folder.Replace('\\', '/').Trim('/').Replace("/", "::");
        if (namespaceName.Length == 0)
            return text;

        return "namespace " + namespaceName + "\r{\r" + text + "\r}";
    }
}
