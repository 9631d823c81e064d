/*
 * Checks the source and target folders, then converts every source-language file found under the
 * source folder into the target folder. Up to four guard checks run first: a running slow
 * operation, an empty source path, a missing source folder and an invalid target. Each failure
 * shows a message, moves focus where it applies, and returns false. After that, shared conversion
 * state is reset and the files are converted, either directly on a pool thread or behind a wait
 * dialog. Helper files are then added, converted files written, empty created folders pruned,
 * non-code files optionally copied, and the run recorded in history.
 */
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
        if (AppState.IsSlowOperation)
        {
            await Notification.ShowMessage(FolderConversionMessages.ConversionAlreadyRunning);

            return false;
        }

        if (sourceFolder.Length == 0)
        {
            await Notification.ShowMessage($"Select a folder for the {LanguageSettings.SourceLanguageName} source files.");

            WindowManager.MainWindow.FocusOnFolderSource();

            return false;
        }

        if (!Directory.Exists(sourceFolder))
        {
            await Notification.ShowMessage($"The {LanguageSettings.SourceLanguageName} source folder specified was not found.");

            WindowManager.MainWindow.FocusOnFolderSource();

            return false;
        }

        // The source folder is passed too, so the target is judged against it, and the reason for
        // rejecting the target arrives through problemMessage.
        var problemCheck = FileUtility.IsValidTargetFolder(targetFolder, sourceFolder, out var problemMessage);
        if (!problemCheck)
        {
            await Notification.ShowMessage(problemMessage);

            WindowManager.MainWindow.FocusOnTarget();

            return false;
        }

        try
        {
            // Disabling happens inside the try, so the finally re-enables the control on every
            // later exit, including the returns for no files, failure and cancellation. The
            // returns above the try never touch it.
            WindowManager.MainWindow.FolderConversionEnabled = false;

            var startTime = Environment.TickCount;

            // Both folders and the note counts are set in shared static state before the
            // conversion object is built, so this method must not run twice at once.
            ConversionFolders.TargetDirectory = targetFolder;
            ConversionFolders.SourceDirectory = sourceFolder;

            // Counts start at zero here so GetCounts further down reports only this run's warnings
            // and errors.
            ConversionNotes.ResetCounts();

            ConversionLifecycle.Initialize();

            var filePaths = new List<string>();
            FileUtility.GetFilesMatchingSearchPattern(sourceFolder, "*" + LanguageSettings.SourceFileExtension, filePaths);
            if (filePaths.Count == 0)
            {
                await Notification.ShowMessage($"No {LanguageSettings.SourceLanguageName} source files were found in the folder specified.");

                WindowManager.MainWindow.FocusOnFolderSource();

                return false;
            }

            var copyForInstantAssembler = new List<string>();
            // The list filled here goes to RemoveEmptyCreatedFolders once writing is done.
            FileUtility.PrepareTargetFolders(sourceFolder, targetFolder, sourceFolder, targetFolder, copyForInstantAssembler);

            var conversionLogic = new FolderConversionLogic(filePaths, sourceFolder, targetFolder);

            // This path awaits the conversion without the wait dialog and has no Failure check, so
            // an exception from it surfaces through the await.
            if (runSynchronously)
            {
                await Task.Run(conversionLogic.ConvertFilesAsync);
            }
            else
            {
                // The dialog runs the conversion itself and keeps any exception in Failure rather
                // than throwing it. A failure returns before anything is written.
                var wait = new Dorbevo.winWait("Converting...", "", true, () => Task.Run(async () => await conversionLogic.ConvertFilesAsync()));
                await wait.ShowDialog(WindowManager.MainWindow);
                // A conversion that failed (one stopped as too long) wrote nothing: no completion, no history.
                if (wait.Failure != null)
                {
                    Logger.Log("folder conversion failed: " + wait.Failure);
                    await Notification.ShowMessage(wait.Failure.Message);
                    return false;
                }
            }

            // Checked after either path, so a cancelled run writes no files and adds no history
            // entry.
            if (AppCore.CancellationRequested)
            {
                await Notification.ShowMessage(FolderConversionMessages.ConversionCancelled);

                return false;
            }

            var numberOfLinesConverted = conversionLogic.NUMBER_OF_LINES_PROCESSED;

            // The byte order mark follows the user setting for the helper files written here.
            FolderConverter.AddHelperClassFiles(conversionLogic, targetFolder, new UTF8Encoding(UserSettings.Utf8ByteOrderMark));

            FolderConverter.WriteConvertedFiles(conversionLogic);

            FileUtility.RemoveEmptyCreatedFolders(targetFolder, copyForInstantAssembler);

            if (Options.ConverterOptions.CopyNonCodeFiles)
            {
                FileUtility.CopyNonCodeFiles(sourceFolder, targetFolder, filePaths);
            }

            if (!suppressCompletionMessage)
            {
                await Notification.ShowMessage(FolderConversionMessages.ConversionComplete(startTime, numberOfLinesConverted));
            }

            int numberOfCommentaryWarnings = 0, numberOfProcessingWarnings = 0, numberOfErrors = 0;
            ConversionNotes.GetCounts(ref numberOfCommentaryWarnings, ref numberOfProcessingWarnings, ref numberOfErrors);

            UserSettings.AddConversionToHistory(sourceFolder, targetFolder, numberOfCommentaryWarnings, numberOfProcessingWarnings, numberOfErrors);

            // The nag appears only after a run that converted lines, and clearing the pending flag
            // first keeps it to one showing.
            if (numberOfLinesConverted > 0 && AppState.IsFreeEdition && AppState.IsFreeEditionNagPending)
            {
                AppState.IsFreeEditionNagPending = false;

                await new Dorbevo.winFreeEditionNag().ShowDialog(WindowManager.MainWindow);
            }

            // A run with zero lines still writes files and history, yet reports false.
            return numberOfLinesConverted > 0;
        }
        finally
        {
            WindowManager.MainWindow.FolderConversionEnabled = true;
        }
    }
}

#pragma warning restore
