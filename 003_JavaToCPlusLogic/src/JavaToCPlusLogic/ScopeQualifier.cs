namespace JavaToCPlusLogic
{
	/// <summary>
	/// Qualifier rewrite for the scope a line is converted in.
	/// </summary>
	internal static class ScopeQualifier
	{
		/// <summary>
		/// A member access qualified with scopeName ("Base.CONSTANT", "Base.create()") becomes a scope
		/// resolution ("Base::CONSTANT"). Occurrences that are themselves qualified ("a.Base.x",
		/// "ns::Base.x") and those in literals are left alone.
		/// </summary>
		public static void ApplyScopeResolution(ref string line, string scopeName)
		{
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, scopeName, index + 1, true)) > -1)
			{
				int dot = index + scopeName.Length;
				if (dot + 1 >= line.Length || line[dot] != '.' || !(char.IsLetter(line[dot + 1]) || line[dot + 1] == '_'))
				{
					continue;
				}

				if (index > 0 && (line[index - 1] == '.' || line[index - 1] == ':' || line[index - 1] == '>'))
				{
					continue;
				}

				line = line.Substring(0, dot) + "::" + line.Substring(dot + 1);
			}
		}
	}
}
