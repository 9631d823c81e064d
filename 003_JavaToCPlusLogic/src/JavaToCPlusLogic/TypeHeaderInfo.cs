/*
 * Records where one translated type's header lives, its namespace path and its template
 * parameters, and uses them to decide, line by line, whether a mention of the type needs a header
 * include, a source include or only a forward declaration. AddRequiredHeader, or its alias
 * CollectIncludes, finds the type name in a line and checks that any qualifier fits the type's
 * namespace. It then classifies the use as pointer-like or by-value and passes it to ResolveUsage.
 * The include sets and forward-declaration dictionary belong to the caller and are changed in
 * place, so results build up across calls. GetMatchingNamespace applies the same namespace test to
 * a name that is already qualified.
 */
using JavaToCPlusTranslator;
using Options;
namespace JavaToCPlusLogic
{

internal sealed class TypeHeaderInfo
{
	private readonly string _typeName;
	private readonly string _headerFileName;
	private readonly string _headerIncludeName;
	private readonly string _headerFolder;
	private readonly string _namespaceName;
	private readonly string _fullNamespace; // fully qualified namespace
	private readonly string _qualifiedName;
	private readonly string _templatePrefix;

	private readonly bool _isNestedType;

	public TypeHeaderInfo(string typeName, string headerFileName, string headerFolder, string namespaceName, string enclosingTypes, bool isNestedType, System.Collections.Generic.List<string> templateParameters)
	{
		_typeName = typeName;
		_headerFileName = headerFileName;
		// Kept separately because, when ConverterOptions.UseIncludeNames is set, header includes
		// are keyed by this name rather than by folder plus file name.
		_headerIncludeName = HeaderNames.GetIncludeName(_headerFileName);
		_headerFolder = headerFolder;
		_namespaceName = namespaceName;
		_isNestedType = isNestedType;
		// For ["K","V"] the prefix becomes "template<typename K, typename V>". An empty list gives
		// "template<>", and null gives an empty prefix.
		if (templateParameters != null)
		{
			_templatePrefix = "template<";
			for (int parameterIndex = 0; parameterIndex < templateParameters.Count; parameterIndex++)
			{
				if (parameterIndex > 0)
				{
					_templatePrefix += ", ";
				}
				_templatePrefix += "typename " + templateParameters[parameterIndex];
			}
			_templatePrefix += ">";
		}
		else
		{
			_templatePrefix = "";
		}
		// enclosingTypes must be non-null. For namespace "a.b", enclosing "Outer" and type
		// "Inner", this gives "a.b.Outer" and then "a.b.Outer.Inner". With an empty namespace it
		// gives "Outer", with no leading dot.
		_fullNamespace = _namespaceName + (_namespaceName.Length > 0 && enclosingTypes.Length > 0 ? "." : "") + enclosingTypes;
		_qualifiedName = (_fullNamespace.Length > 0 ? _fullNamespace + "." : "") + _typeName;
	}

	public void AddRequiredHeader(string line, string currentHeaderFileName, bool inHeaderDeclaration, bool inImplementation, System.Collections.Generic.List<string> handledTypes, bool treatAsPointer, System.Collections.Generic.HashSet<string> headerIncludes, System.Collections.Generic.HashSet<string> sourceIncludes, System.Collections.Generic.Dictionary<string, TypeHeaderInfo> forwardDeclarations)
	{
		// Any type the caller lists in handledTypes is skipped entirely.
		if (handledTypes.Contains(_qualifiedName))
		{
			return;
		}

		bool isSameHeader = _headerFileName == currentHeaderFileName;
		bool needsInclude = true;

		// No include is needed here, but processing continues because a forward declaration may
		// still be recorded.
		if (_headerFileName.Length == 0 || isSameHeader)
		{
			needsInclude = false;
		}
		else if (ConverterOptions.UseIncludeNames)
		{
			// If the header is already included, no later step could add anything, so the method
			// stops early.
			if (headerIncludes.Contains(_headerIncludeName))
			{
				return;
			}
		}
		else
		{
			if (headerIncludes.Contains(_headerFolder + _headerFileName))
			{
				return;
			}
		}

		// Only the single index returned here is examined; later occurrences in the line are not
		// checked.
		int typeIndex = StringSearch.IndexOfWholeWord(line, _typeName, 0, true);

		if (typeIndex > -1)
		{
			bool isQualified;
			int qualifierEnd;
			isQualified = ScopeResolution.IsQualified(line, typeIndex, out qualifierEnd);
			string qualifier;
			if (isQualified)
			{
				qualifier = ScopeResolution.GetQualifier(line, qualifierEnd - 1);
			}
			else
			{
				qualifier = "";
			}

			bool namespaceMatches = false;
			if (_fullNamespace.Length == 0)
			{
				// A type with no namespace that appears qualified must be a different type, so it
				// is ignored.
				if (isQualified)
				{
					return;
				}
				namespaceMatches = true;
			}
			else if (isQualified && qualifier == _fullNamespace)
			{
				namespaceMatches = true;
			}
			else if (NamespaceRules.NamespaceFollows(qualifier, _fullNamespace))
			{
				namespaceMatches = true;
			}

			if (namespaceMatches)
			{
				bool isPointerUsage = false;
				// Nested types, and names that end the line, always count as by-value use.
				if (typeIndex + _typeName.Length < line.Length && !_isNestedType)
				{
					char nextChar = StringSearch.NextNonSpaceChar(line, typeIndex + _typeName.Length);
					switch (nextChar)
					{
						case '&':
						case '*':
						{
							isPointerUsage = true;
							break;
						}
						// For a generic use such as "Foo<...>", only a '*' after the matching '>'
						// makes it pointer-like.
						case '<':
						{
							int openIndex = line.IndexOf('<', typeIndex + _typeName.Length);
							int closeIndex = BracketMatching.FindClosingBracket(line, openIndex);
							if (closeIndex > -1 && closeIndex + 1 < line.Length)
							{
								isPointerUsage = StringSearch.NextNonSpaceChar(line, closeIndex + 1) == '*';
							}
							break;
						}
						default:
						{
							// Otherwise the use counts as pointer-like only when the name sits
							// inside angle brackets, as a template argument.
							isPointerUsage = BracketMatching.IsInsideBrackets(line, typeIndex, BracketType.Angle);
							break;
						}
					}

					if (!isPointerUsage)
					{
						// The caller's treatAsPointer hint applies only inside header
						// declarations.
						isPointerUsage = inHeaderDeclaration && treatAsPointer;
					}
				}
				else
				{
					isPointerUsage = false;
				}

				ResolveUsage(inHeaderDeclaration, inImplementation, isPointerUsage, needsInclude, isSameHeader, headerIncludes, sourceIncludes, forwardDeclarations);
			}
		}
	}

	private void ResolveUsage(bool inHeaderDeclaration, bool inImplementation, bool isPointerUsage, bool needsInclude, bool isSameHeader, System.Collections.Generic.HashSet<string> headerIncludes, System.Collections.Generic.HashSet<string> sourceIncludes, System.Collections.Generic.Dictionary<string, TypeHeaderInfo> forwardDeclarations)
	{
		if (isSameHeader || inHeaderDeclaration)
		{
			// Implementation code, even in the same header, is given at most a source include.
			if (inImplementation)
			{
				if (needsInclude)
				{
					AddSourceInclude(sourceIncludes);
				}

				return;
			}

			// Forward-declaration key: the dotted namespace plus the type name, without enclosing
			// types. It stays empty for nested types, so they are never forward declared.
			string templateName = "";
			if (!_isNestedType)
			{
				if (_namespaceName.Length > 0)
				{
					templateName = _namespaceName + "." + _typeName;
				}
				else
				{
					templateName = _typeName;
				}
			}

			if (isPointerUsage && !_isNestedType)
			{
				if (needsInclude)
				{
					AddHeaderInclude(headerIncludes, templateName, sourceIncludes, forwardDeclarations);
				}
				else if (templateName.Length > 0)
				{
					// TryAdd keeps the first TypeHeaderInfo registered under this key.
					forwardDeclarations.TryAdd(templateName, this);
				}
			}
			else if (needsInclude)
			{
				AddHeaderInclude(headerIncludes, templateName, sourceIncludes, forwardDeclarations);
			}
		}
		else
		{
			// Outside header context, implementation code gets a source include. Other code gets a
			// header include with an empty key, so no forward declaration is removed.
			if (needsInclude)
			{
				if (inImplementation)
				{
					AddSourceInclude(sourceIncludes);
					return;
				}
				AddHeaderInclude(headerIncludes, "", sourceIncludes, forwardDeclarations);
			}
		}
	}

	private void AddSourceInclude(System.Collections.Generic.HashSet<string> sourceIncludes)
	{
		// Source includes are always keyed by folder plus file name, even when include names are
		// enabled.
		string pointerType = _headerFolder + _headerFileName;
		if (!sourceIncludes.Contains(pointerType))
		{
			sourceIncludes.Add(pointerType);
		}
	}

	private void AddHeaderInclude(System.Collections.Generic.HashSet<string> headerIncludes, string templateName, System.Collections.Generic.HashSet<string> sourceIncludes, System.Collections.Generic.Dictionary<string, TypeHeaderInfo> forwardDeclarations)
	{
		if (ConverterOptions.UseIncludeNames)
		{
			// A real include supersedes any pending forward declaration of the same type.
			if (!_isNestedType && templateName.Length > 0 && forwardDeclarations.ContainsKey(templateName))
			{
				forwardDeclarations.Remove(templateName);
			}

			if (!headerIncludes.Contains(_headerIncludeName))
			{
				headerIncludes.Add(_headerIncludeName);
			}
		}
		else
		{
			string pointerType = _headerFolder + _headerFileName;
			// Moving the type to a header include drops the matching source include, so the path
			// is not listed twice.
			if (sourceIncludes.Contains(pointerType))
			{
				sourceIncludes.Remove(pointerType);
			}

			if (!_isNestedType && templateName.Length > 0 && forwardDeclarations.ContainsKey(templateName))
			{
				forwardDeclarations.Remove(templateName);
			}

			if (!headerIncludes.Contains(pointerType))
			{
				headerIncludes.Add(pointerType);
			}
		}
	}

	public string ForwardDeclaration
	{
		get
		{
			// Built from the namespace alone; enclosing types are not part of it.
			return ForwardDeclarations.Build(_namespaceName, _typeName, _templatePrefix, true);
		}
	}

	public string GetMatchingNamespace(string qualifiedTypeName, out bool matches)
	{
		matches = false;

		int typeIndex;

		// Accepts either the bare type name or a name ending in "::" plus the type name. Anything
		// else returns "" with matches false.
		if (qualifiedTypeName == _typeName)
		{
			typeIndex = 0;
		}
		else if (StringUtil.EndsWithOrdinal(qualifiedTypeName, "::" + _typeName))
		{
			typeIndex = StringUtil.LastIndexOfWord(qualifiedTypeName, _typeName);
		}
		else
		{
			return "";
		}

		if (typeIndex > -1)
		{
			bool isQualified = ScopeResolution.IsQualified(qualifiedTypeName, typeIndex);
			string qualifier;

			if (isQualified)
			{
				// For "a::b::Foo" the prefix "a::b::" is trimmed to "a::b". This does not equal a
				// dotted namespace such as "a.b", so that case is decided by NamespaceFollows.
				qualifier = qualifiedTypeName.Substring(0, typeIndex).TrimEnd('.', ':');
			}
			else
			{
				qualifier = "";
			}

			// An unnamespaced match also returns "", so callers must read matches to tell it apart
			// from a failure.
			if (_fullNamespace.Length == 0)
			{
				if (!isQualified)
				{
					matches = true;
				}

				return "";
			}
			else if (isQualified && qualifier == _fullNamespace)
			{
				matches = true;

				return _fullNamespace;
			}
			else if (NamespaceRules.NamespaceFollows(qualifier, _fullNamespace))
			{
				matches = true;

				return _fullNamespace;
			}
		}

		return "";
	}

	public void CollectIncludes(string line, string currentHeaderFileName, bool inHeaderDeclaration, bool inImplementation, System.Collections.Generic.List<string> handledTypes, bool treatAsPointer, System.Collections.Generic.HashSet<string> headerIncludes, System.Collections.Generic.HashSet<string> sourceIncludes, System.Collections.Generic.Dictionary<string, TypeHeaderInfo> forwardDeclarations) => AddRequiredHeader(line, currentHeaderFileName, inHeaderDeclaration, inImplementation, handledTypes, treatAsPointer, headerIncludes, sourceIncludes, forwardDeclarations);
}

}
