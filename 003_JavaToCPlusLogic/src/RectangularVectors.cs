using System.Collections.Generic;
using System.Text;

/// <summary>
/// Helper class for Java's rectangular array creation, "new int[3][4]": each element type and rank
/// the conversion registers gets a method that builds the nested vectors, as
/// RectangularVectors::RectangularIntVector(3, 4). A size of -1 (an unspecified inner dimension)
/// leaves the inner vectors empty.
/// </summary>
internal static class RectangularVectors
{
    /// <summary>
    /// Highest rank registered for each element type (with its type arguments), in type order.
    /// </summary>
    private static readonly SortedDictionary<string, int> Ranks = new SortedDictionary<string, int>(System.StringComparer.Ordinal);

    public static string ClassName
    {
        get { return "RectangularVectors"; }
    }

    public static string FileName
    {
        get { return "dorbevo_rectangular_vectors.h"; }
    }

    /// <summary>
    /// "Rectangular" + the element type's words, capitalized + "Vector": "int" gives
    /// "RectangularIntVector" and "std::wstring" gives "RectangularStdWstringVector".
    /// </summary>
    public static string MethodName(string elementType)
    {
        StringBuilder name = new StringBuilder("Rectangular");
        bool startWord = true;
        foreach (char c in elementType)
        {
            if (!IdentifierHelper.IsIdentifierChar(c))
            {
                startWord = true;
                continue;
            }
            name.Append(startWord ? char.ToUpperInvariant(c) : c);
            startWord = false;
        }
        return name.Append("Vector").ToString();
    }

    /// <summary>
    /// Records that the converted code calls the method for this element type with one size per
    /// dimension, and requests the helper class.
    /// </summary>
    public static void Register(string elementType, string genericArguments, IReadOnlyList<string> sizes)
    {
        string key = elementType + genericArguments;
        if (!Ranks.TryGetValue(key, out int rank) || rank < sizes.Count)
            Ranks[key] = sizes.Count;
        HelperClassManager.AddHelperClass(LorriVik.HelperClass.RectangularVectors);
    }

    /// <summary>
    /// The helper class: for each registered element type, one overload per rank from 2 up to the
    /// highest registered. Each overload of rank n fills its outer vector with overloads of rank
    /// n - 1.
    /// </summary>
    public static string ClassText
    {
        get
        {
            StringBuilder text = new StringBuilder();
            text.Append("#include <vector>\r");
            foreach (string elementType in Ranks.Keys)
            {
                // A string element type needs its header in the helper file itself.
                if (elementType.StartsWith("std::", System.StringComparison.Ordinal) && elementType.Contains("string"))
                {
                    text.Append("#include <string>\r");
                    break;
                }
            }
            text.Append("\r");
            text.Append("class " + ClassName + "\r{\rpublic:");
            foreach (KeyValuePair<string, int> entry in Ranks)
            {
                string method = MethodName(TypeWithoutArguments(entry.Key));
                for (int rank = 2; rank <= entry.Value; rank++)
                {
                    string parameters = "";
                    for (int i = 1; i <= rank; i++)
                        parameters += (i > 1 ? ", " : "") + "int size" + i;

                    string inner = VectorType(entry.Key, rank - 1);
                    string innerArguments = "";
                    for (int i = 2; i <= rank; i++)
                        innerArguments += (i > 2 ? ", " : "") + "size" + i;
                    string innerValue = rank == 2 ? inner + "(size2)" : method + "(" + innerArguments + ")";

                    text.Append("\r\tstatic " + VectorType(entry.Key, rank) + " " + method + "(" + parameters + ")\r");
                    text.Append("\t{\r");
                    text.Append("\t\t" + VectorType(entry.Key, rank) + " newVector(size1);\r");
                    text.Append("\t\tif (size2 > -1)\r");
                    text.Append("\t\t{\r");
                    text.Append("\t\t\tfor (int vector1 = 0; vector1 < size1; vector1++)\r");
                    text.Append("\t\t\t{\r");
                    text.Append("\t\t\t\tnewVector[vector1] = " + innerValue + ";\r");
                    text.Append("\t\t\t}\r");
                    text.Append("\t\t}\r\r");
                    text.Append("\t\treturn newVector;\r");
                    text.Append("\t}\r");
                }
            }
            text.Append("};");
            return text.ToString();
        }
    }

    private static string VectorType(string elementType, int rank)
    {
        string type = elementType;
        for (int i = 0; i < rank; i++)
            type = "std::vector<" + type + ">";
        return type;
    }

    private static string TypeWithoutArguments(string type)
    {
        int angle = type.IndexOf('<');
        return angle > -1 ? type.Substring(0, angle) : type;
    }
}
