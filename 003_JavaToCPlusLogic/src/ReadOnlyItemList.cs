/// <summary>
/// A read-only list over a fixed array, as ExpressionHelper builds its operator and type lists.
/// </summary>
internal sealed class ReadOnlyItemList<T> : System.Collections.ObjectModel.ReadOnlyCollection<T>
{
    public ReadOnlyItemList(T[] items) : base(items)
    {
    }
}
