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
	/// The first line step of a converted line (the one ConversionContext runs after the renames): a static
	/// initializer alone on the line is taken out of it.
	/// </summary>
	public static void Transform(ref string line, List<string> lines, int lineIndex) => LineConversionHelper.TakeOutStaticInitializer(ref line, lines, lineIndex);

	/// <summary>
	/// "ClassName.member" becomes "ClassName::member" in the line.
	/// </summary>
	public static void ApplyClassName(ref string line, string className) => JavaToCPlusLogic.ScopeQualifier.ApplyScopeResolution(ref line, className);

	/// <summary>
	/// True when the code uses "this" as a value (JavaConversion.UsesThisPointer): a snippet's classes then
	/// derive from std::enable_shared_from_this.
	/// </summary>
	public static bool HasStatementsOutsideClass(List<string> lines) => JavaToCPlusTranslator.JavaConversion.UsesThisPointer(lines);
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
