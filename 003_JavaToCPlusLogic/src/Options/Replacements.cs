global using ReplacementOptions = LorriVik.IdentifierKind;

namespace Options;

internal static class Replacements
{
	/// <summary>
	/// The name a conflicting member is renamed to (ConverterOptions.ApplyRenaming).
	/// </summary>
	public static string GetReplacementName(string name, bool scopeFlag, ReplacementOptions kind) => ConverterOptions.ApplyRenaming(name, scopeFlag, kind);

	/// <summary>
	/// Maps each Java name in text (a qualified name counts as one) to its C++ name through
	/// JavaToCPlusTypes.ConvertTypeName, with the remaining dots of a mapped name as "::".
	/// String and character literals are left as they are.
	/// </summary>
	public static string JavaIdentifiersToCPlus(string text)
	{
		var result = new System.Text.StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				int end = i + 1;
				while (end < text.Length && text[end] != c)
					end += text[end] == '\\' ? 2 : 1;
				end = System.Math.Min(end + 1, text.Length);
				result.Append(text, i, end - i);
				i = end;
			}
			else if (char.IsLetter(c) || c == '_' || c == '$')
			{
				int end = i;
				while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '$' || text[end] == '.' && end + 1 < text.Length && (char.IsLetter(text[end + 1]) || text[end + 1] == '_')))
					end++;
				string name = text.Substring(i, end - i);
				// A name right after "::" is already a C++ name.
				bool qualified = i > 1 && text[i - 1] == ':' && text[i - 2] == ':';
				string converted = qualified ? name : JavaToCPlusTypes.ConvertTypeName(name);
				// Only a mapped name changes; the dots of any other name (member access, packages)
				// were already decided by the member access conversion.
				result.Append(converted == name ? name : converted.Replace(".", "::"));
				i = end;
			}
			else
			{
				result.Append(c);
				i++;
			}
		}

		return result.ToString();
	}
}
