/*
 * Works out, for each translated C++ file, which other files it must pull in, and builds the
 * #include or import lines and forward class declarations for its header and source.
 * CollectTypeMapIncludes fills ExternalImports, ExportNames and ExternalImportTypes from the
 * project's type maps. AddReferencedType records types used in the current file, keyed by its
 * header name. AddHeaderReferencedType moves a type from that record into ExternalImportLocations.
 * The three builders then read this shared static state, and every line they emit ends in CRLF.
 */
using System.Collections.Generic;
using JavaToCPlusTranslator;
using JavaToCPlusLogic;
using TypeMap = JavaToCPlusLogic.TypeHeaderInfo;
using HeaderFile = IncludeTracker;

namespace JavaToCPlus
{
    internal static class CodeMap
    {
        /// <summary>
        /// Names from the type maps, emitted as header includes or, in module mode, as imports; the
        /// set drops duplicates.
        /// </summary>
        private static readonly HashSet<string> ExternalImports = new HashSet<string>();
        /// <summary>
        /// Names from the type maps that GetSourceFileIncludes emits into the source file.
        /// </summary>
        private static readonly HashSet<string> ExportNames = new HashSet<string>();

        /// <summary>
        /// Type maps whose ForwardDeclaration text goes into the forward-declaration section.
        /// </summary>
        private static readonly Dictionary<string, TypeMap> ExternalImportTypes = new Dictionary<string, TypeMap>();

        /// <summary>
        /// Class name mapped to its qualifiers, for types the header needs; each pair becomes one
        /// "qualifier_class.h" include in GetHeaderIncludes.
        /// </summary>
        private static readonly Dictionary<string, List<string>> ExternalImportLocations = new Dictionary<string, List<string>>();

        /// <summary>
        /// Header file name, then class name, then qualifiers; Clear does not reset this map, so
        /// entries for several headers can sit here side by side.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, List<string>>> AllReferencedTypesAndLocations = new Dictionary<string, Dictionary<string, List<string>>>();

        /// <summary>
        /// Resets the four collections for one file; referenced types kept per header survive until
        /// ClearAllReferencedTypesAndLocations or Initialize runs.
        /// </summary>
        public static void Clear()
        {
            ExternalImports.Clear();
            ExportNames.Clear();
            ExternalImportTypes.Clear();
            ExternalImportLocations.Clear();
        }

        public static void ClearAllReferencedTypesAndLocations()
        {
            AllReferencedTypesAndLocations.Clear();
        }

        /// <summary>
        /// Records a type used in the current file, so it later gets an include and a forward
        /// declaration. It skips built-in, std::, generic-parameter, nested and locally declared
        /// types. It also skips mapped types and pairs already included through the header. It
        /// skips "var" for C# input and java.* names for Java input.
        /// </summary>
        public static void AddReferencedType(string typeName, int position)
        {
            // In module mode only imports are emitted, so referenced types are never tracked.
            if (ConversionSettings.UseModules)
                return;
            if (!Options.CPlusOptions.IncludeReferencedTypes)
                return;
            if (TypeHelper.IsBuiltInType(typeName))
                return;
            // A library type of the converted code (std::vector for a List), as AddHeaderReferencedType skips it.
            if (StringHelper.StartsWith(typeName, "std::"))
                return;
            if (CurrentFile.Instance.IsGenericParameter(typeName) || CurrentFile.Instance.IsNestedType(typeName))
                return;
            if (TypeResolver.Instance.IsDeclaredLocally(typeName, position))
                return;

            string className = TypeNameHelper.GetClassName(typeName);
            if (className.Length == 0)
                return;

            string qualifier = GetQualifier(typeName);
            // The header already includes this class with this qualifier, so a second entry would
            // duplicate that include.
            if (ExternalImportLocations.ContainsKey(className) && ExternalImportLocations[className].Contains(qualifier))
                return;
            if (TypeMappings.IsMappedType(className))
                return;

            if (SourceLanguage.IsCSharp)
            {
                if (typeName == "var")
                    return;
            }
            else if (SourceLanguage.IsJava && StringHelper.StartsWith(typeName, "java."))
                return;

            string headerFileName = CurrentFile.Instance.HeaderFileName;
            // TryAdd creates the per-header map on the first recorded type and keeps it
            // afterwards.
            AllReferencedTypesAndLocations.TryAdd(headerFileName, new Dictionary<string, List<string>>());
            AddQualifier(AllReferencedTypesAndLocations[headerFileName], className, qualifier);
        }

        /// <summary>
        /// Records a type the header itself needs. It does not make the built-in, generic or nested
        /// checks that AddReferencedType makes. It first removes the same class and qualifier from
        /// the current file's referenced map, so the type is emitted once, through
        /// ExternalImportLocations. The removal runs before the mapped-type and java. checks, so a
        /// mapped type is removed but never added.
        /// </summary>
        public static void AddHeaderReferencedType(string typeName, int position)
        {
            if (ConversionSettings.UseModules)
                return;
            if (!Options.CPlusOptions.IncludeReferencedTypes)
                return;
            if (TypeResolver.Instance.IsDeclaredLocally(typeName, position))
                return;
            // Names with any of these three prefixes are never recorded.
            if (StringHelper.StartsWith(typeName, "DorbevoCoreTemp") || StringHelper.StartsWith(typeName, "unknown::") || StringHelper.StartsWith(typeName, "std::"))
                return;

            string className = TypeNameHelper.GetClassName(typeName);
            if (className.Length == 0)
                return;

            string qualifier = GetQualifier(typeName);
            if (AllReferencedTypesAndLocations.TryGetValue(CurrentFile.Instance.HeaderFileName, out Dictionary<string, List<string>> referencedTypes)
                && referencedTypes.TryGetValue(className, out List<string> qualifiers) && qualifiers.Contains(qualifier))
                qualifiers.Remove(qualifier);

            if (TypeMappings.IsMappedType(className))
                return;
            if (StringHelper.StartsWith(typeName, "java."))
                return;

            AddQualifier(ExternalImportLocations, className, qualifier);
        }

        /// <summary>
        /// Returns everything before the last dot: "a.b.C" gives "a.b", and "C" gives "".
        /// </summary>
        private static string GetQualifier(string typeName)
        {
            int lastDot = typeName.LastIndexOf('.');
            return lastDot > -1 ? typeName.Substring(0, lastDot) : "";
        }

        /// <summary>
        /// Adds a qualifier to a class's list without duplicates. An empty qualifier is added only
        /// while the list is empty. With ["a.b"], adding "" changes nothing; with [""], adding
        /// "a.b" gives ["", "a.b"].
        /// </summary>
        private static void AddQualifier(Dictionary<string, List<string>> types, string className, string qualifier)
        {
            types.TryAdd(className, new List<string>());
            List<string> qualifiers = types[className];
            if (!qualifiers.Contains(qualifier) && (qualifier.Length != 0 || qualifiers.Count <= 0))
                qualifiers.Add(qualifier);
        }

        /// <summary>
        /// Every type map writes into the three shared collections; the builders below see only
        /// what has been collected for the current header by the time they run.
        /// </summary>
        public static void CollectTypeMapIncludes(string folder, bool forHeader, bool forSource, List<string> typeNames, bool includeNested)
        {
            foreach (TypeMap typeMap in TypeMaps.All)
                typeMap.CollectIncludes(folder, CurrentFile.Instance.HeaderFileName, forHeader, forSource, typeNames, includeNested, ExternalImports, ExportNames, ExternalImportTypes);
        }

        /// <summary>
        /// Builds the header's include block in this order: the math define, ExternalImports,
        /// ExternalImportLocations, then this header's referenced types unless skipReferencedTypes
        /// is set. The header file's own includes follow, then the helper includes.
        /// </summary>
        public static string GetHeaderIncludes(string currentFolder, HeaderFile headerFile, bool usesMathConstants, bool skipReferencedTypes)
        {
            string includes = "";
            // The define goes first because it only takes effect if it appears before the math
            // header is included.
            if (usesMathConstants)
                includes += "#define _USE_MATH_DEFINES\r\n";

            foreach (string import in ExternalImports)
            {
                if (ConversionSettings.UseModules)
                    includes += "import " + import + ";\r\n";
                else
                    includes += "#include \"" + GetRelativeIncludePath(import, currentFolder) + "\"\r\n";
            }

            if (!ConversionSettings.UseModules && Options.CPlusOptions.IncludeReferencedTypes)
            {
                AppendTypeIncludes(ref includes, ExternalImportLocations, currentFolder);

                if (!skipReferencedTypes && AllReferencedTypesAndLocations.ContainsKey(CurrentFile.Instance.HeaderFileName))
                    AppendTypeIncludes(ref includes, AllReferencedTypesAndLocations[CurrentFile.Instance.HeaderFileName], currentFolder);
            }

            // The header file appends its own includes to the text built so far.
            headerFile.AddIncludes(ref includes);

            // Each helper gets a line only when HelperClassUsage reports it as required, and the
            // helpers always come in this fixed order.
            AppendHelperInclude(ref includes, HelperClassType.ArrayHelper, ArrayHelper.FileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.ExceptionHelper, ExceptionHelper.FileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.BankersRounding, HelperClasses.BankersRoundingHelperClassFileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.StringHelper, HelperClasses.StringHelperClassFileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.StringBuilderHelper, HelperClasses.StringBuilderHelperClassFileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.FileSystem, HelperClasses.FileSystemHelperClassFileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.VectorHelper, HelperClasses.VectorHelperClassFileName, currentFolder);
            AppendHelperInclude(ref includes, HelperClassType.CloseableInterface, HelperClasses.CloseableInterfaceFileName, currentFolder);

            // The blank line separates the block from the code that follows; an empty block stays
            // empty.
            if (includes.Length > 0)
                includes += "\r\n";
            return includes;
        }

        private static void AppendHelperInclude(ref string includes, HelperClassType helperClass, string fileName, string currentFolder)
        {
            if (!HelperClassUsage.IsRequired(helperClass))
                return;

            if (ConversionSettings.UseModules)
                includes += "import " + ModuleNames.FromFileName(fileName) + ";\r\n";
            else
                includes += "#include \"" + GetRelativeIncludePath(fileName, currentFolder) + "\"\r\n";
        }

        /// <summary>
        /// Turns each class and qualifier pair into a file name: qualifier "a.b" with class "C"
        /// gives "a.b_C.h", and an empty qualifier gives "C.h".
        /// </summary>
        private static void AppendTypeIncludes(ref string includes, Dictionary<string, List<string>> types, string currentFolder)
        {
            foreach (string className in types.Keys)
            {
                foreach (string qualifier in types[className])
                {
                    string fileName = qualifier.Length > 0 ? qualifier + "_" + className + ".h" : className + ".h";
                    includes += "#include \"" + GetRelativeIncludePath(fileName, currentFolder) + "\"\r\n";
                }
            }
        }

        /// <summary>
        /// Makes an include path relative to currentFolder, with both using '/' separators. With
        /// current "a/b/": "a/b/X.h" gives "X.h", and "a/c/X.h" gives "../c/X.h". A path sharing no
        /// folder, such as "X.h", gives "../../X.h". An empty currentFolder returns the path
        /// unchanged.
        /// </summary>
        private static string GetRelativeIncludePath(string includePath, string currentFolder)
        {
            if (currentFolder.Length == 0)
                return includePath;

            if (TextHelper.MatchesAt(includePath, 0, currentFolder, false, false))
                return includePath.Substring(currentFolder.Length);

            string commonFolder = GetCommonFolder(includePath, currentFolder);
            if (commonFolder.Length > 0)
                return TextHelper.Repeat(TextHelper.CountOccurrences(currentFolder.Substring(commonFolder.Length), '/'), "../") + includePath.Substring(commonFolder.Length);

            return TextHelper.Repeat(TextHelper.CountOccurrences(currentFolder, '/'), "../") + includePath;
        }

        /// <summary>
        /// Grows the prefix of includePath one folder at a time, through each '/', while
        /// currentFolder still starts with it. It returns the longest match: "a/c/X.h" against
        /// "a/b/" gives "a/", and no match gives "".
        /// </summary>
        private static string GetCommonFolder(string includePath, string currentFolder)
        {
            string commonFolder = "";
            int separatorIndex = -1;
            while ((separatorIndex = includePath.IndexOf('/', separatorIndex + 1)) > -1)
            {
                string folder = includePath.Substring(0, separatorIndex + 1);
                if (!TextHelper.MatchesAt(currentFolder, 0, folder, false, false))
                    return commonFolder;
                commonFolder = folder;
            }
            return commonFolder;
        }

        /// <summary>
        /// Builds the source file's include block in this order: the precompiled header, the file's
        /// own header (or the snippet header when there is no header name), ExportNames, and then
        /// the types recorded for this header.
        /// </summary>
        public static string GetSourceFileIncludes(string currentFolder)
        {
            string includes = "";
            // The precompiled header comes first because MSVC ignores anything placed before it.
            if (Options.CPlusOptions.UsePrecompiledHeader && !ConversionSettings.UseModules)
                includes += "#include \"stdafx.h\"\r\n";

            string headerFileName = CurrentFile.Instance.HeaderFileName;
            if (headerFileName.Length > 0)
            {
                if (ConversionSettings.UseModules)
                    includes += "import " + ModuleNames.FromFileName(headerFileName) + ";\r\n";
                else
                    includes += "#include \"" + headerFileName + "\"\r\n";
            }
            else if (ConversionSettings.IsSnippetConversion)
            {
                if (ConversionSettings.UseModules)
                    includes += "import snippet;\r\n";
                else
                    includes += "#include \"snippet.h\"\r\n";
            }

            foreach (string exportName in ExportNames)
            {
                if (ConversionSettings.UseModules)
                    includes += "import " + ModuleNames.FromFileName(exportName) + ";\r\n";
                else
                    includes += "#include \"" + GetRelativeIncludePath(exportName, currentFolder) + "\"\r\n";
            }

            if (!ConversionSettings.UseModules && Options.CPlusOptions.IncludeReferencedTypes && AllReferencedTypesAndLocations.ContainsKey(headerFileName))
                AppendTypeIncludes(ref includes, AllReferencedTypesAndLocations[headerFileName], currentFolder);

            if (includes.Length > 0)
                includes += "\r\n";
            return includes;
        }

        /// <summary>
        /// Forward declarations come from ExternalImportTypes, then from this header's referenced
        /// types when the caller and the options allow. The section comment is only prepended when
        /// there is at least one declaration.
        /// </summary>
        public static string GetForwardDeclarations(bool includeReferencedTypes)
        {
            string sectionComment = "";
            CommentHelper.AddSectionComment(ref sectionComment, OutputSection.ForwardClassDeclarations);

            string declarations = "";
            foreach (TypeMap typeMap in ExternalImportTypes.Values)
                declarations += typeMap.ForwardDeclaration + "\r\n";

            string headerFileName = CurrentFile.Instance.HeaderFileName;
            if (!ConversionSettings.UseModules && includeReferencedTypes && Options.CPlusOptions.IncludeReferencedTypes && AllReferencedTypesAndLocations.ContainsKey(headerFileName))
            {
                foreach (string className in AllReferencedTypesAndLocations[headerFileName].Keys)
                {
                    foreach (string qualifier in AllReferencedTypesAndLocations[headerFileName][className])
                        declarations += TypeMaps.GetForwardDeclaration(qualifier, className, "", false) + "\r\n";
                }
            }

            if (declarations.Length > 0)
            {
                if (sectionComment.Length > 0)
                    declarations = sectionComment + "\r\n" + declarations + "\r\n";
                else
                    declarations += "\r\n";
            }
            return declarations;
        }

        /// <summary>
        /// Run-level reset: it drops the referenced types of every header and the type maps. The
        /// collections that Clear resets are left alone.
        /// </summary>
        public static void Initialize()
        {
            ClearAllReferencedTypesAndLocations();
            // The analysis pass fills the project's type headers anew for each run.
            TypeMaps.All.Clear();
        }

        // The names MainPass (MPass.cs) calls these by.
        public static string BuildDeclarations(string currentFolder, HeaderFile headerFile, bool usesMathConstants, bool skipReferencedTypes) => GetHeaderIncludes(currentFolder, headerFile, usesMathConstants, skipReferencedTypes);

        /// <summary>
        /// Returns the forward-declaration section, not include lines.
        /// </summary>
        public static string BuildHeader(bool includeReferencedTypes) => GetForwardDeclarations(includeReferencedTypes);

        /// <summary>
        /// Returns the source file's include block.
        /// </summary>
        public static string BuildCallbackHeader(string currentFolder) => GetSourceFileIncludes(currentFolder);
    }
}
