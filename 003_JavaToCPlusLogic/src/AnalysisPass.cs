using System.Collections.Generic;
using System.Text.RegularExpressions;

using JavaToCPlus;
using JavaToCPlusLogic;
using JavaToCPlusTranslator;
using JavaToCS.Code.Statements;
using LorriVik;

/// <summary>
/// What one run of the analysis pass looks for. A folder conversion runs every mode over every file
/// before the main pass converts any of them.
/// </summary>
public enum AnalysisMode
{
	CommentWarningsForLibraryTypesAndMembersFolder,
	ConvertExceptionHandlingFolder,
	NonExceptionLogicAfterExceptionHandlingFolder,
	ConvertIterationStatementsFolder,
	ConvertSelectionStatementsFolder
}

/// <summary>
/// The analysis pass: it reads the cleaned code of a file and fills the tables that the main pass
/// reads; the code itself is left as it is. A folder conversion runs each mode over every file before
/// the next mode, so the first mode registers every type the project declares (library types are the
/// ones it does not declare), with its header, nested types, type parameters, method signatures and
/// the lock objects of its synchronized statements;
/// the second mode, with all types known, declares the fields, methods, constructors and enum values
/// of each type; the third registers the anonymous classes the main pass writes as nested classes.
/// Exception handling, iteration and selection statements are converted line by line by the main
/// pass, so the other modes have nothing to gather ahead of it.
/// </summary>
public static class AnalysisPass
{
	private static readonly Regex TypeDeclaration = new Regex(@"^\s*((public|protected|private|static|abstract|final|strictfp|sealed|non-sealed)\s+)*(class|interface|enum|record|@interface)\s+(?<name>\w+)\s*(<(?<parameters>[^{]*)>)?");

	public static void RunMode(string code, AnalysisMode mode, bool isSnippet, string outputFileName, string relativeOutputFolder)
	{
		if (mode == AnalysisMode.CommentWarningsForLibraryTypesAndMembersFolder)
			Walk(code, (line, name, kind, typeParameters, isStatic, isFunctional) => RegisterType(line, name, kind, typeParameters, isStatic, isFunctional, outputFileName, relativeOutputFolder), RegisterSignature, RegisterLocking);
		else if (mode == AnalysisMode.ConvertExceptionHandlingFolder)
		{
			// The single-type imports of the project's types, by simple name: a header keeps the imports
			// its declarations use (library types are written under their C++ names).
			var imports = new Dictionary<string, string>();
			foreach (Match import in Regex.Matches(code, @"^\s*import\s+(?<name>[\w.]+\.(?<simple>\w+))\s*;", RegexOptions.Multiline))
				if (ConversionSymbolTable.Instance.IsDataType(import.Groups["name"].Value))
					imports[import.Groups["simple"].Value] = import.Groups["name"].Value;
			// The package imports count while the members are declared, as the main pass records them
			// (ConvertImport) before it meets the members: a java.util.function type is a std::function.
			foreach (Match import in Regex.Matches(code, @"^\s*import\s+(?<name>[\w.]+)\.\*\s*;", RegexOptions.Multiline))
				ImportManager.AddImport(import.Groups["name"].Value);
			Walk(code, (line, name, kind, typeParameters, isStatic, _) => RecordImportedNames(line, imports, outputFileName), (lines, index, kind) =>
			{
				DeclareMember(lines, index, kind);
				RecordImportedNames(lines[index], imports, outputFileName);
			});
			ImportManager.ClearImports();
			// With the methods declared, a functional interface finds its single method.
			foreach (var dataType in ConversionSymbolTable.Instance.AllDataTypes)
				dataType.ResolveContainedMembers();
		}
		else if (mode == AnalysisMode.NonExceptionLogicAfterExceptionHandlingFolder)
		{
			// The anonymous classes the main pass writes as nested classes (not those it writes as
			// lambdas), with their members and outerInstance, in the order it meets them and with what it
			// passes: inside a member body, in a static member, the header line. The names are numbered
			// as the main pass numbers them: afresh at each type's end.
			bool isStaticMember = false;
			Walk(code, null, (lines, index, kind) => isStaticMember = StringSearch.IndexOfWord(lines[index], Keywords.Static, 0, true) > -1, (lines, index, text, inMember) =>
			{
				var copy = new List<string>(lines);
				if (AnonymousInnerClassConverter.IsAnonymousClassStart(text, copy, index, out string baseType, out _, out _, out int bodyStart, out int bodyEnd)
					&& !(Options.JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers && JavaTypeInfo.IsFunctionalInterface(baseType) && LineConversionHelper.TryUnwrapSingleMethod(copy, bodyStart, bodyEnd, out _)))
					AnonymousInnerClassConverter.RegisterAnonymousClass(text, inMember, isStaticMember, null, null, baseType, copy, index, bodyEnd);
			}, AnonymousInnerClassConverter.ResetNameCounts);
		}
	}

	/// <summary>
	/// The lock objects of the type, the fields synchronized (x) names, which become std::mutex members;
	/// synchronized (this) and synchronized methods ask the type for its lock_object.
	/// </summary>
	private static void RegisterLocking(List<string> lines, int index, string text, bool inMember)
	{
		Match target = Regex.Match(text, @"^synchronized\s*\(\s*(?<name>\w+)\s*\)");
		bool isLockObject = target.Success && target.Groups["name"].Value != Keywords.ThisKeyword;
		if (isLockObject && !JavaConversion.IsClassGenericParameter(target.Groups["name"].Value))
			JavaConversion.AddClassGenericParameter(target.Groups["name"].Value);
		ConversionSymbolTable.Instance.CurrentDataType?.GetStatementInformation(text, isLockObject);
	}

	/// <summary>
	/// Records the imported names a header line uses, the line written with their full names.
	/// </summary>
	private static void RecordImportedNames(string line, Dictionary<string, string> imports, string fileName)
	{
		foreach (var import in imports)
			line = StringHelper.ReplaceWord(line, import.Key, import.Value);
		ConversionSymbolTable.Instance.RecordImportsUsed(line, imports, fileName);
	}

	/// <summary>
	/// Walks the types of the file with EnclosingTypes set as the main pass sets it: onType gets each
	/// type header (its annotations removed, and whether @FunctionalInterface was among them) once its type
	/// is entered, onMember each line directly inside a type body, onLine each other code line inside a
	/// type (its text, and whether it lies deeper than the type body, in a member), onTypeEnd each type
	/// left.
	/// </summary>
	private static void Walk(string code, System.Action<string, string, TypeKind, List<string>, bool, bool> onType, System.Action<List<string>, int, TypeKind> onMember, System.Action<List<string>, int, string, bool> onLine = null, System.Action onTypeEnd = null)
	{
		var braces = new BraceDepthCounter();
		// The brace depth of each entered type's body; a type is entered at its header, before its
		// body opens.
		var bodyDepths = new Stack<int>();
		bool pendingType = false;
		// A namespace left by the file converted before is not this file's.
		while (EnclosingTypes.Instance.NamespaceDepth > 0)
			EnclosingTypes.Instance.PopNamespace();
		List<string> lines = StringHelper.SplitLines(code);
		for (int index = 0; index < lines.Count; index++)
		{
			string text = lines[index];
			CommentHelper.Remove(ref text, out _);
			text = text.Trim();
			BlockHelper.ParseMethodHeader(ref text, false, false, out _, out _, out _, out bool isFunctional);
			if (text.StartsWith("package "))
				EnclosingTypes.Instance.SetNamespace(text.Substring("package ".Length).TrimEnd(';').Trim());
			Match match = TypeDeclaration.Match(text);
			if (match.Success)
			{
				string name = match.Groups["name"].Value;
				var typeParameters = new List<string>();
				if (match.Groups["parameters"].Success)
					foreach (string parameter in StringHelper.Split(match.Groups["parameters"].Value, ',', true))
						typeParameters.Add(parameter.Split(' ')[0]);
				TypeKind kind = match.Groups[3].Value switch { "interface" or "@interface" => TypeKind.InterfaceType, "enum" => TypeKind.EnumType, "record" => TypeKind.RecordType, _ => TypeKind.ClassType };
				bool isStatic = StringSearch.IndexOfWord(text, "static", 0, true) > -1;
				EnclosingTypes.Instance.EnterType(name, typeParameters, null, kind, "", false, isStatic, false, System.Array.Empty<string>());
				pendingType = true;
				onType?.Invoke(text, name, kind, typeParameters, isStatic, isFunctional);
			}
			else if (!pendingType && bodyDepths.Count > 0 && braces.Depth == bodyDepths.Peek() && text.Length > 1)
			{
				onMember(lines, index, EnclosingTypes.Instance.CurrentClassKind);
			}
			if (!match.Success && !pendingType && bodyDepths.Count > 0 && text.Length > 1)
				onLine?.Invoke(lines, index, text, braces.Depth > bodyDepths.Peek());
			int depthBefore = braces.Depth;
			braces.ProcessLine(text, out _);
			if (pendingType && braces.Depth > depthBefore)
			{
				bodyDepths.Push(depthBefore + 1);
				pendingType = false;
			}
			else if (pendingType && text.IndexOf('}') > -1)
			{
				// A type whose body opens and closes on its header line.
				EnclosingTypes.Instance.PopClass();
				onTypeEnd?.Invoke();
				pendingType = false;
			}
			while (bodyDepths.Count > 0 && braces.Depth < bodyDepths.Peek())
			{
				bodyDepths.Pop();
				EnclosingTypes.Instance.PopClass();
				onTypeEnd?.Invoke();
			}
		}
		while (bodyDepths.Count > 0)
		{
			bodyDepths.Pop();
			EnclosingTypes.Instance.PopClass();
		}
		EnclosingTypes.Instance.PopNamespace();
	}

	/// <summary>
	/// Registers a declared type: in the type table (an inner class, nested and not static, is told
	/// from the others there), its header for the includes of a folder run, its package, its type
	/// parameters, its base types for the signature checks, and a nested type for qualification.
	/// </summary>
	private static void RegisterType(string line, string name, TypeKind kind, List<string> typeParameters, bool isStatic, bool isFunctional, string outputFileName, string relativeOutputFolder)
	{
		string qualifiedName = EnclosingTypes.Instance.QualifiedClassName;
		string packageName = EnclosingTypes.Instance.Namespace;
		string outerPath = EnclosingTypes.Instance.OuterClassPath;
		// The last argument asks for the type's single method, which makes an interface a functional
		// one.
		ConversionSymbolTable.Instance.AddDataType(name, new MiscellaneousStatements(qualifiedName, qualifiedName, kind, typeParameters, isStatic, isFunctional));
		ConversionSymbolTable.Instance.AddTypeEntry(line, name, qualifiedName, typeParameters.Count);
		if (outputFileName.Length > 0)
			TypeMaps.All.Add(new TypeHeaderInfo(name, System.IO.Path.GetFileNameWithoutExtension(outputFileName) + Options.CPlusOptions.HeaderFileExtension, relativeOutputFolder, packageName, outerPath, outerPath.Length > 0, typeParameters.Count > 0 ? typeParameters : null));
		if (outerPath.Length > 0)
			JavaConversion.AddNestedType(EnclosingTypes.Instance.QualifiedOuterClassName, name, line, "", "", isStatic, typeParameters);
		else
			ImportManager.RegisterPackageType(packageName, name);
	}

	/// <summary>
	/// Records the signature of each method, so that a method of a derived type, in any file, finds
	/// the one it overrides.
	/// </summary>
	private static void RegisterSignature(List<string> lines, int index, TypeKind kind)
	{
		if (GetMemberLine(lines, index, out string line, out _) == StatementCategory.StandardMethodHeader)
			ConversionSymbolTable.Instance.AddMethodSignature(line, EnclosingTypes.Instance.QualifiedClassName, EnclosingTypes.Instance.ClassTypeParameterCount);
	}

	/// <summary>
	/// Declares a member of the current type as the main pass will meet it: a field (on a copy of
	/// the line, its functional interface types written as HardCodedSolutions.ConvertFunctionalInterfaces
	/// writes them), a method with its renames, a constructor, or an enum value.
	/// </summary>
	private static void DeclareMember(List<string> lines, int index, TypeKind kind)
	{
		StatementCategory lineType = GetMemberLine(lines, index, out string line, out bool isOverride);
		// The method lookups of the main pass know a method by the line that declares it.
		ConversionSettings.CurrentStatement = lines[index];
		string className = EnclosingTypes.Instance.CurrentClassName();
		if (kind == TypeKind.EnumType && IsEnumValueLine(lines, index))
			ConversionSymbolTable.Instance.AddEnumValue(IdentifierHelper.GetIdentifierForwards(line, 0), className, EnclosingTypes.Instance.QualifiedClassName);
		else if (lineType == StatementCategory.FieldDeclaration)
		{
			JavaToCPlusLogic.ConvertMainlyMethodBodyMisc.HardCodedSolutions.ConvertFunctionalInterfaces(ref line, new IncludeTracker());
			ArrayHandling.ConvertFieldDeclaration(ref line, className, true, false, out _);
		}
		else if (lineType == StatementCategory.StandardMethodHeader)
		{
			MethodHelper.ParseParameters(line, out List<string> typeParameters, out _);
			ConversionSymbolTable.Instance.AddMethod(line, className, false, false, isOverride, false, typeParameters != null);
		}
		else if (lineType == StatementCategory.ConstructorMethodHeader)
			ConversionSymbolTable.Instance.AddConstructor(line, className, StringHelper.IndexOfWord(line, Keywords.Private, 0, true) > -1);
		ConversionSettings.CurrentStatement = "";
	}

	private static StatementCategory GetMemberLine(List<string> lines, int index, out string line, out bool isOverride)
	{
		line = lines[index].Trim();
		CommentHelper.Remove(ref line, out _);
		BlockHelper.ParseMethodHeader(ref line, false, false, out _, out isOverride, out _, out _);
		isOverride |= index > 0 && lines[index - 1].Trim() == "@Override";
		return MethodHelper.GetLineType(line, CodeBlockHelper.HasBlock(line, lines, index), EnclosingTypes.Instance.CurrentClassName());
	}

	/// <summary>
	/// True for a line of an enum's values: those before the first member, which end at a ';'.
	/// </summary>
	private static bool IsEnumValueLine(List<string> lines, int index)
	{
		for (int previous = index - 1; previous > -1; previous--)
		{
			string text = lines[previous];
			CommentHelper.Remove(ref text, out _);
			text = text.Trim();
			if (text == "{")
				return TypeDeclaration.IsMatch(lines[previous - 1 < 0 ? 0 : previous - 1]);
			if (text.EndsWith(';') || text.EndsWith('}'))
				return false;
		}
		return false;
	}
}
