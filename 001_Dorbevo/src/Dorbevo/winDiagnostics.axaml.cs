using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Shows what support asks for: the build, the platform and the startup sequence logged so far.
	/// </summary>
	internal partial class winDiagnostics : Window
	{
		public winDiagnostics()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = AppCore.CurrentProductName + " Diagnostics";

			// The same platform and build lines as the trace file written on a failure.
			string text = AppCore.CurrentProductName + " (" + (AppState.IsFreeEdition ? "Free Edition" : "Premium Edition") + ")"
				+ "\nBuild date: " + AppCore.BuildDate.ToString()
				+ "\nPlatform: Windows Desktop (" + (StoreEdition.IsMicrosoftStore ? "Microsoft Store" : "direct download") + ")"
				+ "\nOperating system: " + RuntimeInformation.OSDescription + " (" + RuntimeInformation.OSArchitecture + ")"
				+ "\nRuntime: " + RuntimeInformation.FrameworkDescription
				+ "\nCulture: " + System.Globalization.CultureInfo.CurrentCulture.DisplayName
				+ "\n\nStartup sequence:\n" + Logger.StartupSequence.Replace("\r\n", "\n");
			txtDiagnostics.Text = text;
		}

		private async void cmdCopy_Click(object sender, RoutedEventArgs e)
		{
			if (Clipboard != null)
				await Clipboard.SetTextAsync(txtDiagnostics.Text);
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
