#pragma warning disable
using System;
using System.Text;
using JavaToCPlusLogic;

internal static class OptionsFile
{
    public static void InitializeOptions()
    {
        Logger.Log("+ InitializeOptions");

        string optionsFilename = AppCore.CurrentProductName.Replace('/', ' ') + OPTIONS_FILE_EXTENSION;

        OptionsFilePath = $"{Copyright_LorriVik_g2609.Copyright_LorriVik_g2614}{System.IO.Path.DirectorySeparatorChar}{optionsFilename}";
        TempOptionsFilePath = $"{Copyright_LorriVik_g2609.Copyright_LorriVik_g2614}{System.IO.Path.DirectorySeparatorChar}temp.opt";

        if (System.IO.File.Exists(OptionsFilePath))
        {
            LoadOptionsFile(OptionsFilePath, out _);
        }
        else
        {
            Copyright_LorriVik_g1805.Copyright_LorriVik_g1837();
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

            System.IO.File.Delete(TempOptionsFilePath);
        }
    }

    public static bool ImportOptionsFile(string filePath)
    {
        if (System.IO.File.Exists(filePath) && Copyright_LorriVik_g501.Copyright_LorriVik_g510(filePath.ToLower(), OPTIONS_FILE_EXTENSION))
        {
            return LoadOptionsFile(filePath, out _);
        }

        return false;
    }

    public static void SaveOptions()
    {
        Copyright_LorriVik_g2609.Copyright_LorriVik_g2619(OptionsFilePath, Copyright_LorriVik_g1805.Copyright_LorriVik_g1839, Encoding.UTF8);
    }

    public static void SaveOptions(string optionsFilePath)
    {
        Copyright_LorriVik_g2609.Copyright_LorriVik_g2619(optionsFilePath, Copyright_LorriVik_g1805.Copyright_LorriVik_g1839, Encoding.UTF8);
    }

    public static bool LoadOptionsFile(string filePath, out bool optionsChanged)
    {
        optionsChanged = false;

        if (filePath.Length > 0)
        {
            MakeOptionsFileBackup();

            Copyright_LorriVik_g2609.Copyright_LorriVik_g2617(filePath, out var fileContents);

            return Copyright_LorriVik_g1805.Copyright_LorriVik_g1838(fileContents, ref optionsChanged);
        }

        return false;
    }

    private static void MakeOptionsFileBackup()
    {
        Logger.Log("+ MakeOptionsFileBackup");

        if (System.IO.File.Exists(OptionsFilePath))
        {
            var backupOptionsFilePath = OptionsFilePath.Replace(OPTIONS_FILE_EXTENSION, $" - {DateTime.Now.DayOfWeek}{OPTIONS_FILE_EXTENSION}");

            System.IO.File.Copy(OptionsFilePath, backupOptionsFilePath, true);
        }

        Logger.Log("- MakeOptionsFileBackup");
    }

    public const string OPTIONS_FILE_EXTENSION = ".opt";

    private static string OptionsFilePath;

    private static string TempOptionsFilePath;
}

#pragma warning restore
