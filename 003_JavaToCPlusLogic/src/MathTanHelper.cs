/// <summary>
/// Helper class for Java's Math.tan. The C++ result for an odd multiple of pi/2 differs by
/// rounding from Java's, so the helper returns the exact infinities Java code tests for.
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
            return "#include <cmath>\r" +
                   "#include <limits>\r\r" +
                   "class " + ClassName + "\r" +
                   "{\r" +
                   "public:\r" +
                   "\tstatic double tan(double angle)\r" +
                   "\t{\r" +
                   "\t\tdouble cosine = std::cos(angle);\r" +
                   "\t\tif (cosine == 0.0)\r" +
                   "\t\t\treturn std::sin(angle) > 0 ? std::numeric_limits<double>::infinity() : -std::numeric_limits<double>::infinity();\r\r" +
                   "\t\treturn std::tan(angle);\r" +
                   "\t}\r" +
                   "};";
        }
    }
}
