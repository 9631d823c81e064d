namespace JavaToCPlusLogic
{
	/// <summary>
	/// Applies one member rule of a custom type replacement (a TypeMemberConversion) to a converted
	/// member declaration: a method that overrides or implements the original member takes the
	/// replacement member's name.
	/// </summary>
	public sealed class MemberReplacement
	{
		private readonly TypeMemberConversion _conversion;

		public MemberReplacement(TypeMemberConversion conversion)
		{
			_conversion = conversion;
		}

		/// <summary>
		/// code is the declaration line, memberName the declared name, parameterCount its number of
		/// parameters and isInstance whether it is an instance member. On a match the name is
		/// replaced in code (its first whole-word occurrence before the parameter list) and in
		/// memberName.
		/// </summary>
		public bool TryApply(ref string code, int parameterCount, ref string memberName, bool isInstance)
		{
			if (!_conversion.OriginalMethod || !_conversion.ReplacementMethod || _conversion.OriginalConstructor)
			{
				return false;
			}
			if (memberName != _conversion.OriginalMemberName || _conversion.OriginalReplacementName.Length == 0)
			{
				return false;
			}
			if (_conversion.OriginalArgumentCount > -1 && _conversion.OriginalArgumentCount != parameterCount)
			{
				return false;
			}
			if (_conversion.OriginalInstance != isInstance)
			{
				return false;
			}

			int openParen = code.IndexOf('(');
			int searchEnd = openParen > -1 ? openParen : code.Length;
			int position = -1;
			while ((position = code.IndexOf(memberName, position + 1, System.StringComparison.Ordinal)) > -1 && position < searchEnd)
			{
				int end = position + memberName.Length;
				bool startsWord = position == 0 || !IsNameChar(code[position - 1]);
				bool endsWord = end == code.Length || !IsNameChar(code[end]);
				if (startsWord && endsWord)
				{
					code = code.Substring(0, position) + _conversion.OriginalReplacementName + code.Substring(end);
					memberName = _conversion.OriginalReplacementName;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Applies the rule to a use of an instance member on variable, which stands at start..end
		/// in source: "v.name(args)" or "v.name". The replacement is "v.newName(args)" for an
		/// instance replacement and "ReplacementClass::newName(v, args)" for a static one; a
		/// replacement argument list, when given, takes the place of the original arguments.
		/// commentOriginal tells whether the rule asks for the original statement as a comment.
		/// </summary>
		public bool TryApplyToUse(ref string source, string variable, ref int start, ref int end, out bool commentOriginal)
		{
			commentOriginal = false;
			if (!_conversion.OriginalInstance || _conversion.OriginalConstructor || _conversion.OriginalMemberName.Length == 0)
			{
				return false;
			}

			int position = end;
			while (position < source.Length && source[position] == ' ')
			{
				position++;
			}
			string access;
			if (position < source.Length && source[position] == '.')
			{
				access = ".";
			}
			else if (position + 1 < source.Length && source[position] == '-' && source[position + 1] == '>')
			{
				access = "->";
			}
			else
			{
				return false;
			}

			int nameStart = position + access.Length;
			while (nameStart < source.Length && source[nameStart] == ' ')
			{
				nameStart++;
			}
			int nameEnd = nameStart + _conversion.OriginalMemberName.Length;
			if (string.CompareOrdinal(source, nameStart, _conversion.OriginalMemberName, 0, _conversion.OriginalMemberName.Length) != 0 || nameEnd < source.Length && IsNameChar(source[nameEnd]))
			{
				return false;
			}

			int useEnd = nameEnd;
			string arguments = "";
			int openParen = nameEnd;
			while (openParen < source.Length && source[openParen] == ' ')
			{
				openParen++;
			}
			bool isCall = openParen < source.Length && source[openParen] == '(';
			if (isCall != _conversion.OriginalMethod)
			{
				return false;
			}
			if (isCall)
			{
				int closeParen = BracketHelper.FindClosingBracket(source, openParen);
				if (closeParen == -1)
				{
					return false;
				}
				arguments = source.Substring(openParen + 1, closeParen - openParen - 1).Trim();
				int argumentCount = arguments.Length == 0 ? 0 : StringHelper.SplitTopLevel(arguments, ',', false).Count;
				if (_conversion.OriginalArgumentCount > -1 && argumentCount != _conversion.OriginalArgumentCount)
				{
					return false;
				}
				useEnd = closeParen + 1;
			}

			string newName = _conversion.OriginalReplacementName.Length > 0 ? _conversion.OriginalReplacementName : _conversion.OriginalMemberName;
			string newArguments = _conversion.ReplacementArgumentList.Length > 0 ? _conversion.ReplacementArgumentList : arguments;
			string replacement;
			if (_conversion.ReplacementInstance || _conversion.ReplacementClass.Length == 0)
			{
				replacement = variable + access + newName + (_conversion.ReplacementMethod ? "(" + newArguments + ")" : "");
			}
			else if (_conversion.ReplacementMethod)
			{
				replacement = _conversion.ReplacementClass + "::" + newName + "(" + variable + (newArguments.Length > 0 ? ", " + newArguments : "") + ")";
			}
			else
			{
				replacement = _conversion.ReplacementClass + "::" + newName;
			}

			source = source.Substring(0, start) + replacement + source.Substring(useEnd);
			end = start + replacement.Length;
			commentOriginal = _conversion.OriginalCommentedOriginalStatement;
			return true;
		}

		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$';
		}
	}

	internal static class MemberReplacementRegistry
	{
		/// <summary>
		/// The member rules stored for the replaced type typeName. Option keys may carry type
		/// arguments ("java.util.List&lt;T&gt;"): a key with exactly typeArguments wins, else any key
		/// with that type name. Null when the type has no member rules.
		/// </summary>
		public static IReadOnlyList<MemberReplacement> GetReplacements(string typeName, string typeArguments)
		{
			List<TypeMemberConversion> conversions;
			if (!DorbevoOptions.TypeMemberReplacements.TryGetValue(typeName + typeArguments, out conversions))
			{
				conversions = null;
				foreach (string key in DorbevoOptions.TypeMemberReplacements.Keys)
				{
					ExpressionHelper.SplitGenericType(key, out string keyName, out string _);
					if (keyName == typeName)
					{
						conversions = DorbevoOptions.TypeMemberReplacements[key];
						break;
					}
				}
			}

			if (conversions == null)
			{
				return null;
			}

			List<MemberReplacement> replacements = new List<MemberReplacement>();
			foreach (TypeMemberConversion conversion in conversions)
			{
				replacements.Add(new MemberReplacement(conversion));
			}
			return replacements;
		}

		/// <summary>
		/// The member rules of a type, or else of its base type. Null when neither has any.
		/// </summary>
		public static IReadOnlyList<MemberReplacement> ForType(string javaTypeName, string javaTypeArguments, TypeReference baseType)
		{
			IReadOnlyList<MemberReplacement> replacements = GetReplacements(javaTypeName, javaTypeArguments);
			if (replacements == null && baseType != null)
			{
				replacements = GetReplacements(baseType.Name, baseType.TypeArguments) ?? GetReplacements(baseType.SimpleName, baseType.TypeArguments);
			}
			return replacements;
		}

		/// <summary>
		/// Applies the first rule that matches the use of variable at start..end.
		/// </summary>
		public static bool TryApply(ref string source, IReadOnlyList<MemberReplacement> replacements, string variable, ref int start, ref int end, out bool commentOriginal)
		{
			commentOriginal = false;
			foreach (MemberReplacement replacement in replacements)
			{
				if (replacement.TryApplyToUse(ref source, variable, ref start, ref end, out commentOriginal))
				{
					return true;
				}
			}
			return false;
		}
	}
}
