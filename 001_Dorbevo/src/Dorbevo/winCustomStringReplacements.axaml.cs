using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
	/// <summary>
	/// The user's find and replace rules, applied before or after conversion. OK stores the list.
	/// </summary>
	internal partial class winCustomStringReplacements : Window, IDialogResultWindow
	{
		private readonly CustomStringReplacementsViewModel _viewModel;

		public winCustomStringReplacements()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = "Custom String Replacements";
			_viewModel = new CustomStringReplacementsViewModel();
			DataContext = _viewModel;
		}

		public DialogResult Result { get; private set; } = DialogResult.Cancel;

		private void cmdAdd_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(txtFind.Text))
				return;

			_viewModel._stringReplacementList.Add(new StringReplacement(txtFind.Text, txtReplace.Text ?? "", true, chkPostConversion.IsChecked == true, chkMatchCase.IsChecked == true, chkMatchWholeWord.IsChecked == true, chkMatchInComments.IsChecked == true, chkMatchInStringLiterals.IsChecked == true, chkRegex.IsChecked == true));
			txtFind.Text = "";
			txtReplace.Text = "";
		}

		private void cmdDelete_Click(object sender, RoutedEventArgs e)
		{
			if (grdStringReplacements.SelectedItem is StringReplacement selected)
				_viewModel._stringReplacementList.Remove(selected);
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			JavaToCPlusLogic.DorbevoOptions.SetStringReplacements(new List<StringReplacement>(_viewModel._stringReplacementList));
			Result = DialogResult.OK;
			Close();
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
