/*
 * Finds, loads and saves the program's options as XML in the app data directory. InitializeOptions
 * must run first, because it sets both paths the other methods read. Every load first copies the
 * main options file to a backup named after the weekday, overwriting last week's copy. The temp
 * pair stashes the current options in a separate file and loads them back later, deleting that
 * file.
 */
#pragma warning disable
using System;
using System.Text;
using JavaToCPlusLogic;

public static class OptionsFile
{
    public static void InitializeOptions()
    {
        Logger.Log("+ InitializeOptions");

        // A '/' in the product name becomes a space so it cannot act as a path separator: "A/B"
        // gives "A B.opt".
        string optionsFilename = AppCore.CurrentProductName.Replace('/', ' ') + OPTIONS_FILE_EXTENSION;

        OptionsFilePath = $"{FileUtility.AppDataDirectoryPath}{System.IO.Path.DirectorySeparatorChar}{optionsFilename}";
        TempOptionsFilePath = $"{FileUtility.AppDataDirectoryPath}{System.IO.Path.DirectorySeparatorChar}temp.opt";

        if (System.IO.File.Exists(OptionsFilePath))
        {
            LoadOptionsFile(OptionsFilePath, out _);
        }
        else
        {
            DorbevoOptions.ClearOptions();
        }

        Logger.Log("- InitializeOptions");
    }

    public static void SaveTempOptions()
    {
        SaveOptions(TempOptionsFilePath);
    }

    public static void RestoreTempOptions()
    {
        if (System.IO.File.Exists(TempOptionsFilePath))
        {
            LoadOptionsFile(TempOptionsFilePath, out _);

            // The temp file is deleted after loading, so a second restore finds nothing and does
            // nothing.
            System.IO.File.Delete(TempOptionsFilePath);
        }
    }

    public static bool ImportOptionsFile(string filePath)
    {
        // The path is lower-cased before the extension test, so ".OPT" is accepted as well.
        if (System.IO.File.Exists(filePath) && StringHelper.EndsWith(filePath.ToLower(), OPTIONS_FILE_EXTENSION))
        {
            return LoadOptionsFile(filePath, out _);
        }

        return false;
    }

    public static void SaveOptions()
    {
        FileUtility.WriteAllText(OptionsFilePath, DorbevoOptions.ExportToXml, Encoding.UTF8);
    }

    public static void SaveOptions(string optionsFilePath)
    {
        FileUtility.WriteAllText(optionsFilePath, DorbevoOptions.ExportToXml, Encoding.UTF8);
    }

    public static bool LoadOptionsFile(string filePath, out bool optionsChanged)
    {
        optionsChanged = false;

        // An empty path returns false at once with optionsChanged false, and no backup is made.
        if (filePath.Length > 0)
        {
            MakeOptionsFileBackup();

            FileUtility.ReadTextFromPath(filePath, out var fileContents);

            return DorbevoOptions.ImportFromXml(fileContents, out optionsChanged);
        }

        return false;
    }

    private static void MakeOptionsFileBackup()
    {
        Logger.Log("+ MakeOptionsFileBackup");

        if (System.IO.File.Exists(OptionsFilePath))
        {
            // For example, "X.opt" on a Monday gives "X - Monday.opt".
            var backupOptionsFilePath = OptionsFilePath.Replace(OPTIONS_FILE_EXTENSION, $" - {DateTime.Now.DayOfWeek}{OPTIONS_FILE_EXTENSION}");

            System.IO.File.Copy(OptionsFilePath, backupOptionsFilePath, true);
        }

        Logger.Log("- MakeOptionsFileBackup");
    }

    public const string OPTIONS_FILE_EXTENSION = ".opt";

    private static string OptionsFilePath;

    private static string TempOptionsFilePath;

    // The same steps under the names the desktop program calls them by. LoadOptionsByName reports a
    // file that could not be read as options.
    public static void LoadOptionsByName(string filePath, out bool invalidFile) => invalidFile = !LoadOptionsFile(filePath, out _);
    public static void NoOptionsFileSaveLoad() => SaveTempOptions();
    public static void NoOptionsFileSaveLoadReset() => RestoreTempOptions();
}

#pragma warning restore
