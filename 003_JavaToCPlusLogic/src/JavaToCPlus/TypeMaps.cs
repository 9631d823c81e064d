using System.Collections.Generic;
using JavaToCPlusLogic;

namespace JavaToCPlus
{
    /// <summary>
    /// The header information of every type the converted project declares. CodeMap checks each
    /// converted line against all of them to collect the includes and forward declarations it needs.
    /// </summary>
    internal static class TypeMaps
    {
        public static List<TypeHeaderInfo> All { get; } = new List<TypeHeaderInfo>();

        public static string GetForwardDeclaration(string namespaceName, string className, string templatePrefix, bool renameKeywords) => JavaToCPlusTranslator.JavaConversion.ForwardDeclaration(namespaceName, className, templatePrefix, renameKeywords);
    }
}
