global using LineSearch = ExpressionHelper;
global using Timing = Logger;
global using Preamble = JavaToCPlus.CodeMap;
global using ParameterConverter = MethodSignatureConverter;

using System.Collections.Generic;

/// <summary>
/// Line steps of MainPass.
/// </summary>
internal static class Transformations
{
	public static string PointerSuffix(string pointer) => JavaToCPlusTranslator.JavaConversion.PointerSpacing(pointer);

	/// <summary>
	/// The first line step of a converted line (the one _g2265 runs after the renames): a static
	/// initializer alone on the line is taken out of it.
	/// </summary>
	public static void Transform(ref string line, List<string> lines, int lineIndex) => _g1073._g1077(ref line, lines, lineIndex);

	/// <summary>
	/// "ClassName.member" becomes "ClassName::member" in the line.
	/// </summary>
	public static void ApplyClassName(ref string line, string className) => JavaToCPlusLogic._g370.Copyright_LorriVik_g371(ref line, className);

	/// <summary>
	/// True when a code line stands outside every type body: anything at brace depth 0 other than
	/// a type header, a package, import or using line, an annotation or a brace.
	/// </summary>
	public static bool HasStatementsOutsideClass(List<string> lines)
	{
		int depth = 0;
		for (int i = 0; i < lines.Count; i++)
		{
			string line = lines[i].Trim();
			CommentHelper.SplitTrailingComment(ref line, out _);
			line = line.Trim();
			if (line.Length == 0 || line == "ignore" || line.StartsWith("/*", System.StringComparison.Ordinal) || line.StartsWith("*", System.StringComparison.Ordinal))
				continue;

			if (depth == 0 && line[0] != '{' && line[0] != '}' && line[0] != '@' && !MethodHelper.IsTypeHeader(line, "", out _)
				&& !line.StartsWith("package ", System.StringComparison.Ordinal) && !line.StartsWith("import ", System.StringComparison.Ordinal)
				&& !line.StartsWith("using ", System.StringComparison.Ordinal) && !line.StartsWith("namespace ", System.StringComparison.Ordinal))
				return true;

			for (int j = 0; j < line.Length; j++)
			{
				if (line[j] == '{' && !StringHelper.IsInStringLiteral(line, j))
					depth++;
				else if (line[j] == '}' && !StringHelper.IsInStringLiteral(line, j))
					depth--;
			}
		}
		return false;
	}
}

internal static class LineAnalyzer
{
	/// <summary>
	/// True when every round, square and curly bracket the text opens outside string and character
	/// literals is closed again: "list.forEach(x -> token" is still open, "run(token);" is complete.
	/// </summary>
	public static bool IsComplete(string text)
	{
		int depth = 0;
		char quote = '\0';
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quote != '\0')
			{
				if (c == '\\')
					i++;
				else if (c == quote)
					quote = '\0';
			}
			else if (c == '"' || c == '\'')
				quote = c;
			else if (c == '(' || c == '[' || c == '{')
				depth++;
			else if (c == ')' || c == ']' || c == '}')
				depth--;
		}
		return depth <= 0;
	}
}
