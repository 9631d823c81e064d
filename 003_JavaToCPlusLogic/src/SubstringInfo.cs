/*
A Substring class.
*/
internal sealed class SubstringInfo
{
    internal string Value { get; }
    internal int Index { get; }
    /// <summary>
    /// Stores both values as given, without any checks.
    /// </summary>
    internal SubstringInfo(string value, int index)
    {
        Value = value;
        Index = index;
    }
}
