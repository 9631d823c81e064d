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

		private void cmdUp_Click(object sender, RoutedEventArgs e)
		{
			MoveSelected(-1);
		}

		private void cmdDown_Click(object sender, RoutedEventArgs e)
		{
			MoveSelected(1);
		}

		/// <summary>
		/// Moves the selected rule one place up (-1) or down (1); the list order is the order the
		/// rules are applied in.
		/// </summary>
		private void MoveSelected(int offset)
		{
			if (grdStringReplacements.SelectedItem is StringReplacement selected)
			{
				int index = _viewModel._stringReplacementList.IndexOf(selected);
				if (index + offset >= 0 && index + offset < _viewModel._stringReplacementList.Count)
				{
					// Removed and inserted rather than moved: the grid does not redraw its rows on a move.
					_viewModel._stringReplacementList.RemoveAt(index);
					_viewModel._stringReplacementList.Insert(index + offset, selected);
					grdStringReplacements.SelectedItem = selected;
				}
			}
		}

		/// <summary>
		/// A rule's values are fixed at construction and the list holds the stored rules until OK,
		/// so the ticked or unticked rule is replaced by a copy with the new Active state.
		/// </summary>
		private void chkActive_Click(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox { DataContext: StringReplacement rule } checkBox)
			{
				int index = _viewModel._stringReplacementList.IndexOf(rule);
				if (index > -1)
				{
					_viewModel._stringReplacementList[index] = new StringReplacement(rule._find, rule._replace, checkBox.IsChecked == true, rule._postConversion, rule._matchCase, rule._matchWholeWord, rule._matchInComments, rule._matchInStringLiterals, rule._regex);
					// The copy stays the selected rule, so Delete, Up and Down act on it.
					grdStringReplacements.SelectedItem = _viewModel._stringReplacementList[index];
				}
			}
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

		public async void cmdHelp_Click(object sender, RoutedEventArgs e)
		{
			await new winHelp(Title, CustomReplacements.HelpText).ShowDialog(this);
		}
	}
}
