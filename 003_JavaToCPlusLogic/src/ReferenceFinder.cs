/*
 * Decides whether a name found at a given position in a line of source text is a real reference to
 * a method, constructor, field or local, and splits member expressions into qualifier and member
 * name. The public entry points extract a qualifier with GetReferenceQualifier when the name
 * follows a separator and compute the reference span. They then run FailsReferenceChecks, which
 * hands off to field, method and caller rejection tests, and qualified matches are tested against
 * the containing type by IsQualifierOfContainingType. Two static dictionaries memoize qualifier
 * extraction and member splitting, and they keep their entries until ClearCaches or Complete
 * empties them.
 */
using System;
using System.Collections.Generic;

internal static class ReferenceFinder
{
	/// <summary>
	/// Holds one SplitMemberExpression result so that a repeated split of the same expression can
	/// be served from referenceCache. The properties are set only in the constructor.
	/// </summary>
	private sealed class ReferenceParts
	{
		public string Qualifier { get; } = "";

		public bool IsQualified { get; }

		public string MemberName { get; } = "";

		public ReferenceParts(string qualifier, bool isQualified, string memberName)
		{
			Qualifier = qualifier;
			IsQualified = isQualified;
			MemberName = memberName;
		}
	}

	/// <summary>
	/// Keyed by the expression after trimming and after StripGetterCall has removed any trailing
	/// ".get(...)", so "a.b.get(0)" and "a.b" share one entry. The getter flag is recomputed on
	/// every call and is not part of the cached value.
	/// </summary>
	private static readonly Dictionary<string, ReferenceParts> referenceCache = new Dictionary<string, ReferenceParts>();

	/// <summary>
	/// Keyed by the line text followed by the decimal digits of the position, as built in
	/// GetReferenceQualifier.
	/// </summary>
	private static readonly Dictionary<string, string> qualifierCache = new Dictionary<string, string>();

	/// <summary>
	/// Cached entries are returned without consulting ConversionSymbolTable or LanguageSettings
	/// again. Results computed under one symbol state are therefore reused until this runs.
	/// </summary>
	public static void ClearCaches()
	{
		referenceCache.Clear();
		qualifierCache.Clear();
	}

	/// <summary>
	/// Returns true when the name at position begins a call whose parentheses close on the same
	/// line and FailsReferenceChecks accepts it with class-level scope, user-code origin and no
	/// parenthesis allowance. referenceStart points at the qualifier when the name follows a
	/// separator, otherwise at the name. referenceEnd is one past the closing parenthesis. No
	/// containing-type test is made on the qualifier.
	/// </summary>
	public static bool FindConstructorInvocation(string line, string name, int position, out string qualifier, out int referenceStart, out int referenceEnd, bool restrictToAssignment, FindEntry method, IReadOnlyList<Identifier> argumentTypes, bool compareArgumentTypes, bool strictMode = false)
	{
		if (IdentifierHelper.IsPrecededByScopeResolution(line, position))
		{
			qualifier = GetReferenceQualifier(line, position);
			if (qualifier.Length > 0)
			{
				// Searches backward from just before the name for the qualifier text, so the
				// reported span starts at the qualifier rather than at the name.
				referenceStart = StringExtensions.LastIndexOfOrdinal(line, qualifier, position - 1);
			}
			else
			{
				referenceStart = -1;
				referenceEnd = -1;
				return false;
			}
		}
		else
		{
			qualifier = "";
			referenceStart = position;
		}
		int openParen = ExpressionHelper.FindCallParenthesis(line, position, name, out _);
		if (openParen > -1)
		{
			// One past the matching ')'. For "new Foo(a, b);" with Foo at 4, '(' is at 7 and ')'
			// at 12, giving referenceEnd 13.
			referenceEnd = 1 + BracketHelper.FindClosingBracket(line, openParen);
		}
		else
		{
			referenceEnd = -1;
		}
		// Covers both a missing call parenthesis (-1) and an unmatched one, where
		// FindClosingBracket's -1 plus one gives 0. Either value is at or before any non-negative
		// position.
		if (referenceEnd <= position)
		{
			return false;
		}
		if (FailsReferenceChecks(line, position, name, qualifier, false, restrictToAssignment, CodeOrigin.UserCode, VariableScope.ClassLevel, method, argumentTypes, compareArgumentTypes, false, strictMode, false))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the operand text to the left of the separator before position, trimmed, with a
	/// leading cast group or new keyword removed. It reads line[position - 1] and line[position -
	/// 2] before any bounds test, so position must be at least 2 on entry. For "obj.run()" with
	/// position 4, neither "::" nor "-&gt;" matches and GetLeftOperand from index 3 gives "obj".
	/// For "a::b" with position 3, it starts at index 1 and gives "a".
	/// </summary>
	public static string GetReferenceQualifier(string line, int position)
	{
		// The cache key is the line text with the position appended. Entries stay until ClearCaches
		// clears them.
		if (qualifierCache.TryGetValue(line + position, out var value))
		{
			return value;
		}
		string result;
		if (line[position - 1] == ':' && line[position - 2] == ':')
		{
			// Starting at position - 2 skips both characters of the separator, so the operand is
			// read from the text before it.
			result = ExpressionHelper.GetLeftOperand(line, position - 2, OperatorPrecedence.None).Trim();
		}
		else if (line[position - 1] == '>' && line[position - 2] == '-')
		{
			result = ExpressionHelper.GetLeftOperand(line, position - 2, OperatorPrecedence.None).Trim();
		}
		else if (LanguageSettings.IsCSharpToCPlusPlus)
		{
			// Under LanguageSettings.IsCSharpToCPlusPlus, a '?' two characters back marks a two-character separator, so the
			// qualifier ends before it.
			if (position - 2 > 0 && line[position - 2] == '?')
			{
				result = ExpressionHelper.GetLeftOperand(line, position - 2, OperatorPrecedence.None).Trim();
			}
			else
			{
				result = ExpressionHelper.GetLeftOperand(line, position - 1, OperatorPrecedence.None).Trim();
			}
		}
		else
		{
			result = ExpressionHelper.GetLeftOperand(line, position - 1, OperatorPrecedence.None).Trim();
		}
		// A qualifier that opens with a parenthesized group keeps the group only when the group is
		// the whole qualifier or is directly followed by '.'. Otherwise the group is dropped as a
		// prefix. For "(Foo) obj" the group closes at 4 and index 5 is a space, so the cached
		// qualifier becomes "obj".
		if (result.StartsWith('('))
		{
			int closeParen = BracketHelper.FindClosingBracket(result, 0);
			if (closeParen == result.Length - 1)
			{
				qualifierCache.TryAdd(line + position, result);
				return result;
			}
			if (result[closeParen + 1] == '.')
			{
				qualifierCache.TryAdd(line + position, result);
				return result;
			}
			result = result.Substring(closeParen + 1).TrimStart();
			qualifierCache.TryAdd(line + position, result);
			return result;
		}
		// Drops a leading new word and its space, so the qualifier starts at the expression
		// itself.
		if (StringExtensions.StartsWithOrdinal(result, Keywords.NewKeyword + " "))
		{
			result = result.Substring(Keywords.NewKeyword.Length + 1);
		}
		qualifierCache.TryAdd(line + position, result);
		return result;
	}

	/// <summary>
	/// Turns a type expression into a ReturnTypeInfo. A trailing generic list is split off first:
	/// "List&lt;String&gt;" gives baseName "List", genericArguments "&lt;String&gt;" and the arity
	/// counted by TypeArgumentLogic.CountArguments. The symbol table is consulted first, and
	/// isKnownType is set only on that path. Otherwise TypeLookup parses the whole text, and null
	/// is returned when neither succeeds or when a trailing '&gt;' has no '&lt;'.
	/// </summary>
	public static ReturnTypeInfo ResolveExpressionType(string typeName, out bool isKnownType)
	{
		isKnownType = false;
		string baseName;
		string genericArguments;
		int arity;
		if (typeName.EndsWith('>'))
		{
			int angleIndex = typeName.IndexOf('<');
			if (angleIndex == -1)
			{
				return null;
			}
			baseName = typeName.Substring(0, angleIndex).TrimEnd();
			genericArguments = typeName.Substring(angleIndex);
			arity = TypeArgumentLogic.CountArguments(genericArguments);
		}
		else
		{
			baseName = typeName;
			genericArguments = "";
			arity = 0;
		}
		// excluded keeps names that denote values out of the data-type lookup. These are dotted
		// names, or "::" and "->" names under LanguageSettings.IsCpp, that start with the this or
		// base keyword, and plain names that are fields or locals. A field whose name matches a
		// type is therefore not reported as that type.
		bool excluded = false;
		if (baseName.Contains('.') || (LanguageSettings.IsCpp && (baseName.Contains("::") || baseName.Contains("->"))))
		{
			if (StringExtensions.StartsWithOrdinal(baseName, Keywords.ThisKeyword) || StringExtensions.StartsWithOrdinal(baseName, Keywords.BaseName))
			{
				excluded = true;
			}
		}
		else if (ConversionSymbolTable.Instance.IsField(baseName) || ConversionSymbolTable.Instance.IsLocalVariable(baseName))
		{
			excluded = true;
		}
		if (!excluded && ConversionSymbolTable.Instance.IsDataType(baseName, arity, out var knownType))
		{
			isKnownType = true;
			return new ReturnTypeInfo(knownType.TypeName, genericArguments, "");
		}
		// Fallback parse of the full text with the generic list included. The arity handed to
		// ResolveTypeName is 0 when the parsed argument text is empty and the counted arguments
		// otherwise.
		if (TypeLookup.TryGetExpressionType(typeName, out string parsedName, out string parsedArguments, out string parsedSuffix, false, AppCore._g28))
		{
			if (parsedArguments.Length == 0)
			{
				return new ReturnTypeInfo(TypeLookup.ResolveTypeName(parsedName, 0), parsedArguments, parsedSuffix);
			}
			int parsedArity = TypeArgumentLogic.CountArguments(parsedArguments);
			return new ReturnTypeInfo(TypeLookup.ResolveTypeName(parsedName, parsedArity), parsedArguments, parsedSuffix);
		}
		return null;
	}

	/// <summary>
	/// Returns true when the name at position passes FailsReferenceChecks as a call, or as a bare
	/// name for a MatchInComments method. When it is qualified at class or global scope, its
	/// qualifier must also belong to containingType. Out parameters are assigned before any return:
	/// referenceStart at the qualifier or the name, referenceEnd one past the call's ')' or at the
	/// name's end, and arguments as FindCallParenthesis reports them. Exceptions from the checks
	/// are caught, so control then reaches return true.
	/// </summary>
	public static bool IsMethodReference(string line, string name, int position, VariableScope scope, string containingType, int typeParameterCount, IReadOnlyList<string> typeParameters, out string qualifier, out int referenceStart, out int referenceEnd, out string arguments, bool skipTypeCheck, string outerType, FindEntry method, bool restrictToAssignment, CodeOrigin codeOrigin, IReadOnlyList<Identifier> argumentTypes, bool compareArgumentTypes, bool compareUnqualifiedArgumentTypes, bool strictMode = false, bool allowParentheses = false)
	{
		if (IdentifierHelper.IsPrecededByScopeResolution(line, position))
		{
			qualifier = GetReferenceQualifier(line, position);
			if (qualifier.Length > 0)
			{
				referenceStart = StringExtensions.LastIndexOfOrdinal(line, qualifier, position - 1);
				// The qualifier text is not found when searching back from the name, so no span
				// can be reported.
				if (referenceStart == -1)
				{
					referenceEnd = -1;
					arguments = "";
					return false;
				}
			}
			else
			{
				referenceStart = -1;
				referenceEnd = -1;
				arguments = "";
				return false;
			}
		}
		else
		{
			qualifier = "";
			referenceStart = position;
		}
		// A MatchInComments method is referenced without parentheses, so the reference ends at the name and
		// has no arguments.
		if (method != null && method.MatchInComments)
		{
			referenceEnd = position + name.Length;
			arguments = "";
		}
		else
		{
			int openParen = ExpressionHelper.FindCallParenthesis(line, position, name, out arguments);
			if (openParen > -1)
			{
				referenceEnd = 1 + BracketHelper.FindClosingBracket(line, openParen);
			}
			else
			{
				referenceEnd = -1;
			}
		}
		if (referenceEnd <= position)
		{
			return false;
		}
		// Unqualified names never match at global scope; such a reference must carry a qualifier.
		if (qualifier.Length == 0 && scope == VariableScope.Global)
		{
			return false;
		}
		try
		{
			if (FailsReferenceChecks(line, position, name, qualifier, false, restrictToAssignment, codeOrigin, scope, method, argumentTypes, compareArgumentTypes, compareUnqualifiedArgumentTypes, strictMode, allowParentheses))
			{
				return false;
			}
			// The qualifier test is skipped for MatchWholeWord methods and outside class and
			// global scope. Without a containingType, only the enum-qualifier test in
			// IsQualifiedByTypeName can reject the match.
			if (qualifier.Length > 0 && (method == null || !method.MatchWholeWord) && (scope == VariableScope.ClassLevel || scope == VariableScope.Global))
			{
				if (containingType.Length == 0)
				{
					if (IsQualifiedByTypeName(line, qualifier, name, position))
					{
						return false;
					}
				}
				else
				{
					// PostConversion is what selects the static branch of
					// IsQualifierOfContainingType.
					bool isStatic = method != null && method.PostConversion;
					if (!skipTypeCheck && !IsQualifierOfContainingType(scope, containingType, typeParameterCount, typeParameters, isStatic, qualifier, outerType, codeOrigin, method))
					{
						return false;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return true;
	}

	/// <summary>
	/// Field counterpart of IsMethodReference. referenceEnd is always the end of the name,
	/// FailsReferenceChecks runs in field mode with no FindEntry, and the qualifier test applies in
	/// every scope, with isStatic taken from the caller. As with methods, exceptions from the
	/// checks are caught and the method returns true.
	/// </summary>
	public static bool IsFieldReference(string line, string name, int position, VariableScope scope, bool isStatic, string containingType, int typeParameterCount, IReadOnlyList<string> typeParameters, out string qualifier, out int referenceStart, out int referenceEnd, bool skipTypeCheck, string outerType, bool restrictToAssignment, CodeOrigin codeOrigin, bool allowParentheses = false)
	{
		if (IdentifierHelper.IsPrecededByScopeResolution(line, position))
		{
			qualifier = GetReferenceQualifier(line, position);
			if (qualifier.Length > 0)
			{
				referenceStart = StringExtensions.LastIndexOfOrdinal(line, qualifier, position - 1);
				if (referenceStart == -1)
				{
					referenceEnd = -1;
					return false;
				}
			}
			else
			{
				referenceStart = -1;
				referenceEnd = -1;
				return false;
			}
		}
		else
		{
			qualifier = "";
			referenceStart = position;
		}
		referenceEnd = position + name.Length;
		if (qualifier.Length == 0 && scope == VariableScope.Global)
		{
			return false;
		}
		try
		{
			if (FailsReferenceChecks(line, position, name, qualifier, true, restrictToAssignment, codeOrigin, scope, null, null, false, false, false, allowParentheses))
			{
				return false;
			}
			if (qualifier.Length > 0)
			{
				if (containingType.Length == 0)
				{
					if (IsQualifiedByTypeName(line, qualifier, name, position))
					{
						return false;
					}
				}
				else if (!skipTypeCheck && !IsQualifierOfContainingType(scope, containingType, typeParameterCount, typeParameters, isStatic, qualifier, outerType, codeOrigin, null))
				{
					return false;
				}
			}
		}
		catch (Exception)
		{
		}
		return true;
	}

	/// <summary>
	/// Checks an unqualified name at local scope with field-mode rules only. No qualifier is
	/// extracted, no span is reported and no type test is made.
	/// </summary>
	public static bool IsLocalReference(string line, string name, int position, bool restrictToAssignment, bool allowParentheses = false)
	{
		if (FailsReferenceChecks(line, position, name, "", true, restrictToAssignment, CodeOrigin.UserCode, VariableScope.Local, null, null, false, false, false, allowParentheses))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when the word before the name is a keyword that marks a declaration, either one of the
	/// listed modifiers or new when the method is absent or not MatchWholeWord. The switch runs
	/// only for words that Keywords.IsKeyword accepts.
	/// </summary>
	private static bool IsPrecededByModifier(string line, string previousWord, FindEntry method, string name, int position)
	{
		if (Keywords.IsKeyword(previousWord))
		{
			if ((method == null || !method.MatchWholeWord) && previousWord == Keywords.NewKeyword)
			{
				return true;
			}
			switch (previousWord)
			{
			case "private":
			case "public":
			case "static":
			case "protected":
			case "internal":
			case "abstract":
			case "const":
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rejection tests for a method candidate, applied in order: text before the reference, a
	/// preceding new, the rules for entries without HasReplacement, and, for entries that are not
	/// MatchInComments, the call's argument list and what follows it. True means the candidate is
	/// rejected.
	/// </summary>
	private static bool FailsMethodChecks(string line, FindEntry method, int position, int referenceStart, string name, string qualifier, char nextChar, int nameEnd, IReadOnlyList<Identifier> argumentTypes, bool allowParentheses, bool strictMode, bool compareArgumentTypes, bool compareUnqualifiedArgumentTypes, VariableScope scope)
	{
		if (referenceStart > 0)
		{
			// For entries with none of MatchInComments, MatchCase or MatchWholeWord, the reference
			// must start the statement. Preceding text is accepted only when it ends in "->" or
			// "=>" or is exactly "for(" once spaces are removed. "x = foo()" is rejected by its
			// preceding "x =", while "for (foo(); ..." passes.
			if (!method.MatchInComments && !method.MatchCase && !method.MatchWholeWord)
			{
				string precedingText = line.Substring(0, referenceStart).Trim();
				if (precedingText.Length > 0 && !StringExtensions.EndsWithOrdinal(precedingText, "->") && !StringExtensions.EndsWithOrdinal(precedingText, "=>") && (precedingText.IndexOf('(') <= -1 || !(StringExtensions.RemoveSpaces(precedingText) == "for(")))
				{
					return true;
				}
			}
			// Unless MatchWholeWord is set, a reference directly after the new keyword is taken as
			// a construction, not a method call.
			if (!method.MatchWholeWord && StringHelper.EndsWithAt(line, referenceStart - 1, Keywords.NewKeyword, true, true))
			{
				return true;
			}
		}
		if (!method.HasReplacement)
		{
			if (nextChar == '(')
			{
				if (method.MatchInComments)
				{
					return true;
				}
				int openParen = line.IndexOf('(', position);
				// Without HasReplacement, a non-empty argument list rejects the match, so only empty calls
				// pass here.
				if (BracketHelper.GetBracketContents(line, openParen).Length > 0)
				{
					return true;
				}
			}
			else
			{
				// A bare name without a call is accepted only for MatchInComments entries, and
				// then only when it does not name a variable.
				if (!method.MatchInComments)
				{
					return true;
				}
				if (qualifier.Length > 0)
				{
					// The separators are normalized to '.', so "a::b" and "a->b" are both looked
					// up as "a.b".
					string reference = line.Substring(referenceStart, nameEnd - referenceStart).Replace("::", ".").Replace("->", ".");
					if (ConversionSymbolTable.Instance.IsVariableReference(reference))
					{
						return true;
					}
				}
				else
				{
					// An unqualified bare name that is a local or a field is a variable use, not
					// the method.
					if (ConversionSymbolTable.Instance.IsLocalVariable(name))
					{
						return true;
					}
					if (ConversionSymbolTable.Instance.IsField(name, out bool _))
					{
						return true;
					}
				}
			}
		}
		if (!method.MatchInComments)
		{
			// A name that ends the line has no room for an argument list.
			if (line.Length > nameEnd)
			{
				int openParen = ExpressionHelper.FindCallParenthesis(line, position, name, out _);
				if (openParen > -1)
				{
					// Argument counts are checked only when ReplacementIndexInSource is positive, so a method with
					// ReplacementIndexInSource of 0 gets no count check. Empty argument text counts as 0 arguments.
					if (method.ReplacementIndexInSource > 0)
					{
						string argumentText = BracketHelper.GetBracketContents(line, openParen);
						int argumentCount;
						if (argumentText.Length == 0)
						{
							argumentCount = 0;
						}
						else
						{
							argumentCount = StringHelper.SplitTopLevel(argumentText, ',', false).Count;
						}
						// FindLength acts as the minimum count. With FindLength 2, "f(a)" counts 1
						// and "f()" counts 0, so both are rejected.
						if (argumentCount < method.FindLength)
						{
							return true;
						}
						// Surplus arguments are allowed only when MatchInStringLiterals is set. For example, with
						// ReplacementIndexInSource = 2, "f(a, b, c)" splits into 3 and is rejected unless MatchInStringLiterals is
						// set.
						if (argumentCount > method.ReplacementIndexInSource)
						{
							if (!method.MatchInStringLiterals)
							{
								return true;
							}
						}
						else if (argumentTypes != null && (compareArgumentTypes || (compareUnqualifiedArgumentTypes && qualifier.Length == 0)) && argumentText.Length > 0)
						{
							// Argument types are compared only when the count is within range and
							// the list is not empty. compareUnqualifiedArgumentTypes applies only
							// to calls without a qualifier.
							if (OverloadResolution.ArgumentsMismatch(StringHelper.SplitTopLevel(argumentText, ',', false), method, argumentTypes))
							{
								return true;
							}
						}
					}
					if (!method.MatchCase)
					{
						// A -1 from FindClosingBracket fails the closeParen test, so an unclosed
						// call is not rejected here.
						int closeParen = BracketHelper.FindClosingBracket(line, openParen);
						// Unless MatchCase is set, a call whose result is followed by '.', "->" or
						// "::" is rejected.
						if (closeParen > -1 && closeParen + 1 < line.Length && (line[closeParen + 1] == '.' || StringHelper.StartsWithAt(line, closeParen + 1, "->", false, true) || StringHelper.StartsWithAt(line, closeParen + 1, "::", false, true)))
						{
							return true;
						}
					}
				}
				else
				{
					// A method that is not MatchInComments must have an argument list after its name.
					return true;
				}
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rejects a field candidate followed by '(' unless allowParentheses is set. With it, an empty
	/// argument list passes and a non-empty one is rejected only when it spans the whole statement.
	/// A later test rejects an unqualified class-level name that is also a local variable, so a
	/// local with the field's name is not taken for the field.
	/// </summary>
	private static bool FailsFieldChecks(string line, char nextChar, bool allowParentheses, int position, int referenceStart, string qualifier, string name, VariableScope scope)
	{
		if (nextChar == '(')
		{
			if (allowParentheses)
			{
				int openParen = line.IndexOf('(', position);
				int closeParen = BracketHelper.FindClosingBracket(line, openParen);
				if (closeParen > -1 && BracketHelper.GetBracketContents(line, openParen, closeParen).Length > 0)
				{
					int statementEnd = BracketHelper.FindClosingSquareBracket(line, openParen);
					// Only lengths are compared. Equal lengths mean the text from referenceStart
					// through the statement end found by FindClosingSquareBracket spans the whole trimmed line, so
					// the parenthesized reference is the entire statement.
					ReadOnlySpan<char> span = line.AsSpan().Slice(referenceStart, 1 + statementEnd - referenceStart);
					int length = span.Length;
					span = line.AsSpan().Trim();
					if (length == span.Length)
					{
						return true;
					}
				}
			}
			else
			{
				return true;
			}
		}
		if (qualifier.Length == 0 && scope == VariableScope.ClassLevel && ConversionSymbolTable.Instance.IsLocalVariable(name))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the name stands where a type is written rather than a value, so the caller rejects
	/// it. The cases are a known type followed by one of its specifiers, the type of a for-loop
	/// variable, a generic type argument, a cast, an operand of typeid(, a ".class" access, and a
	/// declaration where another identifier follows the name.
	/// </summary>
	private static bool IsTypeUsage(string line, FindEntry method, bool isField, char nextChar, int position, string name, int nameEnd, string previousWord)
	{
		// For methods this check applies only to MatchInComments methods.
		if (!isField)
		{
			if (method == null || !method.MatchInComments)
			{
				return false;
			}
		}
		// For "Color.RED", Color must be a data type in ConversionSymbolTable whose specifiers
		// include RED.
		if (nextChar == '.' && ConversionSymbolTable.Instance.IsDataType(name, out var knownType))
		{
			string nextWord = IdentifierHelper.GetIdentifierForwards(line, nameEnd + 1);
			if (nextWord.Length > 0 && knownType.ContainsSpecifier(nextWord))
			{
				return true;
			}
		}
		if (position > 1 && StatementHelpers.IsForVariableType(line, name, position))
		{
			return true;
		}
		// '\0' is used when the name starts the line and there is no previous character.
		char previousChar = ((position <= 0) ? '\0' : StringHelper.PreviousNonSpaceChar(line, position - 1));
		if (nameEnd < line.Length)
		{
			if (nextChar == '>' || nextChar == ',' || nextChar == '<')
			{
				// In "Map<Key, Value>", Key lies inside angle brackets with '<' before it and ','
				// after it, so it is a type argument.
				if (position > 0 && BracketHelper.IsInsideBrackets(line, position, BracketType.Angle) && (previousChar == '<' || previousChar == ','))
				{
					return true;
				}
			}
			else if (nextChar == ')' && position > 0 && previousChar == '(')
			{
				// This is the cast case. In "(Foo) bar" the name is enclosed by '(' and ')' and an
				// identifier that is not a keyword follows, so Foo is a type.
				int closeParen = line.IndexOf(')', nameEnd);
				if (closeParen + 1 < line.Length && IdentifierHelper.IsIdentifierStartChar(StringHelper.NextNonSpaceChar(line, closeParen + 1)) && !Keywords.IsKeyword(IdentifierHelper.GetQualifiedIdentifierForwards(line, closeParen + 1)))
				{
					return true;
				}
			}
		}
		// The tests below need position above 1, so a name at index 0 or 1 skips them.
		if (position > 1)
		{
			if (StringHelper.PreviousNonSpaceChar(line, position - 1) == '(' && StringHelper.EndsWithAt(line, position - 1, "typeid(", false, true))
			{
				return true;
			}
			if (nameEnd < line.Length && line[nameEnd] == '.' && StringHelper.StartsWithAt(line, nameEnd, ".class", false, true))
			{
				return true;
			}
			// A name with no word before it and a letter after it reads as "Type variable", as in
			// "Foo bar", and is rejected. An empty following word also rejects. Only "instanceof"
			// or "is" as the following word keeps it, as in "x instanceof Foo".
			if (previousWord.Length == 0 && IdentifierHelper.IsIdentifierLetter(nextChar))
			{
				string followingWord = IdentifierHelper.GetQualifiedIdentifierForwards(line, nameEnd);
				if (followingWord.Length == 0)
				{
					return true;
				}
				bool isTypeTest = false;
				if (!isTypeTest && (followingWord == "instanceof" || followingWord == "is"))
				{
					isTypeTest = true;
				}
				if (!isTypeTest)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Used only for MatchWholeWord entries. A candidate passes when the previous word is new, or
	/// when there is no previous word and the name is the this or base keyword at the start of the
	/// line. Every other case fails.
	/// </summary>
	private static bool FailsCallerCheck(string line, string previousWord, string name)
	{
		if (previousWord.Length == 0)
		{
			if (name == Keywords.ThisKeyword || name == Keywords.BaseName)
			{
				if (!StringHelper.StartsWithAt(line, 0, name, true, true))
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}
		else if (previousWord != Keywords.NewKeyword)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Cuts the first generic argument list at or after index from the caller's local line copy and
	/// reports whether it did. For "foo&lt;int&gt;(x)" with index 3, '&lt;' is at 3 and its '&gt;'
	/// at 7, so five characters go and the line becomes "foo(x)". Text before index keeps its
	/// positions, so position and nameEnd stay valid.
	/// </summary>
	private static bool RemoveGenericArguments(ref string line, int index, char nextChar)
	{
		if (index < line.Length && nextChar == '<')
		{
			int openAngle = line.IndexOf('<', index);
			int closeAngle = BracketHelper.FindClosingAngleBracket(line, openAngle);
			if (closeAngle > -1)
			{
				line = line.Remove(openAngle, 1 + closeAngle - openAngle);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shared rejection pipeline for all reference kinds; true means not a reference. It works on
	/// its own copy of line, which it may shorten by removing a generic list or a '*'. It then
	/// applies the assignment restriction, finds the previous word and reference start, runs the
	/// modifier and type-usage tests for unqualified names, and ends with the field or method
	/// tests. A null method with isField false skips the method-specific tests.
	/// </summary>
	public static bool FailsReferenceChecks(string line, int position, string name, string qualifier, bool isField, bool restrictToAssignment, CodeOrigin codeOrigin, VariableScope scope, FindEntry method, IReadOnlyList<Identifier> argumentTypes, bool compareArgumentTypes, bool compareUnqualifiedArgumentTypes, bool strictMode = false, bool allowParentheses = false)
	{
		int nameEnd = position + name.Length;
		char nextChar = StringHelper.NextNonSpaceChar(line, nameEnd);
		if (!isField && RemoveGenericArguments(ref line, nameEnd, nextChar))
		{
			// A generic argument list after a method name rejects the candidate unless the entry
			// exists, is not MatchInComments, and has Regex or MatchWholeWord set. Only then is
			// the character after the list re-read.
			if (method == null || method.MatchInComments)
			{
				return true;
			}
			if (!method.Regex && !method.MatchWholeWord)
			{
				return true;
			}
			nextChar = StringHelper.NextNonSpaceChar(line, nameEnd);
		}
		if (isField && nextChar == '*')
		{
			// The first '*' after the name is removed and the next character re-read, so the tests
			// below see what follows the '*'.
			int index = line.IndexOf('*', nameEnd);
			line = line.Remove(index, 1);
			nextChar = StringHelper.NextNonSpaceChar(line, nameEnd);
		}
		// Under restrictToAssignment, a method call must lie after the first '=' in the line's
		// code. A field before the '=' must be directly followed by '=' or ','. With no '=' at
		// all, the field must be followed by '\0', ';' or ','. For "x = foo();", foo at 4 follows
		// '=' at 2 and passes; "foo();" has no '=' and is rejected.
		if (restrictToAssignment)
		{
			if (isField)
			{
				int assignmentIndex = StringHelper.IndexOfCode(line, '=', 0);
				if (assignmentIndex > -1)
				{
					if (position < assignmentIndex && nextChar != '=' && nextChar != ',')
					{
						return true;
					}
				}
				else
				{
					switch (nextChar)
					{
					default:
						if (nextChar != ',')
						{
							return true;
						}
						break;
					case '\0':
					case ';':
						break;
					}
				}
			}
			else
			{
				int assignmentIndex = StringHelper.IndexOfCode(line, '=', 0);
				if (assignmentIndex == -1 || position < assignmentIndex)
				{
					return true;
				}
			}
		}
		int referenceStart;
		string previousWord;
		// A name at index 0 or 1 gets no previous word, so the modifier and caller tests see an
		// empty word.
		if (position <= 1)
		{
			previousWord = "";
			referenceStart = position;
		}
		else if (qualifier.Length > 0)
		{
			// With a qualifier, the reference starts at the qualifier. The previous word is read
			// before it only for MatchWholeWord entries; others get an empty word.
			referenceStart = StringExtensions.LastIndexOfOrdinal(line, qualifier, position - 1);
			previousWord = ((method == null || !method.MatchWholeWord) ? "" : IdentifierHelper.GetQualifiedIdentifierBackwards(line, referenceStart - 1));
		}
		else
		{
			previousWord = IdentifierHelper.GetQualifiedIdentifierBackwards(line, position - 1);
			referenceStart = position;
		}
		// Modifier and type-usage tests apply only to unqualified names.
		if (qualifier.Length == 0)
		{
			if (previousWord.Length > 0 && IsPrecededByModifier(line, previousWord, method, name, position))
			{
				return true;
			}
			if (IsTypeUsage(line, method, isField, nextChar, position, name, nameEnd, previousWord))
			{
				return true;
			}
		}
		if (isField)
		{
			if (FailsFieldChecks(line, nextChar, allowParentheses, position, referenceStart, qualifier, name, scope))
			{
				return true;
			}
		}
		else if (method != null)
		{
			if (method.MatchWholeWord && FailsCallerCheck(line, previousWord, name))
			{
				return true;
			}
			if (FailsMethodChecks(line, method, position, referenceStart, name, qualifier, nextChar, nameEnd, argumentTypes, allowParentheses, strictMode, compareArgumentTypes, compareUnqualifiedArgumentTypes, scope))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Splits a member expression into qualifier and member name. expression is trimmed for the
	/// caller and loses any trailing ".get(...)", which sets isGetterCall. A trailing index, call
	/// list and generic list are then cut off. The text after the last top-level '.' becomes the
	/// member when GetRightOperand confirms it is the whole right operand. For "obj.items.get(0)"
	/// the expression becomes "obj.items". If GetLeftOperand returns "obj", its length equals the
	/// three characters before the dot, so memberName is "items" and isQualified is true.
	/// </summary>
	public static void SplitMemberExpression(ref string expression, out string memberName, out string qualifier, out bool isQualified, out bool isGetterCall)
	{
		memberName = "";
		qualifier = "";
		isQualified = false;
		isGetterCall = false;
		expression = expression.Trim();
		if (expression.Length == 0)
		{
			return;
		}
		isGetterCall = StripGetterCall(ref expression);
		char firstChar = expression[0];
		// Anything not starting with an identifier or '(' yields empty results and is not cached.
		if (!IdentifierHelper.IsIdentifierStartChar(firstChar) && firstChar != '(')
		{
			return;
		}
		if (firstChar == '(')
		{
			int closeParen = BracketHelper.FindClosingBracket(expression, 0);
			// A leading group followed by an identifier, as in "(Foo) bar", is left unsplit.
			if (closeParen > -1 && closeParen < expression.Length - 1 && IdentifierHelper.IsIdentifierStartChar(StringHelper.NextNonSpaceChar(expression, closeParen + 1)))
			{
				return;
			}
		}
		// Both "::" and "->" become '.', so one search for the last dot covers all separators. The
		// cache still uses the unnormalized text as its key.
		string normalized = expression.Replace("::", ".").Replace("->", ".");
		if (referenceCache.TryGetValue(expression, out var cached))
		{
			qualifier = cached.Qualifier;
			isQualified = cached.IsQualified;
			memberName = cached.MemberName;
			return;
		}
		if (normalized.EndsWith(']'))
		{
			int openBracket = BracketHelper.FindOpeningSquareBracket(normalized, normalized.Length - 1);
			// An index whose '[' is at 0, or is missing, leaves nothing to split, so the method
			// returns without caching.
			if (openBracket > 0)
			{
				normalized = normalized.Substring(0, openBracket).TrimEnd();
			}
			else
			{
				return;
			}
		}
		if (normalized.EndsWith(')'))
		{
			int openParen = BracketHelper.FindOpeningBracket(normalized, normalized.Length - 1);
			if (openParen > 0)
			{
				normalized = normalized.Substring(0, openParen).TrimEnd();
			}
			else
			{
				return;
			}
		}
		if (normalized.Length > 0 && normalized.EndsWith('>'))
		{
			int openAngle = BracketHelper.FindOpeningAngleBracket(normalized, normalized.Length - 1);
			if (openAngle > -1)
			{
				normalized = normalized.Substring(0, openAngle).TrimEnd();
			}
		}
		int lastDot = StringHelper.LastIndexOfCode(normalized, '.', -1);
		if (lastDot > -1)
		{
			string lastPart = normalized.Substring(lastDot + 1);
			// The dot must split the whole expression at the top level; otherwise the results stay
			// empty apart from the cache entry.
			if (ExpressionHelper.GetRightOperand(normalized, lastDot, OperatorPrecedence.None) == lastPart)
			{
				memberName = IdentifierHelper.GetIdentifierForwards(lastPart, 0);
				qualifier = ExpressionHelper.GetLeftOperand(normalized, lastDot, OperatorPrecedence.None);
				if (qualifier.Length > 0)
				{
					int qualifierLength = qualifier.Length;
					ReadOnlySpan<char> prefix = normalized.AsSpan().Slice(0, lastDot);
					// The qualifier found by GetLeftOperand is shorter than the text before the dot, so
					// the expression is not a plain qualified member. memberName is cleared and
					// isQualified stays false.
					if (qualifierLength < prefix.Length)
					{
						memberName = "";
						referenceCache.TryAdd(expression, new ReferenceParts(qualifier, isQualified, memberName));
					}
					else
					{
						isQualified = true;
						// When the qualifier opens with '(' and NextNonSpaceChar from index 0 is
						// not '(', a group followed by more text is replaced by that text, so
						// "(Foo) obj" qualifies as "obj".
						if (qualifier[0] == '(' && StringHelper.NextNonSpaceChar(qualifier, 0) != '(')
						{
							int closeParen = BracketHelper.FindClosingBracket(qualifier, 0);
							if (closeParen > -1 && closeParen != qualifier.Length - 1 && closeParen + 1 < qualifier.Length)
							{
								qualifier = qualifier.Substring(closeParen + 1).Trim();
							}
						}
					}
				}
			}
		}
		else if (ExpressionHelper.GetRightOperand(normalized, -1, OperatorPrecedence.None) == normalized)
		{
			// With no dot, the whole text must be one operand, and its leading identifier becomes
			// the member name with no qualifier.
			memberName = IdentifierHelper.GetIdentifierForwards(normalized, 0);
		}
		referenceCache.TryAdd(expression, new ReferenceParts(qualifier, isQualified, memberName));
	}

	/// <summary>
	/// For "list.get(3)" the '(' is at 8 and ".get" ends just before it, so the expression becomes
	/// "list" and true is returned. "a.getX()" is left alone because the text before '(' ends in
	/// "getX".
	/// </summary>
	private static bool StripGetterCall(ref string expression)
	{
		if (expression.Length > 0 && expression.EndsWith(')'))
		{
			int openParen = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
			if (openParen > -1 && StringHelper.EndsWithAt(expression, openParen - 1, ".get", false, true))
			{
				int getterStart = StringExtensions.LastIndexOfOrdinal(expression, ".get", openParen);
				expression = expression.Substring(0, getterStart);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when expression ends in a call whose top-level argument count lies between minArguments
	/// and maxArguments, with the upper bound ignored when isVariadic. With bounds 1 to 2, "f(a)"
	/// passes, "f()" fails on the minimum and "f(a, b, c)" fails on the maximum. Any non-empty list
	/// fails when maxArguments is 0, even if variadic, and text not ending in ')' fails.
	/// </summary>
	public static bool HasArgumentCountInRange(string expression, int maxArguments, int minArguments, bool isVariadic, out bool isIndexed)
	{
		isIndexed = false;
		if (expression.Length == 0)
		{
			return false;
		}
		// isIndexed is set for any trailing ']', but the index is cut only when its '[' is after
		// index 0.
		if (expression.EndsWith(']'))
		{
			int openBracket = BracketHelper.FindOpeningSquareBracket(expression, expression.Length - 1);
			if (openBracket > 0)
			{
				expression = expression.Substring(0, openBracket).TrimEnd();
			}
			isIndexed = true;
		}
		if (expression.EndsWith(')'))
		{
			int openParen = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
			if (openParen == -1)
			{
				return false;
			}
			string argumentText = BracketHelper.GetBracketContents(expression, openParen);
			if (argumentText.Length == 0)
			{
				if (minArguments > 0)
				{
					return false;
				}
			}
			else
			{
				if (maxArguments == 0)
				{
					return false;
				}
				List<string> argumentList = StringHelper.SplitTopLevel(argumentText, ',', false);
				if (argumentList.Count < minArguments)
				{
					return false;
				}
				if (argumentList.Count > maxArguments && !isVariadic)
				{
					return false;
				}
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A trailing call is accepted only when StartsWithOrdinal matches name with "get" or "Get". Anything not
	/// ending in ')' is accepted.
	/// </summary>
	public static bool IsGetterOrNonCall(string expression, string name, out bool isIndexed)
	{
		isIndexed = false;
		if (expression.Length == 0)
		{
			return false;
		}
		// The trailing index is dropped so that an expression like "f()[0]" is judged by its call.
		if (expression.EndsWith(']'))
		{
			int openBracket = BracketHelper.FindOpeningSquareBracket(expression, expression.Length - 1);
			if (openBracket > 0)
			{
				expression = expression.Substring(0, openBracket).TrimEnd();
			}
			isIndexed = true;
		}
		if (expression.EndsWith(')'))
		{
			if (StringExtensions.StartsWithOrdinal(name, "get") || StringExtensions.StartsWithOrdinal(name, "Get"))
			{
				return true;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// True for non-empty text that does not end in a call once a trailing index is removed.
	/// "arr[0]" gives true with isIndexed set, and "f()[0]" gives false.
	/// </summary>
	public static bool IsNonCallExpression(string expression, out bool isIndexed)
	{
		isIndexed = false;
		if (expression.Length == 0)
		{
			return false;
		}
		if (expression.EndsWith(']'))
		{
			int openBracket = BracketHelper.FindOpeningSquareBracket(expression, expression.Length - 1);
			if (openBracket > 0)
			{
				expression = expression.Substring(0, openBracket).TrimEnd();
			}
			isIndexed = true;
		}
		if (expression.EndsWith(')'))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when the qualifier is an enum type, the name is neither called nor assigned, it is not
	/// ToString or GetEnumerator, and the character two before the name is not ')'. The callers
	/// then reject the reference. For "Color.Red" at position 6, line[4] is 'r', so with Color an
	/// enum the result is true.
	/// </summary>
	private static bool IsQualifiedByTypeName(string line, string qualifier, string name, int position)
	{
		char nextChar = ((position + name.Length < line.Length) ? StringHelper.NextNonSpaceChar(line, position + name.Length) : '\0');
		switch (nextChar)
		{
		case '(':
		case '=':
			break;
		default:
			if (position > 1 && line[position - 2] != ')' && name != "ToString" && name != "GetEnumerator" && ConversionSymbolTable.Instance.IsEnumType(qualifier))
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Decides whether the qualifier refers to containingType or a related type. At class level,
	/// the static path accepts the type's own name, this or base, an expression whose type matches,
	/// or one of typeParameters. The instance path accepts this, base when typeParameters is
	/// non-empty, or an expression whose type matches EnclosingTypes.Instance.QualifiedClassName or
	/// inherits from outerType. In other scopes, the qualifier's generic arity must agree with
	/// typeParameterCount, and its type must equal, inherit from or implement containingType.
	/// </summary>
	public static bool IsQualifierOfContainingType(VariableScope scope, string containingType, int typeParameterCount, IReadOnlyList<string> typeParameters, bool isStatic, string qualifier, string outerType, CodeOrigin codeOrigin, FindEntry method)
	{
		if (qualifier.Length == 0)
		{
			return false;
		}
		// A qualifier ending in ')' is a call result, which the static path never accepts.
		if (isStatic && qualifier.EndsWith(')'))
		{
			return false;
		}
		bool checkQualifierType = true;
		if (scope == VariableScope.ClassLevel)
		{
			if (isStatic)
			{
				if (TypeLookup.NamesMatch(qualifier, containingType))
				{
					return true;
				}
				if (checkQualifierType)
				{
					if (qualifier == Keywords.ThisKeyword || qualifier == Keywords.BaseName)
					{
						return true;
					}
					if (TypeLookup.TryGetExpressionType(qualifier, out string qualifierName, out string _, out string _, true, false) && TypeLookup.NamesMatch(qualifierName, containingType))
					{
						return true;
					}
				}
				if (typeParameters != null)
				{
					// Type parameters are checked from last to first, and any match is accepted.
					for (int index = typeParameters.Count - 1; index >= 0; index--)
					{
						if (TypeLookup.NamesMatch(qualifier, typeParameters[index]))
						{
							return true;
						}
					}
				}
				return false;
			}
			if (qualifier == Keywords.ThisKeyword)
			{
				return true;
			}
			// Outside the static path, super qualifies only when type parameters exist.
			if (qualifier == Keywords.BaseName && typeParameters != null && typeParameters.Count > 0)
			{
				return true;
			}
			if (TypeLookup.TryGetExpressionType(qualifier, out string parsedName, out string parsedArguments, out string parsedSuffix, true, false))
			{
				if (TypeLookup.NamesMatch(parsedName, EnclosingTypes.Instance.QualifiedClassName))
				{
					return true;
				}
				int arity = ((parsedArguments.Length <= 0) ? 0 : TypeArgumentLogic.CountArguments(parsedArguments));
				if (ConversionSymbolTable.Instance.InheritsFrom(parsedName, arity, outerType, typeParameterCount))
				{
					return true;
				}
			}
			return false;
		}
		if (isStatic)
		{
			string baseName;
			if (qualifier.EndsWith('>'))
			{
				// Generic arity must agree. With typeParameterCount 0, "List<T>" is rejected, and
				// with typeParameterCount 1, plain "List" is rejected.
				if (typeParameterCount == 0)
				{
					return false;
				}
				int angleIndex = qualifier.IndexOf('<');
				if (angleIndex <= -1)
				{
					return false;
				}
				baseName = qualifier.Substring(0, angleIndex).TrimEnd();
			}
			else
			{
				if (typeParameterCount > 0)
				{
					return false;
				}
				baseName = qualifier;
			}
			if (TypeLookup.NamesMatch(baseName, containingType))
			{
				return true;
			}
			// Inheritance is checked with arity 0 for the stripped base name.
			if (ConversionSymbolTable.Instance.InheritsFrom(baseName, 0, containingType, typeParameterCount))
			{
				return true;
			}
			if (!checkQualifierType)
			{
				return false;
			}
		}
		if (!isStatic || checkQualifierType)
		{
			if (TypeLookup.TryGetExpressionType(qualifier, out string typeName, out string typeArguments, out string typeSuffix, false, false))
			{
				int arity = ((typeArguments.Length <= 0) ? 0 : TypeArgumentLogic.CountArguments(typeArguments));
				// Any suffix text reported by TryGetExpressionType rejects the qualifier. So does
				// an argument list that is present when typeParameterCount is 0 or absent when it
				// is positive.
				if (typeSuffix.Length > 0)
				{
					return false;
				}
				if (typeParameterCount == 0 && typeArguments.Length > 0)
				{
					return false;
				}
				if (typeParameterCount > 0 && typeArguments.Length == 0)
				{
					return false;
				}
				if (TypeLookup.NamesMatch(typeName, containingType))
				{
					return true;
				}
				if (ConversionSymbolTable.Instance.InheritsFrom(typeName, arity, containingType, typeParameterCount))
				{
					return true;
				}
				if (ConversionSymbolTable.Instance.ImplementsType(typeName, arity, containingType))
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	// ConversionLifecycle ends a conversion with Complete.
	public static void Complete() => ClearCaches();

	// Names the symbol records and the method manglers use for the reference tests above.
	public static bool FindMethodInvocation(string line, string name, int position, VariableScope scope, string containingType, int typeParameterCount, IReadOnlyList<string> typeParameters, out string qualifier, out int referenceStart, out int referenceEnd, out string arguments, bool skipTypeCheck, string outerType, FindEntry method, bool restrictToAssignment, CodeOrigin codeOrigin, IReadOnlyList<Identifier> argumentTypes, bool compareArgumentTypes, bool compareUnqualifiedArgumentTypes, bool strictMode = false, bool allowParentheses = false) => IsMethodReference(line, name, position, scope, containingType, typeParameterCount, typeParameters, out qualifier, out referenceStart, out referenceEnd, out arguments, skipTypeCheck, outerType, method, restrictToAssignment, codeOrigin, argumentTypes, compareArgumentTypes, compareUnqualifiedArgumentTypes, strictMode, allowParentheses);
	/// <summary>
	/// Forwards every argument unchanged to IsFieldReference.
	/// </summary>
	public static bool FindFieldReference(string line, string name, int position, VariableScope scope, bool isStatic, string containingType, int typeParameterCount, IReadOnlyList<string> typeParameters, out string qualifier, out int referenceStart, out int referenceEnd, bool skipTypeCheck, string outerType, bool restrictToAssignment, CodeOrigin codeOrigin, bool allowParentheses = false) => IsFieldReference(line, name, position, scope, isStatic, containingType, typeParameterCount, typeParameters, out qualifier, out referenceStart, out referenceEnd, skipTypeCheck, outerType, restrictToAssignment, codeOrigin, allowParentheses);
	/// <summary>
	/// Forwards every argument unchanged to IsLocalReference.
	/// </summary>
	public static bool IsReferenceAt(string line, string name, int position, bool restrictToAssignment, bool allowParentheses = false) => IsLocalReference(line, name, position, restrictToAssignment, allowParentheses);
}
