using System.Collections.Generic;

using LorriVik;

/// <summary>
/// The messages of the notes raised by the JavaConversion passes: keyword identifiers, destructors,
/// deletes, rectangular arrays, finally clauses and shared this pointers.
/// </summary>
internal static class JavaConversionMessages
{
	public static void AddMessages(Dictionary<ConversionIssue, ConvertComment> messages)
	{
		messages.Add(ConversionIssue.IdentifierIsKeyword, new ConvertComment("This identifier is a C++ keyword:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoCallToBaseClassDestructor, new ConvertComment("There is no explicit call to the base class destructor in C++:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.RectangularVectorInitialization, new ConvertComment("The following call to the '" + RectangularVectors.ClassName + "' helper class reproduces the rectangular array initialization that is automatic in Java:", ConversionCommentKind.Note, true));
		messages.Add(ConversionIssue.NoEquivalentToFinallyClause, new ConvertComment("There is no C++ equivalent to the exception 'finally' clause:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.CantUseSharedThisPointerInConstructor, new ConvertComment("'shared_from_this()' cannot be used in a constructor:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.NoDeleteSinceAssignedToUnknown, new ConvertComment("No 'delete' is written since the pointer is assigned to an unknown target:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NoDeleteSinceAssignedToField, new ConvertComment("No 'delete' is written since the pointer is assigned to a field:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NoDeleteSinceAssignedToParameter, new ConvertComment("No 'delete' is written since the pointer is assigned to a parameter:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NoDeleteSinceAssignedToOuterScopeVariable, new ConvertComment("No 'delete' is written since the pointer is assigned to a variable of an outer scope:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NoDeleteSinceUsedInReturnOrThrowStatement, new ConvertComment("No 'delete' is written since the pointer is used in a 'return' or 'throw' statement:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NoDeleteSincePassedToMethod, new ConvertComment("No 'delete' is written since the pointer is passed to a method:", ConversionCommentKind.Note, false));
	}
}

/// <summary>
/// The messages of the notes raised for Java language features: declarations, patterns, sealed
/// types, finalizers, anonymous inner classes, exceptions and array pointers.
/// </summary>
internal static class LanguageFeatureMessages
{
	public static void AddMessages(Dictionary<ConversionIssue, ConvertComment> messages)
	{
		messages.Add(ConversionIssue.FormatSpecifierIsNotConverted, new ConvertComment("This format specifier is not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.ForwardClassDeclarations, new ConvertComment("Forward class declarations are added for the following types:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.StandardExceptionConstructorRequiresAnArgument, new ConvertComment("This C++ standard exception constructor requires an argument:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.StandardExceptionConstructorRequiresOnlyOneArgument, new ConvertComment("This C++ standard exception constructor takes only one argument:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.ArrayConvertedToPointer, new ConvertComment("This array is converted to a pointer:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.Finalizer, new ConvertComment("Java finalizers are converted to C++ destructors:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.FlexibleConstructorBody, new ConvertComment("Statements before the 'super' or 'this' call in a constructor are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.CasePatternVariable, new ConvertComment("Case pattern variables are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.InstanceOfOperatorPatternVariable, new ConvertComment("'instanceof' pattern variables are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.ForLoopPatternVariable, new ConvertComment("Record patterns in 'for' loops are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.SealedInterface, new ConvertComment("C++ has no sealed interfaces; 'sealed' and 'permits' are dropped:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.NonSealedClass, new ConvertComment("C++ has no 'non-sealed' classes; the modifier is dropped:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.ThisUsedInAnonymousInnerClass, new ConvertComment("'this' inside an anonymous inner class refers to the generated class:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.Strictfp, new ConvertComment("C++ has no equivalent to 'strictfp'; the modifier is dropped:", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.AnonymousInnerClassCouldNotBeConverted, new ConvertComment("This anonymous inner class could not be converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.OriginalVariableMarkedFinal, new ConvertComment("The original Java variable was marked 'final':", ConversionCommentKind.Note, false));
		messages.Add(ConversionIssue.TypesWithinEnumsAreNotConverted, new ConvertComment("Types declared within enums are not converted:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.GenericSuperConstraint, new ConvertComment("C++ has no equivalent to the generic 'super' constraint:", ConversionCommentKind.Task, false));
		messages.Add(ConversionIssue.FinalCatchParameter, new ConvertComment("The 'final' modifier of this catch parameter is dropped:", ConversionCommentKind.Note, false));
	}
}
