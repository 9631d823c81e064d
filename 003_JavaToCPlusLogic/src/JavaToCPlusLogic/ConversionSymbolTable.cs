/*
 * Collects the symbols met while converting Java source to C++ and uses them to rewrite later
 * lines in place. Locals, fields keyed by owning type, methods and constructors go into tables
 * inherited from ProjectSignatureCache. Two private tables hold the import names seen under a key,
 * and the declared types with their base types and method signatures. The Add methods fill these
 * tables, and the Convert methods read them to rewrite a line passed by ref, handing the text
 * changes to the stored member objects. Most steps key on EnclosingTypes.Instance, so it must
 * describe the type being converted before any call. The scanning loops return early on
 * cancellation, leaving the line partly rewritten.
 */
using System.Collections.Generic;
using System.Text;
using JavaToCPlusTranslator;
using PridaLin;

namespace JavaToCPlusLogic;

/// <summary>
/// Singleton symbol table built on the base class's tables. Registration calls must come before the
/// conversion calls that read the same tables.
/// </summary>
internal sealed class ConversionSymbolTable : ProjectSignatureCache
{
	/// <summary>
	/// Single shared instance; the private constructor keeps it the only one, and Reset
	/// resets its tables between runs.
	/// </summary>
	public static ConversionSymbolTable Instance { get; } = new ConversionSymbolTable();

	/// <summary>
	/// Maps a caller-chosen key to the names RecordImportsUsed found on lines under that key.
	/// Values are appended without a duplicate check.
	/// </summary>
	private readonly Dictionary<string, List<string>> _matchedNames = new Dictionary<string, List<string>>();
	/// <summary>
	/// Keyed by simple type name. Each key holds a list because several declared types can share a
	/// simple name and differ by full name or arity.
	/// </summary>
	private readonly Dictionary<string, List<TypeEntry>> _typeEntries = new Dictionary<string, List<TypeEntry>>();

	private ConversionSymbolTable()
	{
	}

	/// <summary>
	/// One declared type: its full name, generic arity, direct base types and the method signature
	/// keys AddMethodSignature recorded for it.
	/// </summary>
	private sealed class TypeEntry
	{
		/// <summary>
		/// Compared exactly, or through TypeLookup.NamesMatch, in IsKnownBaseType and
		/// HasMatchingMethod.
		/// </summary>
		public string Name { get; }
		public int Arity { get; }
		public HashSet<string> Signatures { get; } = new HashSet<string>();
		/// <summary>
		/// Holds the list passed to the constructor, not a copy. The names are simple type names
		/// that HasMatchingMethod walks recursively.
		/// </summary>
		public IReadOnlyList<string> BaseTypes { get; }

		public TypeEntry(string name, List<string> baseTypes, int arity)
		{
			Name = name;
			BaseTypes = baseTypes;
			Arity = arity;
		}

		public void AddSignature(string methodName, int parameterCount, string parameterTypes, string returnType)
		{
			// Key is the four parts joined with no separator, e.g. "get" + 2 + "intString" +
			// "void" gives "get2intStringvoid". HasMatchingMethod builds the same string, so both must stay
			// in step. A repeated signature is stored once.
			string key = methodName + parameterCount + parameterTypes + returnType;
			if (!Signatures.Contains(key))
			{
				Signatures.Add(key);
			}
		}
	}

	/// <summary>
	/// Registers one enum constant of typeName. It is added as a specifier to the matching data
	/// type of arity 0, if one exists, and as a Local_ in the field table under that type. An empty
	/// name is ignored.
	/// </summary>
	public void AddEnumValue(string name, string text, string typeName)
	{
		if (name.Length == 0)
		{
			return;
		}

		string convertedName;
		// The bool result is not checked, so convertedName is whatever the out parameter holds
		// after the call.
		IdiomaticNaming.TryConvertEnumValueName(name, out convertedName);

		var scope = FindDataTypeExact(typeName, 0);
		if (scope != null)
		{
			scope.AddImplementedSpecifier(name, false, CodeOrigin.UserCode, false);
		}

		// The enum type serves as both the owning type and the declared type of the constant.
		var member = new Local_(name, false, text, typeName, typeName, NameConflictKind.None,
			0, true, true, false, "", "", false, typeName, false, false, false, convertedName, false, true, false);
		// The per-type field list is created when the type's first member arrives, and appended to
		// afterwards.
		if (Fields.TryGetValue(typeName, out var members))
		{
			members.Add(member);
		}
		else
		{
			Fields.TryAdd(typeName, new List<Local_>() { member });
		}
	}

	/// <summary>
	/// Registers a local variable at nesting depth level and returns it, or returns null for an
	/// empty name. Its target name comes from the idiomatic conversion, is emptied on a rename
	/// conflict that asks for clearing, and is then passed through the user's rename options.
	/// </summary>
	public Local_? AddVariable(string name, string declaredType, int level,
		bool isStatic, string prefix, string suffix, bool option1,
		string declaration, bool option2, bool option3, bool option4, bool option5, bool track)
	{
		if (name.Length == 0)
		{
			return null;
		}

		// With track set, the name is also handed to JavaConversion.AddUsingAlias before any
		// renaming.
		if (track)
		{
			JavaConversion.AddUsingAlias(name);
		}

		var convertedName = IdiomaticNaming.ConvertLocalName(name, isStatic);

		MemberNameConflicts.CheckRenameConflict(name, convertedName, out var conflict, out var clearName);
		if (clearName)
		{
			// GetLocalRename receives an empty converted name in this case, along with whether a
			// conflict was found.
			convertedName = "";
		}

		string mappedName = Options.ConverterOptions.GetLocalRename(name, convertedName, conflict != NameConflictKind.None);

		if (conflict != NameConflictKind.None)
		{
			ReportNameConflict(name, conflict);
		}

		var member = new Local_(name, false, "", "", declaredType, conflict, level, isStatic, false, false, prefix, suffix, option1, declaration, option2, option3, option4, mappedName, option5, false, track);
		// An existing local of the same name is passed to RemoveShadowedLocals before the new
		// entry is appended. This keeps the list from ever holding both the outer and the inner
		// declaration at once.
		if (IsLocalVariable(name))
		{
			StatementHelpers.RemoveShadowedLocals(name, LocalVariables);
		}
		LocalVariables.Add(member);
		return member;
	}

	/// <summary>
	/// Registers a field of the type currently being converted and returns it, or returns null for
	/// an empty name. The rename steps mirror AddVariable but use the field variants, which also
	/// receive option1.
	/// </summary>
	public Local_? AddField(string name, bool option1, string text, string declaredType, bool isStatic, bool option2,
		bool option3, string prefix, string suffix, bool option4, string declaration)
	{
		if (name.Length == 0)
		{
			return null;
		}
		// The owner is read once here. The entry lands under the type that is current at
		// registration time.
		string currentType = EnclosingTypes.Instance.QualifiedClassName;

		string convertedName = IdiomaticNaming.ConvertFieldName(name, isStatic, option1);

		MemberNameConflicts.CheckFieldRenameConflict(name, convertedName, option1, out var conflict, out bool clearName);
		if (clearName)
		{
			convertedName = "";
		}

		string mappedName = Options.ConverterOptions.GetFieldRename(name, convertedName, option1, conflict != NameConflictKind.None);

		var member = new Local_(name, option1, text, currentType, declaredType, conflict, 0, isStatic, option2, option3, prefix, suffix, option4, declaration, false, false, false, mappedName, false, true, false);
		if (Fields.TryGetValue(currentType, out var members))
		{
			members.Add(member);
		}
		else
		{
			Fields.TryAdd(currentType, new List<Local_>() { member });
		}
		return member;
	}

	/// <summary>
	/// Registers a method of the current type. It parses the name and parameters, derives the
	/// isVoid and isNullable flags and any inherited match, applies renames, splits the return type
	/// into name, generic part and array part, and then appends the method to Methods.
	/// </summary>
	public void AddMethod(string declaration, string text, bool isConstructor, bool option1, bool option2, bool option3, bool option4)
	{
		if (declaration.EndsWith(']')) //anonymous array construct
		{
			return;
		}

		string name = MethodHelper.GetMethodName(declaration);

		// When Keywords.Void occurs as a whole word, includeReturnType below is false and the
		// return type is not parsed, so all three return-type strings stay empty.
		bool chainsConstructor = StringHelper.IndexOfWord(declaration, Keywords.Void, 0, true) > -1; //constructor chaining

		ParseParameterList(declaration, out var parameterCount, out var requiredCount, out var hasVarArgs, out var parameters);

		// True only when option1, option2 and isConstructor are all false and the declaration
		// lacks Keywords.Final as a whole word.
		bool isVoid = !option1 && !isConstructor && !option2 && StringHelper.IndexOfWord(declaration, Keywords.Final, 0, true) == -1; //method voids
		// Requires isVoid to be false, so isVoid and isNullable are never both true.
		bool isNullable = !option1 && !isConstructor && !option2 && !isVoid && StringHelper.IndexOfWord(declaration, Keywords.Abstract, 0, true) > -1; //nullable method


		// The inherited-method lookup runs only for non-constructors that are not isVoid;
		// otherwise matchesBase is false.
		bool matchesBase = !isConstructor && !isVoid && MemberNameConflicts.HasMatchingInheritedMethod(name, parameters, option2);


		string convertedName = IdiomaticNaming.ConvertMethodName(name, isConstructor);

		MemberNameConflicts.CheckMethodRenameConflict(name, convertedName, isConstructor, matchesBase, isVoid, isNullable, option3, parameters, out var conflict, out var clearName);
		if (clearName)
		{
			convertedName = "";
		}

		string mappedName = Options.ConverterOptions.GetMethodRename(name, convertedName, isConstructor, conflict != NameConflictKind.None);

		bool includeReturnType = !chainsConstructor;

		string returnType = "";
		string convertedReturnType = "";
		string genericPart = "";
		string arrayPart = "";
		if (includeReturnType)
		{
			string fullReturnType = MethodHelper.GetReturnType(declaration);
			if (fullReturnType.Length > 0)
			{
				// The array suffix is stripped first. For "String []" the bracket sits at 7, so
				// arrayPart is "[]" and returnType is "String" after TrimEnd. If no bracket is
				// found, the whole text is kept.
				if (fullReturnType.EndsWith(']'))
				{
					int bracketPosition = BracketHelper.FindOpeningSquareBracket(fullReturnType, fullReturnType.Length - 1);

					if (bracketPosition > -1)
					{
						arrayPart = fullReturnType.Substring(bracketPosition);
						returnType = fullReturnType.Substring(0, bracketPosition).TrimEnd();
					}
					else
					{
						returnType = fullReturnType;
					}
				}
				else
				{
					returnType = fullReturnType;
				}

				// The generic suffix comes off next. For "List<String>" the angle bracket sits at
				// 4, giving genericPart "<String>" and returnType "List". So "List<String>[]" ends
				// as "List", "<String>" and "[]".
				if (returnType.EndsWith('>'))
				{
					int anglePosition = BracketHelper.FindOpeningBracket(returnType, returnType.Length - 1);
					if (anglePosition > -1)
					{
						genericPart = returnType.Substring(anglePosition);
						returnType = returnType.Substring(0, anglePosition).TrimEnd();
					}
				}

				// Only the bare name is converted; returnType keeps the Java spelling for the
				// stored entry.
				convertedReturnType = JavaToCPlusTypes.ConvertTypeName(returnType);
			}
		}

		var method = new ClassesInterfacesAnd_Enums(name, text, EnclosingTypes.Instance.QualifiedClassName,
			isConstructor, convertedReturnType, genericPart, arrayPart, includeReturnType, option1, conflict, parameterCount, requiredCount, parameters,
			hasVarArgs, returnType, mappedName, matchesBase, isVoid, isNullable, option4);

		// Runs before the new method is added, so it compares against the methods registered
		// earlier and not against the method itself.
		OverloadResolution.MarkMethodParameterChanges(method, Methods, "");

		var typeKey = EnclosingTypes.Instance.QualifiedClassName;
		// TryAdd creates the list only on the type's first method; later calls leave it in place.
		Methods.TryAdd(typeKey, new List<ClassesInterfacesAnd_Enums>());
		Methods[typeKey].Add(method);
	}

	/// <summary>
	/// Registers a constructor of the current type in ExtraMembers, which ConvertConstructorCalls
	/// later searches. An empty name is ignored.
	/// </summary>
	public void AddConstructor(string declaration, string name, bool option)
	{
		if (name.Length == 0)
		{
			return;
		}
		string currentType = EnclosingTypes.Instance.QualifiedClassName;

		ParseParameterList(declaration, out var parameterCount, out var requiredCount, out _, out var parameters);

		var constructor = new MethodCallContext(name, currentType, option, parameterCount, requiredCount, parameters);

		// As in AddMethod, the comparison runs before the constructor joins its type's list.
		OverloadResolution.MarkSignatureParameterChanges(constructor, ExtraMembers);

		if (ExtraMembers.TryGetValue(currentType, out var constructors))
		{
			constructors.Add(constructor);
		}
		else
		{
			ExtraMembers.TryAdd(currentType, new List<MethodCallContext>() { constructor });
		}
	}

	/// <summary>
	/// Parses the parameter list that follows the first '(' in the declaration. For "f(int a,
	/// String... rest)", parameterCount is 2 and requiredCount is 1. With no '(' or an empty list,
	/// both counts are 0 and parameters stays null, not empty.
	/// </summary>
	public void ParseParameterList(string declaration, out int parameterCount, out int requiredCount,
		out bool hasVarArgs,
		out List<Identifier> parameters)
	{
		parameterCount = 0;
		requiredCount = 0;
		parameters = null;
		hasVarArgs = false;

		int openPosition = declaration.IndexOf('(');
		if (openPosition > -1)
		{
			string parameterList = BracketHelper.GetBracketContents(declaration, openPosition);

			if (parameterList.Length > 0)
			{
				List<string> parameterTexts = StringHelper.SplitTopLevel(parameterList, ',', false);

				parameterCount = parameterTexts.Count;
				// All parameters count as required unless a varargs parameter is found.
				requiredCount = parameterCount;

				parameters = new List<Identifier>();

				for (int index = 0; index < parameterTexts.Count; index++)
				{
					string parameterText = parameterTexts[index].Trim();

					ParseParameterParts(ref parameterText, out var part1, out var part2, out var typeName, out var tupleType, out var isVarArgs);
					if (isVarArgs)
					{
						hasVarArgs = true;
						// requiredCount becomes the number of parameters before the varargs one.
						// If more than one is flagged, the last one wins.
						requiredCount = index;
					}

					parameters.Add(new Identifier(part1, part2, typeName, tupleType, isVarArgs));
				}
			}
		}
	}

	/// <summary>
	/// Wraps ParseParameter, keeping only the outputs an Identifier needs and discarding the other
	/// three.
	/// </summary>
	private static void ParseParameterParts(ref string parameterText, out string part1, out string part2, out string typeName, out string tupleType, out bool isVarArgs)
	{
		MethodSignatureConverter.ParseParameter(ref parameterText, out part1, out part2, out typeName, out _, out tupleType, out _, out isVarArgs, out _);
	}

	/// <summary>
	/// Clears the two private tables, then lets the base class clear its own tables.
	/// </summary>
	public override void Reset()
	{
		_typeEntries.Clear();
		_matchedNames.Clear();
		base.Reset();
	}

	/// <summary>
	/// Closing a scope writes its exit code while LocalVariables still holds the scope's locals.
	/// Only after that are the entries from level indent onward removed; in the reverse order the
	/// written code would miss them.
	/// </summary>
	public void CloseLocalScope(int indent, StringBuilder builder)
	{
		WriteScopeExitCode(indent, builder, false, "", false);
		CodeBlockHelper.RemoveLevelsFrom(indent, LocalVariables);
	}

	/// <summary>
	/// For each value in names that appears as a whole word in line, appends that value under key.
	/// The dictionary keys only serve to reach the values. Calling again for the same key and line
	/// appends the same names again.
	/// </summary>
	public void RecordImportsUsed(string line, IReadOnlyDictionary<string, string> names, string key)
	{
		foreach (string nameKey in names.Keys)
		{
			if (StringHelper.IndexOfWord(line, names[nameKey], 0, true) > -1)
			{
				_matchedNames.TryAdd(key, new List<string>());
				_matchedNames[key].Add(names[nameKey]);
			}
		}
	}

	/// <summary>
	/// False when nothing was ever recorded under key, and otherwise true only if name was recorded
	/// under it.
	/// </summary>
	public bool IsImportUsed(string name, string key)
	{
		return _matchedNames.ContainsKey(key) && _matchedNames[key].Contains(name);
	}

	/// <summary>
	/// Registers a declared type under key. Its base types are the comma-separated names after the
	/// first whole-word Keywords.Extends, each reduced to a simple type name. An extends that lies
	/// inside angle brackets, as in "class A&lt;T extends B&gt;", yields no base types.
	/// </summary>
	public void AddTypeEntry(string declaration, string key, string name, int arity)
	{
		// The key is created even when no base types are found, so AddMethodSignature can record signatures
		// for it.
		_typeEntries.TryAdd(key, new List<TypeEntry>());

		var baseTypes = new List<string>();

		int keywordPosition = StringHelper.IndexOfWord(declaration, Keywords.Extends, 0, true);
		if (keywordPosition > -1)
		{
			if (!BracketHelper.IsInsideBrackets(declaration, keywordPosition, BracketType.Angle))
			{
				var baseTypeTexts = StringHelper.SplitTopLevel(declaration.Substring(keywordPosition + Keywords.Extends.Length).Trim(), ',', false);
				for (int index = 0; index < baseTypeTexts.Count; index++)
				{
					baseTypes.Add(ExpressionHelper.GetSimpleTypeName(baseTypeTexts[index].Trim()));
				}
			}
		}

		var entry = new TypeEntry(name, baseTypes, arity);
		_typeEntries[key].Add(entry);
	}
	/// <summary>
	/// Records a method signature on the matching entries. This happens only if AddTypeEntry has
	/// already created the key for this type's simple name; otherwise the call does nothing.
	/// </summary>
	public void AddMethodSignature(string declaration, string typeName, int arity)
	{
		string key = ExpressionHelper.GetSimpleTypeName(typeName);

		if (_typeEntries.ContainsKey(key))
		{
			GetParameterSignature(declaration, out var parameterCount, out var parameterTypes);

			MethodHelper.SplitMethodHeader(declaration, out var methodName, out var returnType, out var isTuple);
			if (isTuple)
			{
				// A backtick marks a tuple return type, matching the mark GetParameterSignature
				// puts on tuple parameter types.
				returnType += "`";
			}

			foreach (TypeEntry entry in _typeEntries[key])
			{
				// Recording needs an exact name and arity match, while lookups also accept NamesMatch
				// matches.
				if (arity == entry.Arity && entry.Name == typeName)
				{
					entry.AddSignature(methodName, parameterCount, parameterTypes, returnType);
				}
			}
		}
	}

	/// <summary>
	/// Builds the parameter part of a signature key by joining each parameter's type prefix and
	/// type name with no separator. Tuple types get a trailing backtick. With no '(' or an empty
	/// list, the results are 0 and "".
	/// </summary>
	private void GetParameterSignature(string declaration, out int parameterCount, out string parameterTypes)
	{
		parameterCount = 0;
		parameterTypes = "";

		int openPosition = declaration.IndexOf('(');
		if (openPosition > -1)
		{
			string parameterList = BracketHelper.GetBracketContents(declaration, openPosition);

			if (parameterList.Length > 0)
			{
				List<string> parameterTexts = StringHelper.SplitTopLevel(parameterList, ',', false);

				parameterCount = parameterTexts.Count;

				for (int index = 0; index < parameterCount; index++)
				{
					string parameterText = parameterTexts[index].Trim();

					MethodSignatureConverter.ParseParameter(ref parameterText, out _, out _, out var typeName, out _, out var tupleType, out var typePrefix, out _, out _);

					string parameterType = typePrefix + typeName;

					if (tupleType.Length > 0) //tuple type
					{
						parameterType += "`";
					}
					parameterTypes = parameterTypes + parameterType;
				}
			}
		}
	}

	/// <summary>
	/// True when any entry under the simple name matches typeName exactly or via NamesMatch. Arity
	/// is not checked.
	/// </summary>
	public bool IsKnownBaseType(string typeName)
	{
		string key = ExpressionHelper.GetSimpleTypeName(typeName);

		if (_typeEntries.ContainsKey(key))
		{
			foreach (TypeEntry entry in _typeEntries[key])
			{
				if (typeName == entry.Name || TypeLookup.NamesMatch(typeName, entry.Name))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Looks for a recorded signature on an entry whose arity and name match, then on its base
	/// types in turn. The base types are searched recursively with isBase set, passing the same
	/// arity. For A extends B, a method recorded only on B is found through the recursion on "B".
	/// </summary>
	public bool HasMatchingMethod(string typeName, int arity, string methodName, int parameterCount, string parameterTypes, string returnType,
		bool isBase)
	{
		string key = ExpressionHelper.GetSimpleTypeName(typeName);

		if (_typeEntries.ContainsKey(key))
		{
			foreach (TypeEntry entry in _typeEntries[key])
			{
				if (arity == entry.Arity && (typeName == entry.Name || TypeLookup.NamesMatch(typeName, entry.Name)))
				{
					if (entry.Signatures.Contains(methodName + parameterCount + parameterTypes + returnType))
					{
						return true;
					}

					foreach (string baseType in entry.BaseTypes)
					{
						// A recursive call skips a base type whose name equals the type being
						// searched, so a type that lists itself as its base is not searched again.
						if (!isBase || typeName != baseType)
						{
							if (HasMatchingMethod(baseType, arity, methodName, parameterCount, parameterTypes, returnType, true))
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// These three properties call JavaConversion again on every access; they are computed, not
	/// cached.
	/// </summary>
	public IReadOnlyList<string> InitializedFieldNames => JavaConversion.GetInitializedInstanceFields(Fields);
	public IReadOnlyList<string> InstanceFieldNames => JavaConversion.GetInstanceFields(Fields);

	public void WriteScopeExitCode(int indent, StringBuilder builder, bool option1, string text, bool option2)
	{
		JavaConversion.WriteProperties(LocalVariables, indent, builder, option1, text, option2);
	}

	public IReadOnlyList<string> FieldDeletions => JavaConversion.GetFieldDeletions(Fields);

	/// <summary>
	/// Lets each method of the current type rewrite its own references in line, skipping methods
	/// whose Signature.MatchWholeWord is set.
	/// </summary>
	public void ConvertClassMethodReferences(ref string line, string context, bool option)
	{
		if (Methods.Count == 0)
		{
			return;
		}

		if (Methods.TryGetValue(EnclosingTypes.Instance.QualifiedClassName, out var methods))
		{
			foreach (ClassesInterfacesAnd_Enums method in methods)
			{
				if (!method.Signature.MatchWholeWord)
				{
					method.ConvertClassLevelReferences(ref line, context, option);
				}
			}
		}
	}

	/// <summary>
	/// Lets methods of the enclosing types rewrite references in a nested type's line. Each
	/// enclosing type is handled in the order OuterClassCandidates gives, with its depth.
	/// </summary>
	public void ConvertOuterMethodReferences(ref string line, string context, bool option)
	{
		if (Methods.Count == 0)
		{
			return;
		}

		// Only nested types, whose name contains a dot, are checked. depth is 1 for the first
		// enclosing type returned by OuterClassCandidates.
		if (EnclosingTypes.Instance.ClassPath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingType in EnclosingTypes.Instance.OuterClassCandidates)
			{
				depth++;

				if (Methods.TryGetValue(enclosingType, out var methods))
				{
					foreach (ClassesInterfacesAnd_Enums method in methods)
					{
						method.ConvertReferences(ref line, context, enclosingType, depth, option);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewrites constructor calls in three passes: "this(" against the current type's constructors,
	/// "base(" against the ScopeShortName type's constructors, then each whole-word
	/// Keywords.NewKeyword against every registered type. In each pass, the first constructor that
	/// reports a rewrite stops the search.
	/// </summary>
	public void ConvertConstructorCalls(ref string line, bool option)
	{
		if (ExtraMembers.Count > 0)
		{
			// Only the first whole-word "this(" in the line is considered.
			int thisPosition = StringHelper.IndexOfWord(line, "this(", 0, true);
			if (thisPosition > -1 && ExtraMembers.TryGetValue(EnclosingTypes.Instance.QualifiedClassName, out var ownConstructors))
			{
				foreach (MethodCallContext constructor in ownConstructors)
				{
					if (constructor.ConvertThisCall(ref line, thisPosition, option))
					{
						break;
					}
				}
			}
		}

		// "base(" is resolved against the constructors registered for the ScopeShortName type of the
		// current context.
		if (line.IndexOf('(') > -1 && ExtraMembers.TryGetValue(EnclosingTypes.Instance.ScopeShortName, out var baseConstructors))
		{
			// Only the first whole-word "base(" is considered, and only when the ScopeShortName
			// type has constructors registered.
			int basePosition = StringHelper.IndexOfWord(line, "base(", 0, true);
			if (basePosition > -1)
			{
				foreach (MethodCallContext constructor in baseConstructors)
				{
					if (constructor.ConvertBaseCall(ref line, EnclosingTypes.Instance.ScopeShortName, option, basePosition))
					{
						break;
					}
				}
			}
		}

		int position = -1;
		// The search restarts one character past the last hit on the line as it now stands, which
		// may already have been rewritten.
		while ((position = StringHelper.IndexOfWord(line, Keywords.NewKeyword, position + 1, true)) > -1)
		{
			if (AppCore.CancellationRequested)
			{
				return;
			}

			int typeStart = position + Keywords.NewKeyword.Length;

			string typeText = IdentifierHelper.GetQualifiedIdentifierForwards(line, typeStart);
			if (typeText.Length > 0)
			{
				string baseName = null;

				foreach (string typeKey in ExtraMembers.Keys)
				{
					// An ordinal suffix test: the key "p.Outer.Inner" passes for "Inner" and for
					// "Outer.Inner". NamesMatch below then decides whether the key really names
					// the type.
					if (StringExtensions.EndsWithOrdinal(typeKey, typeText))
					{
						// Computed at most once per key, and only when a constructor name matches.
						// A false result stops the search in this key's constructors.
						bool? typeMatches = null;

						bool replaced = false;
						foreach (MethodCallContext constructor in ExtraMembers[typeKey])
						{
							// Constructors with IsPublic set only match when the type key is the
							// current type.
							if (constructor.IsStatic && typeKey != EnclosingTypes.Instance.QualifiedClassName)
							{
								continue;
							}

							if (baseName == null)
							{
								// Computed once for each "new" occurrence and reused across all
								// keys.
								baseName = ExpressionHelper.GetSimpleTypeName(typeText); //micro-optimize
							}

							if (baseName == constructor.Method.FullFind)
							{
								typeMatches ??= TypeLookup.NamesMatch(typeText, typeKey);
								if (!typeMatches.Value)
								{
									break;
								}

								if (constructor.ConvertQualifiedCall(ref line, baseName, typeStart, option))
								{
									replaced = true;
									break;
								}
							}
						}

						// After a rewrite, no further keys are tried for this occurrence.
						if (replaced)
						{
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For each '.' in code, resolves the expression on its left and lets a method of that type
	/// named by the identifier on its right rewrite the reference. Methods of the current type are
	/// left to the class-level pass.
	/// </summary>
	public void ConvertQualifiedMethodReferences(ref string line, string context, bool option)
	{
		int dotPosition = -1;
		while ((dotPosition = StringHelper.IndexOfCode(line, '.', dotPosition + 1)) > -1)
		{
			if (AppCore.CancellationRequested)
			{
				return;
			}

			int memberStart = dotPosition + 1;

			string memberName = IdentifierHelper.GetIdentifierForwards(line, memberStart);
			if (memberName.Length == 0)
			{
				continue;
			}

			string qualifier = ExpressionHelper.GetLeftOperand(line, dotPosition, OperatorPrecedence.None);
			if (qualifier.Length == 0)
			{
				continue;
			}

			var qualifierType = ReferenceFinder.ResolveExpressionType(qualifier, out bool isTypeName);
			if (qualifierType != null && qualifierType.TypeName != EnclosingTypes.Instance.QualifiedClassName && Methods.TryGetValue(qualifierType.TypeName, out var methods))
			{
				foreach (ClassesInterfacesAnd_Enums method in methods)
				{
					// When the left side is a type name, only methods whose
					// Signature.PostConversion is set are candidates.
					if ((!isTypeName || method.Signature.PostConversion) && method.Signature.FullFind == memberName && method.ConvertGlobalReference(ref line, context, ref memberStart, option))
					{
						// memberStart comes back moved by the rewrite, so the scan resumes after
						// the rewritten text and does not look at it again.
						dotPosition = memberStart;
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Like ConvertClassMethodReferences but for fields, and with no filter: every field of the
	/// current type gets to rewrite the line.
	/// </summary>
	public void ConvertClassFieldReferences(ref string line, string context, bool option)
	{
		if (Fields.Count == 0)
		{
			return;
		}

		if (Fields.TryGetValue(EnclosingTypes.Instance.QualifiedClassName, out var members))
		{
			foreach (Local_ member in members)
			{
				member.ConvertClassLevelReferences(ref line, context, option);
			}
		}
	}
	/// <summary>
	/// Acts only if the current type has a field entry named "this". It inserts "this." at position
	/// and runs that entry's class-level rewrite. If "this." is still at position afterwards, the
	/// prefix is removed again and the method returns; otherwise the rewritten line is kept.
	/// </summary>
	public void ConvertFieldReferenceAt(ref string line, int position, string context, bool option)
	{
		if (Fields.Count == 0)
		{
			return;
		}

		if (Fields.TryGetValue(EnclosingTypes.Instance.QualifiedClassName, out var members))
		{
			foreach (Local_ member in members)
			{
				if (member.Name == "this")
				{
					line = line.Insert(position, "this.");

					member.ConvertClassLevelReferences(ref line, context, option);

					// Also guards against the rewrite having shortened the line past position.
					if (position >= line.Length || !StringHelper.StartsWithAt(line, position, "this.", false, true))
					{
						break;
					}

					line = line.Remove(position, "this.".Length);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Field counterpart of ConvertOuterMethodReferences. It checks only nested types, and each
	/// enclosing type's fields receive its depth, counted from 1.
	/// </summary>
	public void ConvertOuterFieldReferences(ref string line, string context, bool option)
	{
		if (Fields.Count == 0)
		{
			return;
		}

		if (EnclosingTypes.Instance.ClassPath.IndexOf('.') > -1)
		{
			int depth = 0;
			foreach (string enclosingType in EnclosingTypes.Instance.OuterClassCandidates)
			{
				depth++;

				if (Fields.TryGetValue(enclosingType, out var members))
				{
					foreach (Local_ member in members)
					{
						member.ConvertReferences(ref line, context, enclosingType, depth, option);
					}
				}
			}
		}
	}

	/// <summary>
	/// A whole-word search filters the locals, so ConvertLocalReferences runs only for locals whose
	/// name appears in the line.
	/// </summary>
	public void ConvertLocalVariableReferences(ref string line, string context, bool option)
	{
		foreach (Local_ member in LocalVariables)
		{
			if (StringHelper.IndexOfWord(line, member.Name, 0, true) > -1)
			{
				member.ConvertLocalReferences(ref line, context, option);
			}
		}
	}

	/// <summary>
	/// Field counterpart of ConvertQualifiedMethodReferences. When the left side is a type name,
	/// only fields with IsStatic set are candidates.
	/// </summary>
	public void ConvertQualifiedFieldReferences(ref string line, string context, bool option)
	{
		int dotPosition = -1;
		while ((dotPosition = StringHelper.IndexOfCode(line, '.', dotPosition + 1)) > -1)
		{
			if (AppCore.CancellationRequested)
			{
				return;
			}

			int memberStart = dotPosition + 1;

			string memberName = IdentifierHelper.GetIdentifierForwards(line, memberStart);
			if (memberName.Length == 0)
			{
				continue;
			}

			string qualifier = ExpressionHelper.GetLeftOperand(line, dotPosition, OperatorPrecedence.None);
			if (qualifier.Length == 0)
			{
				continue;
			}

			var qualifierType = ReferenceFinder.ResolveExpressionType(qualifier, out bool isTypeName);
			if (qualifierType != null && qualifierType.TypeName != EnclosingTypes.Instance.QualifiedClassName && Fields.TryGetValue(qualifierType.TypeName, out var members))
			{
				foreach (Local_ member in members)
				{
					if ((!isTypeName || member.IsStatic) && member.Name == memberName && member.ConvertGlobalReference(ref line, context, ref memberStart, option))
					{
						// Resume after the rewritten text, as in ConvertQualifiedMethodReferences.
						dotPosition = memberStart;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a conversion note for the three conflict kinds listed here. Any other kind, including
	/// None, adds nothing.
	/// </summary>
	public void ReportNameConflict(string name, NameConflictKind conflict)
	{
		switch (conflict)
		{
			case NameConflictKind.MemberSameNameAsEnclosingType:
			{
				ConversionNotes.Add(ConversionIssue.MembersCannotBeNamedSameAsEnclosingType);
				break;
			}
			case NameConflictKind.FieldSameNameAsClassMethod:
			{
				ConversionNotes.Add(ConversionIssue.FieldCannotBeNamedSameAsMethod);
				break;
			}
			case NameConflictKind.MethodSameNameAsChangedMethodName:
			{
				ConversionNotes.Add(ConversionIssue.MethodNameConflictsWithOtherMethodName);
				break;
			}
		}
	}

	/// <summary>
	/// Walks the namespace segments from right to left, skipping the first. For "a.b.c", the dots
	/// at 3 and 1 give "c" and then "b", and the loop stops because the search returns -1. For each
	/// segment, every whole-word "segment::X" in line, where the whole name names a known data
	/// type, gets the fixed prefix shown below.
	/// </summary>
	public void QualifyPackageScopeNames(ref string line)
	{
		string fullTypeName = EnclosingTypes.Instance.Namespace;
		if (fullTypeName.Length > 0)
		{
			int dotPosition = fullTypeName.Length;
			while ((dotPosition = fullTypeName.LastIndexOf('.', dotPosition - 1)) > 0)
			{
				if (AppCore.CancellationRequested)
				{
					return;
				}

				string scopeName = IdentifierHelper.GetIdentifierForwards(fullTypeName.Substring(dotPosition + 1), 0);

				int scopePosition = -1;
				while ((scopePosition = StringHelper.IndexOfWord(line, scopeName + "::", scopePosition + 1, true)) > -1)
				{
					if (AppCore.CancellationRequested)
					{
						return;
					}

					string memberName = IdentifierHelper.GetQualifiedIdentifierForwards(line, scopePosition + (scopeName + "::").Length);
					if (memberName.Length > 0 && IsDataType(scopeName + "::" + memberName))
					{
						line = StringExtensions.ReplaceAt(line, scopePosition, scopeName.Length, "BelmeVex::" + scopeName);
						// Skips past the inserted prefix and scope name, so the same occurrence is
						// not matched again.
						scopePosition += ("BelmeVex::" + scopeName).Length;
					}
				}
			}
		}
	}

	// The names other passes use for the members above.

	/// <summary>
	/// As AddField, with the type arguments given as a list of names: "K" and "V" give "&lt;K, V&gt;".
	/// </summary>
	public Local_? AddField(string name, bool option1, string text, string declaredType, bool isStatic, bool option2,
		bool option3, IReadOnlyList<string> typeArguments, string suffix, bool option4, string declaration) => AddField(name, option1, text, declaredType, isStatic, option2, option3, typeArguments != null && typeArguments.Count > 0 ? "<" + string.Join(", ", typeArguments) + ">" : "", suffix, option4, declaration);

	/// <summary>
	/// Rewrites the references to fields of the enclosing types, as ConvertOuterFieldReferences does with no global
	/// qualifier.
	/// </summary>
	public void QualifyOuterFields(ref string line, bool option) => ConvertOuterFieldReferences(ref line, "", option);

	/// <summary>
	/// Rewrites the references to methods of the enclosing types, as ConvertOuterMethodReferences does with no global
	/// qualifier.
	/// </summary>
	public void QualifyOuterMethods(ref string line, bool option) => ConvertOuterMethodReferences(ref line, "", option);

	/// <summary>
	/// Aliases that forward to the base class's type checks.
	/// </summary>
	public bool IsEnum(string typeName) => IsEnumType(typeName);

	public bool IsTypeName(string typeName) => IsDataType(typeName);
}
