/*
 * Applies user-defined type and member replacements to converted code text. Type entries sit in
 * CustomReplacements.TypeReplacements, keyed by original type. ReplaceTypes rewrites each match in
 * three passes (dotted name, '::'-scoped name, unqualified name), using SplitGenericType to parse
 * both sides of an entry and MatchTypeArguments to check and rebuild each argument list;
 * TryReplaceType runs it over a name and its arguments. Member replacements for a type are loaded
 * into ConversionContext.Instance by LoadMemberReplacements, where ApplyMemberReplacements later
 * tries them in order.
 */
using System;

namespace JavaToCPlusLogic
{
	using System.Collections.Generic;

	public static class CustomReplacementHelper
	{
		/// <summary>
		/// Rebuilt on every read from the LanguageSettings flags, so the wording follows the
		/// language selected at the time of reading.
		/// </summary>
		public static string ReplacementHelpText
		{
			get
			{
				string helpText = "The converter allows you to specify your own custom type and member replacements in the converted code. This can be useful for cases where you wish to specify replacements for library member calls of a specific type that are not handled by the converter.\n\n"
				+ "For each external type, you can specify an optional type replacement and multiple member replacements.";
				if (LanguageSettings.IsCpp)
				{
					helpText += " For types, you can specify template/generic types, which may include '?' as a wildcard type.";
				}
				else
				{
					helpText += " For types, you can specify generic types, which may include '?' as a wildcard type.";
				}
				helpText += " A wildcard in the replacement type must have a matching wildcard in the same position in the original type.\n\n"
				+ "e.g., the following will replace all references to type 'Foo' having one 'int' type parameter with 'Bar', having no type parameters:\n"
				+ "original type: Foo<int>\n"
				+ "replacement type: Bar\n\n"
				+ "e.g., the following will replace all references to type 'Foo' having one type parameter of any type with 'Bar', having the same type parameter:\n"
				+ "original type: Foo<?>\n"
				+ "replacement type: Bar<?>";
				helpText += "\n\n";
				if (LanguageSettings.IsCSharp)
				{
					helpText += "For each member replacement, you specify the original member name, whether the member is static or not, and whether the member is a method or a field/property.";
				}
				else
				{
					helpText += "For each member replacement, you specify the original member name, whether the member is static or not, and whether the member is a method or a field.";
				}
				helpText += " You also specify the number of arguments you expect.";
				helpText += "\n\n";
				if (LanguageSettings.ReplacementsHaveProperties)
				{
					helpText += "For the replacement member, you specify whether the replacement is static or not, and whether the replacement is a method or a field/property.";
				}
				else
				{
					helpText += "For the replacement member, you specify whether the replacement is static or not, and whether the replacement is a method or a field.";
				}
				helpText += " You also specify the new list of arguments and can add literal arguments. For replacement of static methods with instance members, you also specify the argument position which corresponds to the object instance for the new instance member. "
				+ "For replacement of instance members with static members, you specify the new class name used to call the static member (for static methods, you also specify the position in the argument list to insert the previous instance qualifier, using the string \"instance\" (quotes not included) at the appropriate position in the 'new argument list' field). "
				+ "For example, if you want to replace all instance calls to the 'Foo' type method 'Bar' where you want the instance qualifier to be the new first argument, you would specify \"instance, a1\" (quotes not included) for the 'new argument list' field, assuming that there was one argument in the original method calls.";
				return helpText;
			}
		}

		/// <summary>
		/// True when the code contains no '&lt;' at all, without asking BracketUtility; otherwise
		/// the result depends on whether position falls inside angle brackets.
		/// </summary>
		public static bool IsOutsideTypeArguments(string code, int position)
		{
			return (code.IndexOf('<') <= -1 || !BracketUtility.IsInsideBrackets(code, position, BracketType.Angle));
		}

		public static void EscapeNames(ref string originalType, ref string replacementType)
		{
			List<string> segments = ParseUtility.Split(originalType, '.', false);
			originalType = "";
			for (int i = 0; i < segments.Count; ++i)
			{
				if (i > 0)
				{
					originalType += ".";
				}
				if (segments[i].StartsWith('@'))
				{
					originalType += segments[i];
				}
				else if (Keywords.IsKeyword(segments[i]))
				{
					if (ASTUtility.GetBuiltInType(segments[i]) == BuiltInType.None)
					{
						originalType += "@" + segments[i];
					}
					else
					{
						originalType += segments[i];
					}
				}
				else if (Keywords.IsContextualKeyword(segments[i]))
				{
					if (ASTUtility.GetBuiltInType(segments[i]) == BuiltInType.None)
					{
						originalType += "@" + segments[i];
					}
					else
					{
						originalType += segments[i];
					}
				}
				else
				{
					originalType += segments[i];
				}
			}
			// An empty replacement type means the entry has no type replacement, so it stays empty
			// and only the original name is rebuilt.
			if (replacementType.Length > 0)
			{
				// '::' is turned into '.' first, so a C++-style replacement such as 'a::B' splits
				// into the same segments as 'a.B'.
				replacementType = replacementType.Replace("::", ".");
				List<string> replacementSegments = ParseUtility.Split(replacementType, '.', false);
				replacementType = "";
				for (int j = 0; j < replacementSegments.Count; ++j)
				{
					if (j > 0)
					{
						replacementType += ".";
					}
					if (replacementSegments[j].StartsWith('@'))
					{
						replacementType += replacementSegments[j];
					}
					else if (Keywords.IsKeyword(replacementSegments[j]))
					{
						if (ASTUtility.GetBuiltInType(replacementSegments[j]) == BuiltInType.None)
						{
							replacementType += "@" + replacementSegments[j];
						}
						else
						{
							replacementType += replacementSegments[j];
						}
					}
					else if (Keywords.IsContextualKeyword(replacementSegments[j]))
					{
						if (ASTUtility.GetBuiltInType(replacementSegments[j]) == BuiltInType.None)
						{
							replacementType += "@" + replacementSegments[j];
						}
						else
						{
							replacementType += replacementSegments[j];
						}
					}
					else
					{
						replacementType += replacementSegments[j];
					}
				}
			}
			// At most one name gets '::' separators back: the replacement when the target is C++,
			// otherwise the original when the source language is C++. The other name stays dotted.
			if (LanguageSettings.TargetIsCPlusPlus)
			{
				replacementType = replacementType.Replace(".", "::");
			}
			else if (LanguageSettings.IsCpp)
			{
				originalType = originalType.Replace(".", "::");
			}
		}

		/// <summary>
		/// Copies the keys into a new list, so the result does not track later changes to the
		/// dictionary.
		/// </summary>
		public static IReadOnlyList<string> OriginalTypes
		{
			get
			{
				List<string> originalTypes = new List<string>();
				foreach (string originalType in CustomReplacements.TypeReplacements.Keys)
				{
					originalTypes.Add(originalType);
				}
				return originalTypes;
			}
		}

		/// <summary>
		/// Linear scan over the dictionary values; a type counts only when it exactly equals the
		/// value of some entry.
		/// </summary>
		public static bool IsReplacementType(string type)
		{
			foreach (string originalType in CustomReplacements.TypeReplacements.Keys)
			{
				if (CustomReplacements.TypeReplacements[originalType] == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unknown types give an empty string, the same value an entry with no type replacement
		/// holds.
		/// </summary>
		public static string GetReplacementType(string originalType)
		{
			if (CustomReplacements.TypeReplacements.ContainsKey(originalType))
			{
				return CustomReplacements.TypeReplacements[originalType];
			}
			return "";
		}

		/// <summary>
		/// Tries three steps in order: each type argument through ReplaceTypes, then the bare name,
		/// and only if neither changed, name and arguments together, so entries whose original
		/// includes arguments can still match. For example, with entry 'Foo&lt;int&gt;' to 'Bar',
		/// typeName 'Foo' and typeArguments '&lt;int&gt;', neither 'int' nor a bare 'Foo' matches,
		/// since a bare name has no arguments to meet the entry's. 'Foo&lt;int&gt;' then becomes
		/// 'Bar', which gives newTypeName 'Bar' and returns true.
		/// </summary>
		public static bool TryReplaceType(string typeName, string typeArguments, out string newTypeName, out string newTypeArguments)
		{
			bool replaced = false;
			if (typeArguments.Length > 0)
			{
				IReadOnlyList<string> arguments = GenericUtility.GetTypeArguments(typeArguments);
				string newArguments = "<";
				foreach (string argument in arguments)
				{
					if (newArguments != "<")
					{
						newArguments += ", ";
					}
					string replacedArgument = argument;
					ReplaceTypes(ref replacedArgument);
					if (replacedArgument != argument)
					{
						replaced = true;
						newArguments += replacedArgument;
					}
					else
					{
						newArguments += argument;
					}
				}
				newArguments += ">";
				// The rebuilt list always uses ', ' between arguments, so both sides are
				// normalized before comparing; newTypeArguments stays empty unless a change
				// survives that comparison.
				newTypeArguments = StringUtility.Normalize(newArguments) != StringUtility.Normalize(typeArguments) ? newArguments : "";
			}
			else
			{
				newTypeArguments = "";
			}

			string replacedName = typeName;
			ReplaceTypes(ref replacedName);
			if (replacedName != typeName)
			{
				string splitArguments, splitSuffix;
				TypeNameUtility.SplitTypeNameWithSuffix(replacedName, out newTypeName, out splitArguments, out splitSuffix);
				// Arguments carried inside the replaced name fill newTypeArguments only when the
				// argument step produced none.
				if (splitArguments.Length > 0 && newTypeArguments.Length == 0)
				{
					newTypeArguments = splitArguments;
				}
				replaced = true;
			}
			else if (!replaced)
			{
				string fullType = typeName + typeArguments;
				string replacedType = fullType;
				ReplaceTypes(ref replacedType);
				if (StringUtility.Normalize(replacedType) != StringUtility.Normalize(fullType))
				{
					string suffix;
					TypeNameUtility.SplitTypeNameWithSuffix(replacedType, out newTypeName, out newTypeArguments, out suffix);
					replaced = true;
				}
				else
				{
					newTypeName = "";
				}
			}
			else
			{
				// Reached when only the arguments changed; the empty newTypeName marks that the
				// name itself was not replaced.
				newTypeName = "";
			}
			return replaced;
		}

		/// <summary>
		/// Reverse lookup from a replacement name and its argument text to every original type
		/// mapped to it. A non-generic replacement matches only the same name with no arguments. A
		/// generic one (found by '(Of ' for a Visual Basic target, '&lt;' otherwise) matches the
		/// same name with the same argument count, so with entry 'Foo&lt;?&gt;' to 'Bar&lt;?&gt;',
		/// ('Bar', '&lt;String&gt;') yields 'Foo&lt;?&gt;'.
		/// </summary>
		public static IReadOnlyList<string> GetOriginalTypes(string replacementName, string typeArguments)
		{
			List<string> originalTypes = new List<string>();
			List<string> arguments = SplitTypeArgumentList(typeArguments);
			foreach (string originalType in CustomReplacements.TypeReplacements.Keys)
			{
				string replacementType = CustomReplacements.TypeReplacements[originalType];
				if (replacementType.Length == 0)
				{
					continue;
				}
				bool isGeneric = LanguageSettings.TargetIsVisualBasic ? replacementType.Contains("(Of ") : replacementType.IndexOf('<') != -1;
				if (!isGeneric)
				{
					if (replacementName == replacementType && typeArguments.Length == 0)
					{
						originalTypes.Add(originalType);
					}
				}
				else if (arguments != null)
				{
					// arguments is null when typeArguments is empty or in neither list form, so a
					// generic replacement never matches a bare name.
					string name, argumentText;
					List<string> replacementArguments;
					SplitGenericType(replacementType, out name, out argumentText, out replacementArguments);
					if (name == replacementName && replacementArguments.Count == arguments.Count)
					{
						originalTypes.Add(originalType);
					}
				}
			}
			return originalTypes;
		}

		/// <summary>
		/// Rewrites each occurrence of each entry's original type in code, taking entries in
		/// dictionary order and skipping entries with no replacement and code that is empty or a
		/// lone brace. Each pass fixes the argument list first and the name second: the list lies
		/// after the name, so editing it leaves position valid. On cancellation mid-scan, code
		/// keeps the rewrites already made.
		/// </summary>
		public static void ReplaceTypes(ref string code)
		{
			if (code.Length == 0 || code.Trim() == "{" || code.Trim() == "}")
			{
				return;
			}
			// Holds the replacement types written so far in this call; an entry is skipped when
			// one of them starts with its own name and arguments followed by '.' or '::'. After
			// 'X' has been replaced by 'Foo::Bar', for example, an entry for 'Foo' is skipped, so
			// the new text is not rewritten again.
			HashSet<string> appliedReplacements = new HashSet<string>();
			foreach (string originalType in CustomReplacements.TypeReplacements.Keys)
			{
				if (CustomReplacements.TypeReplacements[originalType].Length == 0)
				{
					continue;
				}
				// Dots in the replacement become '::' before splitting, so the name written in
				// every pass uses '::' separators.
				string replacementType = CustomReplacements.TypeReplacements[originalType].Replace(".", "::");
				string originalName, originalArgumentText;
				List<string> originalArguments;
				SplitGenericType(originalType, out originalName, out originalArgumentText, out originalArguments);
				string replacementName, replacementArgumentText;
				List<string> replacementArguments;
				SplitGenericType(replacementType, out replacementName, out replacementArgumentText, out replacementArguments);

				bool alreadyReplaced = false;
				foreach (string applied in appliedReplacements)
				{
					if (StringUtility.StartsWithOrdinal(applied, originalName + originalArgumentText + ".")
						|| StringUtility.StartsWithOrdinal(applied, originalName.Replace(".", "::") + originalArgumentText.Replace(".", "::") + "::"))
					{
						alreadyReplaced = true;
						break;
					}
				}
				if (alreadyReplaced)
				{
					continue;
				}

				int argumentsStart, argumentsEnd;
				string newArguments;
				bool isDiamond;

				// Starting at -1 makes the first search begin at index 0; each later search
				// resumes one past the previous match.
				int position = -1;
				while ((position = ParseUtility.IndexOfWord(code, originalName, position + 1, true)) > -1)
				{
					if (AppCore.Cancelled)
					{
						return;
					}
					// Occurrences excluded by ASTUtility, or whose argument list does not fit the
					// entry, are left unchanged.
					if (ASTUtility.IsExcludedOccurrence(code, position, originalName, false)
						|| !MatchTypeArguments(code, position + originalName.Length, originalArguments, replacementArguments, out argumentsStart, out argumentsEnd, out newArguments, out isDiamond))
					{
						continue;
					}
					// The list is rewritten when the entry yields new arguments, or kept as an
					// empty '<>' for Java source. Otherwise any existing list is removed, so
					// 'Foo<int>' under entry 'Foo<int>' to 'Bar' becomes 'Bar'.
					if (newArguments.Length > 0 || LanguageSettings.IsJava & isDiamond)
					{
						if (argumentsStart > -1 && argumentsEnd > -1)
						{
							code = StringUtility.ReplaceRange(code, argumentsStart, 1 + argumentsEnd - argumentsStart, "<" + newArguments + ">");
						}
						else
						{
							// With no list in the code but arguments in the replacement, the list
							// is inserted after the name. With entry 'Foo' to 'Bar<int>', 'Foo x'
							// becomes 'Foo<int> x' here and 'Bar<int> x' once the name is
							// replaced.
							code = code.Insert(position + originalName.Length, "<" + newArguments + ">");
						}
					}
					else if (argumentsStart > -1 && argumentsEnd > -1)
					{
						code = code.Remove(argumentsStart, 1 + argumentsEnd - argumentsStart);
					}
					int nameEnd = position + originalName.Length;
					// A trailing '?' on the replacement name is dropped when the name is followed
					// by '.', so 'Foo.Parse' with replacement 'Bar?' becomes 'Bar.Parse'.
					if (replacementName.EndsWith('?') && nameEnd < code.Length && code[nameEnd] == '.')
					{
						code = StringUtility.ReplaceRange(code, position, originalName.Length, replacementName.TrimEnd('?'));
					}
					else
					{
						code = StringUtility.ReplaceRange(code, position, originalName.Length, replacementName);
					}
					// Recorded for the skip check at the top of later entries.
					appliedReplacements.Add(replacementType);
				}

				// Second pass: the same name with '::' separators. Here a Visual Basic source gets
				// an '(Of ...)' list, and a following ':' also triggers the '?' trim.
				string scopedName = originalName.Replace(".", "::");
				position = -1;
				while ((position = ParseUtility.IndexOfWord(code, scopedName, position + 1, true)) > -1)
				{
					if (AppCore.Cancelled)
					{
						return;
					}
					if (ASTUtility.IsExcludedOccurrence(code, position, scopedName, false)
						|| !MatchTypeArguments(code, position + scopedName.Length, originalArguments, replacementArguments, out argumentsStart, out argumentsEnd, out newArguments, out isDiamond))
					{
						continue;
					}
					if (newArguments.Length > 0 || LanguageSettings.IsJava & isDiamond)
					{
						string argumentList = LanguageSettings.IsVisualBasic ? "(Of " + newArguments + ")" : "<" + newArguments + ">";
						if (argumentsStart > -1 && argumentsEnd > -1)
						{
							code = StringUtility.ReplaceRange(code, argumentsStart, 1 + argumentsEnd - argumentsStart, argumentList);
						}
						else
						{
							code = code.Insert(position + scopedName.Length, argumentList);
						}
					}
					else if (argumentsStart > -1 && argumentsEnd > -1)
					{
						code = code.Remove(argumentsStart, 1 + argumentsEnd - argumentsStart);
					}
					int nameEnd = position + scopedName.Length;
					if (replacementName.EndsWith('?') && nameEnd < code.Length && (code[nameEnd] == '.' || code[nameEnd] == ':'))
					{
						code = StringUtility.ReplaceRange(code, position, scopedName.Length, replacementName.TrimEnd('?'));
					}
					else
					{
						code = StringUtility.ReplaceRange(code, position, scopedName.Length, replacementName);
					}
					appliedReplacements.Add(replacementType);
				}

				// Third pass, only for qualified originals: the unqualified name, and only when
				// ASTUtility reports that it resolves to the original type.
				if (originalName.IndexOf('.') > -1 || LanguageSettings.IsCpp && originalName.Contains("::"))
				{
					string shortName = TypeNameUtility.GetUnqualifiedName(originalName);
					if (ASTUtility.ShortNameResolvesTo(shortName, originalName))
					{
						position = -1;
						while ((position = ParseUtility.IndexOfWord(code, shortName, position + 1, true)) > -1)
						{
							if (AppCore.Cancelled)
							{
								return;
							}
							if (ASTUtility.IsExcludedOccurrence(code, position, shortName, false)
								|| !MatchTypeArguments(code, position + shortName.Length, originalArguments, replacementArguments, out argumentsStart, out argumentsEnd, out newArguments, out isDiamond))
							{
								continue;
							}
							if (newArguments.Length > 0 || LanguageSettings.IsJava & isDiamond)
							{
								if (argumentsStart > -1 && argumentsEnd > -1)
								{
									code = StringUtility.ReplaceRange(code, argumentsStart, 1 + argumentsEnd - argumentsStart, "<" + newArguments + ">");
								}
								else
								{
									code = code.Insert(position + shortName.Length, "<" + newArguments + ">");
								}
							}
							else if (argumentsStart > -1 && argumentsEnd > -1)
							{
								code = code.Remove(argumentsStart, 1 + argumentsEnd - argumentsStart);
							}
							// This check looks at the whole code, not the text around the match.
							// If any type-declaration keyword of the source language appears, only
							// the unqualified replacement name is written. Otherwise the full name
							// is, so 'Foo x;' under entry 'a.b.Foo' to 'c.Bar' becomes 'c::Bar
							// x;'.
							bool hasTypeDeclaration = false;
							if (LanguageSettings.IsJava)
							{
								hasTypeDeclaration = ParseUtility.IndexOfWord(code, "class", 0, true) > -1 || ParseUtility.IndexOfWord(code, "interface", 0, true) > -1;
							}
							else if (LanguageSettings.IsCSharp)
							{
								hasTypeDeclaration = ParseUtility.IndexOfWord(code, "class", 0, true) > -1 || ParseUtility.IndexOfWord(code, "struct", 0, true) > -1 || ParseUtility.IndexOfWord(code, "interface", 0, true) > -1;
							}
							else if (LanguageSettings.IsVisualBasic)
							{
								hasTypeDeclaration = ParseUtility.IndexOfWord(code, "Class", 0, true) > -1 || ParseUtility.IndexOfWord(code, "Structure", 0, true) > -1 || ParseUtility.IndexOfWord(code, "Interface", 0, true) > -1;
							}
							else if (LanguageSettings.IsCpp)
							{
								hasTypeDeclaration = ParseUtility.IndexOfWord(code, "class", 0, true) > -1 || ParseUtility.IndexOfWord(code, "struct", 0, true) > -1;
							}
							if (hasTypeDeclaration)
							{
								code = StringUtility.ReplaceRange(code, position, shortName.Length, TypeNameUtility.GetUnqualifiedName(replacementName));
							}
							else
							{
								int nameEnd = position + shortName.Length;
								if (replacementName.EndsWith('?') && nameEnd < code.Length && code[nameEnd] == '.')
								{
									code = StringUtility.ReplaceRange(code, position, shortName.Length, replacementName.TrimEnd('?'));
								}
								else
								{
									code = StringUtility.ReplaceRange(code, position, shortName.Length, replacementName);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits '&lt;A, B&gt;' or '(Of A, B)' into untrimmed argument texts. Empty input or any
		/// other form yields null rather than an empty list, and GetOriginalTypes reads null as no
		/// argument list.
		/// </summary>
		public static List<string> SplitTypeArgumentList(string typeArguments)
		{
			if (typeArguments.Length == 0)
			{
				return null;
			}
			if (typeArguments.StartsWith('<') && typeArguments.EndsWith('>'))
			{
				return ParseUtility.Split(typeArguments.Substring(1, typeArguments.Length - 2).Trim(), ',', false);
			}
			if (StringUtility.StartsWithOrdinal(typeArguments, "(Of ") && typeArguments.EndsWith(')'))
			{
				return ParseUtility.Split(typeArguments.Substring("(Of ".Length, typeArguments.Length - (1 + "(Of ".Length)).Trim(), ',', false);
			}
			return null;
		}

		/// <summary>
		/// Checks for '&lt;' first and '(Of ' second. name is the trimmed text before the list,
		/// typeArgumentText everything from the opening bracket to the end, and arguments the
		/// trimmed entries. With no list, or an empty one such as 'Foo&lt;&gt;', name is the whole
		/// type and arguments stays null; 'Map&lt;K, V&gt;' gives 'Map', '&lt;K, V&gt;' and ['K',
		/// 'V'].
		/// </summary>
		public static void SplitGenericType(string type, out string name, out string typeArgumentText, out List<string> arguments)
		{
			name = "";
			typeArgumentText = "";
			arguments = null;
			int index = type.IndexOf('<');
			if (index > -1)
			{
				name = type.Substring(0, index).TrimEnd();
				typeArgumentText = type.Substring(index);
				string contents = BracketUtility.GetContents(type, index);
				if (contents.Length > 0)
				{
					arguments = ParseUtility.Split(contents, ',', false);
				}
				else
				{
					name = type;
					typeArgumentText = "";
				}
			}
			else
			{
				index = StringUtility.IndexOfOrdinal(type, "(Of ");
				if (index > -1)
				{
					name = type.Substring(0, index).TrimEnd();
					typeArgumentText = type.Substring(index);
					string contents = BracketUtility.GetContents(type, index).Substring("Of ".Length).Trim();
					if (contents.Length > 0)
					{
						arguments = ParseUtility.Split(contents, ',', false);
					}
					else
					{
						name = type;
						typeArgumentText = "";
					}
				}
				else
				{
					name = type;
					typeArgumentText = "";
				}
			}
			if (arguments != null)
			{
				for (int i = 0; i < arguments.Count; i++)
				{
					arguments[i] = arguments[i].Trim();
				}
			}
		}

		/// <summary>
		/// Reads the argument list at position and checks it against the entry's original
		/// arguments, building newArguments from the replacement's. It fails on an unclosed list,
		/// when only one side has arguments, on a count mismatch, or when a non-wildcard argument
		/// differs and the two are not the same built-in type. An empty list is a diamond and
		/// matches with no new arguments. '?' in both original and replacement copies the code's
		/// argument, so entry 'Map&lt;?, ?&gt;' to 'Dict&lt;?&gt;' on 'Map&lt;K, V&gt;' gives 'K'.
		/// </summary>
		private static bool MatchTypeArguments(string code, int position, List<string> originalArguments, List<string> replacementArguments, out int argumentsStart, out int argumentsEnd, out string newArguments, out bool isDiamond)
		{
			argumentsStart = -1;
			argumentsEnd = -1;
			newArguments = "";
			isDiamond = false;
			List<string> codeArguments = null;
			if (position < code.Length && ParseUtility.NextNonSpaceChar(code, position) == '<')
			{
				argumentsStart = code.IndexOf('<', position);
				argumentsEnd = BracketUtility.FindClosingAngle(code, argumentsStart);
				if (argumentsEnd <= -1)
				{
					return false;
				}
				string contents = BracketUtility.GetContents(code, argumentsStart, argumentsEnd);
				// An empty list such as '<>' becomes one empty argument, which marks the diamond
				// case below.
				codeArguments = contents.Length > 0 ? ParseUtility.Split(contents, ',', false) : new List<string> { "" };
			}
			else if (position < code.Length && ParseUtility.StartsWithAt(code, position, "(Of ", true, true))
			{
				argumentsStart = code.IndexOf('(', position);
				argumentsEnd = BracketUtility.FindClosingParenthesis(code, argumentsStart);
				if (argumentsEnd <= -1)
				{
					return false;
				}
				codeArguments = ParseUtility.Split(BracketUtility.GetContents(code, argumentsStart, argumentsEnd).Substring("Of ".Length).Trim(), ',', false);
			}

			if ((originalArguments == null) != (codeArguments == null))
			{
				return false;
			}
			if (originalArguments != null)
			{
				if (codeArguments.Count == 1 && codeArguments[0].Length == 0)
				{
					isDiamond = true;
					newArguments = "";
					return true;
				}
				if (originalArguments.Count != codeArguments.Count)
				{
					return false;
				}
				for (int i = 0; i < originalArguments.Count; i++)
				{
					string originalArgument = originalArguments[i].Trim();
					// For C++, trailing '*', '&' and spaces are dropped first, so 'Foo*' in code
					// compares equal to 'Foo'.
					string codeArgument = LanguageSettings.IsCpp ? codeArguments[i].Trim().TrimEnd('*', '&', ' ') : codeArguments[i].Trim();
					bool isWildcard = originalArgument == "?";
					if (!isWildcard && codeArgument != originalArgument)
					{
						BuiltInType codeType = ASTUtility.GetBuiltInType(codeArgument);
						BuiltInType originalTypeKind = ASTUtility.GetBuiltInType(originalArgument);
						if (codeType == BuiltInType.None || codeType != originalTypeKind)
						{
							return false;
						}
					}
					if (replacementArguments != null && i < replacementArguments.Count)
					{
						if (i > 0 && newArguments.Length > 0)
						{
							newArguments += ", ";
						}
						newArguments += isWildcard && replacementArguments[i] == "?" ? codeArgument : replacementArguments[i];
					}
				}
			}

			// Appends the replacement arguments beyond the original count, or all of them when the
			// entry's original has none. Entry 'Foo<?>' to 'Bar<?, int>' on 'Foo<String>' gives
			// 'String, int'.
			if (replacementArguments != null && (originalArguments == null || replacementArguments.Count > originalArguments.Count))
			{
				if (newArguments.Length > 0)
				{
					newArguments += ", ";
				}
				int first = originalArguments == null ? 0 : originalArguments.Count;
				for (int i = first; i < replacementArguments.Count; i++)
				{
					if (i > first)
					{
						newArguments += ", ";
					}
					newArguments += replacementArguments[i];
				}
			}
			return true;
		}

		/// <summary>
		/// typeName is treated as a replacement name first: member replacements of every original
		/// type mapped to it are added to ConversionContext.Instance. When none maps to it,
		/// typeName itself is looked up. Both branches pass the code's typeArguments to the
		/// registry.
		/// </summary>
		public static void LoadMemberReplacements(string typeName, string typeArguments)
		{
			IReadOnlyList<string> originalTypes = GetOriginalTypes(typeName, typeArguments);
			if (originalTypes.Count > 0)
			{
				foreach (string originalType in originalTypes)
				{
					IReadOnlyList<MemberReplacement> replacements = MemberReplacementRegistry.GetReplacements(originalType, typeArguments);
					if (replacements != null)
					{
						ConversionContext.Instance.AddMemberReplacements(replacements);
					}
				}
			}
			else
			{
				IReadOnlyList<MemberReplacement> replacements = MemberReplacementRegistry.GetReplacements(typeName, typeArguments);
				if (replacements != null)
				{
					ConversionContext.Instance.AddMemberReplacements(replacements);
				}
			}
		}

		public static void LoadMemberReplacements(IReadOnlyList<string> types)
		{
			foreach (string type in types)
			{
				string typeName, typeArguments;
				// Each type is split into name and argument text before the lookup.
				TypeNameUtility.SplitTypeName(type, out typeName, out typeArguments);
				LoadMemberReplacements(typeName, typeArguments);
			}
		}

		/// <summary>
		/// Tries the active replacements in list order and stops at the first whose TryApply
		/// returns true, so earlier entries take priority. code and qualifier keep whatever that
		/// replacement wrote, and nothing happens when no list is active.
		/// </summary>
		public static void ApplyMemberReplacements(ref string code, ref string qualifier, int position, bool isStatic)
		{
			if (ConversionContext.Instance.ActiveMemberReplacements == null)
			{
				return;
			}
			foreach (MemberReplacement replacement in ConversionContext.Instance.ActiveMemberReplacements)
			{
				if (replacement.TryApply(ref code, position, ref qualifier, isStatic))
				{
					return;
				}
			}
		}

		public static bool IsMappedType(string type) => IsReplacementType(type);

		public static string GetReplacement(string originalType) => GetReplacementType(originalType);
	}
}
