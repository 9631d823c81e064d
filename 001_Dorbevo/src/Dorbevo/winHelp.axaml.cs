using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Shows a help text: paragraphs start with "•" and are separated by a blank line.
	/// </summary>
	internal partial class winHelp : Window
	{
		public winHelp()
		{
			InitializeComponent();
		}

		public winHelp(string title, string text) : this()
		{
			Title = title;
			// Help texts are written with "\n" or "\r\n" line ends; both show the same.
			txtHelp.Text = (text ?? "").Replace("\r\n", "\n");
		}

		/// <summary>
		/// Escape and Enter also land here, since the button is marked IsCancel and IsDefault.
		/// </summary>
		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
