/// <summary>
/// Helper class for Java's Math.tan: converted calls go through MathTanHelper::tan. A NaN or
/// infinite angle gives NaN, as in Java.
/// </summary>
internal static class MathTanHelper
{
    public static string ClassName
    {
        get { return "MathTanHelper"; }
    }

    public static string FileName
    {
        get { return "dorbevo_math_tan_helper.h"; }
    }

    public static string SourceFileText
    {
        get
        {
            return "#include <cmath>\r\r" +
                   "class " + ClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic double tan(double angle)\r" +
                   "\t{\r" +
                   "\t\tif (std::isnan(angle) || std::isinf(angle))\r" +
                   "\t\t\treturn std::nan(\"\");\r\r" +
                   "\t\treturn std::tan(angle);\r" +
                   "\t}\r" +
                   "};";
        }
    }
}
