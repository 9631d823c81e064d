using JavaToCPlusLogic;

namespace JavaToCPlusConsole;

internal class Program {

    private static async Task Main(string[] args) {

        Logger.Log("+ Main method");

        if (!await ConsoleCommon.InitializeConsoleApp(args))
            return;

        AppState.ValidateLicense();

        // If some arguments were sent, process them; else no processing is done, but a start message is written and the
        // console gets ready to wait for more commands.
        if (args.Length > 0)
            await PerformCommandLineConversion(args);
        else
            Console.WriteLine("Called without arguments");

        Logger.Log("- Main method");

        // Start to take input from the user.
        if (Options.Instance.StayInConsole || args.Length == 0)
            await ConsoleCommon.ConsoleLoop();
    }

    public static async Task PerformCommandLineConversion(string[] arguments) {
        int argumentCount;

        if (ConsoleCommon._importedOptions)
            argumentCount = arguments.Length - 1;
        else
            argumentCount = arguments.Length;

        // If two arguments were sent, convert the directory or file and write the output to the second one; else show a usage error.
        if (argumentCount == 2) {
            if (Directory.Exists(arguments[0].Trim())) {
                string sourceDirectory = Path.GetFullPath(arguments[0].Trim());
                string targetDirectory = Path.GetFullPath(arguments[1].Trim());
                await FolderConverter.Convert(sourceDirectory, targetDirectory, true, false);
            }
            else if (File.Exists(arguments[0].Trim())) {

                string sourceFile = Path.GetFullPath(arguments[0].Trim());
                string targetFile = Path.GetFullPath(arguments[1].Trim());

                ConversionFolders.SourceDirectory = Path.GetDirectoryName(sourceFile);

                FileUtility._FileToStringAndEncoding(sourceFile, out string fileContents);

                string convertedCode = (await ConversionEngine._ConvertString(fileContents, Path.GetFileName(sourceFile), false)).ConvertedCode;

                if (convertedCode.Length > 0) {
                    string convertedCode2, programLevelComments;

                    if (AppState.CreateHeaderFiles) {
                        // Create a unified code file.
                        string relativeHeaderFile = FileUtility.GetRelativeHeaderFile(targetFile);

                        //Forcing block commenting in the header file
                        CommentSettings.ForceBlockComments = true;

                        ConversionLogic mover = new ConversionLogic(fileContents, false, relativeHeaderFile, "", true);
                        mover.ConvertSnippetWithHeaderAndCppFile();

                        //Reset force the back to the normal commenting setting.
                        CommentSettings.ForceBlockComments = false;

                        convertedCode2 = mover.convertedHeaderCode;
                        programLevelComments = mover.convertedCppCode;
                    }
                    else {
                        convertedCode2 = convertedCode;
                        programLevelComments = "";
                    }

                    string sourceFile2;

                    if (AppState.CreateHeaderFiles)
                        sourceFile2 = targetFile[..^".h".Length] + ".cpp";
                    else
                        sourceFile2 = null;

                    ConversionEngine._WriteHeaderAndSourceFiles(targetFile, sourceFile2, convertedCode2, programLevelComments, AppState.CreateHeaderFiles);
                }
            }
            else {
                Console.WriteLine("The first argument should be a folder or a file.");
            }
        }
        else {
            Console.WriteLine("Expected 2 or 3 arguments.");
        }
    }
}
