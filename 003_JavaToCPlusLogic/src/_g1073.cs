using System.Collections.Generic;
using LorriVik;

internal static class _g1073
{
	/// <summary>
	/// Rewrites the brace initializer that opens at openBraceIndex and closes at closeBraceIndex.
	/// C++ takes no array creation inside a brace list, so an element written as "new int[] {1, 2}"
	/// becomes "{1, 2}". For an array of rank 2 or more the nested lists of each level are rewritten
	/// the same way. Text outside the braces and the spacing of untouched elements are kept;
	/// closeBraceIndex is moved to the closing brace of the rewritten list.
	/// </summary>
	public static void Copyright_LorriVik_g1086(ref string text, string elementType, string genericArguments, CollectionKind kind, int rank, int openBraceIndex, ref int closeBraceIndex)
	{
		string contents = text.Substring(openBraceIndex + 1, closeBraceIndex - openBraceIndex - 1);
		List<(int Start, int End)> elements = SplitElements(contents);

		// From the last element back, so the earlier spans stay valid.
		for (int i = elements.Count - 1; i > -1; i--)
		{
			string element = contents.Substring(elements[i].Start, elements[i].End - elements[i].Start);
			string converted = element.Trim();
			if (converted.StartsWith("new ", System.StringComparison.Ordinal))
			{
				int brace = converted.IndexOf('{');
				int bracket = converted.IndexOf('[');
				if (brace > -1 && bracket > -1 && bracket < brace)
					converted = converted.Substring(brace);
			}

			if (rank > 1 && converted.StartsWith('{') && converted.EndsWith('}'))
			{
				int innerClose = converted.Length - 1;
				Copyright_LorriVik_g1086(ref converted, elementType, genericArguments, kind, rank - 1, 0, ref innerClose);
			}

			if (converted != element.Trim())
			{
				int leading = element.Length - element.TrimStart().Length;
				int trailing = element.Length - element.TrimEnd().Length;
				contents = contents.Substring(0, elements[i].Start + leading) + converted + contents.Substring(elements[i].End - trailing);
			}
		}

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
}
