/*
 * Describes a variable known to the converter (a local, a parameter or a field) and rewrites
 * references to it in C++ text. The constructor records the type and class context and decides
 * whether a UsageTracker is needed. ConvertGlobalReference, ConvertClassLevelReferences,
 * ConvertReferences and ConvertLocalReferences find occurrences and pass each one to
 * ConvertReference. ConvertReference records usage, substitutes the resolved type, can add
 * outerInstance-> prefixes, and applies renaming or this->/Class:: qualification.
 * CreateForDerivedClass makes the per-derived-class copies, in the same way as the method entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JavaToCS.Code.TypesAndMembers
{
	internal sealed class Local_ : CodeLevelInfoClass
	{
		public bool IsFinal { get; }
		public bool IsParameter { get; }
		public UsageTracker Tracker { get; }
		public bool IsPublic { get; }
		public bool IsField { get; }
		public string Name { get; }
		public bool IsStatic { get; }
		public bool IsConstant { get; }
		public int ScopeLevel { get; }
		public TypeDescriptor Type { get; private set; }
		public string ClassName { get; private set; }
		public string ClassFullName { get; private set; }
		public int ClassLevel { get; private set; }
		public ReplacementKind ReplacementKind { get; private set; }
		public string ReplacementName { get; private set; }
		public List<string> DerivedClassNames { get; private set; } = new List<string>();

		public Local_(string name, bool isPublic, string className, string classFullName, string typeNameCorrected, ReplacementKind replacementKind, int scopeLevel, bool isConstant, bool isStatic, bool isFinal, string typeModifier, string typeSuffix, bool isArray, string typeName, bool isPointer, bool isReference, bool isConstType, string replacementName, bool isParameter, bool isField, bool isGenericType)
		{
			this.Name = name;
			this.IsStatic = isStatic;
			this.IsConstant = isConstant;
			this.ScopeLevel = scopeLevel;
			// CodeBlockHelper.RemoveLevelsFrom drops the entry when its level is left.
			this.Level = scopeLevel;
			this.IsField = isField;
			this.IsPublic = isPublic;
			// The class level is read from the current ConversionContext; it is not a constructor
			// argument.
			this.ClassLevel = ConversionContext.Current.ClassLevel;
			this.ClassName = className;
			this.ClassFullName = classFullName;
			this.IsFinal = isFinal;
			this.IsParameter = isParameter;
			this.ReplacementKind = replacementKind;
			this.ReplacementName = replacementName;
			this.Type = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, isArray, isPointer, isReference, isConstType, isGenericType);

			// A tracker is created only for a pointer, not a reference, that is neither a field
			// nor a parameter and is declared above scope level 0. Even then it requires
			// TrackLocalUsage to be on and KeepLocalDeclarations to be off. Otherwise Tracker is
			// null and ConvertReference records nothing.
			if (!this.IsField && scopeLevel > 0 && !this.IsParameter && Options.CPlusOptions.TrackLocalUsage && !Options.CPlusOptions.KeepLocalDeclarations && !this.Type.IsReference && this.Type.IsPointer)
			{
				this.Tracker = new UsageTracker();
			}
			else
			{
				this.Tracker = null;
			}
		}

		public Local_ ClonedCopy
		{
			get
			{
				// Only DerivedClassNames is reassigned. Every other field, including Type and
				// Tracker, keeps the value that MemberwiseClone copied from the source.
				Local_ copy = (Local_)this.MemberwiseClone();
				copy.DerivedClassNames = CollectionsHelper.ClonedCopy<string>(this.DerivedClassNames, null);
				return copy;
			}
		}

		/// <summary>
		/// The copy gets the derived class name appended and takes the target class's name, full
		/// name and level.
		/// </summary>
		public static Local_ CreateForDerivedClass(Local_ source, string className, int classLevel, string classFullName, string derivedClassName)
		{
			Local_ copy = source.ClonedCopy;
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

		public void SetReplacement(ReplacementKind replacementKind, bool isMethod)
		{
			this.ReplacementKind = replacementKind;
			this.ReplacementName = Options.Replacements.GetReplacementName(this.Name, isMethod, ReplacementOptions.None);
		}

		public bool ConvertGlobalReference(ref string text, string qualifier, ref int position, bool isStatement)
		{
			string foundQualifier;
			int startIndex, endIndex;
			// Unlike the method entry, this has no skip check, and it returns true whenever a
			// field reference is recognized.
			if (this.ClassName.Length > 0 && ReferenceFinder.IsFieldReference(text, this.Name, position, ReferenceScope.Global, this.IsStatic, this.ClassFullName, this.ClassLevel, this.DerivedClassNames, out foundQualifier, out startIndex, out endIndex, true, qualifier, isStatement, CodeOrigin.UserCode, false))
			{
				this.ConvertReference(ref text, foundQualifier, false, isStatement, 0, ref startIndex, ref position, ref endIndex);
				return true;
			}

			return false;
		}

		public void ConvertClassLevelReferences(ref string text, string qualifier, bool isStatement)
		{
			if (Helpers.FindQualifiedIdentifier(text, this.Name, 0, true) > -1)
			{
				this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, qualifier, isStatement, false, 0);
			}
		}

		public void ConvertReferences(ref string text, string globalQualifier, string classQualifier, int outerLevel, bool isStatement)
		{
			// Returns without any change when the registry knows a local variable or a parameter
			// of this name.
			if (MemberRegistry.Current.IsLocalVariable(this.Name))
			{
				return;
			}

			if (MemberRegistry.Current.IsParameter(this.Name))
			{
				return;
			}

			// A static member is converted only at class level. An instance member gets a global
			// pass if it is public, then a class-level pass with outer-instance qualification; the
			// names this and base are excluded from that pass.
			if (this.IsStatic)
			{
				if (Helpers.FindQualifiedIdentifier(text, this.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, classQualifier, isStatement, false, outerLevel);
				}
			}
			else
			{
				if (this.IsPublic && Helpers.FindQualifiedIdentifier(text, this.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.Global, globalQualifier, isStatement, false, 0);
				}

				if (this.Name != Keywords.This && this.Name != "base" && Helpers.FindIdentifier(text, this.Name, 0, true) > -1)
				{
					this.ReplaceReferences(ref text, ReferenceScope.ClassLevel, classQualifier, isStatement, true, outerLevel);
				}
			}
		}

		public void ConvertLocalReferences(ref string text, string qualifier, bool isStatement)
		{
			// Local references take a single pass with the Local scope and no outer-instance
			// qualification.
			if (Helpers.FindIdentifier(text, this.Name, 0, true) > -1)
			{
				this.ReplaceReferences(ref text, ReferenceScope.Local, qualifier, isStatement, false, 0);
			}
		}

		private void ReplaceReferences(ref string text, ReferenceScope scope, string qualifier, bool isStatement, bool qualifyWithOuterInstance, int outerLevel)
		{
			int position = -1;

			// In the local pass, the start and end are the name's own span and the qualifier is
			// empty. Since prefixes are only added for fields, a plain local can at most be
			// renamed here.
			if (scope == ReferenceScope.Local)
			{
				int localStartIndex, localEndIndex;
				while ((position = Helpers.FindIdentifier(text, this.Name, position + 1, true)) > -1)
				{
					if (AppCore.CancelRequested)
					{
						return;
					}

					localStartIndex = position;
					localEndIndex = position + this.Name.Length;
					if (ReferenceFinder.IsLocalReference(text, this.Name, position, isStatement, false))
					{
						this.ConvertReference(ref text, "", qualifyWithOuterInstance, isStatement, outerLevel, ref localStartIndex, ref position, ref localEndIndex);
					}
				}

				return;
			}

			// Field scopes restart each search at position + 1. ConvertReference leaves position
			// on the name past any inserted prefix, so the same occurrence is not matched twice.
			while ((position = Helpers.FindQualifiedIdentifier(text, this.Name, position + 1, true)) > -1)
			{
				if (AppCore.CancelRequested)
				{
					return;
				}

				string foundQualifier;
				int startIndex, endIndex;
				if (ReferenceFinder.IsFieldReference(text, this.Name, position, scope, this.IsStatic, this.ClassFullName, this.ClassLevel, this.DerivedClassNames, out foundQualifier, out startIndex, out endIndex, false, qualifier, isStatement, CodeOrigin.UserCode, false))
				{
					this.ConvertReference(ref text, foundQualifier, qualifyWithOuterInstance, isStatement, outerLevel, ref startIndex, ref position, ref endIndex);

					if (foundQualifier.Length == 0 && scope == ReferenceScope.ClassLevel && this.Name != "this" && this.Name != "base" && position < text.Length && Helpers.IsIdentifierAt(text, position, this.Name, false, true))
					{
						MemberRegistry.Current.QualifyWithOuterInstance(ref text, position, qualifier, isStatement);
					}
				}
			}
		}

		/// <summary>
		/// Runs in order: usage recording, type substitution, outer-instance prefix, then renaming
		/// or qualification. Unlike the method entry, there is no argument step, and the type
		/// substitution always runs.
		/// </summary>
		private void ConvertReference(ref string text, string qualifier, bool qualifyWithOuterInstance, bool isStatement, int outerLevel, ref int startIndex, ref int position, ref int endIndex)
		{
			if (this.Tracker != null)
			{
				this.Tracker.Record(text, this.Name, startIndex, endIndex, this.ScopeLevel, isStatement);
			}

			string typeName = this.Type.TypeName;
			string typeModifier = this.Type.TypeModifier;
			string typeSuffix = this.Type.TypeSuffix;
			TypeDescriptor resolvedType;
			// No type-argument string is passed, only the qualifier. On success, a fresh
			// descriptor is used for this occurrence and Type itself is left unchanged.
			if (GenericsHelper.ResolveTypeArguments("", this.Type.TypeParameter, qualifier, ref typeName, ref typeModifier, ref typeSuffix, true))
			{
				string typeNameCorrected = TypeNames.Correct(typeName);
				resolvedType = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, false, false, false, false, false);
			}
			else
			{
				resolvedType = this.Type;
			}

			int originalStartIndex = startIndex;
			TypeDescriptor.ReplaceInText(resolvedType, ref text, ref startIndex, ref endIndex);
			position = position + (startIndex - originalStartIndex);

			if (position < text.Length && Helpers.IsIdentifierAt(text, position, this.Name, false, true))
			{
				// Nothing is inserted when the entry itself is named outerInstance or is already
				// reached through outerInstance. With outerLevel 1, "outerInstance->" is inserted
				// and qualifier becomes "outerInstance".
				if (qualifyWithOuterInstance && this.Name != "outerInstance" && qualifier != "outerInstance")
				{
					string outerQualifier = Helpers.RepeatText(outerLevel, "outerInstance->");
					text = text.Insert(position, outerQualifier);
					position = position + outerQualifier.Length;
					endIndex = endIndex + outerQualifier.Length;
					qualifier = outerQualifier.Substring(0, outerQualifier.Length - "->".Length);
				}
			}

			if (position < text.Length && Helpers.IsIdentifierAt(text, position, this.Name, false, true))
			{
				string prefix = "";
				// Renaming applies to every kind of entry, but a this-> or Class:: prefix is added
				// only for a field that has no qualifier.
				if (this.ReplacementName.Length > 0)
				{
					if (this.IsField && qualifier.Length == 0)
					{
						if (MemberRegistry.Current.IsReservedName(this.ReplacementName) || MemberRegistry.Current.IsHiddenBy(this.Name, this.ReplacementName))
						{
							if (this.IsStatic)
							{
								prefix = this.ClassName;
							}
							else
							{
								prefix = Keywords.This;
							}
						}
					}

					text = StringHelper.ReplaceAt(text, position, this.Name.Length, this.ReplacementName);
				}
				else if (this.IsField && qualifier.Length == 0 && MemberRegistry.Current.RequiresQualifier(this.Name))
				{
					if (this.IsStatic)
					{
						prefix = this.ClassName;
					}
					else
					{
						prefix = Keywords.This;
					}
				}

				if (prefix.Length > 0)
				{
					// For example, a static field count in class Foo that needs a prefix becomes
					// "Foo::count". An instance field gets "this->" instead. In both cases
					// position ends on the name.
					if (this.IsStatic)
					{
						text = text.Insert(position, prefix + "::");
						position = position + (prefix + "::").Length;
						return;
					}

					text = text.Insert(position, prefix + "->");
					position = position + (prefix + "->").Length;
				}
			}
		}

		public void ResolveTypeParameter()
		{
			// Type is always set by the constructor, so no null check is needed here. It is
			// rebuilt only when the type parameter index is set and the context returns a
			// non-empty declaration for it.
			if (this.Type.TypeParameter.Index > -1)
			{
				string declaration = ConversionContext.Current.GetTypeParameterDeclaration(this.Type.TypeParameter.Index);
				if (declaration.Length > 0)
				{
					string typeName, typeModifier, typeSuffix;
					DeclarationParser.SplitDeclaration(declaration, out typeName, out typeModifier, out typeSuffix);
					string typeNameCorrected = TypeNames.Correct(typeName);
					this.Type = new TypeDescriptor(typeName, typeNameCorrected, typeModifier, typeSuffix, false, false, false, false, false);
				}
			}
		}

		/// <summary>
		/// The name the entry has in the converted code: its replacement name, or its own name when
		/// it is not renamed.
		/// </summary>
		public string ConvertedName => this.ReplacementName.Length > 0 ? this.ReplacementName : this.Name;

		public string NewName => this.ConvertedName;

		public string TypeName => this.Type.TypeName;

		/// <summary>
		/// True for a final field: the fields whose constructor assignments the default option ("Move final
		/// instance field initializations to constructor member init list") moves to the init list.
		/// </summary>
		public bool HasInitializer => this.IsField && this.IsFinal;

		/// <summary>
		/// Releases the local at scope exits; null when its usage is not tracked.
		/// </summary>
		public UsageTracker PropertyWriter => this.Tracker;

		/// <summary>
		/// The scope level the entry was declared at, compared with the depth of the scope being left.
		/// </summary>
		public int LineIndex => this.ScopeLevel;

		/// <summary>
		/// Annotations on the declaration; a field that has any is not deleted.
		/// </summary>
		public List<string> Attributes { get; } = new List<string>();
	}
}
