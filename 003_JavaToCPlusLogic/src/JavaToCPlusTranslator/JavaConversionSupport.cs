global using BraceCounter = JavaToCPlusLogic.BraceDepthCounter;
global using StatementConverter = MainPass;
global using BlockExtractor = JavaToCPlusLogic.CodeBlockHelper;
global using TypeMapping = JavaToCPlusTranslator.JavaConversion;

namespace JavaToCPlusTranslator
{
    /// <summary>
    /// Identifiers that are C++ keywords are written under the configured renamed form.
    /// </summary>
    internal static class KeywordRenamer
    {
        public static bool TryGetRenamedIdentifier(string identifier, out string renamed)
        {
            renamed = Keywords.IsCppKeyword(identifier) ? Options.VisitorIdentifierName.IdentifierFromReservedKeyword(identifier) : identifier;
            return renamed != identifier;
        }

        public static string RenameIdentifier(string identifier)
        {
            TryGetRenamedIdentifier(identifier, out var renamed);
            return renamed;
        }
    }

    /// <summary>
    /// A std::function, or a functional interface converted to one, is held by value.
    /// </summary>
    internal static class FunctionPointers
    {
        public static bool IsFunctionType(string typeName)
        {
            var angleIndex = typeName.IndexOf('<');
            if (angleIndex > -1)
                typeName = typeName.Substring(0, angleIndex).TrimEnd();

            return typeName == "std::function" || Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && JavaTypeInfo.IsFunctionalInterface(typeName);
        }
    }

    internal static class RequiredIncludes
    {
        public static void AddType(string typeName, string genericArguments) => JavaToCPlus.CodeMap.AddReferencedType(typeName, TypeArgumentLogic.CountArguments(genericArguments));
    }

    /// <summary>
    /// The C formatting functions take narrow character strings, so their literals get no prefix;
    /// so do the standard exceptions' message constructors (Exceptions.IsSystemException), as
    /// "std::runtime_error(\"...\")".
    /// </summary>
    internal static class FormatMethods
    {
        private static readonly System.Collections.Generic.HashSet<string> Names = new System.Collections.Generic.HashSet<string> {"printf", "sprintf", "snprintf", "fprintf", "vprintf", "vsprintf", "vsnprintf", "vfprintf", "scanf", "sscanf", "fscanf"};

        public static bool IsFormatMethod(string methodName)
        {
            if (Exceptions.IsSystemException(methodName))
                return true;

            if (methodName.StartsWith("std::", System.StringComparison.Ordinal))
                methodName = methodName.Substring("std::".Length);

            return Names.Contains(methodName);
        }
    }
}
