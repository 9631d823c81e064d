/// <summary>
/// What one index step after a variable reaches: an array element or a list element.
/// </summary>
internal enum NextLevelKind
{
    None,
    ArrayObjectType,
    CollectionElement
}
