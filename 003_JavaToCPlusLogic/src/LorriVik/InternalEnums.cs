/*
 * Groups the internal enums for parse state, blocks, operators, helper classes, functional
 * interfaces, collections, line starts and statement categories, plus a static class of fixed
 * temporary variable names. Only HelperClass and StatementCategory set explicit values, and that
 * decides which members share a number and which one is the default.
 */
using System;

namespace LorriVik
{
    internal enum TypeParseState
    {
        HeaderState,
        WaitingForClosingBrace
    }

    internal enum ControlBlockType
    {
        NoBlock,
        IfBlock,
        ElseIfBlock,
        ForBlock,
        WhileBlock,
        DoWhileBlock,
        SwitchBlock,
        OtherBlock
    }

    /// <summary>
    /// Values rise in listed order from UnaryOps at 0 to None at 11, so LogicalOr is 10.
    /// </summary>
    internal enum OperatorPrecedence
    {
        UnaryOps,
        Multiplicative,
        Additive,
        BitShifts,
        Relational,
        Equality,
        BitwiseAnd,
        BitwiseXor,
        BitwiseOr,
        LogicalAnd,
        LogicalOr,
        None
    }
    /// <summary>
    /// RectangularVectors is 7 and ArrayHelper is given that same 7, so the two names are one value
    /// and can't both be case labels in one switch. Numbering resumes from 7, making
    /// StringBuilderHelper 8 and Scanner 12.
    /// </summary>
    internal enum HelperClass
    {
        None,
        BankersRounding,
        CloseableInterface,
        ExceptionHelper,
        FileSystem,
        MainFunction,
        OptionalHelper,
        RectangularVectors,
        ArrayHelper = RectangularVectors,
        StringBuilderHelper,
        StringHelper,
        VectorHelper,
        MathTanHelper,
        Scanner
    }

    /// <summary>
    /// UnknownBlock is 0, so default(BlockType) and any unset field of this type read as
    /// UnknownBlock.
    /// </summary>
    internal enum BlockType
    {
        UnknownBlock,
        LockBlock,
        ClassBlock,
        EnumBlock,
        InterfaceBlock,
        MethodBlock,
        ConstructorBlock,
        IfBlock,
        ElseIfBlock,
        ElseBlock,
        SwitchBlock,
        DoWhileBlock,
        WhileBlock,
        ForBlock,
        TryBlock,
        CatchBlock,
        FinallyBlock,
        TryWithResourceManagementBlock
    }

    /// <summary>
    /// None is 0, the default value, so an unset field of this type reads as None; Consumer is 1.
    /// </summary>
    internal enum FunctionalInterfaceType
    {
        None,
        Consumer,
        BiConsumer,
        IntConsumer,
        DoubleConsumer,
        LongConsumer,
        ObjIntConsumer,
        ObjDoubleConsumer,
        ObjLongConsumer,
        Predicate,
        BiPredicate,
        IntPredicate,
        DoublePredicate,
        LongPredicate,
        Supplier,
        LongSupplier,
        DoubleSupplier,
        BooleanSupplier,
        IntSupplier,
        BinaryOperator,
        UnaryOperator,
        DoubleBinaryOperator,
        DoubleUnaryOperator,
        IntBinaryOperator,
        IntUnaryOperator,
        LongBinaryOperator,
        LongUnaryOperator,
        Function,
        BiFunction,
        IntFunction,
        DoubleFunction,
        LongFunction,
        DoubleToIntFunction,
        DoubleToLongFunction,
        IntToDoubleFunction,
        IntToLongFunction,
        LongToDoubleFunction,
        LongToIntFunction,
        ToDoubleBiFunction,
        ToDoubleFunction,
        ToIntBiFunction,
        ToIntFunction,
        ToLongBiFunction,
        ToLongFunction
    }

    internal enum CollectionTypeKind
    {
        GenericList,
        DictionaryType,
        DictionaryKeyCollectionType,
        DictionaryValueCollectionType,
        OtherType
    }

    internal enum LineStartKind
    {
        None,
        OpeningBrace,
        ClosingBrace,
        Else,
        Return,
        Continue,
        Try,
        Finally,
        Do,
        Throw,
        Break
    }

    /// <summary>
    /// Because None is set to -1, numbering continues from it, so MethodLogic is 0 and
    /// PackageStatement is 11. A default or unset StatementCategory is therefore MethodLogic, not
    /// None.
    /// </summary>
    internal enum StatementCategory
    {
        // No category: a statement the enum-body parser does not recognise.
        None = -1,
        MethodLogic,
        ConstructorMethodHeader,
        StandardMethodHeader,
        ClassHeader,
        InterfaceHeader,
        EnumHeader,
        RecordHeader,
        AnnotationType,
        FieldDeclaration,
        APIDeclaration,
        ImportStatement,
        PackageStatement
    }

    /// <summary>
    /// Each of the six longer constants begins with the text of Temp, so a plain substring search
    /// for Temp also finds all of them.
    /// </summary>
    internal static class TempVariableNames
    {
        public const string Temp = "HelperCoreTemp";
        public const string SignedCharTemp = "HelperCoreTempSignedChar";
        public const string UnsignedCharTemp = "HelperCoreTempUnsignedChar";
        public const string LongTemp = "HelperCoreTempLong";
        public const string UnsignedIntTemp = "HelperCoreTempUnsignedInt";
        public const string UnsignedLongTemp = "HelperCoreTempUnsignedLong";
        public const string UnsignedShortTemp = "HelperCoreTempUnsignedShort";
    }
}
