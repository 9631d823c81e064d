/*
 * Picks an installed font family and a size from a list that the name box filters, keeping the
 * box, the list selection and a sample text in step. The constructor loads the system font names
 * once, sorted and with case-insensitive duplicates removed. Setting the box or the list from code
 * would fire the other's change handler, so _fillingList is raised around those changes and the
 * handlers return early. OK takes the list selection, or else an exact typed name, and closes only
 * when that names an installed font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Dorbevo
{
	/// <summary>
	/// Picks a font family and size. After it closes, _selectedFontName is "" when nothing was
	/// chosen; otherwise it and _selectedFontSize hold the choice.
	/// </summary>
	internal partial class winFontDialog : Window
	{
		public string _selectedFontName = "";
		public int _selectedFontSize;

		private readonly List<string> _allFontNames = new List<string>();
		/// <summary>
		/// True while the code itself changes the list contents or the name box. This stops a
		/// selection from re-filtering the list and stops a box update from re-selecting.
		/// </summary>
		private bool _fillingList;

		public winFontDialog()
		{
			InitializeComponent();
		}

		public winFontDialog(string title, string fontName, int size) : this()
		{
			Title = title;

			_allFontNames.AddRange(FontManager.Current.SystemFonts.Select(family => family.Name)
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase));

			// The caller's size may lie outside the spin box range; a size above Maximum is shown
			// as Maximum.
			numFontSize.Value = Math.Clamp(size, (int)numFontSize.Minimum, (int)numFontSize.Maximum);
			// Typing in the name box narrows the list, so the current name is shown in the list
			// and selected, not typed.
			FillList("");
			SelectFont(fontName);
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (lstFontNames.SelectedItem != null)
				lstFontNames.ScrollIntoView(lstFontNames.SelectedItem);
			txtFontName.Focus();
		}

		private void FillList(string filter)
		{
			_fillingList = true;
			// An empty filter shows the full list. Otherwise a new list holds the names containing
			// the filter in any case; typing "sans", for example, keeps every name with "Sans" in
			// it.
			lstFontNames.ItemsSource = filter.Length == 0
				? _allFontNames
				: _allFontNames.Where(name => name.Contains(filter, StringComparison.CurrentCultureIgnoreCase)).ToList();
			_fillingList = false;
		}

		private void SelectFont(string fontName)
		{
			// When the name is not installed, nothing is selected and the box stays empty, so the
			// sample keeps its current font.
			string match = _allFontNames.FirstOrDefault(name => string.Equals(name, fontName, StringComparison.OrdinalIgnoreCase));
			if (match != null)
			{
				lstFontNames.SelectedItem = match;
				_fillingList = true;
				txtFontName.Text = match;
				_fillingList = false;
			}
			ShowSample();
		}

		private void txtFontName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_fillingList)
				return;
			string typed = (txtFontName.Text ?? "").Trim();
			FillList(typed);
			// Filtering alone selects nothing; only a typed full name selects its entry.
			string exact = _allFontNames.FirstOrDefault(name => string.Equals(name, typed, StringComparison.CurrentCultureIgnoreCase));
			if (exact != null)
				lstFontNames.SelectedItem = exact;
			ShowSample();
		}

		private void lstFontNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_fillingList || lstFontNames.SelectedItem is not string name)
				return;
			_fillingList = true;
			txtFontName.Text = name;
			_fillingList = false;
			ShowSample();
		}

		private void numFontSize_ValueChanged(object sender, NumericUpDownValueChangedEventArgs e)
		{
			ShowSample();
		}

		/// <summary>
		/// The list selection wins; typed text counts only when it equals an installed name, and
		/// otherwise the result is "".
		/// </summary>
		private string ChosenFontName()
		{
			if (lstFontNames.SelectedItem is string name)
				return name;
			string typed = (txtFontName.Text ?? "").Trim();
			return _allFontNames.FirstOrDefault(n => string.Equals(n, typed, StringComparison.CurrentCultureIgnoreCase)) ?? "";
		}

		private void ShowSample()
		{
			// Handlers can run before the named controls are set, so the method does nothing until
			// both exist.
			if (txtSample == null || numFontSize == null)
				return;
			string name = ChosenFontName();
			if (name.Length > 0)
				txtSample.FontFamily = new FontFamily(name);
			// An empty spin box leaves the sample at its previous size.
			if (numFontSize.Value.HasValue)
				txtSample.FontSize = (double)numFontSize.Value.Value;
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			string name = ChosenFontName();
			if (name.Length == 0)
			{
				// A name that is not an installed font cannot be chosen.
				txtFontName.Focus();
				txtFontName.SelectAll();
				return;
			}
			_selectedFontName = name;
			// The size is cut to a whole number, and an empty spin box gives 10.
			_selectedFontSize = (int)(numFontSize.Value ?? 10);
			Close();
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
