using System;
using System.Threading.Tasks;
using JavaToCPlusLogic;

/// <summary>
/// Converts the code of the snippet box and shows the result in the converted-code box; saves a
/// converted snippet to files.
/// </summary>
internal static class SnippetConverter
{
	/// <summary>
	/// Converts the code off the window's thread; the window's convert buttons are off meanwhile.
	/// Refused while another conversion runs and while the Premium Edition licence has expired.
	/// </summary>
	public static async Task ConvertSnippet(string code, string fileName, bool isProjectConversion)
	{
		var mainWindow = WindowManager.MainWindow;
		if (AppState.FeatureLocked)
		{
			await Notification.ShowMessage(mainWindow, StringResources.AvailableInFullVersion);
			return;
		}

		if (AppState.IsSlowOperation)
		{
			await Notification.ShowMessage(mainWindow, FolderConversionMessages.ConversionAlreadyRunning);
			return;
		}

		if (code.Trim().Length == 0)
			return;

		AppState.IsSlowOperation = true;
		mainWindow.SnippetConversionEnabled = false;
		try
		{
			var result = await ConversionEngine._ConvertString(code, fileName, isProjectConversion);
			mainWindow.SetConvertedCode(result.ConvertedCode);
		}
		catch (Exception exception)
		{
			Logger.Log("snippet conversion failed: " + exception);
			await Notification.ShowMessage(mainWindow, AppCore.CurrentProductName + " could not convert the code: " + exception.Message);
		}
		finally
		{
			AppState.IsSlowOperation = false;
			mainWindow.SnippetConversionEnabled = true;
		}
	}

	/// <summary>
	/// Puts the sample's Java code in the source box and converts it.
	/// </summary>
	public static async Task ConvertSample(Sample sample, bool isProjectConversion)
	{
		Samples.GetSourceAndTarget(sample, out string source, out _, OutputStructure.HeaderFilesOnly);
		WindowManager.MainWindow.SourceCode = source;
		await ConvertSnippet(source, "", isProjectConversion);
	}

	/// <summary>
	/// Writes the header file, and the .cpp file when the output is separated, and remembers the
	/// folder for the next save.
	/// </summary>
	public static void SaveFile(string headerFile, string cppFile, string headerCode, string cppCode, bool separateFiles)
	{
		try
		{
			ConversionEngine._WriteHeaderAndSourceFiles(headerFile, cppFile, headerCode, cppCode, separateFiles);
			MyPreferences.FolderForConvertedCode = System.IO.Path.GetDirectoryName(headerFile) ?? "";
		}
		catch (Exception exception) when (exception is System.IO.IOException || exception is UnauthorizedAccessException)
		{
			_ = Notification.ShowMessage(WindowManager.MainWindow, AppCore.CurrentProductName + " could not save the file. Error: " + exception.Message + ".");
		}
	}

	public static string HelpFileFolder =>
		"The Snippet Converter tab converts the " + ProductKind.SourceLanguage + " code that you paste, type, drop or insert from a file into the original code box. The converted " + ProductKind.TargetLanguage + " code is shown in the converted code box.\n\n" +
		"The code can be a complete file, a type, a method, or just a few statements.\n\n" +
		"With the header and .cpp output option, the converted code shows the header file code first and the .cpp file code after it; saving the result writes the selected .h file and a similarly named .cpp file.\n\n" +
		"The context menu of the original code box offers code samples and a conversion with the default options, which leaves your own options unchanged.";
}
