using System.Collections.Generic;
using JavaToCPlusLogic;
using LorriVik;

internal static class LineConversionHelper
{
	/// <summary>
	/// Rewrites the brace initializer that opens at openBraceIndex and closes at closeBraceIndex.
	/// C++ takes no array creation inside a brace list, so an element written as "new int[] {1, 2}"
	/// becomes "{1, 2}". For an array of rank 2 or more the nested lists of each level are rewritten
	/// the same way. The elements are written with ", " between them ("{1,2}" gives "{1, 2}"); text
	/// outside the braces is kept; closeBraceIndex is moved to the closing brace of the rewritten list.
	/// </summary>
	public static void ConvertBraceInitializer(ref string text, string elementType, string genericArguments, CollectionKind kind, int rank, int openBraceIndex, ref int closeBraceIndex)
	{
		string contents = text.Substring(openBraceIndex + 1, closeBraceIndex - openBraceIndex - 1);
		List<string> converted = new List<string>();
		foreach ((int Start, int End) span in SplitElements(contents))
		{
			string element = contents.Substring(span.Start, span.End - span.Start).Trim();
			if (element.StartsWith("new ", System.StringComparison.Ordinal))
			{
				int brace = element.IndexOf('{');
				int bracket = element.IndexOf('[');
				if (brace > -1 && bracket > -1 && bracket < brace)
					element = element.Substring(brace);
			}

			if (rank > 1 && element.StartsWith('{') && element.EndsWith('}'))
			{
				int innerClose = element.Length - 1;
				ConvertBraceInitializer(ref element, elementType, genericArguments, kind, rank - 1, 0, ref innerClose);
			}
			converted.Add(element);
		}

		contents = string.Join(", ", converted).TrimEnd();
		text = text.Substring(0, openBraceIndex + 1) + contents + text.Substring(closeBraceIndex);
		closeBraceIndex = openBraceIndex + 1 + contents.Length;
	}

	/// <summary>
	/// Spans of the comma-separated elements at the top level of a brace list's contents. Commas
	/// inside brackets, type arguments and string or character literals do not split.
	/// </summary>
	private static List<(int Start, int End)> SplitElements(string contents)
	{
		List<(int Start, int End)> elements = new List<(int Start, int End)>();
		int depth = 0;
		int angles = 0;
		int start = 0;
		for (int i = 0; i < contents.Length; i++)
		{
			char c = contents[i];
			if (c == '"' || c == '\'')
			{
				for (i++; i < contents.Length && contents[i] != c; i++)
				{
					if (contents[i] == '\\')
						i++;
				}
			}
			else if (c == '{' || c == '(' || c == '[')
				depth++;
			else if (c == '}' || c == ')' || c == ']')
				depth--;
			// A '<' right after a name opens type arguments, as in "new HashMap<K, V>()"; a spaced
			// '<' is a comparison.
			else if (c == '<' && i > 0 && IdentifierHelper.IsIdentifierChar(contents[i - 1]))
				angles++;
			else if (c == '>' && angles > 0)
				angles--;
			else if (c == ',' && depth == 0 && angles == 0)
			{
				elements.Add((start, i));
				start = i + 1;
			}
		}

		if (contents.Trim().Length > 0)
			elements.Add((start, contents.Length));
		return elements;
	}

	/// <summary>
	/// A static initializer block, "static" or "static {" alone on the line, is taken out of the
	/// line: the caller moves its body into a static constructor class, indented as the source line
	/// (its leading whitespace is left; the namespace unit comes when the inserted lines are
	/// converted). True when the line was one.
	/// </summary>
	public static bool TakeOutStaticInitializer(ref string line, List<string> lines, int lineIndex)
	{
		string code = line.Trim();
		if (code != "static" && code != "static {" && code != "static{")
			return false;

		if (code == "static")
		{
			int next = ExpressionHelper.NextCodeLine(lines, lineIndex + 1);
			if (next < 0 || lines[next].Trim() != "{")
				return false;
		}

		line = StringHelper.GetLeadingWhitespace(lines[lineIndex]);
		return true;
	}

	/// <summary>
	/// Handles the annotations in front of a declaration (written "@@Name" by the first pass).
	/// A line declaring an annotation type ("@@interface") is only reported through
	/// isAnnotationDefinition; a sub-line never declares a type. Inside an enum body the
	/// annotations of an enum constant are left for the enum pass. Otherwise the annotations are
	/// removed: isOverride and isFunctionalInterface tell whether @Override or
	/// @FunctionalInterface was among them, attributes holds what replaces the others.
	/// </summary>
	public static void HandleDeclarationAnnotations(ref string line, bool isSubLine, bool inEnum, out string attributes, out bool isOverride, out bool isAnnotationDefinition, out bool isFunctionalInterface)
	{
		attributes = "";
		isOverride = false;
		isFunctionalInterface = false;
		isAnnotationDefinition = false;

		int at = line.IndexOf("@@", System.StringComparison.Ordinal);
		if (at < 0)
			return;

		if (!isSubLine && StringHelper.IndexOfWord(line, "@@interface", 0, true) > -1)
		{
			isAnnotationDefinition = true;
			return;
		}

		if (inEnum && IsEnumConstant(line.Substring(at)))
			return;

		OtherReplacements.ConvertAnnotations(ref line, out attributes, out isOverride, out isFunctionalInterface);
	}

	/// <summary>
	/// True when what follows the leading annotations is an enum constant: a name followed by
	/// ',', ';', '(', '{' or nothing, as in "@@Deprecated RED(1),".
	/// </summary>
	private static bool IsEnumConstant(string text)
	{
		int index = 0;
		while (index < text.Length && text.Substring(index).TrimStart().StartsWith("@@", System.StringComparison.Ordinal))
		{
			index = text.IndexOf("@@", index, System.StringComparison.Ordinal) + 2;
			string name = IdentifierHelper.GetQualifiedIdentifierForwards(text, index);
			index = text.IndexOf(name, index, System.StringComparison.Ordinal) + name.Length;
			if (StringHelper.NextNonSpaceChar(text, index) == '(')
			{
				int close = BracketHelper.FindClosingBracket(text, text.IndexOf('(', index));
				if (close < 0)
					return false;
				index = close + 1;
			}
		}

		string rest = text.Substring(index).Trim();
		string constant = IdentifierHelper.GetIdentifierForwards(rest, 0);
		if (constant.Length == 0 || !rest.StartsWith(constant, System.StringComparison.Ordinal))
			return false;

		string after = rest.Substring(constant.Length).TrimStart();
		return after.Length == 0 || after[0] == ',' || after[0] == ';' || after[0] == '(' || after[0] == '{';
	}

	/// <summary>
	/// A line holding several statements, as written by the declaration conversion ("int* a; int
	/// b;"), keeps only its last statement; the ones before it go to the output first, each on its
	/// own line with the line's indentation.
	/// </summary>
	public static void WriteLeadingStatements(ref string line, System.Text.StringBuilder output, List<string> lines, int lineIndex, ConversionContext method)
	{
		string indentation = StringHelper.GetLeadingWhitespace(line);
		int separator = StringHelper.IndexOfCode(line, "; ", 0, true);
		while (separator > -1 && BracketHelper.GetNestingLevel(line, separator) == 0 && line.Substring(separator + 1).Trim().Length > 0)
		{
			output.Append("\r\n" + indentation + line.Substring(0, separator + 1).Trim());
			line = indentation + line.Substring(separator + 1).TrimStart();
			separator = StringHelper.IndexOfCode(line, "; ", 0, true);
		}
	}

	/// <summary>
	/// The arguments a constructor passes to a base class that is an inner class: the outer
	/// instance the base needs. When the base is nested in the same outer class as the class being
	/// written, that is its own outerInstance; each further level out adds one "outerInstance->".
	/// </summary>
	public static string GetOuterInstanceArguments(string baseClass, string outerClass)
	{
		int lastDot = baseClass.LastIndexOf('.');
		string baseOuter = lastDot > -1 ? baseClass.Substring(0, lastDot) : "";
		string arguments = "outerInstance";
		if (baseOuter.Length == 0 || baseOuter == outerClass || !outerClass.StartsWith(baseOuter + ".", System.StringComparison.Ordinal))
			return arguments;

		int levels = outerClass.Substring(baseOuter.Length + 1).Split('.').Length;
		for (int i = 0; i < levels; i++)
			arguments = "outerInstance->" + arguments;
		return arguments;
	}

	/// <summary>
	/// An anonymous class whose body (the lines between bodyStart and bodyEnd, its braces) declares
	/// nothing but one method can be written as a lambda: lambdaParameters is that method's
	/// parameter list, and the method's header and braces are unwrapped (UnwrapBlockAt), so its statements
	/// become the lambda's body. A field or a second method makes it false.
	/// </summary>
	public static bool TryUnwrapSingleMethod(List<string> lines, int bodyStart, int bodyEnd, out string lambdaParameters)
	{
		lambdaParameters = "";
		int methods = 0;
		int depth = 0;
		int methodIndex = -1;
		for (int index = bodyStart + 1; index < bodyEnd && index < lines.Count; index++)
		{
			string line = lines[index].Trim();
			CommentHelper.Remove(ref line, out _);
			if (line.Length == 0 || line == "ignore" || line.StartsWith("@@", System.StringComparison.Ordinal))
				continue;

			if (depth == 0 && line != "{")
			{
				int openParen = line.IndexOf('(');
				int closeParen = openParen > -1 ? BracketHelper.FindClosingBracket(line, openParen) : -1;
				bool isMethod = closeParen > -1 && !line.EndsWith(';') && IdentifierHelper.GetIdentifierBackwards(line, openParen - 1).Length > 0;
				if (!isMethod)
					return false;

				methods++;
				if (methods > 1)
					return false;
				methodIndex = index;
				lambdaParameters = line.Substring(openParen + 1, closeParen - openParen - 1).Trim();
			}

			foreach (char c in line)
			{
				if (c == '{')
					depth++;
				else if (c == '}')
					depth--;
			}
		}
		if (methods == 1)
			UnwrapBlockAt(lines, methodIndex);
		return methods == 1;
	}

	/// <summary>
	/// Takes the block that opens at lineIndex out of the lines into removedLines; the taken lines
	/// are left as "ignore".
	/// </summary>
	public static void ExtractBlock(List<string> lines, int lineIndex, List<string> removedLines)
	{
		CodeBlockHelper.ExtractBlock(lines, lineIndex, removedLines);
	}

	/// <summary>
	/// Unwraps the block that opens at lineIndex: its braces become "ignore", so its statements
	/// belong to the enclosing code.
	/// </summary>
	public static void UnwrapBlockAt(List<string> lines, int lineIndex)
	{
		string header = lines[lineIndex];
		CodeBlockHelper.UnwrapBlock(ref header, lines, lineIndex);
		lines[lineIndex] = header;
	}

	/// <summary>
	/// Java array creation with an initializer inside an expression, "new int[][] {{1, 2}, new
	/// int[] {3}}", keeps only the brace list C++ takes, "{{1, 2}, {3}}", with nested creations
	/// dropped the same way.
	/// </summary>
	public static void ConvertArrayCreationInitializers(ref string line)
	{
		int newIndex = StringHelper.IndexOfWord(line, "new", 0, true);
		while (newIndex > -1)
		{
			int bracket = line.IndexOf('[', newIndex);
			int brace = line.IndexOf('{', newIndex);
			int stop = StringHelper.IndexOfCode(line, ';', newIndex);
			if (bracket > -1 && brace > bracket && (stop < 0 || brace < stop) && line.Substring(bracket, brace - bracket).Replace("[", "").Replace("]", "").Trim().Length == 0)
			{
				int closeBrace = BracketHelper.FindClosingBracket(line, brace);
				if (closeBrace > -1)
				{
					int rank = line.Substring(bracket, brace - bracket).Split('[').Length - 1;
					string elementType = line.Substring(newIndex + 3, bracket - newIndex - 3).Trim();
					line = line.Substring(0, newIndex) + line.Substring(brace);
					closeBrace -= brace - newIndex;
					ConvertBraceInitializer(ref line, elementType, "", CollectionKind.ArrayType, rank, newIndex, ref closeBrace);
				}
			}
			newIndex = StringHelper.IndexOfWord(line, "new", newIndex + 1, true);
		}
	}

	/// <summary>
	/// Lines that need no conversion: a line already dropped ("ignore") is handled completely
	/// (true); a preprocessor directive is written as it is (isHandled), and its continuation lines
	/// ending in '\' are joined to it.
	/// </summary>
	public static bool HandlePassThroughLine(ref string line, List<string> lines, ref int lineIndex, out bool isHandled)
	{
		string code = line.Trim();
		isHandled = code == "ignore" || code.StartsWith('#');
		if (code == "ignore")
			return true;

		if (isHandled)
		{
			while (line.TrimEnd().EndsWith('\\') && lineIndex + 1 < lines.Count)
			{
				lineIndex++;
				line = line.TrimEnd() + "\r\n" + lines[lineIndex];
				lines[lineIndex] = "ignore";
			}
		}
		return false;
	}
}
