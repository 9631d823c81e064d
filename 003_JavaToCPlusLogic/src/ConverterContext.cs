/// <summary>
/// The converter that is running now. Helper classes remember which converters asked for them by
/// this name.
/// </summary>
internal sealed class ConverterContext
{
    public static ConverterContext Current { get; } = new ConverterContext();

    public string ConverterName
    {
        get { return AppCore.CurrentProductName; }
    }
}
