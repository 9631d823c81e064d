/*
 * Converts every source file of a folder tree into C++ files on disk. FolderConverter.Convert
 * checks the request, sets the shared folders and counts, and builds a FolderConversionLogic,
 * whose constructor maps each input path to its output paths. It then awaits ConvertFilesAsync,
 * which runs all files through a cleanup pass, four analysis modes, the main pass and the final
 * pass; each pass finishes every file before the next pass starts. Between passes each file's text
 * lives in temporary files managed by FolderConversionFile. The final pass fills the two
 * SimpleFileInfo lists, which Convert extends with helper class files and then writes out.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Copyright.LorriVik.JavaToCPlusLogic;
using JavaToCPlusLogic;

/// <summary>
/// One finished output file: the text, the encoding to write it with and the full path it goes to.
/// </summary>
public sealed class SimpleFileInfo
{
    public string FilePath { get; private set; }

    public System.Text.Encoding FileEncoding { get; private set; }

    public string Content { get; private set; }

    /// <summary>
    /// The argument order (content, encoding, path) differs from the order of the properties.
    /// </summary>
    public SimpleFileInfo(string content, System.Text.Encoding fileEncoding, string filePath)
    {
        Content = content;
        FilePath = filePath;
        FileEncoding = fileEncoding;
    }
}

public static class FolderConverter
{
    /// <summary>
    /// Header or module files are always written; the .cpp list is written only in
    /// header-and-source mode. In module mode that list stays empty anyway, because the final pass
    /// fills it only when separate implementation files are on.
    /// </summary>
    public static void WriteConvertedFiles(FolderConversionLogic conversionLogic)
    {
        foreach (var temp in conversionLogic.MAIN_FILES_FOR_RESULT_GRID)
        {
            FileUtility.WriteAllText(temp.FilePath, temp.Content, temp.FileEncoding);
        }

        // Read at write time, not from the logic's own flag, so the option must not change between
        // converting and writing.
        if (OutputStructure.HeaderAndCPPFiles)
        {
            foreach (var temp in conversionLogic.IMPLEMENTATION_FILES_FOR_RESULT_GRID)
            {
                FileUtility.WriteAllText(temp.FilePath, temp.Content, temp.FileEncoding);
            }
        }
    }

    /// <summary>
    /// Adds a file in the target folder for each helper class the conversion needs. The C++ main has
    /// no file of its own: it goes with its class's converted file.
    /// </summary>
    public static void AddHelperClassFiles(FolderConversionLogic conversionLogic, string targetFolder, Encoding encoding)
    {
        // A helper class with an empty file name gets no file of its own; its text is added to a
        // converted file instead, as the main function is.
        foreach (HelperClassManager.HelperClassType helperClass in HelperClassManager.AddedHelperClasses)
            if (helperClass.HelperClassFileName.Length > 0)
                conversionLogic.MAIN_FILES_FOR_RESULT_GRID.Add(new SimpleFileInfo(helperClass.OutputText, encoding, Path.Combine(targetFolder, helperClass.HelperClassFileName)));
    }

    /// <summary>
    /// Converts every Java file under the source folder into the target folder, keeping the
    /// sub-folders, with its messages written to the console. A console run converts in-line, so
    /// runSynchronously changes nothing here. Returns true when lines were converted.
    /// </summary>
    public static async Task<bool> Convert(string sourceFolder, string targetFolder, bool suppressCompletionMessage, bool runSynchronously)
    {
        // ConvertFilesAsync sets this flag for its whole run and clears it in its finally block,
        // so a second conversion started meanwhile is refused here.
        if (AppState.IsSlowOperation)
        {
            Console.WriteLine(FolderConversionMessages.ConversionAlreadyRunning);
            return false;
        }

        // Refuses an empty target and a target equal to or inside the source, so converted files
        // never land among the files being read.
        if (!FileUtility.IsValidTargetFolder(targetFolder, sourceFolder, out var problemMessage))
        {
            Console.WriteLine(problemMessage);
            return false;
        }

        // Milliseconds since system start, handed to the completion message to report the elapsed
        // time.
        var startTime = Environment.TickCount;
        // These shared folders and the reset counts below must be set before any file is found or
        // converted, because the passes read them.
        ConversionFolders.TargetDirectory = targetFolder;
        ConversionFolders.SourceDirectory = sourceFolder;
        ConversionNotes.ResetCounts();
        ConversionLifecycle.Initialize();

        var filePaths = new List<string>();
        // Matches every file with the source extension in all sub-folders, for example "*.java"
        // for an extension of ".java". The list comes back in ordinal path order, which is also
        // the order in which each pass takes the files.
        FileUtility.GetFilesMatchingSearchPattern(sourceFolder, "*" + LanguageSettings.SourceFileExtension, filePaths);
        if (filePaths.Count == 0)
        {
            Console.WriteLine($"No {LanguageSettings.SourceLanguageName} source files were found in the folder specified.");
            return false;
        }

        var createdFolders = new List<string>();
        // Every folder made here is recorded so that, after writing, RemoveEmptyCreatedFolders can
        // drop the folders that received no file.
        FileUtility.PrepareTargetFolders(sourceFolder, targetFolder, sourceFolder, targetFolder, createdFolders);

        // The constructor works out all output paths now, before any pass runs.
        var conversionLogic = new FolderConversionLogic(filePaths, sourceFolder, targetFolder);
        await conversionLogic.ConvertFilesAsync();
        // On cancellation ConvertFilesAsync has already returned and deleted its temporary files,
        // but nothing has been written, so the result lists are dropped.
        if (AppCore.CancellationRequested)
        {
            Console.WriteLine(FolderConversionMessages.ConversionCancelled);
            return false;
        }

        // Helper files use UTF-8 without a byte order mark. Converted files keep the encoding
        // their source was read with.
        AddHelperClassFiles(conversionLogic, targetFolder, new UTF8Encoding(false));
        WriteConvertedFiles(conversionLogic);
        // This must come after ConvertFilesAsync, whose finally block deletes the temporary files
        // kept in the target tree. Otherwise a folder holding only those files would not count as
        // empty.
        FileUtility.RemoveEmptyCreatedFolders(targetFolder, createdFolders);
        // Runs after the converted files are written. It skips source code files and anything
        // inside the target folder.
        if (Options.ConverterOptions.CopyNonCodeFiles)
            FileUtility.CopyNonCodeFiles(sourceFolder, targetFolder, filePaths);

        if (!suppressCompletionMessage)
            Console.WriteLine(FolderConversionMessages.ConversionComplete(startTime, conversionLogic.NUMBER_OF_LINES_PROCESSED));
        // A run over files that yielded no lines counts as failed, even when files were written.
        return conversionLogic.NUMBER_OF_LINES_PROCESSED > 0;
    }

    /// <summary>
    /// Help text for the folder conversion tab. It is chosen by the first matching conversion
    /// direction flag; when none matches, the general text at the end is used.
    /// </summary>
    public static string HelpFileFolder
    {
        get
        {
            if (LanguageSettings.IsVisualBasicToCSharp)
            {
                return "The Project & Folder Converter tab allows you to convert all VB code within a project, solution, or folder. Once the conversion is finished, you can then view Instant C# comments, compare converted code files to original code files, and view the new project or solution folder.\n\n" +
                    "The folder conversion option allows you to convert all VB code within a folder hierarchy.\n\n" +
                    "The Conversion History listview displays previously converted projects and allows you view remaining Instant C# comments and view the project folder.\n\n" +
                    "Project conversions will never copy the bin, obj, or vs folders.\n\n" +
                    "Project conversions will never copy assemblies from outside of the project folder. Any assembly dlls outside of the original project folder that you also want in the converted project folder need to be copied manually.\n\n" +
                    "Project conversions never produce auto-generated files, such as the Resources.Designer.cs or Settings.Designer.cs files. For .NET Core projects, these should be automatically re-generated (may require saving the resources or settings), but for .NET Framework projects, after conversion you will need to right-click on the 'Settings.settings' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Settings.Designer.cs code file. Similarly, you will need to right-click on the 'Resources.resx' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Resources.Designer.cs file.";
            }
            else if (LanguageSettings.IsCSharpToVisualBasic)
            {
                return "The Project & Folder Converter tab allows you to convert all C# code within a project, solution, or folder. Once the conversion is finished, you can then view Instant VB comments, compare converted code files to original code files, and view the new project or solution folder.\n\n" +
                    "The folder conversion option allows you to convert all C# code within a folder hierarchy.\n\n" +
                    "The Conversion History listview displays previously converted projects and allows you to view remaining Instant VB comments and view the project folder.\n\n" +
                    "Project conversions will never copy the bin, obj, or vs folders.\n\n" +
                    "Project conversions will never copy assemblies from outside of the project folder. Any assembly dlls outside of the original project folder that you also want in the converted project folder need to be copied manually.\n\n" +
                    "Project conversions never produce auto-generated files, such as the Resources.Designer.vb or Settings.Designer.vb files. For .NET Core projects, these should be automatically re-generated (may require saving the resources or settings), but for .NET Framework projects, after conversion you will need to right-click on the 'Settings.settings' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Settings.Designer.vb code file. Similarly, you will need to right-click on the 'Resources.resx' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Resources.Designer.vb file.";
            }
            else if (LanguageSettings.IsCSharpToJava)
            {
                return "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to Java Converter comments, compare converted code files to original code files, and view the converted code folder.\n\n" +
                    "The Conversion History listview displays previously converted sources and allows you to view remaining C# to Java Converter comments and view the converted code folder.\n\n" +
                    "Note that due to the lack of similarity between C# and Java project types and project files, C# to Java Converter does not generate Java project files. You need to assemble the resulting .java files generated by C# to Java Converter into a new Java project.";
            }
            else if (LanguageSettings.IsCSharpToCPlusPlus)
            {
                return "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to C++ Converter comments, compare converted code files to original code files, and view the converted code folder.\n\n" +
                    "The Conversion History listview displays previously converted sources and allows you to view remaining C# to C++ Converter comments and view the converted code folder.\n\n" +
                    "Note that due to the lack of similarity between C# and C++ project types and project files, C# to C++ Converter does not generate C++ project files. You need to assemble the resulting header and .cpp files generated by C# to C++ Converter.\n\n" +
                    "The default output of the conversion is the traditional .h and .cpp file separation, but you can select the option of outputting to just header files (with combined declaration and implementation details).";
            }
            else if (LanguageSettings.IsCSharpToPython)
            {
                return "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to Python Converter comments, compare converted code files to original code files, and view the converted code folder.\n\n" +
                    "The Conversion History listview displays previously converted sources and allows you to view remaining C# to Python Converter comments and view the converted code folder.";
            }

            return "The Folder Converter tab allows you to convert all code within a folder. Once the files are converted, you can then view converter comments, compare converted code files to original code files, and view the converted code folder.\n\n" +
                "The Conversion History listview displays previously converted sources and allows you to view remaining converter comments and view the converted code folder.";
        }
    }

}

/// <summary>
/// One input file through all passes. It holds the file's output paths and the temporary files that
/// carry its text from one pass to the next.
/// </summary>
public sealed class FolderConversionFile
{
    /// <summary>
    /// False until the first SaveConvertedCode. It switches WorkingCode from reading the input file
    /// to reading the temporary declaration file.
    /// </summary>
    private bool _checkExistenceOfConvertedFiles;

    public string InputFilePath { get; }
    public string RelativeOutputFilePath { get; }
    public string RelativeOutputImplementationFilePath { get; }
    public string InputFileName { get; }
    public string OutputFileName { get; }
    public string RelativeOutputFolder { get; }
    /// <summary>
    /// Holds the same input path; ConvertFilesAsync uses it as the progress name and to find the
    /// file that holds the main class.
    /// </summary>
    public string InternalFilePath { get; }

    /// <summary>
    /// Set only when WorkingCode reads the input file. Writes made before that read would get a
    /// null encoding, which FileUtility.WriteAllText turns into UTF-8 without a byte order mark.
    /// </summary>
    public System.Text.Encoding FileEncoding { get; private set; }

    /// <summary>
    /// Both stay "" when the output name has no '.', and the implementation one also stays "" in
    /// module mode.
    /// </summary>
    private readonly string _tempDeclarationFilePath = "";
    private readonly string _tempImplementationFilePath = "";

    public FolderConversionFile(string inputFilePath, string outputFilePath, string targetFolder)
    {
        InputFilePath = inputFilePath;
        InternalFilePath = inputFilePath;
        RelativeOutputFilePath = outputFilePath;

        RelativeOutputImplementationFilePath = "";
        // A module output has no separate .cpp file, so the implementation path stays "".
        if (!OutputStructure.HeaderModule)
        {
            var periodPosition = outputFilePath.LastIndexOf('.');

            if (periodPosition > -1)
            {
                // Only the last extension is replaced: "C:\out\a\Foo.h" gives "C:\out\a\Foo.cpp".
                RelativeOutputImplementationFilePath = outputFilePath.Substring(0, periodPosition) + ".cpp";
            }
        }

        InputFileName = Path.GetFileName(inputFilePath);
        OutputFileName = Path.GetFileName(outputFilePath);

        // Folder of the output relative to the target, with '/' separators and a trailing '/'.
        RelativeOutputFolder = GetRelativeFolder(outputFilePath, targetFolder);

        if (RelativeOutputFilePath.Length > 0)
        {
            // The temporary file sits in the same folder as its output, so it is written inside
            // the target tree.
            var slashPosition = RelativeOutputFilePath.LastIndexOfPathSeparator(-1);

            var filename = RelativeOutputFilePath.Substring(slashPosition + 1);

            var extensionPosition = filename.LastIndexOf('.');

            if (extensionPosition > -1)
            {
                // For "C:\out\a\Foo.h" this gives "C:\out\a\WorkTempDeclaration_Foo.tmp".
                _tempDeclarationFilePath = RelativeOutputFilePath.Substring(0, slashPosition + 1) + "WorkTempDeclaration_" + filename.Substring(0, extensionPosition) + ".tmp";
            }
        }

        if (RelativeOutputImplementationFilePath.Length > 0)
        {
            var slashPosition = RelativeOutputImplementationFilePath.LastIndexOfPathSeparator(-1);

            var filename = RelativeOutputImplementationFilePath.Substring(slashPosition + 1);

            var extensionPosition = filename.LastIndexOf('.');

            if (extensionPosition > -1)
            {
                _tempImplementationFilePath = RelativeOutputImplementationFilePath.Substring(0, slashPosition + 1) + "WorkTempImplementation_" + filename.Substring(0, extensionPosition) + ".tmp";
            }
        }
    }

    /// <summary>
    /// Assumes the file's folder starts with the target path, as the constructor's replacement
    /// makes sure.
    /// </summary>
    private static string GetRelativeFolder(string filePath, string targetPath)
    {
        var fileFolderPath = FileUtility.GetFolder(filePath);

        // A file directly in the target folder has a folder no longer than the target, so it gets
        // "".
        if (fileFolderPath.Length > targetPath.Length)
        {
            // "C:\out\sub\deep" with target "C:\out" gives "\sub\deep", then "sub/deep/".
            return fileFolderPath.Substring(targetPath.Length).TrimStart('\\', '/').Replace("\\", "/") + "/";
        }

        return "";
    }

    /// <summary>
    /// Reads from disk on each access, so each pass gets the text that the most recent
    /// SaveConvertedCode left behind.
    /// </summary>
    public string WorkingCode
    {
        get
        {
            // Before the cleanup pass saves, this is the original source, and reading it records
            // the file's encoding.
            if (!_checkExistenceOfConvertedFiles)
            {
                FileUtility._FileToStringAndEncoding(InputFilePath, out string fileContents, out var encoding);

                FileEncoding = encoding;

                return fileContents;
            }
            else
            {
                // Afterwards it is the text last saved: the cleanup output for the analysis passes
                // and the main pass, and the main pass header for the final pass.
                if (File.Exists(_tempDeclarationFilePath))
                {
                    FileUtility._FileToStringAndEncoding(_tempDeclarationFilePath, out string fileContents);

                    return fileContents;
                }

                return "";
            }
        }
    }

    /// <summary>
    /// The implementation text the main pass saved; "" in module mode or when no implementation
    /// file was written.
    /// </summary>
    public string ConvertedImplementationCode
    {
        get
        {
            if (OutputStructure.HeaderModule)
            {
                return "";
            }

            if (_tempImplementationFilePath.Length > 0 && File.Exists(_tempImplementationFilePath))
            {
                FileUtility._FileToStringAndEncoding(_tempImplementationFilePath, out string fileContents);

                return fileContents;
            }

            return "";
        }
    }

    /// <summary>
    /// Only the main pass passes an implementation. The cleanup pass passes "", which writes no
    /// implementation file.
    /// </summary>
    public void SaveConvertedCode(string header, string implementation)
    {
        // Set first, so WorkingCode reads the temporary file from now on.
        _checkExistenceOfConvertedFiles = true;

        FileUtility.WriteAllText(_tempDeclarationFilePath, header, FileEncoding);

        // An empty implementation writes no file, so ConvertedImplementationCode then returns ""
        // and the final pass treats the file as header-only.
        if (_tempImplementationFilePath.Length > 0 && implementation.Length > 0)
        {
            FileUtility.WriteAllText(_tempImplementationFilePath, implementation, FileEncoding);
        }
    }

    /// <summary>
    /// Called for every file from the finally block of ConvertFilesAsync, including after
    /// cancellation, so the temporary files never outlive the run.
    /// </summary>
    public void DeleteTemporaryFiles()
    {
        if (File.Exists(_tempDeclarationFilePath))
        {
            File.Delete(_tempDeclarationFilePath);
        }

        if (_tempImplementationFilePath.Length > 0 && File.Exists(_tempImplementationFilePath))
        {
            File.Delete(_tempImplementationFilePath);
        }
    }
}

/// <summary>
/// Runs the passes over a fixed list of files and collects the finished outputs. Each instance
/// holds one run.
/// </summary>
public sealed class FolderConversionLogic
{
    /// <summary>
    /// Header-and-source mode as it was when the instance was built; it stays fixed for the whole
    /// run.
    /// </summary>
    private readonly bool SEPARATE_IMPLEMENTATION_FILES;

    /// <summary>
    /// The sum of the cleanup pass's line counts over all files.
    /// </summary>
    public int NUMBER_OF_LINES_PROCESSED { get; private set; }

    private readonly List<FolderConversionFile> FILES_TO_BE_PROCESSED = new List<FolderConversionFile>();

    /// <summary>
    /// Header or module files and, below, .cpp files; the final pass fills both, and
    /// FolderConverter adds helper files to the first list.
    /// </summary>
    public List<SimpleFileInfo> MAIN_FILES_FOR_RESULT_GRID { get; } = new List<SimpleFileInfo>();
    public List<SimpleFileInfo> IMPLEMENTATION_FILES_FOR_RESULT_GRID { get; } = new List<SimpleFileInfo>();

    public FolderConversionLogic(IReadOnlyList<string> filePaths, string sourceFolder, string targetFolder)
    {
        SEPARATE_IMPLEMENTATION_FILES = OutputStructure.HeaderAndCPPFiles;

        for (var i = 0; i < filePaths.Count; i++)
        {
            // Replaces the source folder part of the path with the target folder:
            // "C:\src\a\Foo.java", with source "C:\src" and target "C:\out", becomes
            // "C:\out\a\Foo.java".
            var temp = StringHelper.ReplaceText(filePaths[i], sourceFolder, targetFolder, false, true);

            // The source extension is cut by length, so every path must end with it, as the search
            // pattern makes sure. The example then becomes "C:\out\a\Foo.h", or uses the module
            // extension in module mode.
            if (OutputStructure.HeaderModule)
            {
                temp = temp.Substring(0, temp.Length - LanguageSettings.SourceFileExtension.Length) + Options.CPlusOptions.ModuleExtension;
            }
            else
            {
                temp = temp.Substring(0, temp.Length - LanguageSettings.SourceFileExtension.Length) + ".h";
            }

            FILES_TO_BE_PROCESSED.Add(new FolderConversionFile(filePaths[i], temp, targetFolder));
        }
    }

    /// <summary>
    /// The passes depend on one another's saved text, so each foreach must run in this order. A
    /// loop that returns on cancellation still reaches the finally block.
    /// </summary>
    public async Task ConvertFilesAsync()
    {
        // Shared state for the whole run. It marks a project conversion and chooses modules when
        // the output is a module file.
        AppState.IsSlowOperation = true;
        ConversionSettings.IsSnippetConversion = false;
        ConversionSettings.IsProjectConversion = true;
        ConversionSettings.UseModules = OutputStructure.HeaderModule;

        try
        {
            // The cleanup pass reads each original file and saves its result as the working text
            // for all later passes.
            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                int numberOfLinesProcessed;

                // WorkingCode is read here, before SaveConvertedCode, so FileEncoding is set
                // before the save writes with it.
                var convertedHeaderCode = CleanupPass.CleanUpCode(workingFile.WorkingCode, out numberOfLinesProcessed, false, false, workingFile.InputFileName, false);

                NUMBER_OF_LINES_PROCESSED += numberOfLinesProcessed;

                workingFile.SaveConvertedCode(convertedHeaderCode, "");
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                // None of the four analysis modes saves anything here; each one reads the cleanup
                // output of every file in turn.
                AnalysisPass.RunMode(workingFile.WorkingCode, AnalysisMode.CommentWarningsForLibraryTypesAndMembersFolder, false, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                AnalysisPass.RunMode(workingFile.WorkingCode, AnalysisMode.ConvertExceptionHandlingFolder, false, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                AnalysisPass.RunMode(workingFile.WorkingCode, AnalysisMode.NonExceptionLogicAfterExceptionHandlingFolder, false, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                AnalysisPass.RunMode(workingFile.WorkingCode, AnalysisMode.ConvertIterationStatementsFolder, false, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                AnalysisPass.RunMode(workingFile.WorkingCode, AnalysisMode.ConvertSelectionStatementsFolder, false, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                // The only await in the method, so it is the only point where the run yields
                // before each file's main pass.
                await Task.Delay(5);

                // Produces the header text and, in separate-file mode, implementation text; both
                // replace the cleanup output on disk.
                MainPass.Execute(workingFile.WorkingCode, false, false, false, SEPARATE_IMPLEMENTATION_FILES, out string convertedHeaderCode, out string convertedImplementationCode, workingFile.OutputFileName, workingFile.RelativeOutputFolder);
                workingFile.SaveConvertedCode(convertedHeaderCode, convertedImplementationCode);
            }

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                if (AppCore.CancellationRequested)
                {
                    return;
                }

                AppState.FileBeingConverted = workingFile.InternalFilePath;

                // The flag tells the final pass it is working on the header here and on the
                // implementation below. Leading line breaks are trimmed from its result.
                var normalizedFile = FinalPass.Execute(workingFile.WorkingCode, false, workingFile.OutputFileName, false).TrimStart('\n', '\r');
                // A .cpp file is written only when the mode asks for it and the main pass produced
                // implementation text.
                bool separateImplementation = SEPARATE_IMPLEMENTATION_FILES && workingFile.ConvertedImplementationCode.Length > 0;

                // The C++ main goes at the end of the converted file (the .cpp file, if there is one) of the class whose main it calls.
                string mainFunction = HelperClassManager.IsHelperClassAdded(HelperClassEnum.MainFunction) && workingFile.InternalFilePath == MainEntryPoint.MainClassFile ? "\r\n" + HelperTextUtilities.MainFunctionText + "\r\n" : "";

                // The main function goes at the end of the header when there is no .cpp file, and
                // at the end of the .cpp file otherwise.
                MAIN_FILES_FOR_RESULT_GRID.Add(new SimpleFileInfo(separateImplementation ? normalizedFile : normalizedFile + mainFunction, workingFile.FileEncoding, workingFile.RelativeOutputFilePath));

                if (separateImplementation)
                {
                    var normalizedImplementation = FinalPass.Execute(workingFile.ConvertedImplementationCode, true, workingFile.OutputFileName, false).TrimStart('\n', '\r');

                    IMPLEMENTATION_FILES_FOR_RESULT_GRID.Add(new SimpleFileInfo(normalizedImplementation + mainFunction, workingFile.FileEncoding, workingFile.RelativeOutputImplementationFilePath));
                }
            }
        }
        finally
        {
            // Cleared whether the passes finished, were cancelled or threw, so
            // FolderConverter.Convert can start again.
            AppState.IsSlowOperation = false;
            AppState.FileBeingConverted = null;
            // Paired with ConversionLifecycle.Initialize in FolderConverter.Convert.
            ConversionLifecycle.Release();

            foreach (var workingFile in FILES_TO_BE_PROCESSED)
            {
                workingFile.DeleteTemporaryFiles();
            }
        }
    }
}
#pragma warning restore
