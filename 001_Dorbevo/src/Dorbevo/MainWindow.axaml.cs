/*
 * Code-behind for the main window's folder conversion tab and snippet tab. It turns menu, toolbar
 * and context items on or off according to the selected tab and whether source or output text
 * exists. It also runs the history grid: double-click, repeat conversion, sorting and its context
 * menu. It covers the window lifecycle too: OnOpened runs the startup sequence of preferences,
 * edition checks, EULA and license notices, and OnClosing saves state. Fields are shared between
 * methods: _convertedFilesPath feeds the result links, _sortingHistoryByCode passes from
 * FillHistory to grdHistory_Sorting, and the sizes tracked by OnResized are saved on close.
 * Unhandled exceptions are written to a trace file before the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using AvaloniaMVVM.ViewModels;
using Color = Avalonia.Media.Color;
using FontStyle = Avalonia.Media.FontStyle;
using Orientation = Avalonia.Layout.Orientation;
using System.Reflection;

namespace Dorbevo
{
	partial class winMain : Window
	{
		/// <summary>
		/// With enable true, the convert group shows only in Java/C# modes and only if it has
		/// items. Convert, erase and clear are only ever enabled here, never disabled. With enable
		/// false, the only effect is hiding the convert group.
		/// </summary>
		private void EnableAggregateTabFunctions(bool enable)
		{
			if (ConversionMode.JavaToCSharp || ConversionMode.CSharpToJava)
			{
				if (enable)
					mnuConvertGroup.IsVisible = mnuConvertGroup.Items.Count > 0;
				else
					mnuConvertGroup.IsVisible = false;
			}

			if (enable)
			{
				tbConvert.IsEnabled = true;
				tbErase.IsEnabled = true;
				mnuClear.IsEnabled = true;
			}
		}

		/// <summary>
		/// Toolbar buttons are shown or hidden, while menu items are enabled or disabled. Copy-all
		/// and save stay disabled here until EnableOutputCodeActions finds output text.
		/// </summary>
		private void EnableSnippetTabFunctions(bool enable)
		{
			tbPaste.IsVisible = enable;
			tbInsertFile.IsVisible = enable;
			tbCopyAllConvertedCode.IsVisible = enable;
			tbSave.IsVisible = enable;
			tbFind.IsVisible = enable;

			mnuInsertFile.IsEnabled = enable;
			mnuCopyAllConvertedCodeViaMainMenu.IsEnabled = false;
			mnuSave.IsEnabled = false;
			mnuFind.IsEnabled = enable;
			// Find Again also requires an earlier search for it to repeat.
			mnuFindAgain.IsEnabled = enable && SnippetFinder.FindAgainAvailable;
			mnuCut.IsEnabled = enable;
			mnuCopy.IsEnabled = enable;
			mnuPaste.IsEnabled = enable;
			mnuUndo.IsEnabled = enable && _sourceTextChangedAtLeastOnce;
		}

		/// <summary>
		/// Exactly one trailing line ending is appended. Example: with SlashNLineEndings, "a\r\nb"
		/// becomes "a\nb\n"; otherwise it becomes "a\r\nb\r\n". The output-dependent commands are
		/// then refreshed.
		/// </summary>
		public void SetConvertedCode(string code)
		{
			if (Options.ConverterOptions.SlashNLineEndings)
			{
				code = StringFunctions.Replace(code, "\r\n", "\n", true, true);
				txtSnippetOutput.Text = code + "\n";
			}
			else
				txtSnippetOutput.Text = code + "\r\n";

			EnableOutputCodeActions();
		}

		private async void linkCompare_LinkClicked(object? sender, RoutedEventArgs e)
		{
			linkCompare.IsVisited = true;

			// Trailing separators and spaces are trimmed so folder paths compare consistently.
			// Example: " C:\src\ " becomes "C:\src".
			string sourceFolder = cboFolderSource.Text.Trim().TrimEnd('\\', '/', ' ');
			string targetFolder = txtTarget.Text.Trim().TrimEnd('\\', '/', ' ');

			await OutputFileComparer.CompareFilesInSourceAndOutput(sourceFolder, targetFolder);
		}

		private async void linkViewOutputFolder_LinkClicked(object? sender, RoutedEventArgs e)
		{
			linkViewOutputFolder.IsVisited = true;
			await ExternalLauncher.ViewDirectory(_convertedFilesPath);
		}

		private async void linkConversionMessages_LinkClicked(object? sender, RoutedEventArgs e)
		{
			linkConversionMessages.IsVisited = true;
			await DisplayMessagesForFolderConversion(_convertedFilesPath);
		}

		/// <summary>
		/// For C++ output both .h and .cpp files go into one list; otherwise only files with the
		/// target language's extension are collected. The view model reports through its out flag
		/// whether any messages remain, which decides between a notice and the dialog.
		/// </summary>
		private async System.Threading.Tasks.Task DisplayMessagesForFolderConversion(string path)
		{
			if (System.IO.Directory.Exists(path))
			{
				var files = new List<string>();

				if (ConversionMode.OutputIsCPlus)
				{
					FileSystemHandler.GetFilesMatchingSearchPattern(path, "*.h", files);
					FileSystemHandler.GetFilesMatchingSearchPattern(path, "*.cpp", files);
				}
				else
					FileSystemHandler.GetFilesMatchingSearchPattern(path, "*" + ConversionMode.OtherLanguageFileExtension, files);

				var viewModel = new MessagesViewModel(files, out var noMessagesFound);
				if (noMessagesFound)
				{
					await Notification.ShowMessage(this, "There are no remaining conversion messages for this item.");
				}
				else
				{
					var window = new winRemainingMessages(viewModel);
					await window.ShowDialog(this);
				}
			}
			else
			{
				await Notification.ShowMessage(this, "The path " + path + " was not found.");
			}
		}

		private async System.Threading.Tasks.Task SnippetConvert()
		{
			if (AppState.FeatureLocked)
			{
				await Notification.ShowMessage(StringResources.AvailableInFullVersion);
				return;
			}

			// The text box scroll viewers are set up before the conversion, as SampleClick also
			// does.
			SetTextboxScrollViewers();
			await SnippetConverter.ConvertSnippet(SourceCode, "", false);
		}

		private void grdHistory_DoubleTapped(object? sender, TappedEventArgs e)
		{
			if (grdHistory.SelectedItems.Count == 0)
				return;

			// Only the single SelectedItem is used, even when several rows are selected.
			var item = (HistoryItem)grdHistory.SelectedItem!;
			var sourceLocation = item._sourceLocation;
			var targetLocation = item._targetLocation;
			PopulateSourceAndTargetFromHistoryItem(sourceLocation, targetLocation);

			// The links are reset first and re-enabled only if the target folder still exists.
			// _convertedFilesPath then points to it for the link handlers.
			_convertedFilesPath = "";
			ConversionLinksEnabled = false;
			if (System.IO.Directory.Exists(targetLocation))
			{
				_convertedFilesPath = targetLocation;
				linkViewOutputFolder.IsEnabled = true;
				linkCompare.IsEnabled = true;
				linkConversionMessages.IsEnabled = true;
			}
		}

		private async void ctxRepeatConversion_Click(object? sender, RoutedEventArgs e)
		{
			bool multipleItems = grdHistory.SelectedItems.Count > 1;
			// Items are converted one after another, each awaited, through the same source and
			// target fields as a manual conversion. Afterwards the fields hold the last item.
			foreach (HistoryItem item in grdHistory.SelectedItems)
			{
				var sourceLocation = item._sourceLocation;
				var targetLocation = item._targetLocation;
				PopulateSourceAndTargetFromHistoryItem(sourceLocation, targetLocation);
				await ConvertAggregateClick(true);
			}

			if (multipleItems)
				await Notification.ShowMessage(this, "The repeat conversion of the selected items is complete.");

			// The history is reloaded afterwards so that it shows the repeated conversions.
			FillHistory();
		}

		private void PopulateSourceAndTargetFromHistoryItem(string sourceLocation, string targetLocation)
		{
			SpecifiedFolderSource = sourceLocation;
			SpecifiedTarget = targetLocation;
		}

		private void HistoryRightClickMenu_Opening(object? sender, CancelEventArgs e)
		{
			// Compare, view folder and messages need exactly one selected row.
			bool singleSelection = grdHistory.SelectedItems.Count == 1;
			ctxCompareConvertedCodeToOriginalCode.IsEnabled = singleSelection;
			ctxViewDestinationFolder.IsEnabled = singleSelection;
			ctxConversionMessages.IsEnabled = singleSelection;
			// Launch project applies only in the project-to-C++ and project-to-Swift modes. It is
			// enabled when the single target path ends in ".sln" or in the mode's project file
			// extension.
			if (ConversionMode.ProjectToCPlusProject || ConversionMode.ProjectToSwiftProject)
			{
				if (singleSelection)
				{
					var item = (HistoryItem)grdHistory.SelectedItem!;
					var targetLocation = item._targetLocation;
					bool isSlnFile = StringFunctions.EndsAt(targetLocation, targetLocation.Length - 1, ".sln", false, false);
					ctxLaunchProject.IsEnabled = isSlnFile || StringFunctions.EndsAt(targetLocation, targetLocation.Length - 1, ConversionMode.ProjectFileExtension, false, false);
				}
				else
					ctxLaunchProject.IsEnabled = false;
			}

			ctxRepeatConversion.IsEnabled = grdHistory.SelectedItems.Count > 0;
			// The underscore marks the access key. The header switches between singular and plural
			// with the selection count.
			if (singleSelection)
				ctxRepeatConversion.Header = "_Repeat this Conversion";
			else
				ctxRepeatConversion.Header = "_Repeat these Conversions";

			ctxDeleteFromList.IsEnabled = grdHistory.SelectedItems.Count > 0;
			ctxClearEntireList.IsEnabled = _historyViewModel._historyItemList.Count > 0;
		}

		private static int LastMainTab
		{
			// Persisted in preferences with default 0, the folder tab; OnClosing stores the
			// current tab here.
			get => MyPreferences.GetInteger(LAST_MAIN_TAB, 0);
			set => MyPreferences.PutInteger(LAST_MAIN_TAB, value);
		}

		private static bool FirstUseEULA
		{
			// Stays false until the EULA is accepted in OnOpened, which then sets it so later
			// starts skip the dialog.
			get => MyPreferences.GetBoolean(FIRST_USE_EULA, false);
			set => MyPreferences.PutBoolean(FIRST_USE_EULA, value);
		}

		protected override async void OnClosing(WindowClosingEventArgs e)
		{
			base.OnClosing(e);
			// A running conversion is cancelled before the temporary directory is deleted. The
			// layout is then saved with the state and size tracked by OnResized, followed by the
			// scrolling choice, the tab, the settings and the options.
			if (AppState.IsSlowOperation)
				await CancelConversion();
			AppCore.DeleteTemporaryDirectory();
			WindowLayout.Save(this, _lastNonMinimizedWindowState, _lastNormalStateWidth, _lastNormalStateHeight);
			MyPreferences.PutBoolean(SYNC_SNIPPET_CONVERSION_SCROLLING, chkSyncScrolling.IsChecked!.Value);
			LastMainTab = tabMain.SelectedIndex;
			await SaveUserSettings();
			await SaveConversionOptions();
		}

		protected override void OnResized(WindowResizedEventArgs e)
		{
			base.OnResized(e);
			// Only non-minimized states, and sizes from the Normal state, are recorded, so a
			// minimized or maximized window does not overwrite the saved restore size.
			if (WindowState != WindowState.Minimized)
				_lastNonMinimizedWindowState = WindowState;
			if (WindowState == WindowState.Normal)
			{
				_lastNormalStateWidth = (int)Width;
				_lastNormalStateHeight = (int)Height;
			}
		}

		private void FillHistory()
		{
			// A new view model is built and the DataContext is cleared before being set again, so
			// the grid binds to the new model.
			_historyViewModel = new MainWindowHistoryViewModel();
			grdHistory.DataContext = null;
			grdHistory.DataContext = _historyViewModel;

			// Sorting in code raises the grid's Sorting event. The flag makes grdHistory_Sorting
			// ignore that event so the saved direction is not toggled.
			_sortingHistoryByCode = true;
			grdHistory.Columns[HistorySortState.ColumnIndex].Sort(HistorySortState.Reverse ? ListSortDirection.Descending : ListSortDirection.Ascending);

			// The selection is cleared in a posted callback, after the grid has processed the
			// rebinding and the sort.
			Dispatcher.UIThread.Post(() => { grdHistory.SelectedIndex = -1; });
		}

		private void grdHistory_Sorting(object? sender, DataGridColumnEventArgs e)
		{
			if (_sortingHistoryByCode)
			{
				_sortingHistoryByCode = false;
				return;
			}

			// A user click on the current column toggles the direction; a click on another column
			// sorts it ascending. Example: column 0 ascending, click column 0 gives Reverse true
			// (descending); click column 1 gives column 1 with Reverse false.
			if (e.Column.DisplayIndex == HistorySortState.ColumnIndex)
				HistorySortState.Reverse = !HistorySortState.Reverse;
			else
			{
				HistorySortState.Reverse = false;
				HistorySortState.ColumnIndex = e.Column.DisplayIndex;
			}
		}

		protected override async void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			// Nothing runs in the designer preview.
			if (Design.IsDesignMode)
				return;

			DiagnosticTextFile.AddStartupStep("+ main window OnOpened");
			chkSyncScrolling.IsChecked = MyPreferences.GetBoolean(SYNC_SNIPPET_CONVERSION_SCROLLING, false);
			// Options and saved values are loaded before InitializeMenuAndToolbar, which reads
			// them to build the menus.
			await ProgramData.LoadOptions();
			await ProgramData.LoadDefaultValues();
			await ProgramData.LoadOtherValues();
			// The banned-registration code is read now, but its warning appears later, after the
			// layout is restored and the history filled.
			LicenseChecker.GetCodeForBannedRegistration(out var bannedRegCode);
			InitializeMenuAndToolbar();
			SetMainCaption();

			// In case they switched between Store and non-Store:
			if (StoreEdition.IsMicrosoftStore)
			{
				// The Store edition hides the command-line conversion menu and stores a preference
				// flag so a non-Store launch can mention the Store copy. If the non-Store
				// executable and its uninstaller exist under Program Files, the user is offered to
				// run the uninstaller.
				mnuCommandLineConversion.IsVisible = false;

				MyPreferences.PutBoolean("microsoft_store", true);
				string programDirectoryName = ProductNames.ProgramDirectoryName(AppCore._currentProductEnum);
				string parentDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Dorbevo Software Solutions";
				if (System.IO.File.Exists(parentDirectory + "\\" + programDirectoryName + "\\" + ProductNames.ExecutableFileName(AppCore._currentProductEnum)))
				{
					string uninstallFile = parentDirectory + "\\" + programDirectoryName + "\\unins000.exe";
					if (System.IO.File.Exists(uninstallFile))
					{
						if (await Notification.Confirm(this, "The non-Store version of " + AppCore.CurrentProductName + " exists in:\n" + parentDirectory + "\\" + programDirectoryName + "\n. Uninstall the non-Store version?"))
							ExternalLauncher.RunProgram(uninstallFile);
						else
							await Notification.ShowMessage(this, "We recommend using either the Microsoft Store version or the non-Store version, but not both.");
					}
				}
			}
			else
			{
				// The non-Store edition shows the warning once and clears the flag, so it appears
				// again only after another Store launch.
				if (MyPreferences.GetBoolean("microsoft_store", false))
				{
					await Notification.ShowMessage(this, "You also have the Microsoft Store version of " + AppCore.CurrentProductName + " installed.\nWe recommend using either the Microsoft Store version or the non-Store version, but not both.");
					MyPreferences.PutBoolean("microsoft_store", false);
				}
			}

			WindowLayout.Restore(this);

			// The free edition needs the EULA accepted once. Declining closes the window and skips
			// the rest of startup.
			if (!FirstUseEULA && AppState.FreeEdition)
			{
				var eulaWindow = new winEUA(false);
				await eulaWindow.ShowDialog(this);
				if (eulaWindow.Accepted)
					FirstUseEULA = true;
				else
				{
					await Notification.ShowWarning(this, "You have not accepted the license terms.");
					Close();
					return;
				}
			}

			PopulateRecentFolders();
			// The handler is attached only after the combo box has been filled.
			cboFolderSource.SelectionChanged += cboFolderSource_SelectionChanged;
			FillHistory();

			FontSettings.GetSnippetSourceFont(out var fontNameForSnippetSource, out var fontSizeForSnippetSource);
			txtSnippetSource.FontFamily = new FontFamily(fontNameForSnippetSource);
			txtSnippetSource.FontSize = fontSizeForSnippetSource;
			FontSettings.GetSnippetOutputFont(out var fontNameForSnippetOutput, out var fontSizeForSnippetOutput);
			txtSnippetOutput.FontFamily = new FontFamily(fontNameForSnippetOutput);
			txtSnippetOutput.FontSize = fontSizeForSnippetOutput;

			// The history column headers name the actual source and target languages.
			grdHistory.Columns[0].Header = "Original " + ConversionMode.SourceLanguage + " Source";
			grdHistory.Columns[1].Header = "Converted " + ConversionMode.TargetLanguage + " Results";

			CPlusOptions.SetConversionTypePriorities();
			if (bannedRegCode.Length > 0)
				await Notification.ShowWarning(this, LicenseMessages.BannedRegistration() + " (" + bannedRegCode + "). " + LicenseMessages.ContactSupportAboutBannedRegistration() + ".");

			bool preRelease = false;
			bool expiresWithin10Days = false;
			int days = 0;
			var showUpdateAvailablePopupNotification = false;

			// An expired premium license opens the renewal dialog unless the user chose to ignore
			// it. Otherwise a paid, non-trial license counts whole days to expiry. Example: 3.5
			// days left gives Days = 3, so "expires in 3 days"; under one day gives 0, so "expires
			// today"; a negative count warns nothing.
			if (LicenseChecker.ExpiredPremiumLicense)
			{
				if (!MyPreferences.IgnoreExpiredLicense)
					preRelease = true;
			}
			else
			{
				if (!AppState.FreeEdition && !ProgramData.TrialMode)
				{
					days = (LicenseChecker.ExpirationDate - DateTime.Now).Days;
					if ((days >= 0) && (days < 10))
						expiresWithin10Days = true;
				}
				// The update notice is not shown in the Store edition or when an expiry warning is
				// due.
				if (!StoreEdition.IsMicrosoftStore && !expiresWithin10Days && AppCore.UpdateAvailable)
				{
					showUpdateAvailablePopupNotification = true;
				}
			}

			ConversionLinksEnabled = false;
			if (preRelease)
			{
				await new winPremiumEditionRenewal(true).ShowDialog(this);
			}
			else if (expiresWithin10Days)
			{
				if (days == 0)
					await Notification.ShowMessage(this, "Your Premium Edition license for " + AppCore.CurrentProductName + " expires today.");
				else if (days == 1)
					await Notification.ShowMessage(this, "Your Premium Edition license for " + AppCore.CurrentProductName + " expires in one day.");
				else if (days > 1)
					await Notification.ShowMessage(this, "Your Premium Edition license for " + AppCore.CurrentProductName + " expires in " + days.ToString() + " days.");
			}

			if (showUpdateAvailablePopupNotification)
			{
				await Notification.ShowMessage(this, "A newer version of " + AppCore.CurrentProductName + " is available.");
			}

			// The file encoding prompt is asked once. Cultures displayed as "English (Canada)", or
			// starting with "English (United States", skip the dialog, but the flag is set either
			// way.
			if (!MyPreferences.FileEncodingPrompted)
			{
				var cultureName = System.Globalization.CultureInfo.CurrentCulture.DisplayName;
				if (cultureName != "English (Canada)" && !TextMatching.StartsWith(cultureName, "English (United States"))
				{
					var fileEncodingWindow = new winFileEncoding(true);
					await fileEncodingWindow.ShowDialog(this);
				}

				MyPreferences.FileEncodingPrompted = true;
			}

			DiagnosticTextFile.AddStartupStep("- main window OnOpened");
		}

		private void PopulateRecentFolders()
		{
			string? currentFolderSource;

			// The selected entry's text is remembered before the items are rebuilt. Only that text
			// is restored, not the selection itself.
			if (cboFolderSource.SelectedItem != null)
				currentFolderSource = ((ComboBoxItem)cboFolderSource.SelectedItem).Content!.ToString();
			else
				currentFolderSource = null;

			cboFolderSource.Items.Clear();

			foreach (Folders folders in MyPreferences.FolderList)
			{
				ComboBoxItem item = new ComboBoxItem();
				// The recent source folder is the item's content and its paired target is kept in
				// Tag. cboFolderSource_SelectionChanged reads the Tag back.
				item.Content = folders._source;
				item.Tag = folders._target;
				cboFolderSource.Items.Add(item);
			}

			if (currentFolderSource != null)
				cboFolderSource.Text = currentFolderSource;
		}

		private void cboFolderSource_SelectionChanged(object? sender, SelectionChangedEventArgs e)
		{
			if (cboFolderSource.SelectedItem != null)
			{
				txtTarget.Text = ((ComboBoxItem)cboFolderSource.SelectedItem).Tag!.ToString();
				// Choosing another folder disables the links, since they refer to the earlier
				// conversion's output.
				ConversionLinksEnabled = false;
			}

			e.Handled = true;
		}

		public void ClearClick()
		{
			// Tab 0 is the folder tab and tab 1 the snippet tab; any other index clears nothing.
			if (tabMain.SelectedIndex == 0)
			{
				if (ConversionMode.JavaToCSharp || ConversionMode.CSharpToJava)
					cboProjectSource.SelectedItem = null;

				cboFolderSource.SelectedItem = null;
				cboFolderSource.Text = "";
				txtTarget.Text = "";
				ConversionLinksEnabled = false;
			}
			else if (tabMain.SelectedIndex == 1)
			{
				txtSnippetOutput.Clear();
				txtSnippetSource.Clear();
				EnableOutputCodeActions();
			}
		}

		private void EnableSourceCodeActions()
		{
			// A null source text leaves every state unchanged.
			if (txtSnippetSource.Text == null)
				return;

			// Convert and the source-only actions need source text that is not only whitespace.
			// Clear and erase need either box to have text.
			bool sourceAvailableForCut = !string.IsNullOrWhiteSpace(txtSnippetSource.Text);
			bool outputAvailableForCut = !string.IsNullOrWhiteSpace(txtSnippetOutput.Text);
			tbConvert.IsEnabled = sourceAvailableForCut;
			cmdConvertSnippet.IsEnabled = sourceAvailableForCut;
			ctxConvertSnippet.IsEnabled = sourceAvailableForCut;
			ctxConvertSnippetUsingDefaultOptions.IsEnabled = sourceAvailableForCut;
			ctxSourceSelectAll.IsEnabled = sourceAvailableForCut;
			ctxSourceClear.IsEnabled = sourceAvailableForCut;
			mnuClear.IsEnabled = sourceAvailableForCut || outputAvailableForCut;
			tbErase.IsEnabled = sourceAvailableForCut || outputAvailableForCut;
			ctxSourceCopy.IsEnabled = sourceAvailableForCut;
			mnuCopy.IsEnabled = sourceAvailableForCut;
			ctxSourceCut.IsEnabled = sourceAvailableForCut;
			mnuCut.IsEnabled = sourceAvailableForCut;

		}

		private void EnableOutputCodeActions()
		{
			// Every output action follows one test: does the output hold any non-whitespace text.
			bool available = !string.IsNullOrWhiteSpace(txtSnippetOutput.Text);
			tbSave.IsEnabled = available;
			mnuSave.IsEnabled = available;
			ctxOutputSave.IsEnabled = available;
			cmdSaveSnippet.IsEnabled = available;

			ctxOutputCopyAll.IsEnabled = available;
			ctxOutputSelectAll.IsEnabled = available;
			tbCopyAllConvertedCode.IsEnabled = available;
			mnuCopyAllConvertedCodeViaMainMenu.IsEnabled = available;
			cmdOutputCopyAll.IsEnabled = available;
			ctxOutputCopySelected.IsEnabled = available;
			ctxOutputClear.IsEnabled = available;
		}

		private bool ConversionLinksEnabled
		{
			// Write-only. Besides enabling or disabling the links, it marks them unvisited so they
			// look fresh for each conversion.
			set
			{
				linkCompare.IsEnabled = value;
				linkCompare.IsVisited = false;
				linkConversionMessages.IsEnabled = value;
				linkConversionMessages.IsVisited = false;
				linkViewOutputFolder.IsEnabled = value;
				linkViewOutputFolder.IsVisited = false;
			}
		}

		private string SpecifiedFolderSource
		{
			get => cboFolderSource.Text.Trim().TrimEnd('\\', '/', ' ');
			set
			{ 
				// In Java/C# modes a non-empty folder also selects the Folder option. An empty
				// value leaves the option as it is.
				if (ConversionMode.JavaToCSharp || ConversionMode.CSharpToJava)
				{
					if (value.Length > 0)
						optFolder.IsChecked = true;
				}

				cboFolderSource.Text = value;
			}
		}

		public string SpecifiedTarget
		{
			get => txtTarget.Text.Trim().TrimEnd('\\', '/', ' ');
			set { txtTarget.Text = value; }
		}

		private void AddSnippetConverterSamples()
		{
			// Items are added for Sample values 0 through 11.
			for (int i = 0; i < 12; i++)
				AddSampleItem((Sample)i);
		}

		private void AddSampleItem(Sample sampleEnum)
		{
			var item = new MenuItem();
			item.Header = Samples.DisplayedName(sampleEnum);
			// The enum name is stored in Tag. SampleClick parses it back and ignores any value
			// that does not parse.
			item.Tag = sampleEnum.ToString();
			var menuItem = item;
			ctxSamples.Items.Add(menuItem);

			menuItem.Click += new EventHandler<RoutedEventArgs>(SampleClick);
		}

		// ReSharper disable once AsyncVoidMethod
		private async void SampleClick(object? sender, RoutedEventArgs e)
		{
			if (!Enum.TryParse(((MenuItem)sender!).Tag!.ToString(), out Sample sampleEnum))
				return;

			SetTextboxScrollViewers();
			await SnippetConverter.ConvertSample(sampleEnum, false);
		}

		private void InitializeAggregateConversionFunctions()
		{
			// Hide Folder and Project option buttons:
			optFolder.IsVisible = false;
			// The folder and project options and the project picker are hidden, leaving only the
			// source and target folder fields, labelled with the languages.
			optProject.IsVisible = false;
			cboProjectSource.IsVisible = false;
			cmdProjectBrowse.IsVisible = false;

			lblSource.Content = ConversionMode.SourceLanguage + " source folder";
			lblTarget.Content = ConversionMode.TargetLanguage + " output folder";
		}

		public async void OnDomainUnhandledException(object? sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject may not be an Exception. In that case exception is null and the
			// trace has no exception section.
			var exception = e.ExceptionObject as Exception;
			var startupSequence = DiagnosticTextFile.StartupSequence;
			WriteTraceFile(startupSequence, exception);
			await Notification.ShowExceptionMessage(this, exception, startupSequence);
			// The trace is written before the message is shown, so it exists even if showing the
			// message fails.
			Close();
		}

		public string TraceFile
		{
			get
			{
				// The path is built once, under the app data directory, and cached in _traceFile.
				_traceFile ??= FileSystemHandler.AppDataDirectoryPath + System.IO.Path.DirectorySeparatorChar + "trace.txt";
				return _traceFile;
			}
		}

		private void WriteTraceFile(string startupSequence, Exception? exception)
		{
			// Any earlier trace is deleted, so the file holds only this report.
			if (System.IO.File.Exists(TraceFile))
				System.IO.File.Delete(TraceFile);

			var debugData = "Build date: " + AppCore.BuildDate.ToString();
			debugData += "\n\nPlatform: Windows Desktop (" + (StoreEdition.IsMicrosoftStore ? "Microsoft Store" : "direct download") + ")";
			if (AppState.LineBeingConverted.Length > 0)
				debugData += "\n\nLine converted: " + AppState.LineBeingConverted;
			if (exception != null)
			{
				debugData += "\n\nException: " + exception.Message;
				debugData += "\n\nException call stack:";
				StackTrace st = new StackTrace(exception);
				// Frames are listed from the last index down to 0, i.e. from the outermost caller
				// to the throwing method, each as "Type.Method".
				for (int i = st.FrameCount - 1; i >= 0; i--)
				{
					MethodBase? mb = st.GetFrame(i)?.GetMethod();
					if (mb != null)
						debugData += "\n\t" + mb.DeclaringType?.Name + "." + mb.Name;
				}
			}

			if (startupSequence.Length > 0)
				debugData += "\n\nStartup sequence:\n" + startupSequence;

			debugData += "\n";
			FileSystemHandler.WriteFileText(TraceFile, debugData, System.Text.Encoding.UTF8);
		}
	}
}
