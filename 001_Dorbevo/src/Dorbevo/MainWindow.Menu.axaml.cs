/*
 * Builds the main window's Options menu and toolbar state at startup, and re-runs the snippet
 * conversion when an option dialog or a C++ output radio button changes something that affects
 * existing output. InitializeMenuAndToolbar adds one menu item per top-level option and wires each
 * to OptionMenuItemClicked, which gets the option name back from the item's header text.
 * SourceCode wraps the snippet source text box, and both handlers pass it to the snippet
 * converter.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Dorbevo
{
	partial class winMain : Window
	{
		private void InitializeMenuAndToolbar()
		{
			foreach (var name in MenuOptions.TopMenuOptions)
			{
				var item = new MenuItem();
				// The "..." suffix is trimmed off again in OptionMenuItemClicked to recover the
				// option name, so the header must keep exactly this form.
				item.Header = name + "...";
				var subMenuItem = item;
				mnuOptions.Items.Add(subMenuItem);
				subMenuItem.Click += OptionMenuItemClicked;
			}

			if (!ConversionMode.JavaToCSharp && !ConversionMode.CSharpToJava)
				mnuConvertGroup.IsVisible = false;

			optHeaderAndCPPFiles.IsCheckedChanged += CPlusOutputSettingChanged;
			optHeaderFilesOnly.IsCheckedChanged += CPlusOutputSettingChanged;
			optModules.IsCheckedChanged += CPlusOutputSettingChanged;

			CPlusOutputOptions.Initialize();
			SetOutputStructureComboItem();
			CustomizeMenuForEdition();

			mnuMainMenuTests.IsVisible = false;

			// The Store edition hides the update UI entirely. Otherwise tbNewBuild is shown, and
			// mnuUpdates is enabled, only when update checking is enabled.
			if (StoreEdition.IsMicrosoftStore)
			{
				tbNewBuild.IsVisible = false;
				mnuUpdates.IsVisible = false;
			}
			else
			{
				bool showUpdateFunctions = AppCore.UpdateCheckingEnabled;
				tbNewBuild.IsVisible = showUpdateFunctions;
				mnuUpdates.IsEnabled = showUpdateFunctions;
			}

			// These start disabled. EnableSnippetTabFunctions later enables Undo once the source
			// has changed, and EnableOutputCodeActions enables the output Select All once output
			// exists.
			mnuUndo.IsEnabled = false;
			ctxSourceUndo.IsEnabled = false;
			ctxOutputSelectAll.IsEnabled = false;
		}

		private async void OptionMenuItemClicked(object? sender, RoutedEventArgs e)
		{
			if (AppState.FeatureLocked)
			{
				await Notification.ShowMessage(StringResources.AvailableInFullVersion);
				return;
			}

			// Example: the header "Formatting..." yields the option "Formatting".
			var option = ((MenuItem)sender!).Header!.ToString()!.TrimEnd('.');
			var instance = Notification.GetMenuOptionWindow(option, -1);
			if (instance != null)
			{
				await instance.ShowDialog(this);
				// Only an OK result applies the change. A reconversion also needs an option that
				// affects snippet conversion and both source and output to be non-empty, so
				// nothing is converted before a first conversion.
				if (((DialogWindow)instance).Result == DialogResult.OK)
				{
					RefreshForOptionChange(option);

					if (MenuOptions.OptionAffectsSnippetConversion(option) && SourceCode.Length > 0 && OutputCode.Length > 0)
						await SnippetConverter.ConvertSnippet(SourceCode, "", false);
				}
			}
		}

		// ReSharper disable once AsyncVoidMethod
		private async void CPlusOutputSettingChanged(object? sender, RoutedEventArgs e)
		{
			if (sender is RadioButton radioButton)
			{
				// Only the event from the button being cleared is handled, so a switch between
				// buttons is processed once. The chosen mode is then read from the buttons'
				// current states.
				if (!radioButton.IsChecked!.Value)
				{
					bool headerFilesOnlyIsChecked = false;
					bool moduleIsChecked = false;
					// If neither headers-only nor modules is checked, both flags stay false, which
					// selects header plus .cpp output.
					if (optHeaderFilesOnly.IsChecked!.Value) headerFilesOnlyIsChecked = true;
					else if (optModules.IsChecked!.Value) moduleIsChecked = true;
					CPlusOutputOptions.ChangeHeaderFilesOnlyOrHeaderPlusCPPOutput(headerFilesOnlyIsChecked, moduleIsChecked);

					if (SourceCode.Length > 0)
						await SnippetConverter.ConvertSnippet(SourceCode, "", false);
				}
			}
		}

		public string SourceCode
		{
			// Leading U+FEFF byte order mark characters are stripped, so inserted file text does
			// not reach the converter with them.
			get => txtSnippetSource.Text.TrimStart('\uFEFF');

			set
			{
				txtSnippetSource.Text = value;

				// The caret moves to the start only when text was set, leaving an empty box
				// untouched.
				if (value.Length > 0)
					txtSnippetSource.CaretIndex = 0;
			}
		}
	}
}
