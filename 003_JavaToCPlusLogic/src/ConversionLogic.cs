using JavaToCPlusLogic;

/// <summary>
/// Converts a Java text into the text of a header file and of its .cpp file.
/// </summary>
public sealed class ConversionLogic
{
	private readonly string _code;
	private readonly string _fileName;
	private readonly bool _isProjectConversion;

	public string convertedHeaderCode { get; private set; } = "";

	public string convertedCppCode { get; private set; } = "";

	/// <summary>
	/// headerFileName names the header that the .cpp file includes; relativeFolder and
	/// isSeparated are the folder run's, which a single text does not use.
	/// </summary>
	public ConversionLogic(string code, bool isProjectConversion, string headerFileName, string relativeFolder, bool isSeparated)
	{
		_code = code;
		_isProjectConversion = isProjectConversion;
		_fileName = headerFileName;
	}

	public void ConvertSnippetWithHeaderAndCppFile()
	{
		ConversionEngine.ConvertText(_code, _fileName, true, _isProjectConversion, out string header, out string source);
		convertedHeaderCode = header;
		convertedCppCode = source;
	}
}
