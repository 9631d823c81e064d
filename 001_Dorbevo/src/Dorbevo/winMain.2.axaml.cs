using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
	/// <summary>
	/// Interaction logic for winMain.xaml
	/// </summary>
	internal partial class winMain: Window
	{
		public string OutputCode
		{
			get
			{
				return txtSnippetOutput.Text;
			}

			set
			{
				txtSnippetOutput.Text = value;
			}
		}

		#region Form Properties

		///
		/// <summary>
		/// Sets the Output Structure (output type: CPP & Header, Header only, Module) based on the User Settings.
		/// </summary>
		///
		public void SetOutputStructureComboItem()
		{
			if (OutputStructure.HeaderFilesOnly)
			{
				optHeaderFilesOnly.IsChecked = true;
			}
			else if (OutputStructure.HeaderModule)
			{
				optModules.IsChecked = true;
			}
			else
			{
				optHeaderAndCPPFiles.IsChecked = true;
			}

			KeywordChecker.CheckKeywords();
		}
		#endregion
		#region Option Methods

		///
		/// <summary>
		/// Allows the user to search the main option dialog classes for the options whose description contains
		/// certain text.
		/// </summary>
		///
		private async void SearchOptions_Click(object? _, RoutedEventArgs e)
		{
			var find = new winFindInOptionDialogs();

			await find.ShowDialog(this);

			bool UpdateDisplay = false;

			foreach (string scanName in find.SavedOptionDialogs)
			{
				RefreshForOptionChange(scanName);
				if (OptionKeywords.IsKeywordOption(scanName))
				{
					if ((SourceCode.Length > 0) && (OutputCode.Length > 0))
					{
						UpdateDisplay = true;
					}
				}
			}


			if (UpdateDisplay)
			{
				await SnippetConverter.ConvertSnippet(SourceCode, "", false);
			}
		}


		///
		/// <summary>
		/// Called after an option dialog was saved to refresh displayed info based on the values
		/// of the options.
		/// </summary>
		///
		private void RefreshForOptionChange(string sOptionFileName)
		{
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Customizes this form based on the product edition.
		/// </summary>
		///
		private void CustomizeMenuForEdition()
		{
			tbUpgrade.IsVisible = AppState.IsFreeEdition;
			mnuUpgrade.IsVisible = AppState.IsFreeEdition;
			mnuSeparatorAfterBuyAndUnlock.IsVisible = AppState.IsFreeEdition;
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Pops up the Specify File Encoding dialog.
		/// </summary>
		///
		private async void mnuFileEncoding_Click(object? _, RoutedEventArgs e)
		{
			await new winFileEncoding(false).ShowDialog(this);
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Gets the file types for the exporting and importing of options.
		/// </summary>
		///
		private static List<FilePickerFileType> OptionFileTypes
		{
			get
			{
				var l = new List<FilePickerFileType>();
				l.Add(new FilePickerFileType("Option Files") { Patterns = new string[] { "*.opt", "*.txt" } });
				return l;
			}
		}


		///
		/// <summary>
		/// Saves the options to the file.
		/// </summary>
		///
		private async void mnuExportOptions_Click(object? _, RoutedEventArgs e)
		{
			string targetFile = await Utility.GetSaveFile("Save " + AppCore.CurrentProductName + " Options", OptionFileTypes, ".opt".TrimStart('.'), FolderSettings.FolderForAppOptions, AppCore.CurrentProductName.Replace('/', ' ') + ".opt", this);

			if (targetFile.Length > 0)
			{
				try
				{
					OptionsFile.SaveOptions(targetFile);
					FolderSettings.FolderForAppOptions = System.IO.Path.GetDirectoryName(targetFile);
				}
				catch (Exception err)
				{
					await ClassTaskDialog.ShowMessage(this, AppCore.CurrentProductName + " could not save the options file. Error: " + err.Message + ".");
				}
			}
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Imports the options from the file.
		/// </summary>
		///
		private async void mnuImportOptions_Click(object? _, RoutedEventArgs e)
		{
			string message;

			if ((AppCore._currentProductEnum == JavaConverter.Product.Trial) || (AppCore._currentProductEnum == JavaConverter.Product.Restricted))
			{
				message = "Import from an " + AppCore.CurrentProductName + " Options File";
			}
			else
			{
				message = "Import from a " + AppCore.CurrentProductName + " Options File";
			}

			var selectedFile = await Utility.GetOpenFile(message, OptionFileTypes, FolderSettings.FolderForAppOptions, this);

			if (selectedFile.Length > 0)
			{
				FolderSettings.FolderForAppOptions = System.IO.Path.GetDirectoryName(selectedFile);

				if (await ClassTaskDialog.ShowOkCancel(this, "The existing options will be overwritten - continue?"))
				{
					bool InvalidFile;
					OptionsFile.LoadOptionsByName(selectedFile, out InvalidFile);
					if (InvalidFile)
					{
						await ClassTaskDialog.ShowMessage(this, "The file selected is not in the format expected for " + AppCore.CurrentProductName + " options.");
					}
				}
			}
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Resets all the options to the factory default, saving the existing options first.
		/// </summary>
		///
		private async void mnuBackupAndResetOptionsToDefault_Click(object? _, RoutedEventArgs e)
		{
			string targetFile = await Utility.GetSaveFile("Save Existing " + AppCore.CurrentProductName + " Options", OptionFileTypes, ".opt".TrimStart('.'), FolderSettings.FolderForAppOptions, AppCore.CurrentProductName.Replace('/', ' ') + ".opt", this);

			if (targetFile.Length == 0)
			{
				await ClassTaskDialog.ShowMessage(this, "You must save your existing options before restoring the default settings.");
			}
			else
			{
				try
				{
					OptionsFile.SaveOptions(targetFile);
					FolderSettings.FolderForAppOptions = System.IO.Path.GetDirectoryName(targetFile);

					OptionDefaults.ResetOptionsToDefaults();
				}
				catch (Exception err)
				{
					await ClassTaskDialog.ShowMessage(this, AppCore.CurrentProductName + " could not save the options file. Error: " + err.Message + ".");
				}
			}
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Saves the Conversion Options if they've been changed.
		/// </summary>
		///
		private async Task SaveConversionOptions()
		{
			try
			{
				OptionsFile.SaveOptions();
			}
			catch (Exception err)
			{
				await ClassTaskDialog.ShowMessage(this, AppCore.CurrentProductName + " could not save the options file. Error: " + err.Message + ".");
			}
		}

		private async Task SaveUserSettings()
		{
			try
			{
				UserSettings.SaveUserSettings();
			}
			catch (Exception err)
			{
				await ClassTaskDialog.ShowMessage(this, AppCore.CurrentProductName + " could not save the user settings file. Error: " + err.Message + ".");
			}
		}
		#endregion
		#region Method

		private void SetMainCaption()
		{
			if (AppState.IsFreeEdition)
			{
				Title = AppCore.CurrentProductName + " " + "(Free Edition)";
				return;
			}

			Title = AppCore.CurrentProductName;
		}

		///
		/// <summary>
		/// Called when you drag and drop one file onto the snippet source box.
		/// </summary>
		///
		public async void txtSnippetSource_DragDrop(object? _, DragEventArgs e)
		{
			var items = e.DataTransfer.TryGetFiles();

			if (items == null)
			{
				return;
			}

			if (items.Length == 1)
			{
				var item = items[0];

				if (item is IStorageFile file)
				{
					await using var stream = await file.OpenReadAsync();
					using var reader = new StreamReader(stream, FileUtility.EncodingWithoutByteOrderMark, true);

					var content = await reader.ReadToEndAsync();

					txtSnippetSource.Text = content;
					SetTextboxScrollViewers();

					var fileInfo = new FileInfo(file.TryGetLocalPath()!);

					FolderSettings.FolderForJavaSingleSourceSnippet = fileInfo.DirectoryName!;
				}
				else
				{
					await ClassTaskDialog.ShowMessage(this, "Dropped item is not a file.");
				}
			}
			else
			{
				await ClassTaskDialog.ShowMessage(this, "Drag only single files at a time.");
			}
		}


		///
		/// <summary>
		/// Displays the About box.
		/// </summary>
		///
		public async void mnuAbout_Click(object? _, RoutedEventArgs e)
		{
			await new winAbout().ShowDialog(this);
		}
		#endregion
		#region History List Methods

		///
		/// <summary>
		/// Compares the original code and the converted code.
		/// </summary>
		///
		private async void ctxCompareConvertedCodeToOriginalCode_Click(object? _, RoutedEventArgs e)
		{
			var selectedHistory = (HistoryItem)grdHistory.SelectedItem!;

			var sourceCodeFileOrFoldername = selectedHistory._sourceLocation;
			var targetFileOrFoldername = selectedHistory._targetLocation;

			await CompareWindow.CompareSourceTarget(sourceCodeFileOrFoldername, targetFileOrFoldername);
		}


		///
		/// <summary>
		/// View the conversions targetDestinationFolder.
		/// </summary>
		///
		private async void ctxViewDestinationFolder_Click(object? _, RoutedEventArgs e)
		{
			if (grdHistory.SelectedItems.Count == 1)
			{
				var targetDestinationFolder = ((HistoryItem)grdHistory.SelectedItem!)._targetLocation;

				if (JavaConverter.IsCSharp || JavaConverter.IsVBNet)
				{
					// If the user chose to create a .Net solution file.
					if (((StringUtility.EndsWithAt(targetDestinationFolder, targetDestinationFolder.Length - 1, ".sln", false, false)) || (StringUtility.EndsWithAt(targetDestinationFolder, targetDestinationFolder.Length - 1, JavaConverter.SolutionExt, false, false))))
					{
						await ExternalLauncher.OpenDotNetSolutionInVisualStudio(targetDestinationFolder);
					}
					else
					{
						await ExternalLauncher.OpenTargetFolderInWindowsExplorer(targetDestinationFolder);
					}
				}
				else
				{
					await ExternalLauncher.OpenTargetFolderInWindowsExplorer(targetDestinationFolder);
				}
			}
		}


		///
		/// <summary>
		/// Show conversion message log for the selected history
		/// </summary>
		///
		private async void ctxConversionMessages_Click(object? _, RoutedEventArgs e)
		{
			if (grdHistory.SelectedItems.Count == 1)
			{
				var targetDestinationFolder = ((HistoryItem)grdHistory.SelectedItem!)._targetLocation;

				await DisplayMessagesForFolderConversion(targetDestinationFolder);
			}
		}


		///
		/// <summary>
		/// Removes the selected item from the conversion history.
		/// </summary>
		///
		private void ctxDeleteFromList_Click(object? _, RoutedEventArgs e)
		{
			if (grdHistory.SelectedItems.Count > 0)
			{
				foreach (HistoryItem selectedHistory in grdHistory.SelectedItems)
				{
					UserSettings.DeleteConversionFromHistory(selectedHistory._sourceLocation);
				}

				FillHistory();
			}
		}


		///
		/// <summary>
		/// Clears the conversion history.
		/// </summary>
		///
		private void ctxClearEntireList_Click(object? _, RoutedEventArgs e)
		{
			UserSettings.ClearConversionHistory();
			FillHistory();
		}
		#endregion
		#region Folder Methods
		#region Browse for folders

		///
		/// <summary>
		/// Displays a folder browser dialog so the user can select the folder to convert.
		/// </summary>
		///
		private async void cmdSourceFolderBrowse_Click(object? _, RoutedEventArgs e)
		{
			if (AppState.IsButtonClicksLimitedByStartupGate)
			{
				await ClassTaskDialog.ShowMessage(StartupWarningGate.Message);
				return;
			}

			string startSelectPath = cboFolderSource.Text.Trim().TrimEnd(['\\', '/', ' ']);
			string suggestedStart;

			if ((startSelectPath.Length > 0) && Directory.Exists(startSelectPath))
			{
				suggestedStart = startSelectPath;
			}
			else if ((FolderSettings.FolderForJavaSourceFolder.Length > 0) && Directory.Exists(FolderSettings.FolderForJavaSourceFolder))
			{
				suggestedStart = FolderSettings.FolderForJavaSourceFolder;
			}
			else
			{
				suggestedStart = "";
			}

			string selectedPath = await Utility.GetFolderPath("Select the " + JavaConverter.SourceDescription + " Source Folder", suggestedStart, this);

			if (selectedPath.Length > 0)
			{
				cboFolderSource.Text = selectedPath;
			}
		}


		///
		/// <summary>
		/// Displays a folder browser dialog so the user can select the folder that the converted folder will be stored
		/// in.
		/// </summary>
		///
		private async void cmdOutputFolderBrowse_Click(object? _, RoutedEventArgs e)
		{
			if (AppState.IsButtonClicksLimitedByStartupGate)
			{
				await ClassTaskDialog.ShowMessage(StartupWarningGate.Message);
				return;
			}

			string startSelectPath = txtTarget.Text.Trim().TrimEnd(['\\', '/', ' ']);

			if ((JavaConverter.CanTargetVBNet || JavaConverter.CanTargetCSharp) && optProject.IsChecked!.Value)
			{
				string suggestedStart;

				if ((startSelectPath.Length > 0) && Directory.Exists(startSelectPath))
				{
					suggestedStart = startSelectPath;
				}
				else if ((FolderSettings.FolderForProjectOutputFolder.Length > 0) && Directory.Exists(FolderSettings.FolderForProjectOutputFolder))
				{
					suggestedStart = FolderSettings.FolderForProjectOutputFolder;
				}
				else
				{
					suggestedStart = "";
				}

				string message;

				if (JavaConverter.IsCSharp || JavaConverter.IsVBNet)
				{
					message = "Select the Location for the Converted " + JavaConverter.TargetDescription + " Project or Solution";
				}
				else
				{
					message = "Select the Location for the Converted " + JavaConverter.TargetDescription + " Project";
				}

				var selectedPath = await Utility.GetFolderPath(message, suggestedStart, this);

				if (selectedPath.Length > 0)
				{
					txtTarget.Text = selectedPath;
				}

				return;
			}
			
			if ((optFolder.IsChecked!.Value) || (!optFolder.IsVisible))
			{
				string suggestedStart;

				if ((startSelectPath.Length > 0) && Directory.Exists(startSelectPath))
				{
					suggestedStart = startSelectPath;
				}
				else if ((FolderSettings.FolderForProjectOutputFolder.Length > 0) && Directory.Exists(FolderSettings.FolderForProjectOutputFolder))
				{
					suggestedStart = FolderSettings.FolderForProjectOutputFolder;
				}
				else
				{
					suggestedStart = "";
				}

				var targetFolder = await Utility.GetFolderPath("Select the Location for the Converted " + JavaConverter.TargetDescription + " Files", suggestedStart, this);

				if (targetFolder.Length > 0)
				{
					txtTarget.Text = targetFolder;
				}
			}
		}
		#endregion
		#region Aggregate Convert Methods

		///
		/// <summary>
		/// Converts the source folder to the target folder.
		/// </summary>
		///
		private async void cmdConvertAggregate_Click(object? _, RoutedEventArgs e)
		{
			if (AppState.IsButtonClicksLimitedByStartupGate)
			{
				await ClassTaskDialog.ShowMessage(StartupWarningGate.Message);
				return;
			}

			await ConvertAggregateClick(false);
		}


		///
		/// <summary>
		/// The click event for the folder conversion. Can be triggered from the Convert button within the Folder
		/// conversion tab, or through the "Convert Folder" context menu option.
		/// </summary>
		///
		private async Task ConvertAggregateClick(bool isContextMenuTrigger)
		{
			if (await DisplayConvertedAggregateToBox(isContextMenuTrigger))
			{
				// Display the files in the History tab.
				if (!isContextMenuTrigger) FillHistory();
			}
		}


		///
		/// <summary>
		/// Converts the source files in the aggregate source in the Folder tab.
		/// </summary>
		/// <returns>True if the aggregate converted and the error messages didn't occur; otherwise False</returns>
		///
		private async Task<bool> DisplayConvertedAggregateToBox(bool isContextMenuTrigger)
		{
			_convertedFilesPath = "";
			ConversionLinksEnabled = false;

			if (await FolderConversion.ConvertFolderAsync(
				                                        this.SpecifiedFolderSource,
				                                        this.SpecifiedTarget,
				                                        isContextMenuTrigger,
				                                        false))
			{
				_convertedFilesPath = SpecifiedTarget;
				UserSettings.AddConversionToHistory(SpecifiedFolderSource, SpecifiedTarget);
				PopulateRecentFolders();
				ConversionLinksEnabled = true;
				return true;
			}

			return false;
		}


		///
		/// <summary>
		/// Cancels the current conversion task. This method is public so the main program can send a cancel during
		/// shutdown.
		/// </summary>
		///
		public async Task CancelConversion()
		{
			if (AppCore.CancelStarted != null)
			{
				if ((DateTime.Now - AppCore.CancelStarted.Value).TotalSeconds > 5)
				{
					await ClassTaskDialog.ShowMessage(this, "The converter is not responding - use the Task Manager to shut down the converter and contact " + AppCore.CompanyName + ".");
				}
			}

			AppCore.StartCancel();

			if (ConversionLog.IncludeLogIfTruncationOccurred)
			{
				FileUtility.WriteAllText(LastFewLinesFile, ConversionLog.sLogInReverseChronologicalOrder, Encoding.UTF8);
				ConversionLog.ResetLog();
			}

			if (ConversionLog.WriteConversionProcessFile)
			{
				FileUtility.WriteAllText(ConversionProcessFile, ConversionLog.ConversionProcessInReverseChronologicalOrder, Encoding.UTF8);

				ConversionLog.ResetConversionProcess();
			}
		}


		///
		/// <summary>
		/// Gets the name of the Conversion Process file.
		/// </summary>
		///
		public string ConversionProcessFile
		{
			get
			{
				if (_conversionProcessFile == null)
				{
					_conversionProcessFile = FileUtility.LogFolder + Path.DirectorySeparatorChar + "conversion_process.txt";
				}
				return _conversionProcessFile;
			}
		}


		///
		/// <summary>
		/// Gets the name of the Last Few Lines file.
		/// </summary>
		///
		public string LastFewLinesFile
		{
			get
			{
				if (_lastFewLinesFile == null)
				{
					_lastFewLinesFile = FileUtility.LogFolder + Path.DirectorySeparatorChar + "last_lines_converted.txt";
				}
				return _lastFewLinesFile;
			}
		}


		public void FocusOnSnippetSource()
		{
			txtSnippetSource.Focus();
		}

		public void FocusOnFolderSource()
		{
			cboFolderSource.Focus();
		}

		public void FocusOnTarget()
		{
			txtTarget.Focus();
		}
		#endregion
		#endregion
		#region Read Only Textbox Methods

		///
		/// <summary>
		/// Fills in a suggested destinationFolder path when the user double-clicks on a Read-Only TextBox.
		/// </summary>
		///
		private void txtTarget_DoubleTapped(object? _, TappedEventArgs e)
		{
			string InitialPath = txtTarget.Text.Trim().TrimEnd(['\\', '/', ' ']);

			if (InitialPath.Length == 0)
			{
				// Project Destination option:
				if ((JavaConverter.CanTargetVBNet || JavaConverter.CanTargetCSharp) && optProject.IsEnabled && !string.IsNullOrWhiteSpace(cboProjectSource.Text))
				{
					string SourceProject = cboProjectSource.Text.Trim();

					if ((StringUtility.EndsWithAt(SourceProject, SourceProject.Length - 1, ".vbproj", false, false))
						|| (StringUtility.EndsWithAt(SourceProject, SourceProject.Length - 1, ".csproj", false, false))
						|| (StringUtility.EndsWithAt(SourceProject, SourceProject.Length - 1, ".sln", false, false)))
					{
						if (System.IO.File.Exists(SourceProject))
						{
							string PassedFolderSource = System.IO.Path.GetDirectoryName(SourceProject)!;
							txtTarget.Text = PassedFolderSource
								+ " - " + JavaConverter.TargetDescription;
						}
					}

					return;
				}

				//
				// Folder Destination option:
				//
				if (optFolder.IsEnabled && cboFolderSource.Text.Trim().TrimEnd(['\\', '/', ' ']).Length > 0)
				{
					string PassedFolderSource = cboFolderSource.Text.Trim().TrimEnd(['\\', '/', ' ']);
					// Ensure the FolderSource references a directory (certainly should be if selected from the
					// combobox, but this ensures the logic works).
					if (System.IO.Directory.Exists(PassedFolderSource))
					{
						txtTarget.Text = PassedFolderSource
							+ " - " + JavaConverter.TargetDescription;
					}
				}
			}
		}
		#endregion
		#region Snippet Methods

		///
		/// <summary>
		/// Pastes the contents of the clipboard into the snippet source code. ONLY WORKS with plain strings.
		/// </summary>
		///
		private void PasteClick()
		{
			txtSnippetSource.Paste();
		}


		///
		/// <summary>
		/// Initiates a search in Java code window if last focus was there; otherwise in the C++ window.
		/// </summary>
		///
		private async void tbFind_Click(object? _, RoutedEventArgs e)
		{
			if (_lastFocusWasSnippetSource)
			{
				await _sourceSearch.DoSearch(CodeWindow.OriginalCode);
			}
			else
			{
				await _outputSearch.DoSearch(CodeWindow.ConvertedCode);
			}

			EnableFindAgain();
		}


		///
		/// <summary>
		/// Inserts the contents of a file from disk into the snippet source code.
		/// </summary>
		///
		private async Task InsertFileClick()
		{
			if (AppState.IsButtonClicksLimitedByStartupGate)
			{
				await ClassTaskDialog.ShowMessage(StartupWarningGate.Message);
				return;
			}

			if (tabMain.SelectedIndex != 1)
			{
				// Spurious invocation through the Insert hotkey when not viewing the snippet tab.
				return;
			}

			var javaSourceFileTypes = new List<FilePickerFileType>
			{
				new FilePickerFileType("Source Code Files")
				{
					Patterns = new string[] { "*" + JavaConverter.JavaCodeExt }
				}
			};

			string suggestedLocation = FolderSettings.FolderForJavaSingleSourceSnippet;

			javaSourceFileTypes.Add(new FilePickerFileType("All Files") { Patterns = new string[] { "*.*" } });

			string selectedFile = await Utility.GetOpenFile("Select a Code File to Convert", javaSourceFileTypes, suggestedLocation, this);

			if (selectedFile.Length > 0)
			{
				if (!File.Exists(selectedFile))
				{
					await ClassTaskDialog.ShowMessage(this, "The source code file selected does not exist.");
					return;
				}

				string selectedFolderPath = Path.GetDirectoryName(selectedFile)!;

				FileUtility.ReadTextFromPath(selectedFile, out string UnicodeText);

				txtSnippetSource.Text = UnicodeText;
				FolderSettings.FolderForJavaSingleSourceSnippet = selectedFolderPath;
			}
		}


		///
		/// <summary>
		/// Inserts the contents of a file from disk into the snippet source code.
		/// </summary>
		///
		private async void ctxInsertFile_Click(object? _, RoutedEventArgs e)
		{
			await InsertFileClick();
		}


		///
		/// <summary>
		/// Clears the input window.
		/// </summary>
		///
		private void ctxSourceClear_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetSource.Clear();
			txtSnippetSource.Focus();
		}


		///
		/// <summary>
		/// Cuts the selected text to the clipboard. ONLY WORKS with plain strings.
		/// </summary>
		///
		private void ctxSourceCut_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetSource.Cut();
		}


		///
		/// <summary>
		/// Copies the selected text to the clipboard. ONLY WORKS with plain strings.
		/// </summary>
		///
		private void ctxSourceCopy_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetSource.Copy();
		}


		///
		/// <summary>
		/// Pastes the contents of the clipboard into the snippet source code. ONLY WORKS with plain strings.
		/// </summary>
		///
		private void ctxSourcePaste_Click(object? _, RoutedEventArgs e)
		{
			PasteClick();
		}


		///
		/// <summary>
		/// Undoes the previous edit.
		/// </summary>
		///
		private void ctxSourceUndo_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetSource.Undo();
		}


		///
		/// <summary>
		/// Select all the text in the converted code snippet and copy it to the clipboard.
		/// </summary>
		///
		private void ctxOutputCopyAll_Click(object? _, RoutedEventArgs e)
		{
			CopyAllOutput();
		}


		///
		/// <summary>
		/// Select all the text in the converted code snippet and copy it to the clipboard.
		/// </summary>
		///
		private void mnuCopyAllConvertedCodeViaMainMenu_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuCopyAllConvertedCodeViaMainMenu.IsEnabled)
			{
				return;
			}

			CopyAllOutput();
		}


		///
		/// <summary>
		/// Select all the text in the converted code snippet and copy it to the clipboard.
		/// </summary>
		///
		private void cmdOutputCopyAll_Click(object? _, RoutedEventArgs e)
		{
			CopyAllOutput();
		}


		///
		/// <summary>
		/// Copies all output code to the clipboard.
		/// </summary>
		///
		private void CopyAllOutput()
		{
			txtSnippetOutput.SelectAll();
			txtSnippetOutput.Copy();
		}


		///
		/// <summary>
		/// Clears the converted code snippet.
		/// </summary>
		///
		private void ctxOutputClear_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetOutput.Clear();
			EnableOutputCodeActions();
		}


		///
		/// <summary>
		/// Copies the highlighted text in the converted code snippet to the clipboard.
		/// </summary>
		///
		private void ctxOutputCopySelected_Click(object? _, RoutedEventArgs e)
		{
			txtSnippetOutput.Copy();
		}


		///
		/// <summary>
		/// Saves the converted code snippet to disk.
		/// </summary>
		///
		private async void ctxOutputSave_Click(object? _, RoutedEventArgs e)
		{
			await SaveSnippetClick();
		}


		///
		/// <summary>
		/// Converts a snippet from Java code to C++ code.
		/// </summary>
		///
		public async void ctxConvertSnippet_Click(object? _, RoutedEventArgs e)
		{
			await SnippetConvert();
		}


		///
		/// <summary>
		/// Converts a snippet from Java code to C++ code using the default options.
		/// </summary>
		///
		public async void ctxConvertSnippetUsingDefaultOptions_Click(object? _, RoutedEventArgs e)
		{
			// Save whatever the current option settings are, and restore afterwards.
			OptionsFile.NoOptionsFileSaveLoad();

			try
			{
				// Reset the options to the defaults.
				OptionDefaults.ResetOptionsToDefaults();

				await SnippetConvert();
			}
			finally
			{
				OptionsFile.NoOptionsFileSaveLoadReset();

				OptionsFile.SaveOptions();
			}
		}
		#endregion
		#region File Save Methods

		///
		/// <summary>
		/// Saves the contents of the appropriate output box to disk.
		/// </summary>
		///
		private async Task SaveSnippetClick()
		{
			string targetFile;
			string convertedHeaderCode;
			string convertedCPPCode;

			bool TargetFileExists;

			if (OutputStructure.HeaderAndCPPFiles)
			{
				var vSpecificTargetFiles = new List<FilePickerFileType>();
				vSpecificTargetFiles.Add(new FilePickerFileType("Save Results (to the selected .h file and a similarly named .cpp file)") { Patterns = new string[] { "*.h" } });
				targetFile = await Utility.GetSaveFile("Save " + AppCore.CurrentProductName + " Results", vSpecificTargetFiles, JavaConverter.SaveSnippetAs, FolderSettings.FolderForConvertedCode, "", this);
				if (targetFile.Length == 0) return;

				string trimmedFileName = FileUtility.GetFileNameWithoutExtension(targetFile);
				ConversionLogic snippetConversionLogic = new ConversionLogic(SourceCode, false, trimmedFileName, "", true);
				AppState.IsSlowOperation = true;
				await Task.Run(snippetConversionLogic.ConvertSnippetWithHeaderAndCppFile);
				AppState.IsSlowOperation = false;
				convertedHeaderCode = snippetConversionLogic.convertedHeaderCode;
				convertedCPPCode = snippetConversionLogic.convertedCppCode;
			}
			else
			{
				var vAllTargetFiles = new List<FilePickerFileType>();
				vAllTargetFiles.Add(new FilePickerFileType("C++ Header Files") { Patterns = new string[] { "*.h" } });
				vAllTargetFiles.Add(new FilePickerFileType("All Files") { Patterns = new string[] { "*.*" } });
				targetFile = await Utility.GetSaveFile("Save " + AppCore.CurrentProductName + " Results", vAllTargetFiles, JavaConverter.SaveSnippetAs, FolderSettings.FolderForConvertedCode, "", this);

				convertedHeaderCode = txtSnippetOutput.Text;
				convertedCPPCode = "";
			}

			if (targetFile.Length == 0)
			{
				return;
			}

			TargetFileExists = File.Exists(targetFile);

			string? cppFile;
			if (OutputStructure.HeaderAndCPPFiles)
			{
				cppFile = Path.ChangeExtension(targetFile, ".cpp");
				bool CPPFileExists = File.Exists(cppFile);

				if (TargetFileExists && CPPFileExists)
				{
					if (!await ClassTaskDialog.ShowOkCancel(this, "Replace existing files?"))
					{
						return;
					}
				}
				else if (TargetFileExists || CPPFileExists)
				{
					if (!await ClassTaskDialog.ShowOkCancel(this, "Replace existing file?"))
					{
						return;
					}
				}
			}
			else
			{
				cppFile = null;

				if (TargetFileExists)
				{
					if (!await ClassTaskDialog.ShowOkCancel(this, "Replace existing file?"))
					{
						return;
					}
				}
			}

			SnippetConverter.SaveFile(targetFile, cppFile, convertedHeaderCode, convertedCPPCode, OutputStructure.HeaderAndCPPFiles);
		}
		#endregion
		#region Method

		///
		/// <summary>
		/// Called when the user wants to upgrade to at least a trial version. Called when the user wants to buy, buy more
		/// or unlock the trial edition.
		/// </summary>
		///
		private async void mnuUpdates_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuUpdates.IsEnabled)
			{
				return;
			}

			await InstallLatestBuild();
		}


		///
		/// <summary>
		/// Called when the user wants to upgrade to at least a trial version. Called when the user wants to buy, buy more
		/// or unlock the trial edition.
		/// </summary>
		///
		private async Task InstallLatestBuild()
		{
			if (WhatProductCanTarget.Premium)
			{
				// Support replacing a lost registration code.

				await new winPremiumEditionRenewal(false).ShowDialog(this);
			}
			else
			{
				if (ToolbarState.ToolbarButtonClicksLimitedByStartupGate)
				{
					// Already in the process of handling a previous toolbar click.
					return;
				}

				await ExternalLauncher.OpenUpgradePage(PickProduct.ToConvertTo(AppCore._currentProductEnum));
				Close();
			}
		}
		#endregion
		#region Toolbar Methods

		///
		/// <summary>
		/// Pastes the contents of the clipboard into the snippet source code, ONLY WORKS with plain strings.
		/// </summary>
		///
		private void tbPaste_Click(object? _, RoutedEventArgs e)
		{
			PasteClick();
		}


		///
		/// <summary>
		/// Inserts the contents of a file from disk into the snippet source code.
		/// </summary>
		///
		private async void tbInsertFile_Click(object? _, RoutedEventArgs e)
		{
			await InsertFileClick();
		}


		///
		/// <summary>
		/// Select all the text in the converted code snippet and copy it to the clipboard.
		/// </summary>
		///
		private void tbCopyAllConvertedCode_Click(object? _, RoutedEventArgs e)
		{
			CopyAllOutput();
		}


		///
		/// <summary>
		/// Clears the input window.
		/// </summary>
		///
		private void tbErase_Click(object? _, RoutedEventArgs e)
		{
			ClearClick();
		}


		///
		/// <summary>
		/// Saves the current window contents to disk.
		/// </summary>
		///
		private async void tbSave_Click(object? _, RoutedEventArgs e)
		{
			await SaveSnippetClick();
		}


		///
		/// <summary>
		/// Displays the help dialog.
		/// </summary>
		///
		private async void tbHelp_Click(object? _, RoutedEventArgs e)
		{
			if (tabMain.SelectedIndex == 0)
			{
				winHelp helpDialog;

				if (JavaConverter.CanTargetCSharp || JavaConverter.CanTargetVBNet)
				{
					helpDialog = new winHelp("Project & Folder Conversion", FolderConverter.HelpFileFolder);
				}
				else
				{
					helpDialog = new winHelp("Folder Conversion", FolderConverter.HelpFileFolder);
				}

				await helpDialog.ShowDialog(this);
			}
			else if (tabMain.SelectedIndex == 1)
			{
				await new winHelp("Snippet Conversion", SnippetConverter.HelpFileFolder).ShowDialog(this);
			}
		}


		///
		/// <summary>
		/// Starts the new build install.
		/// </summary>
		///
		private async void tbNewBuild_Click(object? _, RoutedEventArgs e)
		{
			await InstallLatestBuild();
		}


		///
		/// <summary>
		/// Convert the Folder tab contents or the Snipptet tab contents based on the selected tab.
		/// </summary>
		///
		private async void tbConvert_Click(object? _, RoutedEventArgs e)
		{
			if (AppState.IsButtonClicksLimitedByStartupGate)
			{
				await ClassTaskDialog.ShowMessage(StartupWarningGate.Message);
				return;
			}

			// Based on the selected tab, convert either.
			// Either folder conversion.
			// Or code file conversion.
			if (tabMain.SelectedIndex == 0)
			{
				await ConvertAggregateClick(false);
			}
			else if (tabMain.SelectedIndex == 1)
			{
				SetTextboxScrollViewers();

				await SnippetConverter.ConvertSnippet(SourceCode, "", false);
			}
		}
		#endregion
		#region Method

		private async void mnuSave_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuSave.IsEnabled)
			{
				return;
			}

			await SaveSnippetClick();
		}


		///
		/// <summary>
		/// Called when the user wants to exit the program.
		/// </summary>
		///
		private void mnuExit_Click(object? _, RoutedEventArgs e)
		{
			Close();
		}


		///
		/// <summary>
		/// Cuts the selected text in the snippet source window.
		/// </summary>
		///
		private void mnuCut_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuCut.IsEnabled)
			{
				return;
			}

			txtSnippetSource.Cut();
		}


		///
		/// <summary>
		/// Copies the selected text in the snippet source window or output window.
		/// </summary>
		///
		private void mnuCopy_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuCopy.IsEnabled)
			{
				return;
			}

			if (txtSnippetSource.SelectedText.Length > 0)
			{
				txtSnippetSource.Copy();
			}
			else if (txtSnippetOutput.SelectedText.Length > 0)
			{
				txtSnippetOutput.Copy();
			}

			return;
		}


		///
		/// <summary>
		/// Pastes the contents of the clipboard into the snippet source code. ONLY WORKS with plain strings.
		/// </summary>
		///
		private void mnuPaste_Click(object? _, RoutedEventArgs e)
		{
			if (!mnuPaste.IsEnabled)
			{
				return;
			}

			PasteClick();
		}
		#endregion
	}
}
