/*
 * Collects the field-initialization output for a converted type and writes it out as C++ text.
 * AddFieldDeclaration sorts each declaration into one of two lists. An initializer becomes a
 * member-initializer entry such as "name(value)", and InitializersString joins those entries. Any
 * other declaration becomes a statement. InsertFieldDeclarations emits the statements as the body
 * of a private method named by Constants.InitializeInstanceFieldsMethodName. The body goes either
 * inline in the class text, or it is declared there and defined in a second builder. The
 * GetStatementInformation overloads only raise the ContainsNonParameterSynchronized flag. Entries
 * show up in the output only if they were added before InitializersString or
 * InsertFieldDeclarations is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JavaToCS.Code.Statements
{
	internal sealed class MiscellaneousStatements : StatementsContainer
	{
		/// <summary>
		/// Entries of the form "field(value)", kept in the order they were added and joined with ",
		/// " by InitializersString.
		/// </summary>
		private readonly System.Collections.Generic.List<string>
	Initializers = new System.Collections.Generic.List<string>();

		/// <summary>
		/// C++ statements, kept in the order they were added and written one per line into the
		/// initialization method body.
		/// </summary>
		private readonly System.Collections.Generic.List<string>
	FieldDeclarations = new System.Collections.Generic.List<string>();

		public bool ContainsNonParameterSynchronized { get; private set; }

		public MiscellaneousStatements(string name, string text, ContainerKind kind, IReadOnlyList<string> statementTokens, bool isStatic, bool isTopLevel)
			: base(name, text, kind, statementTokens, isStatic, isTopLevel)
		{
		}

		public void AddFieldDeclaration(string fieldName, string declaration, bool isInitializer, string typeName, string typeModifier, string arraySuffix)
		{
			// Both spellings, "= nullptr" and "=nullptr", are rewritten to "= " plus the default
			// value that TypeDefaults gives for the corrected type name.
			string defaultValue = TypeDefaults.GetDefaultValue(TypeNames.Correct(typeName), "", false);
			declaration = Helpers.ReplaceText(declaration, "= nullptr", "= " + defaultValue, false, true);
			declaration = Helpers.ReplaceText(declaration, "=nullptr", "= " + defaultValue, false, true);

			// An initializer keeps only the text after the first '=', trimmed and without a
			// trailing ';'. For example, field x with "x = 5;" gives "x(5)". A declaration that
			// has no '=' adds nothing to either list.
			if (isInitializer)
			{
				int equalsIndex = declaration.IndexOf('=');
				if (equalsIndex == -1)
				{
					return;
				}

				string value = declaration.Substring(equalsIndex + 1).Trim().TrimEnd(';');
				this.Initializers.Add(fieldName + "(" + value + ")");
				return;
			}

			if (!declaration.EndsWith(';'))
			{
				declaration += ";";
			}

			// A C++ array member cannot be assigned from a brace list. So a declaration such as "a
			// = {1, 2};" becomes three statements: a local temp_a array initialized with that
			// list, then a loop that copies each element into the member. sizeof(temp_a) /
			// sizeof(temp_a[0]) gives the element count.
			if (arraySuffix.Length > 0)
			{
				int equalsIndex = declaration.IndexOf('=');
				if (equalsIndex > -1 && Helpers.NextNonSpaceChar(declaration, equalsIndex + 1) == '{')
				{
					string declarationIndent = Helpers.GetTabIndent(declaration);
					string tempName = "temp_" + fieldName;
					// Substring(equalsIndex) keeps the whole "= {...};" tail, so the temporary
					// gets exactly the original brace list.
					string tempDeclaration = declarationIndent + typeName + typeModifier + " " + tempName + arraySuffix + " " + declaration.Substring(equalsIndex);
					string loopHeader = declarationIndent + "for (int element = 0; element < sizeof(" + tempName + ") / sizeof(" + tempName + "[0]); element++)";
					string loopBody = declarationIndent + Constants.Access + fieldName + "[element] = " + tempName + "[element];";
					this.FieldDeclarations.Add(tempDeclaration);
					this.FieldDeclarations.Add(loopHeader);
					this.FieldDeclarations.Add(loopBody);
					return;
				}
			}

			this.FieldDeclarations.Add(declaration);
		}

		public bool HasFieldDeclarations
		{
			get
			{
				return this.FieldDeclarations.Count > 0;
			}
		}

		public bool HasInitializers
		{
			get
			{
				return this.Initializers.Count > 0;
			}
		}

		public string InitializersString
		{
			get
			{
				// Returns the empty string when there are no initializers. For example, "a(1)" and
				// "b(2)" give "a(1), b(2)".
				string initializersCopy = string.Empty;
				foreach (string initializer in this.Initializers)
				{
					if (initializersCopy.Length > 0)
					{
						initializersCopy += ", ";
					}

					initializersCopy += initializer;
				}

				return initializersCopy;
			}
		}

		public void InsertFieldDeclarations(string className, System.Text.StringBuilder Class, System.Text.StringBuilder cppClassDeclaration, bool replacingAbstractMethods, string indent)
		{
			// Appends nothing when there are no field declarations.
			if (this.FieldDeclarations.Count > 0)
			{
				string declarationIndent = Helpers.GetTabIndent(className) + Constants.Access;

				string blockIndent;
				if (replacingAbstractMethods)
				{
					blockIndent = indent;
				}
				else
				{
					blockIndent = declarationIndent;
				}

				Class.Append("\r\n\r\n" + Helpers.GetTabIndent(className) + "private:\r\n"
					+ declarationIndent + "void " + Constants.InitializeInstanceFieldsMethodName + "()");

				// When abstract methods are being replaced, Class gets only the prototype ending
				// in ';'. The body is then written, with the qualified name and the given indent,
				// into cppClassDeclaration instead.
				if (replacingAbstractMethods)
				{
					Class.Append(";");
					cppClassDeclaration.Append("\r\n\r\n" + blockIndent + "void " + ConversionContext.Current.ClassQualifier + Constants.InitializeInstanceFieldsMethodName + "()");
				}

				string methodIndent = blockIndent + Constants.Access;

				System.Text.StringBuilder InitializeMethod_Declaration;

				if (replacingAbstractMethods)
				{
					InitializeMethod_Declaration = cppClassDeclaration;
				}
				else
				{
					InitializeMethod_Declaration = Class;
				}

				InitializeMethod_Declaration.Append("\r\n" + blockIndent + "{");

				System.Text.StringBuilder fieldInitialization = new System.Text.StringBuilder();
				foreach (string fieldDeclaration in this.FieldDeclarations)
				{
					fieldInitialization.Append("\r\n" + methodIndent + fieldDeclaration);
				}

				// The whole body passes through HandleInnerClassMemberAccess.Convert before it is
				// written. ClassNode.PopStatementsInsertedIntoBuilders runs after that write and
				// before the closing brace.
				string fieldInitializationString = HandleInnerClassMemberAccess.Convert(fieldInitialization.ToString(), true, null, false);

				InitializeMethod_Declaration.Append("\r\n" + fieldInitializationString);
				ClassNode.PopStatementsInsertedIntoBuilders();

				InitializeMethod_Declaration.Append("\r\n" + blockIndent + "}");
			}
		}

		public void GetStatementInformation(List<string> statementTokens, int startIndex)
		{
			int i;
			// Searches the tokens for "synchronized(this)" starting at startIndex. A match sets
			// the flag, and nothing in this type ever clears it.
			if (CSharpHelperFunctions.FindStandardText((IReadOnlyList<string>)statementTokens, "synchronized(this)", startIndex, true, false, out i, "", false))
			{
				this.ContainsNonParameterSynchronized = true;
			}
		}

		public void GetStatementInformation(string text, bool isParameterSynchronized)
		{
			// Any "synchronized" identifier in the text sets the flag, unless the caller reports
			// that the block is synchronized on a parameter.
			if (!isParameterSynchronized && Helpers.FindIdentifier(text, "synchronized", 0, true) > -1)
			{
				this.ContainsNonParameterSynchronized = true;
			}
		}

		private readonly List<LocalVariableInfo> localVariables = new List<LocalVariableInfo>();

		/// <summary>
		/// Records a local of this type's method bodies, such as a parameter; a later local of the
		/// same name replaces the earlier one.
		/// </summary>
		public void AddLocalVariable(LocalVariableInfo localVariable)
		{
			// The replacing entry goes to the end of the list rather than into the old entry's
			// position.
			this.localVariables.RemoveAll(existing => existing.Name == localVariable.Name);
			this.localVariables.Add(localVariable);
		}

		/// <summary>
		/// The base type and the implemented interfaces, base type first.
		/// </summary>
		public IReadOnlyList<TypeReference> BaseTypes
		{
			get
			{
				var baseTypes = new List<TypeReference>();
				if (this.BaseType != null)
				{
					baseTypes.Add(this.BaseType);
				}

				if (this.ConstructorArguments != null)
				{
					baseTypes.AddRange(this.ConstructorArguments);
				}

				return baseTypes;
			}
		}
	}
}
