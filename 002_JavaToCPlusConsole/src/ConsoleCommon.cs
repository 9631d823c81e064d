using System.Text;
using JavaToCPlusLogic;

namespace JavaToCPlusConsole;

/// <summary>
/// The console's start and its command loop.
/// </summary>
internal static class ConsoleCommon {

    private const string ExitCommand = "exit";

    /// <summary>
    /// Set when the last argument was an options file that was imported; it is then not counted as
    /// a path.
    /// </summary>
    public static bool _importedOptions;

    /// <summary>
    /// The start that the desktop program also makes, without its windows: the application state,
    /// the code-page encodings and the saved options; then the options file given as the last
    /// argument. Returns false, ending the run, when that options file cannot be read as one.
    /// </summary>
    public static Task<bool> InitializeConsoleApp(string[] args) {
        Logger.Log("+ InitializeConsoleApp");

        AppCore.Initialize();
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        OptionsFile.InitializeOptions();

        bool started = ImportOptionsArgument(args);

        Logger.Log("- InitializeConsoleApp");
        return Task.FromResult(started);
    }

    private static bool ImportOptionsArgument(string[] arguments) {
        string last = arguments.Length > 0 ? arguments[^1].Trim() : "";
        _importedOptions = last.Length > 0 && OptionsFile.ImportOptionsFile(last);

        if (!_importedOptions && File.Exists(last) && last.ToLower().EndsWith(OptionsFile.OPTIONS_FILE_EXTENSION)) {
            Console.WriteLine("The options file could not be imported: " + last);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads commands typed at the console, each made of the arguments of a command line (quotes
    /// around an argument that holds spaces), and runs them until "exit" or the end of the input.
    /// Options imported by one command last for that command only.
    /// </summary>
    public static async Task ConsoleLoop() {
        Console.WriteLine($"Enter a source file or folder and a target file or folder, optionally followed by an options file, or '{ExitCommand}' to quit.");

        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] arguments = SplitArguments(line);

            if (arguments.Length == 1 && arguments[0].Equals(ExitCommand, StringComparison.OrdinalIgnoreCase))
                break;

            if (arguments.Length == 0)
                continue;

            if (!ImportOptionsArgument(arguments))
                continue;

            await Program.PerformCommandLineConversion(arguments);

            if (_importedOptions)
                OptionsFile.InitializeOptions();
        }
    }

    internal static string[] SplitArguments(string line) {
        var arguments = new List<string>();
        var argument = new StringBuilder();
        bool inQuotes = false, hasArgument = false;

        foreach (char c in line) {
            if (c == '"') {
                inQuotes = !inQuotes;
                hasArgument = true;
            }
            else if (char.IsWhiteSpace(c) && !inQuotes) {
                if (hasArgument)
                    arguments.Add(argument.ToString());
                argument.Clear();
                hasArgument = false;
            }
            else {
                argument.Append(c);
                hasArgument = true;
            }
        }

        if (hasArgument)
            arguments.Add(argument.ToString());

        return arguments.ToArray();
    }
}
