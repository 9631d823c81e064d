/*
 * Dialog that edits the shared Options.Instance settings for generated C++ header files. The
 * constructor copies the stored settings into the controls, the radio handler and the
 * prefix/suffix text handlers keep the guard section and its preview in step, and only the OK
 * button writes the controls back. DialogResult stays Cancel unless OK was pressed, so a caller
 * can tell whether the settings were changed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo {

	internal partial class winHeaderFileOptions : Window, IDialogResultWindow
	{
		/// <summary>
		/// Starts as Cancel, so closing by the Cancel button or the window frame reports Cancel;
		/// only cmdOK_Click sets OK.
		/// </summary>
		public DialogResult DialogResult { get; private set; } = DialogResult.Cancel;

		public winHeaderFileOptions()
		{
			InitializeComponent();

			// In the designer previewer the constructor stops here, before reading
			// Options.Instance, so the controls keep their markup values.
			if (Avalonia.Controls.Design.IsDesignMode)
				return;

			this.Title = "Header File Options";

			optPragmaOnce.IsChecked = Options.Instance.UsePragmaOnce;
			optUseIfNDef.IsChecked = !Options.Instance.UsePragmaOnce;
			if (!Options.Instance.UsePragmaOnce)
			{
				txtHeaderGuardPrefix.Text = Options.Instance.HeaderGuardPrefix;
				txtHeaderGuardSuffix.Text = Options.Instance.HeaderGuardSuffix;
			}
			// Runs after both radio buttons are set, because it reads their state to enable or
			// disable the guard fields.
			CustomizeHeaderGuardSection();

			chkKeepTemplateClassImplementationsWithinHeaderFiles.IsChecked = Options.Instance.KeepTemplateClassImplementationsWithinHeaderFiles;
			chkKeepTemplateMethodImplementationsWithinHeaderFiles.IsChecked = Options.Instance.KeepTemplateMethodImplementationsWithinHeaderFiles;
			chkAddIncludeStatementsForUnknownTypes.IsChecked = Options.Instance.AddIncludeStatementsForUnknownTypes;
			chkIncludeStdafx.IsChecked = Options.Instance.IncludeStdafx;
		}

		private void cmdCancel_Click(object? sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void cmdOK_Click(object? sender, RoutedEventArgs e)
		{
			Options.Instance.UsePragmaOnce = optPragmaOnce.IsChecked.Value;
			if (!Options.Instance.UsePragmaOnce)
			{
				// Values are trimmed before saving, e.g. " MY_ " is stored as "MY_".
				Options.Instance.HeaderGuardPrefix = txtHeaderGuardPrefix.Text.Trim();
				Options.Instance.HeaderGuardSuffix = txtHeaderGuardSuffix.Text.Trim();
			}
			Options.Instance.KeepTemplateClassImplementationsWithinHeaderFiles = chkKeepTemplateClassImplementationsWithinHeaderFiles.IsChecked.Value;
			Options.Instance.KeepTemplateMethodImplementationsWithinHeaderFiles = chkKeepTemplateMethodImplementationsWithinHeaderFiles.IsChecked.Value;
			Options.Instance.AddIncludeStatementsForUnknownTypes = chkAddIncludeStatementsForUnknownTypes.IsChecked.Value;
			Options.Instance.IncludeStdafx = chkIncludeStdafx.IsChecked.Value;

			// Set before Close so the caller sees OK once the dialog returns.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		public async void cmdHelp_Click(object? sender, RoutedEventArgs e)
		{
			// The help text inserts AppCore.CurrentProductName into each entry, and the awaited
			// ShowDialog keeps the help window modal to this one.
			var dlg = new winHelp(this.Title,
				"• Header file guards: " + AppCore.CurrentProductName + " includes #pragma once statements in header files by default, but if you need to use the traditional header guard approach (using #ifndef / #define), then select this option. The capitalized header name is used plus any prefix or suffix that you enter.\n\n" +
				"• Keep template type implementations within header files: By default, " + AppCore.CurrentProductName + " keeps template type implementations within header files regardless of the output option you select. This is the most common approach to template types, however you can choose to have the implementations in the .cpp file if you wish.\n\n" +
				"• Keep template method implementations within header files: By default, " + AppCore.CurrentProductName + " keeps template method implementations within header files regardless of the output option you select. This is the most common approach to template methods, however you can choose to have the implementations in the .cpp file if you wish.\n\n" +
				"• Add #include statements for unknown types: By default, " + AppCore.CurrentProductName + " adds #include statements corresponding to the types referenced in the code which are also defined in the code being converted. However, if you select this option, the converter will add #include statements for types not defined in the code being converted.\n\n" +
				"• Add #include \"stdafx.h\": Select this option if you want the converted code to include stdafx.h for Microsoft-specific implementations.");
			await dlg.ShowDialog(this);
		}

		void HeaderFileGuardChanged(object? sender, RoutedEventArgs e)
		{
			var optHeaderFileGuard = sender as RadioButton;
			if (optHeaderFileGuard != null)
			{
				// Acts only when the radio button raising the event is unchecked, then rebuilds
				// the section from the current state of both buttons.
				if (!optHeaderFileGuard.IsChecked.Value)
					CustomizeHeaderGuardSection();
			}
		}

		private void CustomizeHeaderGuardSection()
		{
			// If neither radio button is checked, neither branch runs and the fields keep their
			// current state.
			if (optUseIfNDef.IsChecked.Value)
			{
				lblHeaderGuardPrefix.IsEnabled = true;
				lblHeaderGuardPrefix.FontWeight = Avalonia.Media.FontWeight.Normal;
				txtHeaderGuardPrefix.IsEnabled = true;
				lblHeaderGuardSuffix.IsEnabled = true;
				lblHeaderGuardSuffix.FontWeight = Avalonia.Media.FontWeight.Normal;
				txtHeaderGuardSuffix.IsEnabled = true;
				txtHeaderGuardExample.IsEnabled = true;
				DisplayHeaderGuardExample();
			}
			else if (optPragmaOnce.IsChecked.Value)
			{
				lblHeaderGuardPrefix.IsEnabled = false;
				// Labels are shown in light weight as well as disabled, to mark the guard fields
				// as unused.
				lblHeaderGuardPrefix.FontWeight = Avalonia.Media.FontWeight.Light;
				txtHeaderGuardPrefix.IsEnabled = false;
				lblHeaderGuardSuffix.IsEnabled = false;
				lblHeaderGuardSuffix.FontWeight = Avalonia.Media.FontWeight.Light;
				txtHeaderGuardSuffix.IsEnabled = false;
				txtHeaderGuardExample.IsEnabled = false;
			}
		}

		private void txtHeaderGuardPrefix_TextChanged(object? sender, TextChangedEventArgs e)
		{
			DisplayHeaderGuardExample();
		}

		private void txtHeaderGuardSuffix_TextChanged(object? sender, TextChangedEventArgs e)
		{
			DisplayHeaderGuardExample();
		}

		private void DisplayHeaderGuardExample()
		{
			// With prefix "MY_" and suffix "_H" this yields MY_SOME_FILE_H, used in the #ifndef,
			// the #define and the comment after #endif. The text is used untrimmed here, unlike
			// the saved values.
			string headerGuard = txtHeaderGuardPrefix.Text + "SOME_FILE" + txtHeaderGuardSuffix.Text;
			txtHeaderGuardExample.Text = "#ifndef " + headerGuard + "\r\n#define " + headerGuard + "\r\n\r\n...\r\n\r\n#endif\t//#ifndef " + headerGuard;
		}
	}

}
