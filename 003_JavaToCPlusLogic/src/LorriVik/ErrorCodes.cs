/*
 * Lists named conversion issues as one public enum, and declares an internal interface for a
 * message that pairs an integer code with its text. The enum sets no explicit values, so each
 * member's number comes from its position.
 */
using System;

using static System.Math;

namespace LorriVik
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so LineCouldNotBeConverted is 0. Inserting
    /// or reordering members changes the number of every later member wherever a value is stored or
    /// cast to int.
    /// </summary>
    public enum ConversionIssue
    {
        LineCouldNotBeConverted,
        InvalidSyntax,
        IdentifierIsKeyword,
        NoCallToBaseClassDestructor,
        FormatSpecifierIsNotConverted,
        ForwardClassDeclarations,
        NoDeleteSinceAssignedToUnknown,
        NoDeleteSinceAssignedToField,
        NoDeleteSinceAssignedToParameter,
        NoDeleteSinceAssignedToOuterScopeVariable,
        NoDeleteSinceUsedInReturnOrThrowStatement,
        NoDeleteSincePassedToMethod,
        StandardExceptionConstructorRequiresAnArgument,
        StandardExceptionConstructorRequiresOnlyOneArgument,
        RectangularVectorInitialization,
        ArrayConvertedToPointer,
        Finalizer,
        NoEquivalentToFinallyClause,
        CantUseSharedThisPointerInConstructor,
        FlexibleConstructorBody,
        CasePatternVariable,
        InstanceOfOperatorPatternVariable,
        ForLoopPatternVariable,
        SealedInterface,
        NonSealedClass,
        ThisUsedInAnonymousInnerClass,
        Strictfp,
        AnonymousInnerClassCouldNotBeConverted,
        OriginalVariableMarkedFinal,
        TypesWithinEnumsAreNotConverted,
        GenericSuperConstraint,
        FinalCatchParameter,
        NotAllowedToSpecifyArgumentIndexInFormatSpecifiers,
        StaticInitializerButNoClass,
        EnumMemberValueSpecificClassBody,
        EnumMemberLambdaInConstructorCall,
        RecordsNotConverted,
        StringIdentityNotConverted,
        MethodReferenceConstructorSyntax,
        MethodReferenceArbitraryObjectSyntax,
        WildcardGenericsInConstructorParametersSimplified,
        RectangularArrayInitialization,
        IteratorContext,
        SwitchOnString,
        JavaFormatSpecifierCannotBeConverted,
        MostJavaAnnotationsWillNotHaveDirectEquivalents,
        WildcardGenerics,
        MultiCatch,
        NonOrdinalEnumValueConstruction,
        EnumField,
        EnumMethod,
        SwitchExpressionNotConverted,
        NoEquivalentToThisGenericConstraint,
        NoEquivalentToCompareParameterOfSort,
        ReadOnlyCollection,
        AnnotationDefinitions,
        MembersCannotBeNamedSameAsEnclosingType,
        FieldCannotBeNamedSameAsMethod,
        MethodNameConflictsWithOtherMethodName,
        NoEquivalentToClassMethod,
        StringCaseInsensitiveMethodsNotConverted,
        OnlySingleArgumentParseAndValueOfMethodsConverted,
        JavaCollectionRemoveObjectMethodNotConverted,
        NoEquivalentToVolatileVariables,
        TryWithResourcesBlockReplaced,
        ConstructorOutsideOfClass,
        DestructorOutsideOfClass,
        NoEquivalentForToString,
        NoEquivalentForStringInsertUnlessAssigningToString,
        NoEquivalentToJavaStringMethod,
        JavaNativeDeclarationConvertedViaDeclspec,
        ReplaceUnknownWithDllName,
        ImportStaticCannotBeConverted,
        LocalClasses,
        MultithreadLocking,
        NoCurrentClassCanBeDetermined,
        /// <summary>
        /// With 77 members numbered from 0, NoBaseClassCanBeDetermined is 76; the trailing comma
        /// adds no member.
        /// </summary>
        NoBaseClassCanBeDetermined,
    }

    /// <summary>
    /// It has no access modifier, so it is internal to the assembly; implementers expose Code and
    /// Text as read-only through this interface.
    /// </summary>
    interface ICodedMessage
    {
        int Code { get; }
        string Text { get; }
    }
}
