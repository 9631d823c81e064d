/*
 * Rewrites one line of source text in place (passed by ref) by changing the shape of calls:
 * renaming methods, turning a free function into a method or member call and back, turning getter
 * and setter calls into indexers or assignments, and turning calls into static_cast or
 * construct-then-call forms. Most methods follow the same path. They find a match, check
 * AppCore.CancellationRequested, locate the opening parenthesis, find its closing bracket, count
 * the top-level comma-separated arguments, and replace the matched span with ReplaceAt. Each loop
 * resumes its search one character after the previous hit, in the already rewritten line. The only
 * outside state read is AppCore, LanguageSettings and ConversionSymbolTable. The one-line members
 * at the end forward to the methods above under other names.
 */
using System;
using System.Collections.Generic;

internal static class FunctionReplacement
{
	public const string AnyType = "<any>";

	/// <summary>
	/// Renames only the method name. The text at position must begin with '.' + methodName, and the
	/// replacement starts at position + 1, so the dot is kept. For example, "s.length()" at
	/// position 1 with "length" → "size" becomes "s.size()". A position at or past the end returns
	/// false without testing the text.
	/// </summary>
	public static bool ReplaceMethodNameAt(ref string line, int position, string methodName, string replacement)
	{
		if (position < line.Length && StringHelper.StartsWithAt(line, position, '.' + methodName, false, true))
		{
			line = StringExtensions.ReplaceAt(line, position + 1, methodName.Length, replacement);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Like ReplaceMethodNameAt, but the name must be followed directly by '(' and the argument
	/// count must match. Empty parentheses match only argumentCount 0. For example, "a.get(i, f(j,
	/// k))" has 2 top-level arguments, because SplitTopLevel does not split inside the inner call.
	/// </summary>
	public static bool ReplaceMethodNameWithArgumentCountAt(ref string line, int position, string methodName, string replacement, int argumentCount)
	{
		if (line.IndexOf('(') > -1 && position < line.Length && StringHelper.StartsWithAt(line, position, '.' + methodName + '(', false, true))
		{
			// The pattern matched at position ends with '(', so the first '(' at or after position
			// is the one right after the method name.
			int beginParenPos = line.IndexOf('(', position);
			string arguments = BracketHelper.GetBracketContents(line, beginParenPos);
			if (arguments.Length == 0 && argumentCount > 0)
				return false;

			if (arguments.Length > 0 && argumentCount == 0)
				return false;

			if (arguments.Length == 0 && argumentCount == 0 || (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == argumentCount))
			{
				line = StringExtensions.ReplaceAt(line, position + 1, methodName.Length, replacement);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Turns a one-argument function call into a call on the argument. The span from the function
	/// name through the closing parenthesis is replaced. Calls with zero or several arguments are
	/// left unchanged.
	/// </summary>
	public static void ReplaceFunctionWithMethod(ref string line, string functionName, string methodName)
	{
		// Starting at -1 makes the first search begin at index 0. Later searches restart one
		// character past the last hit, so text produced by a rewrite is searched again. For
		// example, if IsIdentifier rejects "f(x)", then "f(f(x))" with method m first becomes
		// "(f(x)).m()" and then "(x.m()).m()".
		int searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
		{
			// On cancellation the line keeps whatever rewrites were already made.
			if (AppCore.CancellationRequested)
				return;

			int posOfType = ExpressionHelper.FindCallParenthesis(line, searchBeginPos, functionName, out string variableName);

			if (posOfType > -1)
			{
				// Find the end of the method arguments.
				int endParen = BracketHelper.FindClosingBracket(line, posOfType);
				if (endParen > -1)
				{
					// Get the arguments.
					string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);

					if (arguments.Length > 0)
					{
						List<string> parameters = StringHelper.SplitTopLevel(arguments, ',', false);
						if (parameters.Count == 1)
						{
							// Arguments that pass IdentifierHelper.IsIdentifier are used as they are. Any other
							// argument is parenthesised so the '.' applies to the whole
							// expression, e.g. f(a + b) becomes (a + b).m().
							if (IdentifierHelper.IsIdentifier(arguments))
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments + '.' + methodName + "()");
							else
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, '(' + arguments + ")." + methodName + "()");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same search and span as the other ReplaceFunctionWithMethod. When the argument is not an
	/// identifier, a non-empty wrapper becomes the function applied to it. For example, with
	/// wrapper "W", f(a + b) becomes W(a + b).m(), unless the expression's primitive type equals
	/// argumentType, in which case it becomes a + b.m().
	/// </summary>
	public static void ReplaceFunctionWithMethod(ref string line, string functionName, string methodName, PrimitiveType argumentType, string wrapper)
	{
		int searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return;

			int posOfType = ExpressionHelper.FindCallParenthesis(line, searchBeginPos, functionName, out string variableName);

			if (posOfType > -1)
			{
				// Find the end of the method arguments.
				int endParen = BracketHelper.FindClosingBracket(line, posOfType);
				if (endParen > -1)
				{
					// Get the arguments.
					string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);

					if (arguments.Length > 0)
					{
						List<string> parameters = StringHelper.SplitTopLevel(arguments, ',', false);
						if (parameters.Count == 1)
						{
							// Checks are made in order: the IsIdentifier test, then a matching argument
							// type, then the wrapper if one is given, and only then plain
							// parentheses.
							if (IdentifierHelper.IsIdentifier(arguments))
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments + '.' + methodName + "()");
							else if (TypeLookup.GetExpressionPrimitiveType(arguments) == argumentType)
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments + '.' + methodName + "()");
							else if (wrapper.Length > 0)
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, wrapper + '(' + arguments + ")." + methodName + "()");
							else
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, '(' + arguments + ")." + methodName + "()");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as the wrapper overload of ReplaceFunctionWithMethod, except that memberName is
	/// appended without "()", so the result is a member access. For example, f(x) becomes x.len.
	/// </summary>
	public static void ReplaceFunctionWithMember(ref string line, string functionName, string memberName, PrimitiveType argumentType, string wrapper)
	{
		int searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return;

			int posOfType = ExpressionHelper.FindCallParenthesis(line, searchBeginPos, functionName, out string variableName);

			if (posOfType > -1)
			{
				// Find the end of the method arguments.
				int endParen = BracketHelper.FindClosingBracket(line, posOfType);
				if (endParen > -1)
				{
					// Get the arguments.
					string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);

					if (arguments.Length > 0)
					{
						List<string> parameters = StringHelper.SplitTopLevel(arguments, ',', false);
						if (parameters.Count == 1)
						{
							if (IdentifierHelper.IsIdentifier(arguments))
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments + '.' + memberName);
							else if (TypeLookup.GetExpressionPrimitiveType(arguments) == argumentType)
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments + '.' + memberName);
							else if (wrapper.Length > 0)
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, wrapper + '(' + arguments + ")." + memberName);
							else
								line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, '(' + arguments + ")." + memberName);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces only the function name and keeps the argument list, for every call whose top-level
	/// argument count equals argumentCount. Returns true if at least one call was rewritten.
	/// </summary>
	public static bool ReplaceFunctionName(ref string line, string functionName, string replacement, int argumentCount)
	{
		// A line without any '(' cannot contain a call, so it is rejected before any search.
		if (line.IndexOf('(') == -1)
			return false;

		bool foundFunction = false;
		int searchBeginPos = -1;
		while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return false;

			int posOfType = ExpressionHelper.FindCallParenthesis(line, searchBeginPos, functionName, out string variableName);

			if (posOfType > -1)
			{
				string arguments = BracketHelper.GetBracketContents(line, posOfType);
				// A count mismatch skips only this occurrence with continue, and the search goes
				// on to later occurrences on the line.
				if (arguments.Length == 0 && argumentCount > 0)
					continue;

				if (arguments.Length > 0 && argumentCount == 0)
					continue;

				if (arguments.Length == 0 && argumentCount == 0 || (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == argumentCount))
				{
					// The test depends only on functionName and the language settings, not on the
					// match. So a plain name that the symbol table reports as a method makes the
					// method return false at the first qualifying call, before that call is
					// rewritten. A name containing '.', or, in C++, one containing ':', skips the
					// test.
					if (functionName.IndexOf('.') == -1 && (!LanguageSettings.IsCpp || functionName.IndexOf(':') <= -1) && ConversionSymbolTable.Instance.IsMethod(functionName))
						return false;

					line = StringExtensions.ReplaceAt(line, searchBeginPos, functionName.Length, replacement);
					foundFunction = true;
				}
			}
		}

		return foundFunction;
	}

	/// <summary>
	/// Turns zero-argument calls such as "a.size()" into "len(a)". It runs one pass for '.' calls
	/// and a second pass for "-&gt;" calls. For example, in "a.size()" the hit is at 1, the
	/// qualifier is "a" starting at 0, and "()" is at 6, so the end is 7 and the span length is 8,
	/// giving "len(a)".
	/// </summary>
	public static bool ReplaceMethodWithFunction(ref string line, string methodName, string functionName)
	{
		// A line with no '.' returns false here, before the "->" pass runs.
		if (line.IndexOf('.') == -1)
			return false;

		bool foundFunction = false;
		int searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfCode(line, '.' + methodName + "()", searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return false;

			string qualifier = ExpressionHelper.GetLeftOperand(line, searchBeginPos, OperatorPrecedence.None).Trim();
			if (qualifier.Length > 0)
			{
				// The qualifier is found by searching backwards from the hit, so the span starts
				// where the left operand text begins.
				int beginExpressionPos = StringExtensions.LastIndexOfOrdinal(line, qualifier, searchBeginPos);
				// The "()" is part of the searched pattern, so its first occurrence after the hit
				// belongs to this call. The +1 points at its ')'.
				int endExpressionPos = StringExtensions.IndexOfOrdinal(line, "()", searchBeginPos) + 1;
				line = StringExtensions.ReplaceAt(line, beginExpressionPos, 1 + endExpressionPos - beginExpressionPos, functionName + '(' + qualifier.Trim() + ')');
				foundFunction = true;
			}
		}

		// The search position is reset because the '.' pass may have changed the line's length.
		searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfCode(line, "->" + methodName + "()", searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return false;

			string qualifier = ExpressionHelper.GetLeftOperand(line, searchBeginPos, OperatorPrecedence.None).Trim();
			if (qualifier.Length > 0)
			{
				int beginExpressionPos = StringExtensions.LastIndexOfOrdinal(line, qualifier, searchBeginPos);
				int endExpressionPos = StringExtensions.IndexOfOrdinal(line, "()", searchBeginPos) + 1;
				line = StringExtensions.ReplaceAt(line, beginExpressionPos, 1 + endExpressionPos - beginExpressionPos, functionName + '(' + qualifier.Trim() + ')');
				foundFunction = true;
			}
		}

		return foundFunction;
	}

	/// <summary>
	/// Replaces a call with empty parentheses by a bare name. For example, "now()" with replacement
	/// "Now" becomes "Now". Calls that have arguments are left as they are.
	/// </summary>
	public static bool ReplaceParameterlessFunction(ref string line, string functionName, string replacement)
	{
		bool foundFunction = false;
		int searchBeginPos = -1;

		while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
				return false;

			int posOfType = ExpressionHelper.FindCallParenthesis(line, searchBeginPos, functionName, out string variableName);

			if (posOfType > -1)
			{
				// Find the end of the method arguments.
				int endParen = BracketHelper.FindClosingBracket(line, posOfType);

				if (endParen > -1)
				{
					string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);
					if (arguments.Length == 0)
					{
						// The parentheses are removed before the name is replaced. They lie after
						// the name, so removing them leaves searchBeginPos valid, whereas
						// replacing the name first would shift posOfType whenever the lengths
						// differ.
						line = line.Remove(posOfType, 1 + endParen - posOfType);
						line = StringExtensions.ReplaceAt(line, searchBeginPos, functionName.Length, replacement);
						foundFunction = true;
					}
				}
			}
		}

		return foundFunction;
	}

	/// <summary>
	/// At position, rewrites variableName.methodName(arg) as variableName[arg], trimming the
	/// argument. For example, "list.get(i + 1)" becomes "list[i + 1]".
	/// </summary>
	public static bool ReplaceGetMethodWithIndexer(ref string line, string variableName, int position, string methodName)
	{
		if (StringHelper.StartsWithAt(line, position, variableName + '.' + methodName + '(', false, true))
		{
			// position + variableName.Length + 1 + methodName.Length is exactly the index of the
			// '(' that the matched prefix ends with.
			int beginParenPos = line.IndexOf('(', position + variableName.Length + 1 + methodName.Length);

			// Find the end of the method arguments.
			int endParen = BracketHelper.FindClosingBracket(line, beginParenPos);
			if (endParen > -1)
			{
				// Get the arguments.
				string arguments = BracketHelper.GetBracketContents(line, beginParenPos, endParen);
				if (arguments.Length > 0)
				{
					List<string> args = StringHelper.SplitTopLevel(arguments, ',', false);
					if (args.Count == 1)
						line = StringExtensions.ReplaceAt(line, position, 1 + endParen - position, variableName + '[' + args[0].Trim() + ']');
				}
			}

			// Returns true whenever the prefix matched, even if nothing was rewritten because of a
			// missing closing bracket or zero or several arguments.
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rewrites a one-argument setter call that ends the line as an assignment to propertyName.
	/// With an empty qualifierName, it first looks for ".methodName(" anywhere in the line, and
	/// otherwise requires the line to begin with "methodName(".
	/// </summary>
	public static bool ReplaceSetterWithAssignment(ref string line, string qualifierName, string methodName, string propertyName)
	{
		int methodPos = StringHelper.IndexOfCode(line, qualifierName + '.' + methodName + "(", 0, true);
		bool hasQualifier;
		if (methodPos == -1 && qualifierName.Length == 0)
		{
			// We didn't find the method with its qualifier, so now try it without the qualifier.

			if (!StringHelper.StartsWithAt(line, 0, methodName + '(', true, false))
				return false;
			// Example without a qualifier: "setX(5);" gives methodPos 0, and the '(' is searched
			// from 0 + 4. The result is "X = 5;".
			methodPos = StringHelper.IndexOfCode(line, methodName + '(', 0, true);
			hasQualifier = false;
		}
		else
		{
			if (qualifierName.Length > 0)
			{
				if (!StringHelper.StartsWithAt(line, 0, qualifierName + '.' + methodName + '(', true, false))
					return false;
			}
			else
			{
				// Here qualifierName is empty and methodPos points at the '.', so the left operand
				// in front of it has to begin the line.
				string qualifier = ExpressionHelper.GetLeftOperand(line, methodPos, OperatorPrecedence.None);
				if (qualifier.Length > 0 && !StringHelper.StartsWithAt(line, 0, qualifier + '.' + methodName + '(', true, false))
					return false;
			}
			hasQualifier = true;
		}

		if (methodPos > -1)
		{
			int beginParenPos;
			if (hasQualifier)
				beginParenPos = line.IndexOf('(', methodPos + qualifierName.Length + 1 + methodName.Length);
			else
				beginParenPos = line.IndexOf('(', methodPos + methodName.Length);
			// Find the end of the method arguments.
			int endParen = BracketHelper.FindClosingBracket(line, beginParenPos);
			if (endParen > -1)
			{
				// Get the arguments.
				string arguments = BracketHelper.GetBracketContents(line, beginParenPos, endParen);
				if (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == 1)
				{
					bool getMethod = false;
					// Only a call whose ')' is the second-to-last character is rewritten, i.e.
					// exactly one character such as ';' follows it. For example, in "a.setX(5);"
					// (length 10) the ')' is at 8.
					if (endParen == line.Length - 2)
						getMethod = true;

					if (getMethod)
					{
						if (hasQualifier)
							line = StringExtensions.ReplaceAt(line, methodPos, 1 + endParen - methodPos, qualifierName + '.' + propertyName + " = " + arguments);
						else
							line = StringExtensions.ReplaceAt(line, methodPos, 1 + endParen - methodPos, propertyName + " = " + arguments);
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Rewrites variableName.methodName(i, x) ending the line as variableName[i] = x. For example,
	/// "a.set(i, x);" becomes "a[i] = x;". As with the setter rule above, ')' must be the
	/// second-to-last character.
	/// </summary>
	public static bool ReplaceSetMethodWithIndexer(ref string line, string variableName, string methodName)
	{
		if (line.IndexOf('.') == -1)
			return false;

		int methodPos = StringHelper.IndexOfCode(line, variableName + '.' + methodName + '(', 0, true);
		if (methodPos > -1)
		{
			int beginParenPos = line.IndexOf('(', methodPos + variableName.Length + 1 + methodName.Length);
			// Find the end of the method arguments.
			int endParen = BracketHelper.FindClosingBracket(line, beginParenPos);
			if (endParen > -1)
			{
				// Get the arguments.
				string arguments = BracketHelper.GetBracketContents(line, beginParenPos, endParen);
				if (arguments.Length > 0)
				{
					List<string> args = StringHelper.SplitTopLevel(arguments, ',', false);
					if (args.Count == 2)
					{
						bool setMethod = false;
						if (endParen == line.Length - 2)
							setMethod = true;

						if (setMethod)
							line = StringExtensions.ReplaceAt(line, methodPos, 1 + endParen - methodPos, variableName + '[' + args[0].Trim() + "] = " + args[1].Trim());
					}
				}
			}

			// Returns true once the call text is found, whether or not the argument count and
			// position allowed the rewrite.
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes the function name and its parentheses, keeping just the argument text, when the
	/// top-level argument count equals argumentCount. For example, with count 2, "g(f(a, b))"
	/// becomes "g(a, b)". With count 0 and empty parentheses, the call disappears.
	/// </summary>
	public static void ReplaceFunctionWithArguments(ref string line, string functionName, int argumentCount, bool exactMatch)
	{
		if (line.IndexOf('(') > -1)
		{
			int searchBeginPos = -1;
			while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, exactMatch)) > -1)
			{
				if (AppCore.CancellationRequested)
					return;

				int nextPos = searchBeginPos + functionName.Length;
				// The call is rewritten only when NextNonSpaceChar gives '(' at the position right after the
				// name.
				if (nextPos < line.Length && StringHelper.NextNonSpaceChar(line, nextPos) == '(')
				{
					// NextNonSpaceChar found '(' after the name, so the first '(' from
					// searchBeginPos is this call's own parenthesis.
					int posOfType = line.IndexOf('(', searchBeginPos);
					// Find the end of the method arguments.
					int endParen = BracketHelper.FindClosingBracket(line, posOfType);
					if (endParen > -1)
					{
						// Get the arguments.
						string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);
						if (arguments.Length == 0 && argumentCount == 0 || (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == argumentCount))
							line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, arguments);
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the function name with static_cast&lt;typeName&gt;, keeping the parenthesised
	/// argument.
	/// </summary>
	public static void ReplaceFunctionWithStaticCast(ref string line, string functionName, string typeName, bool exactMatch = true)
	{
		if (line.IndexOf('(') > -1)
		{
			// The search runs from the end of the line backwards. Each rewrite changes only text
			// at or after its match, so the positions still to be searched, which lie before it,
			// stay valid. The loop ends once a match is at index 0.
			int searchBeginPos = line.Length;
			while (searchBeginPos > 0 && (searchBeginPos = StringHelper.LastIndexOfCode(line, functionName, searchBeginPos - 1, exactMatch)) > -1)
			{
				if (AppCore.CancellationRequested)
					return;

				if (StringHelper.NextNonSpaceChar(line, searchBeginPos + functionName.Length) == '(')
				{
					int posOfType = line.IndexOf('(', searchBeginPos);
					// Find the end of the method arguments.
					int endParen = BracketHelper.FindClosingBracket(line, posOfType);
					// When the call is followed by '.', the whole cast is wrapped in parentheses.
					// For example, "f(x).y": ")" goes in at 3 and "(" at 0, giving "(f(x)).y". The
					// name then moves to 1, and the result is "(static_cast<T>(x)).y".
					if (endParen > -1 && line.Length > endParen + 1 && line[endParen + 1] == '.')
					{
						line = line.Insert(endParen, ")");
						line = line.Insert(searchBeginPos, "(");
						searchBeginPos++;
					}

					// The name is replaced even when no closing bracket was found; only the
					// wrapping depends on it.
					line = StringExtensions.ReplaceAt(line, searchBeginPos, functionName.Length, "static_cast<" + typeName + ">");
				}
			}
		}
	}

	/// <summary>
	/// Rewrites f(args) as (new typeName(args)).methodName, with no call parentheses after
	/// methodName. For example, f(a, b) with count 2 becomes "(new Foo(a, b)).run". An
	/// argumentCount of 0 or less accepts empty parentheses.
	/// </summary>
	public static void ReplaceFunctionWithConstructedMethod(ref string line, string functionName, string methodName, string typeName, int argumentCount)
	{
		if (line.IndexOf('(') > -1)
		{
			int searchBeginPos = -1;
			while ((searchBeginPos = StringHelper.IndexOfWord(line, functionName, searchBeginPos + 1, true)) > -1)
			{
				if (AppCore.CancellationRequested)
					return;

				if (StringHelper.NextNonSpaceChar(line, searchBeginPos + functionName.Length) == '(')
				{
					int posOfType = line.IndexOf('(', searchBeginPos);
					// Find the end of the method arguments.
					int endParen = BracketHelper.FindClosingBracket(line, posOfType);
					if (endParen != -1)
					{
						string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);
						if (arguments.Length == 0 && argumentCount <= 0 || (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == argumentCount))
							line = StringExtensions.ReplaceAt(line, searchBeginPos, 1 + endParen - searchBeginPos, "(new " + typeName + '(' + arguments + "))." + methodName);
					}
				}
			}
		}
	}

	/// <summary>
	/// The inverse of ReplaceFunctionWithConstructedMethod: it finds NewKeyword + " " + typeName +
	/// "(" (case-sensitive unless the language is case-insensitive) followed by .methodName, and
	/// rewrites it as functionName(args).
	/// </summary>
	public static void ReplaceConstructedMethodWithFunction(ref string line, string methodName, string functionName, string typeName, int argumentCount)
	{
		if (line.IndexOf('(') > -1)
		{
			int searchBeginPos = -1;
			while ((searchBeginPos = StringHelper.IndexOfWord(line, Keywords.NewKeyword + " " + typeName + '(', searchBeginPos + 1, !LanguageSettings.IsCaseInsensitive)) > -1)
			{
				if (AppCore.CancellationRequested)
					return;

				int posOfType = line.IndexOf('(', searchBeginPos);
				// Find the end of the method arguments.
				int endParen = BracketHelper.FindClosingBracket(line, posOfType);
				if (endParen != -1 && endParen + 1 < line.Length)
				{
					int startPos;
					// Two forms are accepted. "new T(a).m" starts at the keyword. "(new T(a)).m"
					// is accepted only when the character before the keyword is '(', and then
					// starts at that parenthesis. Anything else moves on to the next match.
					if (StringHelper.StartsWithAt(line, endParen + 1, '.' + methodName, false, true))
						startPos = searchBeginPos;
					else if (StringHelper.StartsWithAt(line, endParen + 1, ")." + methodName, false, true) && StringHelper.PreviousNonSpaceChar(line, searchBeginPos - 1) == '(')
						startPos = line.LastIndexOf('(', searchBeginPos);
					else
						continue;

					// The span ends just after the first methodName after the closing bracket. For
					// example, with NewKeyword as new, "(new Foo(a)).run" gives start 0, endParen
					// 10, and end 13 + 3 = 16, which becomes "fn(a)".
					int posAfterLastQualifier = StringExtensions.IndexOfOrdinal(line, methodName, endParen) + methodName.Length;

					string arguments = BracketHelper.GetBracketContents(line, posOfType, endParen);
					if (arguments.Length == 0 && argumentCount <= 0 || (arguments.Length > 0 && StringHelper.SplitTopLevel(arguments, ',', false).Count == argumentCount))
						line = StringExtensions.ReplaceAt(line, startPos, posAfterLastQualifier - startPos, functionName + '(' + arguments + ')');
				}
			}
		}
	}

	// Names the other converter files use for the members above.
	public static bool ReplaceMethod(ref string line, int position, string methodName, string replacement) => ReplaceMethodNameAt(ref line, position, methodName, replacement);
	public static bool ReplaceMethodWithArgCount(ref string line, int position, string methodName, string replacement, int argumentCount) => ReplaceMethodNameWithArgumentCountAt(ref line, position, methodName, replacement, argumentCount);
	public static bool ReplaceGetterWithIndexer(ref string line, string variableName, int position, string methodName) => ReplaceGetMethodWithIndexer(ref line, variableName, position, methodName);
	public static bool ReplaceSetterWithIndexer(ref string line, string variableName, string methodName) => ReplaceSetMethodWithIndexer(ref line, variableName, methodName);
	/// <summary>
	/// ReplaceStaticMethod maps to ReplaceFunctionName, which keeps the argument list.
	/// ReplaceInstanceMethodWithStatic and ReplaceStaticCall map to the construct and dot-call
	/// rewrites respectively.
	/// </summary>
	public static bool ReplaceStaticMethod(ref string line, string functionName, string replacement, int argumentCount) => ReplaceFunctionName(ref line, functionName, replacement, argumentCount);
	public static void ReplaceInstanceMethodWithStatic(ref string line, string functionName, string methodName, string typeName, int argumentCount) => ReplaceFunctionWithConstructedMethod(ref line, functionName, methodName, typeName, argumentCount);
	public static bool ReplaceStaticCall(ref string line, string methodName, string functionName) => ReplaceMethodWithFunction(ref line, methodName, functionName);
}
