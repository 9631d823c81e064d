#pragma warning disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JavaToCPlusLogic;

internal static class FolderConversion
{
    public static async Task<bool> ConvertFolderAsync(string sourceFolder, string targetFolder, bool suppressCompletionMessage, bool runSynchronously = false)
    {
        if (Copyright_LorriVik_g5.Copyright_LorriVik_g13)
        {
            await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541(Copyright_LorriVik_g2603.Copyright_LorriVik_g2604);

            return false;
        }

        if (sourceFolder.Length == 0)
        {
            await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541($"Select a folder for the {LanguageSettings.SourceLanguageName} source files.");

            Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FocusOnFolderSource();

            return false;
        }

        if (!Directory.Exists(sourceFolder))
        {
            await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541($"The {LanguageSettings.SourceLanguageName} source folder specified was not found.");

            Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FocusOnFolderSource();

            return false;
        }

        var problemCheck = Copyright_LorriVik_g2609.Copyright_LorriVik_g2615(targetFolder, sourceFolder, out var problemMessage);
        if (!problemCheck)
        {
            await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541(problemMessage);

            Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FocusOnTarget();

            return false;
        }

        try
        {
            Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FolderConversionEnabled = false;

            var startTime = Environment.TickCount;

            Copyright_LorriVik_g2586.Copyright_LorriVik_g2596 = targetFolder;
            Copyright_LorriVik_g2586.Copyright_LorriVik_g2594 = sourceFolder;

            ConversionNotes.ResetCounts();

            ConversionLifecycle.Initialize();

            var filePaths = new List<string>();
            Copyright_LorriVik_g2609.Copyright_LorriVik_g2623(sourceFolder, "*" + LanguageSettings.SourceFileExtension, filePaths);
            if (filePaths.Count == 0)
            {
                await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541($"No {LanguageSettings.SourceLanguageName} source files were found in the folder specified.");

                Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FocusOnFolderSource();

                return false;
            }

            var copyForInstantAssembler = new List<string>();
            Copyright_LorriVik_g2609.Copyright_LorriVik_g2626(sourceFolder, targetFolder, sourceFolder, targetFolder, copyForInstantAssembler);

            var conversionLogic = new FolderConversionLogic(filePaths, sourceFolder, targetFolder);

            if (runSynchronously)
            {
                await Task.Run(conversionLogic.ConvertFilesAsync);
            }
            else
            {
                await new Dorbevo.winWait("Converting...", "", true, () => Task.Run(async () => await conversionLogic.ConvertFilesAsync())).ShowDialog(Copyright_LorriVik_g2535.Copyright_LorriVik_g2539);
            }

            if (AppCore.CancellationRequested)
            {
                await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541(Copyright_LorriVik_g2603.Copyright_LorriVik_g2605);

                return false;
            }

            var numberOfLinesConverted = conversionLogic.NUMBER_OF_LINES_PROCESSED;

            foreach (HelperClassManager.HelperClassType comment in HelperClassManager.AddedHelperClasses)
            {
                conversionLogic.MAIN_FILES_FOR_RESULT_GRID.Add(new SimpleFileInfo(comment.OutputText, new UTF8Encoding(Copyright_LorriVik_g2649.Copyright_LorriVik_g2721), System.IO.Path.Combine(targetFolder, comment.HelperClassFileName)));
            }

            FolderConverter.WriteConvertedFiles(conversionLogic);

            Copyright_LorriVik_g2609.Copyright_LorriVik_g2627(targetFolder, copyForInstantAssembler);

            if (Options.Copyright_LorriVik_g542.Copyright_LorriVik_g557)
            {
                Copyright_LorriVik_g2609.Copyright_LorriVik_g2616(sourceFolder, targetFolder, filePaths);
            }

            if (!suppressCompletionMessage)
            {
                await Copyright_LorriVik_g2535.Copyright_LorriVik_g2541(Copyright_LorriVik_g2603.Copyright_LorriVik_g2606(startTime, numberOfLinesConverted));
            }

            int numberOfCommentaryWarnings = 0, numberOfProcessingWarnings = 0, numberOfErrors = 0;
            ConversionNotes.GetCounts(ref numberOfCommentaryWarnings, ref numberOfProcessingWarnings, ref numberOfErrors);

            Copyright_LorriVik_g2649.Copyright_LorriVik_g2709(sourceFolder, targetFolder, numberOfCommentaryWarnings, numberOfProcessingWarnings, numberOfErrors);

            if (numberOfLinesConverted > 0 && Copyright_LorriVik_g5.Copyright_LorriVik_g10 && Copyright_LorriVik_g5.Copyright_LorriVik_g15)
            {
                Copyright_LorriVik_g5.Copyright_LorriVik_g15 = false;

                await new Dorbevo.winFreeEditionNag().ShowDialog(Copyright_LorriVik_g2535.Copyright_LorriVik_g2539);
            }

            return numberOfLinesConverted > 0;
        }
        finally
        {
            Copyright_LorriVik_g2535.Copyright_LorriVik_g2539.FolderConversionEnabled = true;
        }
    }
}

#pragma warning restore
