using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Searches the texts of the options in the option dialogs and opens the dialog holding a
	/// match. SavedOptionDialogs names each dialog that was closed with OK.
	/// </summary>
	internal partial class winFindInOptionDialogs : Window
	{
		private sealed class OptionText
		{
			public string DialogName;
			public string Text;
			public override string ToString() => Text + "   (" + DialogName + ")";
		}

		// The option texts do not change while the program runs, so each dialog is read once.
		private static List<OptionText> _optionTexts;

		private readonly List<string> _savedOptionDialogs = new List<string>();

		/// <summary>
		/// The names of the option dialogs closed with OK, in the order they were first saved.
		/// </summary>
		public IEnumerable<string> SavedOptionDialogs => _savedOptionDialogs;

		public winFindInOptionDialogs()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = "Search Option Dialogs";
			ShowMatches();
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			txtSearch.Focus();
		}

		/// <summary>
		/// The captions of the options in every option dialog: check boxes, radio buttons, labels
		/// and grid column headers.
		/// </summary>
		private static List<OptionText> OptionTexts()
		{
			if (_optionTexts != null)
				return _optionTexts;

			var texts = new List<OptionText>();
			foreach (string name in OptionDialogs.Names)
			{
				var dialog = OptionDialogs.Create(name);
				var seen = new HashSet<string>(StringComparer.Ordinal);
				foreach (string caption in Captions(dialog.Content))
				{
					// "...set at runtime..." placeholders are not option texts; "__" is a shown "_".
					string text = caption.Replace("__", "_").Trim();
					if (text.Length > 0 && !text.StartsWith("...", StringComparison.Ordinal) && seen.Add(text))
						texts.Add(new OptionText { DialogName = name, Text = text });
				}
			}
			_optionTexts = texts;
			return texts;
		}

		/// <summary>
		/// The captions under a dialog's content. The dialog is never shown, so its templates are not
		/// applied and the content is walked directly rather than through the logical tree.
		/// </summary>
		private static IEnumerable<string> Captions(object content)
		{
			switch (content)
			{
				case string text:
					yield return text;
					break;
				case Button button when button is not Avalonia.Controls.Primitives.ToggleButton:
					// OK, Cancel, Add... are commands, not options; check boxes and radio buttons
					// are toggle buttons and are read below.
					break;
				case TextBlock textBlock:
					if (textBlock.Text != null)
						yield return textBlock.Text;
					break;
				case DataGrid grid:
					foreach (var column in grid.Columns)
						if (column.Header is string header)
							yield return header;
					break;
				case ContentControl contentControl:
					foreach (string text in Captions(contentControl.Content))
						yield return text;
					break;
				case Decorator decorator:
					foreach (string text in Captions(decorator.Child))
						yield return text;
					break;
				case Panel panel:
					foreach (var child in panel.Children)
						foreach (string text in Captions(child))
							yield return text;
					break;
			}
		}

		private void ShowMatches()
		{
			string find = (txtSearch.Text ?? "").Trim();
			var matches = find.Length == 0
				? new List<OptionText>()
				: OptionTexts().Where(option => option.Text.Contains(find, StringComparison.CurrentCultureIgnoreCase)
					|| option.DialogName.Contains(find, StringComparison.CurrentCultureIgnoreCase)).ToList();
			lstMatches.ItemsSource = matches;
			if (find.Length == 0)
				lblMatches.Content = "Type part of an option's description.";
			else if (matches.Count == 1)
				lblMatches.Content = "1 matching option";
			else
				lblMatches.Content = matches.Count + " matching options";
			if (matches.Count > 0)
				lstMatches.SelectedIndex = 0;
			cmdOpen.IsEnabled = lstMatches.SelectedItem != null;
		}

		private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			ShowMatches();
		}

		private void lstMatches_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			cmdOpen.IsEnabled = lstMatches.SelectedItem != null;
		}

		private async void lstMatches_DoubleTapped(object sender, TappedEventArgs e)
		{
			await OpenSelectedDialog();
		}

		private async void cmdOpen_Click(object sender, RoutedEventArgs e)
		{
			await OpenSelectedDialog();
		}

		private async System.Threading.Tasks.Task OpenSelectedDialog()
		{
			if (lstMatches.SelectedItem is not OptionText option)
				return;

			// The option dialogs are refused here just as from the Options menu.
			if (AppState.FeatureLocked)
			{
				await Notification.ShowMessage(this, StringResources.AvailableInFullVersion);
				return;
			}

			var dialog = OptionDialogs.Create(option.DialogName);
			await dialog.ShowDialog(this);
			if (dialog is IDialogResultWindow result && result.Result == DialogResult.OK && !_savedOptionDialogs.Contains(option.DialogName))
				_savedOptionDialogs.Add(option.DialogName);
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
