/*
 * Registers the conversion's issue messages, converts Java type names to C++ names, decides which
 * types count as value types, and tracks the state of each open block while source lines are
 * converted. JavaToCPlusMessages fills a dictionary keyed by ConversionIssue with comment text and
 * a kind. JavaToCPlusTypes splits a type expression into name, generic arguments, array size and
 * remainder, then converts the name through a primitive map, HardCodedSolutions and the symbol
 * table. BlockState is built per block and rewrites string switches into if/else-if chains by
 * editing the shared lines list, overwriting consumed lines with "ignore". ProcessSwitchLine must
 * run before ProcessCaseLine or ProcessDefaultLine, because they read the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;
using LorriVik;

internal static class JavaToCPlusMessages
{
	/// <summary>
	/// The three other registrars run first, then this method adds its own entries; Dictionary.Add
	/// throws on a duplicate key, so an issue already added by one of them would make this method
	/// fail.
	/// </summary>
	public static void AddMessages(Dictionary<ConversionIssue, ConvertComment> messages)
	{
		ConversionNotes.RegisterMessages(messages);
		JavaConversionMessages.AddMessages(messages);
		LanguageFeatureMessages.AddMessages(messages);

		messages.Add(ConversionIssue.NotAllowedToSpecifyArgumentIndexInFormatSpecifiers, new ConvertComment("Unlike Java, C++ does not allow you to specify the argument index (e.g., ...) in format specifiers:", ConversionCommentKind.Task, false));
		// The product name is concatenated when the entry is built, so the text holds whatever
		// AppCore.CurrentProductName returns at the time AddMessages runs.
		messages.Add(ConversionIssue.EnumMemberValueSpecificClassBody, new ConvertComment("Enum value-specific class bodies are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.EnumMemberLambdaInConstructorCall, new ConvertComment("Enum value constructions containing lambdas are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.StaticInitializerButNoClass, new ConvertComment("This static initializer block is converted to a static constructor, but there is no current class:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.RecordsNotConverted, new ConvertComment("Java 'records' are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.MembersCannotBeNamedSameAsEnclosingType, new ConvertComment("Members cannot have the same name as their enclosing type:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.FieldCannotBeNamedSameAsMethod, new ConvertComment("Field name conflicts with a method name of the current type:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.MethodNameConflictsWithOtherMethodName, new ConvertComment("Method name conflicts with another method's changed name:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.StringIdentityNotConverted, new ConvertComment("Cannot test for object identity between 2 string objects in C++:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.WildcardGenericsInConstructorParametersSimplified, new ConvertComment("Wildcard generics in method parameters are not converted:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.MethodReferenceConstructorSyntax, new ConvertComment("Method reference constructor syntax is not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.MethodReferenceArbitraryObjectSyntax, new ConvertComment("Method reference arbitrary object instance method syntax is not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		// RectangularVectors.ClassName is likewise fixed into the text at registration time.
		messages.Add(ConversionIssue.RectangularArrayInitialization, new ConvertComment("The following call to the '" + RectangularVectors.ClassName + "' helper class reproduces the rectangular array initialization that is automatic in Java:", ConversionCommentKind.Note, true));
		messages.Add(ConversionIssue.IteratorContext, new ConvertComment("Java iterators are only converted within the context of 'while' and 'for' loops:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.SwitchOnString, new ConvertComment("The following 'switch' operated on a string and was converted to C++ 'if-else' logic:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.MultiCatch, new ConvertComment("There is no equivalent in C++ to Java 'multi-catch' syntax:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.WildcardGenerics, new ConvertComment("Java wildcard generics are not converted to C++:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.MostJavaAnnotationsWillNotHaveDirectEquivalents, new ConvertComment("Most Java annotations will not have direct C++ equivalents:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.SwitchExpressionNotConverted, new ConvertComment("The following 'switch expression' was not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.AnnotationDefinitions, new ConvertComment("Annotation types are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentToThisGenericConstraint, new ConvertComment("There is no C++ template equivalent to this generic constraint:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.NoEquivalentToCompareParameterOfSort, new ConvertComment("The 'Compare' parameter of std::sort produces a boolean value, while the Java Comparator parameter produces a tri-state result:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.ReadOnlyCollection, new ConvertComment("C++ has no equivalent to a 'final' collection which allows modification of internal state:", ConversionCommentKind.Warning, true));
		messages.Add(ConversionIssue.EnumField, new ConvertComment("Enum fields are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.EnumMethod, new ConvertComment("Enum methods are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NonOrdinalEnumValueConstruction, new ConvertComment("Non-ordinal enum value constructions are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.MultithreadLocking, new ConvertComment("Multithread locking is not converted to C++ unless you choose one of the options on the 'Standard Library Options' dialog:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.JavaFormatSpecifierCannotBeConverted, new ConvertComment("The following line has a Java format specifier which cannot be directly translated to C++:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentToClassMethod, new ConvertComment("There is no C++ equivalent to the Java 'class' method:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.StringCaseInsensitiveMethodsNotConverted, new ConvertComment("The following Java case-insensitive String method call is not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.OnlySingleArgumentParseAndValueOfMethodsConverted, new ConvertComment("Only single-argument parse and valueOf methods are converted:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.JavaCollectionRemoveObjectMethodNotConverted, new ConvertComment("The Java Collection 'remove(Object)' method is not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentToVolatileVariables, new ConvertComment("'volatile' has a different meaning in C++:", ConversionCommentKind.Task, true));
		messages.Add(ConversionIssue.TryWithResourcesBlockReplaced, new ConvertComment("The following 'try with resources' block is replaced by its C++ equivalent:", ConversionCommentKind.Note, true));
		messages.Add(ConversionIssue.ConstructorOutsideOfClass, new ConvertComment("The following constructor is declared outside of its associated class:", ConversionCommentKind.Warning, true));
		messages.Add(ConversionIssue.DestructorOutsideOfClass, new ConvertComment("This method is a C++ destructor, but the class cannot be determined:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentForToString, new ConvertComment("There is no C++ equivalent to 'toString':", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentForStringInsertUnlessAssigningToString, new ConvertComment("There is no C++ equivalent to the Java String 'insert' method unless assigning to the string instance:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoEquivalentToJavaStringMethod, new ConvertComment("There is no direct C++ equivalent to this Java String method:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.JavaNativeDeclarationConvertedViaDeclspec, new ConvertComment("The following Java 'native' declaration was converted using the Microsoft-specific __declspec(dllimport):", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.ReplaceUnknownWithDllName, new ConvertComment("Replace 'unknown' with the appropriate dll name:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.ImportStaticCannotBeConverted, new ConvertComment("The Java 'import static' statement cannot be converted to C++:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.LocalClasses, new ConvertComment("Local classes are not converted by " + AppCore.CurrentProductName + ":", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoCurrentClassCanBeDetermined, new ConvertComment("No current class can be determined:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoBaseClassCanBeDetermined, new ConvertComment("No base class can be determined:", ConversionCommentKind.Task, false));
	}
}


internal static class JavaToCPlusTypes
{
	/// <summary>
	/// Java primitive keywords mapped to their C++ spellings; "short" and "int" map to themselves,
	/// and double and float are absent and handled separately in ConvertTypeName.
	/// </summary>
	private static readonly Dictionary<string, string> _clrTypes = new Dictionary<string, string>
	{
		{ "boolean", "bool" },
		{ "char", "wchar_t" },
		{ "byte", "DorbevoCoreTempSignedChar" },
		{ "short", "short" },
		{ "int", "int" },
		{ "long", "DorbevoCoreTempLong" }
	};

	/// <summary>
	/// Passes the whole type string through StringHelper.ReplaceWord once per map entry, so every
	/// primitive inside generic arguments or arrays is rewritten as well.
	/// </summary>
	public static string ReplacePrimitiveTypes(string typeName)
	{
		foreach (KeyValuePair<string, string> kvp in _clrTypes)
		{
			typeName = StringHelper.ReplaceWord(typeName, kvp.Key, kvp.Value, true, true);
		}
		return typeName;
	}

	/// <summary>
	/// Returns false only for String, Object, or a None-kind name that is not a type parameter,
	/// Map.Entry or an enum; every other path returns true.
	/// </summary>
	public static bool IsValueType(string typeName)
	{
		// This check sees the name before "::" is rewritten, so it receives the caller's own
		// spelling.
		if (StackAllocatedTypes.IsStackAllocatedType(typeName))
		{
			return true;
		}

		// Makes C++ and Java qualification compare alike: "java::util::OptionalInt" becomes
		// "java.util.OptionalInt", and "std::vector" becomes "std.vector", which the "std." test
		// then accepts.
		typeName = typeName.Replace("::", ".");

		if (typeName == "OptionalInt" || typeName == "java.util.OptionalInt")
		{
			return true;
		}
		if (typeName == "OptionalLong" || typeName == "java.util.OptionalLong")
		{
			return true;
		}
		if (typeName == "OptionalDouble" || typeName == "java.util.OptionalDouble")
		{
			return true;
		}
		if (StringExtensions.StartsWithOrdinal(typeName, "std."))
		{
			return true;
		}

		// Matches both the bare static-constructor class name and any qualified name ending in "."
		// plus that name.
		if (typeName == JavaConversion.StaticConstructorClassName || StringExtensions.EndsWithOrdinal(typeName, "." + JavaConversion.StaticConstructorClassName))
		{
			return true;
		}

		switch (TypeLookup.GetPrimitiveType(typeName))
		{
			case PrimitiveType.String:
				return false;
			case PrimitiveType.Object:
				return false;
			case PrimitiveType.None:
				// Class and method type parameters are treated as value types.
				if (EnclosingTypes.Instance.IsAnyClassTypeParameter(typeName) || EnclosingTypes.Instance.IsMethodTypeParameter(typeName))
				{
					return true;
				}
				if (typeName == "java.util.Map.Entry")
				{
					return true;
				}
				if (ConversionSymbolTable.Instance.IsEnumType(typeName))
				{
					return true;
				}
				return false;
			default:
				break;
		}

		// Reached only through the default case, that is, for every PrimitiveType kind other than
		// String, Object and None.
		return true;
	}

	/// <summary>
	/// Returns false when there is no leading identifier, or when the text after the name and any
	/// generic arguments is neither '[' nor a space. For "List&lt;String&gt; x" it gives typeName
	/// "List", genericArguments "&lt;String&gt;" and remainder " x"; for "int[10] a" it gives
	/// explicitArraySize "[10]" and remainder " a".
	/// </summary>
	public static bool ParseTypeName(string typeNameConversion, out string typeName, out string dotNetName, out string genericArguments, out string dotNetGenericArguments, out string explicitArraySize, out string remainder)
	{
		// Every out value is set to empty first, so the early false returns leave defined values;
		// dotNetName stays empty unless parsing succeeds.
		dotNetName = "";
		dotNetGenericArguments = "";
		explicitArraySize = "";
		remainder = "";
		genericArguments = "";
		typeName = IdentifierHelper.GetQualifiedIdentifierForwards(typeNameConversion, 0);
		if (typeName.Length == 0)
		{
			return false;
		}

		remainder = typeNameConversion.Substring(typeName.Length);

		if (StringHelper.StartsWithAt(remainder, 0, '<', true))
		{
			int openAngle = StringHelper.IndexOfCode(remainder, '<', 0);

			if (openAngle > -1)
			{
				int closeAngle = BracketHelper.FindClosingAngleBracket(remainder, openAngle);
				// The length covers both angle brackets, for example openAngle 0 and closeAngle 7
				// take 8 characters.
				int length = 1 + closeAngle - openAngle;
				genericArguments = remainder.Substring(openAngle, length);
				dotNetGenericArguments = OtherReplacements.FormatGenericArguments(genericArguments);

				// Handle nested types...
				if (remainder.Length > closeAngle + 1 && remainder[closeAngle + 1] == '.')
				{
					// For "Map<K,V>.Entry e" the nested name "Entry" is appended to both generic
					// strings, giving "<K,V>.Entry", and ".Entry" is removed from the remainder.
					string nested = ExpressionHelper.GetRightOperand(remainder, closeAngle + 1, OperatorPrecedence.UnaryOps);
					dotNetGenericArguments += "." + nested;
					genericArguments += "." + nested;
					// The nested part is removed first because it lies after closeAngle, so
					// openAngle and closeAngle still point at the right characters for the removal
					// below.
					remainder = remainder.Remove(closeAngle + 1, nested.Length + 1);
				}

				remainder = remainder.Remove(openAngle, 1 + closeAngle - openAngle);
			}
		}

		if (StringHelper.StartsWithAt(remainder, 0, '[', true))
		{
			int openCurly = remainder.IndexOf('[');
			int closeCurly = BracketHelper.FindClosingSquareBracket(remainder, openCurly);
			if (closeCurly > -1)
			{
				// The kept size includes its square brackets, and the remainder restarts just
				// after the closing bracket.
				explicitArraySize = remainder.Substring(openCurly, 1 + closeCurly - openCurly);
				remainder = remainder.Substring(closeCurly + 1);
			}
		}
		else if (!remainder.StartsWith(' '))
		{
			// A name followed directly by something such as '(' or ';', or by nothing at all, is
			// not taken as a type; an empty remainder fails here because it does not start with a
			// space.
			return false;
		}

		dotNetName = ConvertTypeName(typeName);

		return true;
	}

	/// <summary>
	/// Tries in order the primitive map, double and float unchanged, a non-empty HardCodedSolutions
	/// result, then an unqualified name the symbol table knows as a method; for example "long"
	/// gives "DorbevoCoreTempLong". Anything else is returned as given.
	/// </summary>
	public static string ConvertTypeName(string typeName)
	{
		string clrType;
		if (_clrTypes.TryGetValue(typeName, out clrType))
		{
			return clrType;
		}

		if (typeName == "double" || typeName == "float")
		{
			return typeName;
		}

		string convertedType = HardCodedSolutions.GetConvertedTypeName(typeName);
		if (convertedType.Length > 0)
		{
			return convertedType;
		}

		if (typeName.IndexOf('.') == -1 && ConversionSymbolTable.Instance.IsMethod(typeName))
		{
			bool caseDiffers;
			string fullName = JavaConversion.ResolveOuterType(typeName, out caseDiffers);
			// Qualifies as "Outer::name" only when ResolveOuterType reports a case difference and
			// a non-empty outer name; otherwise the name is unchanged.
			if (caseDiffers && fullName.Length > 0)
			{
				return fullName + "::" + typeName;
			}
			else
			{
				return typeName;
			}
		}

		return typeName;
	}
}


/// <summary>
/// One instance per open block: State is the block kind and Status its parse phase, starting at
/// HeaderState unless a constructor sets another phase.
/// </summary>
internal sealed class BlockState
{
	/// <summary>
	/// Label taken from the ConversionContext at construction; when empty, AppendOpeningBrace
	/// writes no continue or break labels.
	/// </summary>
	private readonly string _dllName = "";
	private readonly string _multilineComments = "";

	private string _switchExpression = "";
	private string _enumTypeName = "";
	private bool _firstCase;

	public BlockType State { get; private set; }
	public TypeParseState Status { get; private set; }
	public bool IsSwitchOnString { get; private set; }

	public string IndentString { get; } = "";

	/// <summary>
	/// The other two constructors chain to this one, so the pending label is requested exactly once
	/// per instance; a null methodList leaves the label empty.
	/// </summary>
	public BlockState(BlockType state, ConversionContext methodList, string normalIndentString)
	{
		State = state;
		Status = TypeParseState.HeaderState;
		IndentString = normalIndentString;
		if (methodList != null)
		{
			string dll;
			methodList.TakePendingLabel(State, out dll);
			_dllName = dll;
		}
	}

	public BlockState(BlockType state, string multilineComments, ConversionContext methodList, string normalIndentString) : this(state, methodList, normalIndentString)
	{
		_multilineComments = multilineComments;
	}

	public BlockState(BlockType state, TypeParseState kind, ConversionContext methodList, string normalIndentString) : this(state, methodList, normalIndentString)
	{
		Status = kind;
	}

	/// <summary>
	/// MemberwiseClone gives a shallow copy, and since every field is a string, bool or enum, later
	/// changes to the copy do not affect the original.
	/// </summary>
	public BlockState Copy { get { return (BlockState)MemberwiseClone(); } }

	public void WaitForClosingBrace()
	{
		Status = TypeParseState.WaitingForClosingBrace;
	}

	/// <summary>
	/// Only an ElseIfBlock is changed; any other block kind is left as it is.
	/// </summary>
	public void ChangeElseIfToElse()
	{
		if (State == BlockType.ElseIfBlock)
		{
			State = BlockType.ElseBlock;
		}
	}

	public void AppendOpeningBrace(string openingBrace, List<string> lines, int idx, StringBuilder @out, ref string suffix)
	{
		// Called with the block's closing brace. Output order: the comments, the continue label of a
		// labelled loop (the end of its body), the brace, then the break label after the brace.
		if (_multilineComments.Length > 0)
		{
			@out.Append(_multilineComments);
		}

		if (IsDefinitionState(State) && _dllName.Length > 0)
		{
			// The continue label is always given a semicolon, because a C++ label must be followed
			// by a statement and here the closing brace follows it.
			AppendLine(@out, Indentation.IndentString + _dllName + MethodHelper.ContinueLabelSuffix + ":", true, lines, idx);
		}

		@out.Append("\r\n" + openingBrace);

		if (_dllName.Length > 0)
		{
			// The break label is written after the brace and gets a semicolon only when AppendLine
			// finds no statement after it.
			AppendLine(@out, _dllName + MethodHelper.BreakLabelSuffix + ":", false, lines, idx);
		}

		if (suffix.Length > 0)
		{
			// The suffix is cleared after being written, so it appears only once, after the brace
			// and any break label.
			@out.Append(" " + CommentHelper.MultiLineCommentStart + suffix);
			suffix = "";
		}
	}

	/// <summary>
	/// Takes the parenthesised switch expression and resolves its type. An enum type is remembered
	/// so case labels can be qualified; otherwise the switch is handled as a string switch when the
	/// type is String or a following line holds case plus a double quote.
	/// </summary>
	public void ProcessSwitchLine(ref string line, List<string> lines, int idx)
	{
		int paren = line.IndexOf('(');
		if (paren > -1)
		{
			_switchExpression = BracketHelper.GetBracketContents(line, paren);
			bool squareEmpty = false;

			string typeName;
			string scope;
			string methodName;
			if (TypeLookup.TryGetExpressionType(_switchExpression, out typeName, out scope, out methodName, false, false))
			{
				if (ConversionSymbolTable.Instance.IsEnumType(typeName))
				{
					_enumTypeName = typeName;
				}
				else
				{
					// squareEmpty is true only when the resolved type is String.
					squareEmpty = TypeLookup.GetPrimitiveType(typeName) == PrimitiveType.String;
				}
			}

			if (_enumTypeName.Length == 0)
			{
				int t;
				if (squareEmpty || ExpressionHelper.FindLineWithin(lines, Keywords.Case + " \"", idx + 1, 2, false, true, out t))
				{
					IsSwitchOnString = true;
					_firstCase = true;
					ConversionNotes.Add(ConversionIssue.SwitchOnString);
					// The switch header is replaced by an empty comment, and the switch's opening
					// brace is marked "ignore" below, because the cases become separate if blocks.
					line = CommentHelper.ReplaceWithEmptyMultiLineComment(ConversionSettings.CurrentSourceLine);
					int i;
					if (CodeBlockHelper.FindInBlock(lines, "{", idx + 1, true, false, out i, "", false))
					{
						lines[i] = "ignore";
						Status = TypeParseState.WaitingForClosingBrace;
					}
				}
			}
		}
	}

	/// <summary>
	/// For an enum switch, a bare label "case RED:" becomes "case Color::RED:" when the enum is
	/// Color, while labels holding a '.' are left alone. For a string switch, the first case opens
	/// an "if", each later case closes the previous branch and opens an "else if", and consecutive
	/// case lines are merged with ||.
	/// </summary>
	public void ProcessCaseLine(ref string line, ConversionContext methodList, List<string> lines, int idx, ref bool doNotAppendCurrentLine)
	{
		if (_enumTypeName.Length > 0)
		{
			// Reads the identifier backwards from the end of the line after the colon and spaces
			// are trimmed.
			string newLine = IdentifierHelper.GetQualifiedIdentifierBackwards(line.TrimEnd(':', ' '), -1);
			if (newLine.Length > 0 && newLine.IndexOf('.') == -1)
			{
				line = StringHelper.GetLeadingWhitespace(line) + Keywords.Case + " " + _enumTypeName + "::" + newLine + ":";
				return;
			}
		}
		else if (IsSwitchOnString)
		{
			ConversionNotes.ClearStatementNotes();

			string prefix;
			if (_firstCase)
			{
				prefix = Keywords.If;
				_firstCase = false;
			}
			else
			{
				// The closing brace of the previous branch goes straight into the output, ahead of
				// this line.
				methodList.CurrentOutput.Append("\r\n" + IndentString + "}");
				prefix = Keywords.ElseIf;
			}

			int index = StringExtensions.IndexOfOrdinal(line, Keywords.Case);
			string compareTo = line.Substring(index + Keywords.Case.Length).Trim().TrimEnd(':', ' ');

			line = IndentString + prefix + " (" + _switchExpression + " == " + compareTo;

			// For `case "a":` followed directly by `case "b":` on s, the result is `if (s == "a"
			// || s == "b")` and the second case line is marked "ignore".
			int searchIndex = idx;
			bool atLeastOneOtherSwitchCase;
			do
			{
				searchIndex = ExpressionHelper.NextNonCommentLine(lines, searchIndex + 1);
				if (searchIndex > -1)
				{
					if (StringHelper.StartsWithAt(lines[searchIndex], 0, Keywords.Case, true, true))
					{
						int caseIndex = StringExtensions.IndexOfOrdinal(lines[searchIndex], Keywords.Case);
						string otherCompareTo = lines[searchIndex].Substring(caseIndex + Keywords.Case.Length).Trim();
						// Comments are stripped so that trailing comments do not end up inside the
						// condition.
						CommentHelper.Remove(ref otherCompareTo, out string ignored);
						otherCompareTo = otherCompareTo.TrimEnd(':', ' ');
						line += " || " + _switchExpression + " == " + otherCompareTo;
						lines[searchIndex] = "ignore";
						atLeastOneOtherSwitchCase = true;
					}
					else
					{
						atLeastOneOtherSwitchCase = false;
					}
				}
				else
				{
					atLeastOneOtherSwitchCase = false;
				}

				if (AppCore.CancellationRequested)
				{
					// Stops merging and returns at once when cancellation is requested.
					return;
				}
			} while (atLeastOneOtherSwitchCase);

			line += ")";

			doNotAppendCurrentLine = true;

			// Remove the braces directly following the case label...
			int idx2 = ExpressionHelper.NextNonCommentLine(lines, idx + 1);
			// When the case body starts with a brace, that brace and its matching closing brace
			// from FindBlockEnd are both marked "ignore".
			if (idx2 > -1 && StringHelper.StartsWithAt(lines[idx2], 0, '{', true))
			{
				int closeCurly = CodeBlockHelper.FindBlockEnd(lines, idx2);
				if (closeCurly > -1)
				{
					lines[idx2] = "ignore";
					lines[closeCurly] = "ignore";
				}
			}
		}
	}

	/// <summary>
	/// Does nothing for switches that are not on strings, and closeCurlys stays false. If no case
	/// came before the default, the default becomes a plain "{" block with closeCurlys set;
	/// otherwise the previous branch is closed and the line becomes "else".
	/// </summary>
	public void ProcessDefaultLine(ref string line, ConversionContext methodList, ref bool ignoreLine, out bool closeCurlys)
	{
		closeCurlys = false;
		if (IsSwitchOnString)
		{
			if (_firstCase)
			{
				line = IndentString + "{";
				closeCurlys = true;
				return;
			}

			methodList.CurrentOutput.Append("\r\n" + IndentString + "}");
			line = IndentString + Keywords.Else;
			ignoreLine = true;
		}
	}

	/// <summary>
	/// True for a loop: a labelled loop's continue label is written at the end of its body.
	/// </summary>
	private static bool IsDefinitionState(BlockType state)
	{
		// Only for, while and do-while blocks count here.
		if (state == BlockType.ForBlock || state == BlockType.WhileBlock || state == BlockType.DoWhileBlock)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds the semicolon when it is forced, when n is the last index, when no later non-comment
	/// line exists, or when that line starts with '}'. For example, a break label directly before
	/// "}" is written as "label:;" so the label has a statement to attach to.
	/// </summary>
	private static void AppendLine(StringBuilder lineOut, string value, bool semiColon, List<string> @out, int n)
	{
		bool addSemiColon = false;
		if (semiColon)
		{
			addSemiColon = true;
		}
		else
		{
			if (n < @out.Count - 1)
			{
				int l = ExpressionHelper.NextNonCommentLine(@out, n + 1);
				if (l == -1)
				{
					addSemiColon = true;
				}
				else
				{
					if (StringHelper.StartsWithAt(@out[l], 0, '}', true))
					{
						addSemiColon = true;
					}
				}
			}
			else
			{
				addSemiColon = true;
			}
		}

		lineOut.Append("\r\n" + value + (addSemiColon ? ";" : ""));
	}
}
