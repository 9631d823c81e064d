using LorriVik;

namespace Options;

/// <summary>
/// The choices of the Miscellaneous Options dialog for 'throws' clauses, functional interfaces
/// and Closeable.close, stored by JavaToCSharpConversionOptions under that class's keys.
/// </summary>
public static class OptionalThrows
{
	public static ThrowsClauseConversion ThrowsConversion
	{
		get => JavaToCSharpConversionOptions.ThrowsConversion == ExceptionSpecificationHandling.NoExcept ? ThrowsClauseConversion.NoExceptFalse : ThrowsClauseConversion.Remove;
		set => JavaToCSharpConversionOptions.ThrowsConversion = value == ThrowsClauseConversion.NoExceptFalse ? ExceptionSpecificationHandling.NoExcept : ExceptionSpecificationHandling.RemoveClause;
	}

	public static bool FunctionalInterfacesToFunctionPointers
	{
		get => JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers;
		set => JavaToCSharpConversionOptions.FunctionalInterfacesToFunctionPointers = value;
	}

	public static bool CloseableCloseToDestructor
	{
		get => JavaToCSharpConversionOptions.ConvertCloseableCloseToDestructor;
		set => JavaToCSharpConversionOptions.ConvertCloseableCloseToDestructor = value;
	}
}

/// <summary>
/// How a Java 'throws' clause is converted, as the dialog names the two choices of
/// ExceptionSpecificationHandling.
/// </summary>
public enum ThrowsClauseConversion
{
	NoExceptFalse,
	Remove
}
