namespace JavaToCPlusLogic;

/// <summary>
/// One parameter of a method as calls to it are converted: its Java name, its C++ type (after
/// custom type replacements, and as originally declared), its default value and the converter for
/// the arguments passed to it.
/// </summary>
internal sealed class ParameterPattern
{
    public string JavaName { get; }
    public string CPlusName { get; }
    public string CPlusOriginal { get; }
    public string DefaultValue { get; }
    public TypeConversion Converter { get; }

    public ParameterPattern(string javaName, string cPlusName, string cPlusOriginal, string defaultValue)
    {
        JavaName = javaName;
        CPlusName = cPlusName;
        CPlusOriginal = cPlusOriginal;
        DefaultValue = defaultValue;
        Converter = new TypeConversion(cPlusName, cPlusOriginal, defaultValue);
    }
}
