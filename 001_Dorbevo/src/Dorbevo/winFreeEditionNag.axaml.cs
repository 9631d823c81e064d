/*
 * Thanks the Free Edition user, naming the current product in the title and the text, and points
 * to the Premium Edition. Both buttons close the window, and the upgrade button first opens the
 * upgrade page for the current product.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Shown once after the first folder conversion of the Free Edition.
	/// </summary>
	internal partial class winFreeEditionNag : Window
	{
		public winFreeEditionNag()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = AppCore.CurrentProductName + " Free Edition";
			txtMessage.Text = "Thank you for using the Free Edition of " + AppCore.CurrentProductName + ".\n\n"
				+ "The Premium Edition adds command-line conversion and supports the continued development of "
				+ AppCore.CurrentProductName + ". You can upgrade at any time from the Help menu.";
		}

		private async void cmdUpgrade_Click(object sender, RoutedEventArgs e)
		{
			// The window closes only after the launch attempt has finished.
			await ExternalLauncher.OpenUpgradePage(PickProduct.ToConvertTo(AppCore._currentProductEnum));
			Close();
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
