/*
 * A memory-management options dialog for the C++ target: it loads the three pointer settings from
 * Options.Default into two radio buttons and two checkboxes. It writes them back only when OK is
 * clicked, and reports how it closed through ExitType. The two checkboxes can only be changed
 * while raw pointers are selected.
 */
namespace Dorbevo
{
	using System;
	using Avalonia.Controls;
	using Avalonia.Interactivity;

	internal partial class winCPlusTargetMemory : Window, IExitTypeWindow
	{
		public winCPlusTargetMemory() {
			this.InitializeComponent();

			// In the designer, return before Options is read, so the preview shows the controls
			// unset.
			if (Avalonia.Controls.Design.IsDesignMode)
				return;

			this.Title = "Memory Management";

			// Exactly one radio button is checked here, so reading optStdSharedPtr on OK always
			// reflects a choice.
			if (Options.Default.ConvertToSharedPtr)
				optStdSharedPtr.IsChecked = true;
			else
				optRawPointers.IsChecked = true;

			chkDestructorDeleteForClassMembers.IsChecked = Options.Default.AddDestructorDeleteForClassMembers;
			chkAddDeleteForLocalVars.IsChecked = Options.Default.AddDeleteForLocalVars;

			this.EnableRawPointerPreferences();
		}

		/// <summary>
		/// Starts as Cancel, so closing with Cancel or the window's close button leaves Options
		/// unchanged and reports Cancel.
		/// </summary>
		public ExitType ExitType { get; private set; } = ExitType.Cancel;

		private void cmdCancel_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e) {
			Options.Default.ConvertToSharedPtr = optStdSharedPtr.IsChecked.Value;
			// Checkbox values are saved even while the checkboxes are disabled, so an earlier
			// raw-pointer choice is kept.
			Options.Default.AddDestructorDeleteForClassMembers = chkDestructorDeleteForClassMembers.IsChecked.Value;
			Options.Default.AddDeleteForLocalVars = chkAddDeleteForLocalVars.IsChecked.Value;

			this.ExitType = ExitType.OK;
			this.Close();
		}

		public async void cmdHelp_Click(object sender, RoutedEventArgs e) {
			string closeOrDisposeLocalVars;
			// The help text names the destructor source method after the input language's
			// convention.
			if (LogicSettings.SourceIsJava)
				closeOrDisposeLocalVars = "close";
			else
				closeOrDisposeLocalVars = "Dispose";

			await new winHelp(this.Title, "• Smart pointers vs raw pointers You have the option of converting to std::shared_ptr smart pointers or raw pointers. The smart pointer option doesn't apply to arrays - arrays are converted to std::vector by default.\n\n" +
				"• Add destructor 'delete' statements for class instance fields: With the raw pointer option, the converter by default adds delete statements to the class destructor (either the converted '" + closeOrDisposeLocalVars + "' method or a new method) for all class instance fields using pointers. If you want to handle this differently, then unselect this option.\n\n" +
				"• Add 'delete' statements for local variables: With the raw pointer option, the converter by default adds delete statements for local pointer variables that satisfy certain conditions. The conditions are that the variable must not be assigned to a field, parameter, or a pointer in an outer scope and the variable must not be passed to a method or constructor - these cases must be handled manually. If you want to handle all local pointer deallocation manually, then unselect this option.").ShowDialog(this);
		}

		private void PointerTypeChanged(object sender, RoutedEventArgs e) {
			// Refreshes only when the sender radio button has just lost its check.
			if (sender is RadioButton radioButton && !radioButton.IsChecked.Value)
				this.EnableRawPointerPreferences();
		}

		/// <summary>
		/// Both checkboxes are enabled only while optRawPointers is checked.
		/// </summary>
		private void EnableRawPointerPreferences() {
			chkAddDeleteForLocalVars.IsEnabled = optRawPointers.IsChecked.Value;
			chkDestructorDeleteForClassMembers.IsEnabled = optRawPointers.IsChecked.Value;
		}
	}
}
