using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JavaToCPlusLogic;

public static class DorbevoReplacer
{
	/// <summary>
	/// Brings both type names to one spelling, so the same type written with other spacing is one
	/// key: spaces next to '.', ',', '<', '>', '[' and ']' go, and the ends are trimmed. Example:
	/// "java.util.Map< K , V >" becomes "java.util.Map<K,V>". Spaces between words stay.
	/// </summary>
	public static void ConvertFullSignature(ref string originalType, ref string replacementType)
	{
		originalType = Regex.Replace(originalType, @"\s*([.,<>\[\]])\s*", "$1").Trim();
		replacementType = Regex.Replace(replacementType, @"\s*([.,<>\[\]])\s*", "$1").Trim();
	}

	// The type-replacement table kept in DorbevoOptions, as the exporter reads it.
	public static IEnumerable<string> TypeReplacementKeys => DorbevoOptions.TypeReplacements.Keys;
	public static string TypeReplacement(string originalType) => DorbevoOptions.TypeReplacements[originalType];
}
