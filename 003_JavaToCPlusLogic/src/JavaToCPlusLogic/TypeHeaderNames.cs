namespace JavaToCPlusLogic
{
	/// <summary>
	/// Names TypeHeaderInfo uses to decide which header a type occurrence needs.
	/// </summary>
	internal static class HeaderNames
	{
		/// <summary>
		/// The name an include of the header is recorded under: the file name without its folder.
		/// </summary>
		public static string GetIncludeName(string headerFileName)
		{
			int separator = headerFileName.LastIndexOfAny(new[] { '/', '\\' });
			return separator > -1 ? headerFileName.Substring(separator + 1) : headerFileName;
		}
	}

	internal static class NamespaceRules
	{
		/// <summary>
		/// True when a name written with qualifier resolves into namespaceName: no qualifier, the
		/// whole namespace, or its trailing part ("b.c" within "a.b.c").
		/// </summary>
		public static bool NamespaceFollows(string qualifier, string namespaceName)
		{
			if (qualifier.Length == 0 || qualifier == namespaceName)
				return true;

			return namespaceName.EndsWith("." + qualifier, System.StringComparison.Ordinal);
		}
	}

	internal static class ScopeResolution
	{
		/// <summary>
		/// The qualifier ending at endIndex, with "::" and "->" written as '.', so it compares
		/// with dotted namespace names.
		/// </summary>
		public static string GetQualifier(string line, int endIndex)
		{
			return IdentifierHelper.GetQualifiedIdentifierBackwards(line, endIndex).Replace("::", ".").Replace("->", ".");
		}

		public static bool IsQualified(string line, int index, out int operatorIndex) => IdentifierHelper.IsPrecededByScopeResolution(line, index, out operatorIndex);

		public static bool IsQualified(string line, int index) => IdentifierHelper.IsPrecededByScopeResolution(line, index);
	}
}
