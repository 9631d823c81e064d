using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Chooses the encoding used to read source files that have no byte order mark. The choice is
	/// kept in the user preferences under FILE_ENCODING as a code page; 0 means UTF-8.
	/// </summary>
	internal partial class winFileEncoding : Window
	{
		/// <summary>
		/// Preference key of the chosen code page; 0 (the default) means UTF-8.
		/// </summary>
		public const string FILE_ENCODING = "file_encoding_code_page";

		private sealed class EncodingItem
		{
			public int CodePage;
			public string Text;
			public override string ToString() => Text;
		}

		public winFileEncoding()
		{
			InitializeComponent();
		}

		public winFileEncoding(bool firstPrompt) : this()
		{
			Title = "File Encoding";

			// The code-page encodings are registered by the main window, so they are all listed.
			var items = Encoding.GetEncodings()
				.Select(info => new EncodingItem { CodePage = info.CodePage, Text = info.DisplayName + " (" + info.CodePage + ")" })
				.GroupBy(item => item.CodePage).Select(group => group.First())
				.OrderBy(item => item.Text, StringComparer.CurrentCultureIgnoreCase)
				.ToList();
			lstEncodings.ItemsSource = items;

			int codePage = MyPreferences.GetInteger(FILE_ENCODING, 0);
			if (firstPrompt && codePage == 0)
			{
				// The first prompt appears for non-English cultures; the culture's own code page is
				// offered, since files written there without a byte order mark usually use it.
				txtExplanation.Text = "Source files without a byte order mark are read as UTF-8 by default. If your source files use your "
					+ "system's code page, choose it below. You can change this later from the File menu.";
				lstEncodings.SelectedItem = items.FirstOrDefault(item => item.CodePage == CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
				optAutomatic.IsChecked = true;
			}
			else
			{
				txtExplanation.Text = "Choose the encoding used to read source files that have no byte order mark.";
				lstEncodings.SelectedItem = items.FirstOrDefault(item => item.CodePage == codePage);
				if (codePage != 0 && lstEncodings.SelectedItem != null)
					optSpecific.IsChecked = true;
				else
					optAutomatic.IsChecked = true;
			}
			lstEncodings.IsEnabled = optSpecific.IsChecked ?? false;
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (lstEncodings.SelectedItem != null)
				lstEncodings.ScrollIntoView(lstEncodings.SelectedItem);
		}

		private void EncodingChoiceChanged(object sender, RoutedEventArgs e)
		{
			if (lstEncodings != null)
				lstEncodings.IsEnabled = optSpecific.IsChecked ?? false;
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			if (optSpecific.IsChecked ?? false)
			{
				if (lstEncodings.SelectedItem is not EncodingItem item)
				{
					lstEncodings.Focus();
					return;
				}
				MyPreferences.PutInteger(FILE_ENCODING, item.CodePage);
			}
			else
				MyPreferences.PutInteger(FILE_ENCODING, 0);
			ApplyStoredEncoding();
			Close();
		}

		/// <summary>
		/// Source files without a byte order mark are read in the stored encoding.
		/// </summary>
		internal static void ApplyStoredEncoding()
		{
			int codePage = MyPreferences.GetInteger(FILE_ENCODING, 0);
			FileUtility.EncodingWithoutByteOrderMark = codePage == 0 ? new System.Text.UTF8Encoding(false) : System.Text.Encoding.GetEncoding(codePage);
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
