using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// The find dialog of the code boxes. It does not search itself: each Find Next raises FindNext
	/// for the searcher, and the dialog stays open. With no FindNext handler, Find Next closes the
	/// dialog with FindNextRequested set, so it can also be used as a plain modal prompt.
	/// </summary>
	internal partial class winFind : Window
	{
		/// <summary>
		/// Raised on each Find Next click while the text to find is not empty.
		/// </summary>
		public event EventHandler FindNext;

		/// <summary>
		/// True once Find Next has been clicked.
		/// </summary>
		public bool FindNextRequested { get; private set; }

		public winFind()
		{
			InitializeComponent();
			Title = "Find";
			cmdFindNext.IsEnabled = false;
		}

		public string FindText
		{
			get => txtFind.Text ?? "";
			set => txtFind.Text = value ?? "";
		}

		public bool MatchCase
		{
			get => chkMatchCase.IsChecked ?? false;
			set => chkMatchCase.IsChecked = value;
		}

		public bool MatchWholeWord
		{
			get => chkMatchWholeWord.IsChecked ?? false;
			set => chkMatchWholeWord.IsChecked = value;
		}

		/// <summary>
		/// Shown under the search options, e.g. when the text was not found; "" clears it.
		/// </summary>
		public string Status
		{
			get => txtStatus.Text ?? "";
			set => txtStatus.Text = value ?? "";
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			txtFind.Focus();
			txtFind.SelectAll();
		}

		private void txtFind_TextChanged(object sender, TextChangedEventArgs e)
		{
			cmdFindNext.IsEnabled = FindText.Length > 0;
			Status = "";
		}

		private void cmdFindNext_Click(object sender, RoutedEventArgs e)
		{
			if (FindText.Length == 0)
				return;
			FindNextRequested = true;
			Status = "";
			if (FindNext != null)
				FindNext(this, EventArgs.Empty);
			else
				Close();
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
