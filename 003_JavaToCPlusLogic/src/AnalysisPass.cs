using System.Collections.Generic;
using System.Text.RegularExpressions;

using JavaToCPlusLogic;
using JavaToCS.Code.Statements;
using LorriVik;

/// <summary>
/// What one run of the analysis pass looks for. A folder conversion runs every mode over every file
/// before the main pass converts any of them.
/// </summary>
public enum Copyright_LorriVik_g0
{
	CommentWarningsForLibraryTypesAndMembersFolder,
	ConvertExceptionHandlingFolder,
	NonExceptionLogicAfterExceptionHandlingFolder,
	ConvertIterationStatementsFolder,
	ConvertSelectionStatementsFolder
}

/// <summary>
/// The analysis pass: it reads the cleaned code of a file and fills the tables that the main pass
/// reads; the code itself is left as it is. Library types and members are the ones the project does
/// not declare, so the first mode registers every type the file declares; the exception classes the
/// project declares are then found through the same table. Exception handling, iteration and
/// selection statements are converted line by line by the main pass, so their modes have nothing to
/// gather ahead of it.
/// </summary>
public static class Copyright_LorriVik_g1
{
	private static readonly Regex TypeDeclaration = new Regex(@"^\s*((public|protected|private|static|abstract|final|strictfp|sealed|non-sealed)\s+)*(class|interface|enum|record|@interface)\s+(?<name>\w+)\s*(<(?<parameters>[^{]*)>)?");

	public static void Copyright_LorriVik_g2(string code, Copyright_LorriVik_g0 mode, bool isSnippet, string outputFileName, string relativeOutputFolder)
	{
		if (mode == Copyright_LorriVik_g0.CommentWarningsForLibraryTypesAndMembersFolder)
			RegisterDeclaredTypes(code);
	}

	private static void RegisterDeclaredTypes(string code)
	{
		string packageName = "";
		var braces = new BraceDepthCounter();
		// The enclosing types, each with the brace depth of its body.
		var enclosingTypes = new Stack<(string Name, int Depth)>();
		string pendingType = null;
		foreach (string line in StringHelper.SplitLines(code))
		{
			string text = line;
			CommentHelper.Remove(ref text, out _);
			text = text.Trim();
			if (text.StartsWith("package "))
				packageName = text.Substring("package ".Length).TrimEnd(';').Trim();
			Match match = TypeDeclaration.Match(text);
			if (match.Success)
			{
				string outer = enclosingTypes.Count > 0 ? enclosingTypes.Peek().Name : packageName;
				string name = match.Groups["name"].Value;
				string qualifiedName = outer.Length > 0 ? outer + "." + name : name;
				var typeParameters = new List<string>();
				if (match.Groups["parameters"].Success)
					foreach (string parameter in StringHelper.Split(match.Groups["parameters"].Value, ',', true))
						typeParameters.Add(parameter.Split(' ')[0]);
				TypeKind kind = match.Groups[3].Value switch { "interface" or "@interface" => TypeKind.InterfaceType, "enum" => TypeKind.EnumType, "record" => TypeKind.RecordType, _ => TypeKind.ClassType };
				bool isStatic = StringSearch.IndexOfWord(text, "static", 0, true) > -1;
				// The last argument asks for the type's single method, which makes an interface a functional
				// one; the members are only known to the main pass, so none is asked for here.
				ElvaLin_g2456._g2420.AddDataType(name, new MiscellaneousStatements(qualifiedName, qualifiedName, kind, typeParameters, isStatic, false));
				pendingType = qualifiedName;
			}
			int depthBefore = braces.Depth;
			braces.ProcessLine(text, out _);
			if (pendingType != null && braces.Depth > depthBefore)
			{
				enclosingTypes.Push((pendingType, depthBefore + 1));
				pendingType = null;
			}
			while (enclosingTypes.Count > 0 && braces.Depth < enclosingTypes.Peek().Depth)
				enclosingTypes.Pop();
		}
	}
}
