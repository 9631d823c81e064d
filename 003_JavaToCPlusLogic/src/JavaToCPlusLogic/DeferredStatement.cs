namespace JavaToCPlusLogic;

/// <summary>
/// A statement held on an enclosing type (EnclosingTypes.AddDeferredStatements) until that type
/// is written out.
/// </summary>
internal sealed class DeferredStatement
{
}
