/*
 * Describes one method known to the converter and rewrites the calls to it in C++ text. The
 * constructor records the signature and return type, and takes the class level and namespace from
 * ConversionContext and ConverterSettings. ConvertGlobalReference, ConvertClassLevelReferences and
 * ConvertReferences find call sites through ReferenceFinder and pass each one to ConvertReference.
 * ConvertReference substitutes the resolved return type, can add outerInstance-> prefixes,
 * converts the arguments, then renames the call or qualifies it with this-> or Class::.
 * CreateForDerivedClass makes a copy of the entry for each derived class, and every conversion
 * entry point returns early when Signature.SkipConversion is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JavaToCS.Code.TypesAndMembers
{
	internal sealed class ClassesInterfacesAnd_Enums
	{
		public bool IsVirtual { get; }
		public bool IsAbstract { get; }
		public bool IsOverride { get; }
		public string NamespaceName { get; }
		public bool IsPublic { get; }
		public MemberSignature Signature { get; }
		public IReadOnlyList<MethodParameter> Parameters { get; private set; }
		public bool ParametersComplete { get; private set; }
		public TypeDescriptor ReturnType { get; private set; }
		public string ClassName { get; private set; }
		public string ClassFullName { get; private set; }
		public int ClassLevel { get; private set; }
		public ReplacementKind ReplacementKind { get; private set; }
		public string ReplacementName { get; private set; }
		/// <summary>
		/// Names of the classes this copy was made for. They are passed to ReferenceFinder on every
		/// lookup, so that calls inside those classes are matched too.
		/// </summary>
		public List<string> DerivedClassNames { get; private set; } = new List<string>();

		public ClassesInterfacesAnd_Enums(string name, string className, string classFullName, bool isPublic, string typeNameCorrected, string typeModifier, string typeSuffix, bool isStatic, bool isOverloaded, ReplacementKind replacementKind, int parameterCount, int genericParameterCount, IReadOnlyList<MethodParameter> parameters, bool hasReturnType, string typeName, string replacementName, bool isVirtual, bool isAbstract, bool isOverride, bool isExcluded)
		{
			this.Parameters = parameters;
			this.Signature = new MemberSignature(name, isStatic, false, false, parameterCount, genericParameterCount, hasReturnType, isOverloaded, isExcluded);
			this.IsPublic = isPublic;
			// The class level is read from the current ConversionContext when the entry is built;
			// it is not passed in.
			this.ClassLevel = ConversionContext.Current.ClassLevel;
			this.ClassName = className;
			this.ClassFullName = classFullName;
			this.NamespaceName = ConverterSettings.NamespaceName.Trim();
			this.ReplacementKind = replacementKind;
			this.ReplacementName = replacementName;
			this.IsVirtual = isVirtual;
			this.IsAbstract = isAbstract;
			this.IsOverride = isOverride;

			// ReturnType stays null when the signature has no return type. HasReturnType and
			// ConvertReference test for that null.
			if (this.Signature.HasReturnType)
			{
				this.ReturnType = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, false, false, false, false, false);
			}
		}

		public ClassesInterfacesAnd_Enums ClonedCopy
		{
			get
			{
				// MemberwiseClone is shallow. So Parameters is rebuilt through
				// CollectionsHelper.ClonedCopy using each parameter's ClonedCopy, and
				// DerivedClassNames through the same helper, before the copy is handed out.
				ClassesInterfacesAnd_Enums b = (ClassesInterfacesAnd_Enums)this.MemberwiseClone();
				b.Parameters = CollectionsHelper.ClonedCopy(this.Parameters, c => c.ClonedCopy);
				b.DerivedClassNames = CollectionsHelper.ClonedCopy<string>(this.DerivedClassNames, null);

				return b;
			}
		}

		public bool HasReturnType
		{
			get
			{
				return this.ReturnType != null;
			}
		}

		public void MarkParametersComplete()
		{
			this.ParametersComplete = true;
		}

		/// <summary>
		/// The copy gets the derived class name appended to its list and takes the target class's
		/// name, full name and level. The source entry's fields are not reassigned.
		/// </summary>
		public static ClassesInterfacesAnd_Enums CreateForDerivedClass(ClassesInterfacesAnd_Enums source, string className, int classLevel, string classFullName, string derivedClassName)
		{
			ClassesInterfacesAnd_Enums copy = source.ClonedCopy;
			copy.DerivedClassNames.Add(derivedClassName);
			copy.ClassName = className;
			copy.ClassFullName = classFullName;
			copy.ClassLevel = classLevel;
			return copy;
		}

		public void ClearReplacement()
		{
			this.ReplacementKind = ReplacementKind.None;
			this.ReplacementName = "";
		}

		/// <summary>
		/// The kind is stored as given, and the replacement name is looked up from the signature
		/// name.
		/// </summary>
		public void SetReplacement(ReplacementKind replacementKind, bool isMethod)
		{
			this.ReplacementKind = replacementKind;
			this.ReplacementName = Options.Replacements.GetReplacementName(this.Signature.Name, isMethod, ReplacementOptions.None);
		}

		/// <summary>
		/// Copies the class names from whatever class the ConversionContext is converting at the
		/// moment of the call.
		/// </summary>
		public void UpdateClassName()
		{
			this.ClassName = ConversionContext.Current.GetClassName();
			this.ClassFullName = ConversionContext.Current.ClassFullName;
		}

		/// <summary>
		/// Converts only if the entry has a class name and the text at position is recognized as a
		/// global call of this method. The result is then ConvertReference's, which is false only
		/// when no argument list follows the name.
		/// </summary>
		public bool ConvertGlobalReference(ref string text, string qualifier, ref int position, bool isStatement)
		{
			if (this.Signature.SkipConversion)
			{
				return false;
			}

			string foundQualifier;
			int startIndex, endIndex;
			string typeArguments;
			if (this.ClassName.Length > 0
				&& ReferenceFinder.IsMethodReference(text, this.Signature.Name, position, ReferenceScope.Global, this.ClassFullName, this.ClassLevel, this.DerivedClassNames, out foundQualifier, out startIndex, out endIndex, out typeArguments, true, qualifier, this.Signature, isStatement, CodeOrigin.UserCode, this.Parameters, this.ParametersComplete, false, false, false)
				&& this.ConvertReference(ref text, this.Signature.Name, foundQualifier, typeArguments, false, 0, ref startIndex, ref position, ref endIndex))
			{
				return true;
			}

			return false;
		}

		public void ConvertClassLevelReferences(ref string text, string qualifier, bool isStatement)
		{
			if (this.Signature.SkipConversion)
			{
				return;
			}

			// This single scan from index 0 skips the per-occurrence loop when the name does not
			// appear at all.
			if (Helpers.FindQualifiedIdentifier(text, this.Signature.Name, 0, true) > -1)
			{
				this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, qualifier, isStatement, false, 0);
			}
		}

		public void ConvertReferences(ref string text, string globalQualifier, string classQualifier, int outerLevel, bool isStatement)
		{
			if (this.Signature.SkipConversion)
			{
				return;
			}

			// When the registry reports a local function of this name, the text is left unchanged.
			if (MemberRegistry.Current.IsLocalFunction(this.Signature.Name))
			{
				return;
			}

			// A static method is matched only at class level with classQualifier. An instance
			// method gets a global pass only if it is public, then a class-level pass that may add
			// outerInstance-> prefixes for outerLevel.
			if (this.Signature.IsStatic)
			{
				if (Helpers.FindQualifiedIdentifier(text, this.Signature.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, classQualifier, isStatement, false, outerLevel);
				}
			}
			else
			{
				if (this.IsPublic && Helpers.FindQualifiedIdentifier(text, this.Signature.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.Global, globalQualifier, isStatement, false, 0);
				}

				if (Helpers.FindIdentifier(text, this.Signature.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, classQualifier, isStatement, true, outerLevel);
				}
			}
		}

		private void ReplaceReferences(ref string text, ReferenceScope scope, string qualifier, bool isStatement, bool qualifyWithOuterInstance, int outerLevel)
		{
			// Each search restarts at position + 1. ConvertReference has already moved position
			// onto the name past any inserted prefix, so inserted text is not matched again. A
			// cancellation returns with the text partly converted.
			int position = -1;
			while ((position = Helpers.FindQualifiedIdentifier(text, this.Signature.Name, position + 1, true)) > -1)
			{
				if (AppCore.CancelRequested)
				{
					return;
				}

				string foundQualifier;
				int startIndex, endIndex;
				string typeArguments;
				if (ReferenceFinder.IsMethodReference(text, this.Signature.Name, position, scope, this.ClassFullName, this.ClassLevel, this.DerivedClassNames, out foundQualifier, out startIndex, out endIndex, out typeArguments, false, qualifier, this.Signature, isStatement, CodeOrigin.UserCode, this.Parameters, this.ParametersComplete, false, false, false))
				{
					this.ConvertReference(ref text, this.Signature.Name, foundQualifier, typeArguments, qualifyWithOuterInstance, outerLevel, ref startIndex, ref position, ref endIndex);

					// If the name is still unqualified at the same spot after a class-level
					// conversion, the registry may add an outer-instance qualifier.
					if (foundQualifier.Length == 0 && scope == ReferenceScope.ClassLevel && position < text.Length && Helpers.IsIdentifierAt(text, position, this.Signature.Name, false, true))
					{
						MemberRegistry.Current.QualifyWithOuterInstance(ref text, position, qualifier, isStatement);
					}
				}
			}
		}

		/// <summary>
		/// Runs four steps in order: return type substitution, outer-instance prefix, argument
		/// conversion, then renaming or qualification. Each later step first checks that the name
		/// still sits at position, because earlier edits shift the text; position is kept on the
		/// name throughout.
		/// </summary>
		private bool ConvertReference(ref string text, string name, string qualifier, string typeArguments, bool qualifyWithOuterInstance, int outerLevel, ref int startIndex, ref int position, ref int endIndex)
		{
			if (this.ReturnType != null)
			{
				// For a generic method called without explicit type arguments, the arguments are
				// inferred from the call text and the parameters.
				if (this.Signature.HasReturnType && typeArguments.Length == 0 && this.Signature.GenericParameterCount > 0)
				{
					typeArguments = GenericsHelper.InferTypeArguments(text, position, endIndex, this.Parameters);
				}

				string typeName = this.ReturnType.TypeName;
				string typeModifier = this.ReturnType.TypeModifier;
				string typeSuffix = this.ReturnType.TypeSuffix;
				TypeDescriptor resolvedType;
				// When the type arguments resolve the return type's type parameter, a fresh
				// descriptor is built for this call only. Otherwise the stored ReturnType is used.
				if (GenericsHelper.ResolveTypeArguments(typeArguments, this.ReturnType.TypeParameter, qualifier, ref typeName, ref typeModifier, ref typeSuffix, true))
				{
					string typeNameCorrected = TypeNames.Correct(typeName);
					resolvedType = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, false, false, false, false, false);
				}
				else
				{
					resolvedType = this.ReturnType;
				}

				int originalStartIndex = startIndex;
				TypeDescriptor.ReplaceInText(resolvedType, ref text, ref startIndex, ref endIndex);
				// ReplaceInText can change text in front of the name, so position is moved by the
				// same amount as startIndex. If startIndex goes from 10 to 14, position moves by 4
				// as well.
				position = position + (startIndex - originalStartIndex);
			}

			if (position < text.Length && Helpers.IsIdentifierAt(text, position, name, false, true))
			{
				// With outerLevel 2, "outerInstance->outerInstance->" (30 characters) is inserted.
				// position and endIndex shift by 30, and qualifier becomes
				// "outerInstance->outerInstance" for the steps that follow.
				if (qualifyWithOuterInstance && qualifier != "outerInstance")
				{
					string outerQualifier = Helpers.RepeatText(outerLevel, "outerInstance->");
					text = text.Insert(position, outerQualifier);
					position = position + outerQualifier.Length;
					endIndex = endIndex + outerQualifier.Length;
					qualifier = outerQualifier.Substring(0, outerQualifier.Length - "->".Length);
				}
			}

			if (this.Parameters != null && position < text.Length && Helpers.IsIdentifierAt(text, position, name, false, true))
			{
				// With no argument list after the name, the method returns false before any
				// renaming is done. The argument text is replaced only when ArgumentConverter
				// reports a change and the closing parenthesis is found.
				int argumentsStart = DeclarationParser.FindArgumentListStart(text, position, name, out typeArguments);
				if (argumentsStart == -1)
				{
					return false;
				}

				string arguments = ParenthesesHelper.GetInnerText(text, argumentsStart);
				if (arguments.Length > 0)
				{
					bool changed;
					string convertedArguments = ArgumentConverter.Convert(arguments, this.Signature, this.Parameters, qualifier, typeArguments, out changed);
					if (changed)
					{
						int argumentsEnd = ParenthesesHelper.FindClosingParenthesis(text, argumentsStart);
						if (argumentsEnd > -1)
						{
							text = StringHelper.ReplaceAt(text, argumentsStart + 1, argumentsEnd - argumentsStart - 1, convertedArguments);
						}
					}
				}
			}

			if (position < text.Length && Helpers.IsIdentifierAt(text, position, name, false, true))
			{
				string prefix = "";
				// A renamed call has its name replaced. If it has no qualifier and the new name is
				// reserved or hidden by the old one, it is also prefixed with the class name for a
				// static method, or with this otherwise.
				if (this.ReplacementName.Length > 0)
				{
					if (qualifier.Length == 0)
					{
						if (MemberRegistry.Current.IsReservedName(this.ReplacementName) || MemberRegistry.Current.IsHiddenBy(this.Signature.Name, this.ReplacementName))
						{
							if (this.Signature.IsStatic)
							{
								prefix = this.ClassName;
							}
							else
							{
								prefix = Keywords.This;
							}
						}
					}

					text = StringHelper.ReplaceAt(text, position, name.Length, this.ReplacementName);
				}
				else if (qualifier.Length == 0 && MemberRegistry.Current.RequiresQualifier(this.Signature.Name))
				{
					if (this.Signature.IsStatic)
					{
						prefix = this.ClassName;
					}
					else
					{
						prefix = Keywords.This;
					}
				}

				// A static method gets "Class::" and an instance method gets "this->". position is
				// then advanced past the prefix so it stays on the name.
				if (prefix.Length > 0)
				{
					if (this.Signature.IsStatic)
					{
						text = text.Insert(position, prefix + "::");
						position = position + (prefix + "::").Length;
					}
					else
					{
						text = text.Insert(position, prefix + "->");
						position = position + (prefix + "->").Length;
					}
				}
			}

			return true;
		}

		public void ResetParameters()
		{
			// A null or empty parameter list is left as it is; otherwise Reset is called on each
			// parameter.
			if (this.Parameters == null || this.Parameters.Count == 0)
			{
				return;
			}

			for (int i = 0; i < this.Parameters.Count; i++)
			{
				this.Parameters[i].Reset();
			}
		}

		public void ResolveTypeParameter()
		{
			// Requires a non-null ReturnType, which an entry built without a return type lacks.
			// The return type is rebuilt from the split declaration only when the type parameter
			// index is set and the context returns a non-empty declaration for that index.
			if (this.ReturnType.TypeParameter.Index > -1)
			{
				string declaration = ConversionContext.Current.GetTypeParameterDeclaration(this.ReturnType.TypeParameter.Index);
				if (declaration.Length > 0)
				{
					string typeName, typeModifier, typeSuffix;
					DeclarationParser.SplitDeclaration(declaration, out typeName, out typeModifier, out typeSuffix);
					string typeNameCorrected = TypeNames.Correct(typeName);
					this.ReturnType = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, false, false, false, false, false);
				}
			}
		}

		// The variadic parameter flag and the counts are kept in the signature.
		public bool HasVarArgs => this.Signature.MatchInStringLiterals;

		public int ParameterCount => this.Signature.ReplacementIndexInSource;

		/// <summary>
		/// The index of the variadic parameter, which is also the number of required arguments.
		/// </summary>
		public int VarArgsIndex => this.Signature.FindLength;

		/// <summary>
		/// Both members just forward to ClonedCopy and CreateForDerivedClass.
		/// </summary>
		public ClassesInterfacesAnd_Enums Clone => this.ClonedCopy;

		public static ClassesInterfacesAnd_Enums CreateInherited(ClassesInterfacesAnd_Enums source, string className, int classLevel, string classFullName, string derivedClassName) => CreateForDerivedClass(source, className, classLevel, classFullName, derivedClassName);

		// The names the project signature store uses for this entry.
		public ClassesInterfacesAnd_Enums Member => this;
		public MemberSignature Declaration => this.Signature;
		public string Name => this.Signature.Name;
		public bool IsPrivate => !this.IsPublic;
		public string MemberKind => this.Signature.IsStatic ? "static" : "instance";
		// The type that declares the method: a call on a value of a value type keeps its '.' (the
		// return type is ReturnType).
		public string TypeName => this.ClassFullName;

		/// <summary>
		/// An excluded entry only holds a place; it takes no part in conversion.
		/// </summary>
		public bool IsStub => this.Signature.SkipConversion;

		/// <summary>
		/// The classes this copy was made for.
		/// </summary>
		public List<string> Callers => this.DerivedClassNames;

		public bool IsInherited { get; private set; }
		public bool IsCopied { get; private set; }

		/// <summary>
		/// True for a copy taken from an imported type, whose links to the classes it was copied for
		/// were cleared.
		/// </summary>
		public bool IsImported { get; private set; }

		/// <summary>
		/// IsInherited and IsCopied are set only by these two methods, and nothing in this type
		/// clears them.
		/// </summary>
		public void MarkInherited()
		{
			this.IsInherited = true;
		}

		public void MarkCopied()
		{
			this.IsCopied = true;
		}

		public void ClearReferences()
		{
			// A new empty list replaces DerivedClassNames rather than the old one being cleared. A
			// list obtained earlier through DerivedClassNames or Callers therefore keeps its
			// entries.
			this.DerivedClassNames = new List<string>();
			this.IsImported = true;
		}
	}
}
