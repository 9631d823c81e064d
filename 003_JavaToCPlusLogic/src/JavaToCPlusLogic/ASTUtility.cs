using Copyright.LorriVik.JavaToCPlusLogic;
using LorriVik;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// Name tests used by the custom type replacements.
	/// </summary>
	internal static class ASTUtility
	{
		private static readonly Dictionary<string, PrimitiveType> BuiltInTypes = new Dictionary<string, PrimitiveType>
		{
			{ "int", PrimitiveType.Int },
			{ "long", PrimitiveType.Long },
			{ "short", PrimitiveType.Short },
			{ "sbyte", PrimitiveType.SByte },
			{ "double", PrimitiveType.Double },
			{ "float", PrimitiveType.Float },
			{ "decimal", PrimitiveType.Decimal },
			{ "char", PrimitiveType.Char },
			{ "string", PrimitiveType.String },
			{ "bool", PrimitiveType.Boolean },
			{ "boolean", PrimitiveType.Boolean },
			{ "uint", PrimitiveType.UnsignedInt },
			{ "ulong", PrimitiveType.UnsignedLong },
			{ "ushort", PrimitiveType.UnsignedShort },
			{ "nint", PrimitiveType.IntPtr },
			{ "nuint", PrimitiveType.UIntPtr },
			{ "object", PrimitiveType.Object }
		};

		/// <summary>
		/// The primitive type a built-in type keyword names, or None. Java's byte is signed.
		/// </summary>
		public static PrimitiveType GetBuiltInType(string name)
		{
			name = name.Trim();
			if (name == "byte")
			{
				return LanguageSettings.IsJava ? PrimitiveType.SByte : PrimitiveType.Byte;
			}

			return BuiltInTypes.TryGetValue(name, out PrimitiveType type) ? type : PrimitiveType.None;
		}

		/// <summary>
		/// True when the occurrence of name at position is not a use of that type name: it sits in
		/// a string or character literal or a line comment, or it is a member reached through '.',
		/// "::" or "->" (unless allowQualified).
		/// </summary>
		public static bool IsExcludedOccurrence(string code, int position, string name, bool allowQualified)
		{
			char quote = '\0';
			for (int i = 0; i < position; i++)
			{
				char c = code[i];
				if (quote != '\0')
				{
					if (c == '\\')
					{
						i++;
					}
					else if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '"' || c == '\'')
				{
					quote = c;
				}
				else if (c == '/' && i + 1 < code.Length && code[i + 1] == '/')
				{
					return true;
				}
			}

			if (quote != '\0')
			{
				return true;
			}

			if (!allowQualified)
			{
				int before = position - 1;
				while (before > -1 && code[before] == ' ')
				{
					before--;
				}
				if (before > -1 && (code[before] == '.' || before > 0 && (code[before] == ':' && code[before - 1] == ':' || code[before] == '>' && code[before - 1] == '-')))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when the unqualified shortName refers to qualifiedName in the current file: the type
		/// or its package is imported, or it is in java.lang, which Java imports implicitly.
		/// </summary>
		public static bool ShortNameResolvesTo(string shortName, string qualifiedName)
		{
			string key = shortName + " " + qualifiedName;
			if (!ResolvedNames.TryGetValue(key, out bool resolves))
			{
				resolves = ResolveShortName(shortName, qualifiedName);
				ResolvedNames[key] = resolves;
			}

			return resolves;
		}

		// Answers hold only until the line is complete: a later line can add an import.
		private static readonly Dictionary<string, bool> ResolvedNames = new Dictionary<string, bool>();

		public static void Complete() => ResolvedNames.Clear();

		private static bool ResolveShortName(string shortName, string qualifiedName)
		{
			string dottedName = qualifiedName.Replace("::", ".");
			if (!StringExtensions.EndsWithOrdinal(dottedName, "." + shortName))
			{
				return false;
			}

			string packageName = dottedName.Substring(0, dottedName.Length - shortName.Length - 1);
			if (LanguageSettings.IsJava && packageName == "java.lang")
			{
				return true;
			}

			return ImportManager.IsImported(dottedName) || ImportManager.IsImported(packageName) || ImportManager.IsImported(packageName + ".*");
		}
	}
}
