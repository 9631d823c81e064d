using System;
using System.Collections.Generic;

/// <summary>
/// Statement checks of the final pass that look at the statements around the current one.
/// </summary>
internal static class BlockStatementHelpers
{
    /// <summary>
    /// True for a forward declaration ("class Foo;", "struct Foo;") that stands in for a type this
    /// unit already declared or defined above, so it is redundant. A statement carrying a comment
    /// is kept. blockIndex is moved back while the earlier statements are searched.
    /// </summary>
    public static bool IsProxyStatement(string statement, List<string> blockStatements, ref int blockIndex, string conversionComment)
    {
        if (conversionComment.Length > 0)
        {
            return false;
        }
        string declaration = statement.Trim();
        string typeName = ForwardDeclaredName(declaration);
        if (typeName.Length == 0)
        {
            return false;
        }
        while (--blockIndex > -1)
        {
            string earlier = blockStatements[blockIndex].Trim();
            if (earlier == declaration || ForwardDeclaredName(earlier) == typeName)
            {
                return true;
            }
            foreach (string keyword in new string[] { "class ", "struct ", "export class ", "export struct " })
            {
                if (earlier.StartsWith(keyword, StringComparison.Ordinal) && IdentifierHelper.GetIdentifierForwards(earlier, keyword.Length) == typeName && !earlier.EndsWith(';'))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The type name of a forward declaration "class Foo;" or "struct Foo;", else "".
    /// </summary>
    private static string ForwardDeclaredName(string declaration)
    {
        if (!declaration.EndsWith(';'))
        {
            return "";
        }
        foreach (string keyword in new string[] { "class ", "struct " })
        {
            if (declaration.StartsWith(keyword, StringComparison.Ordinal))
            {
                string name = IdentifierHelper.GetIdentifierForwards(declaration, keyword.Length);
                if (name.Length > 0 && declaration.Substring(keyword.Length).Trim() == name + ";")
                {
                    return name;
                }
            }
        }
        return "";
    }

    public static void ConvertStatement(ref string statement) => JavaToCPlusTranslator.JavaConversion.ConvertThrow(ref statement);
    public static void ReplaceNumericSeparators(ref string statement, char separator, char replacement) => ExpressionHelper.ReplaceDigitSeparators(ref statement, separator, replacement);
    public static int NextNonBlankStatementIndex(List<string> blockStatements, int index) => ExpressionHelper.NextNonBlankLine(blockStatements, index);
}
