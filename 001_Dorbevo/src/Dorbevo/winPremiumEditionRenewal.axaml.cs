/*
 * Takes an order number and registration code to renew the Premium Edition licence, and links to
 * the renewal page and the website. The constructor's expiredAtStartup flag picks the explanatory
 * text and decides whether the do-not-remind box appears. Register first checks that both trimmed
 * fields are filled, then calls LicenseInfo.Register, and closes the window only when that
 * succeeds. When the window was opened for an expired licence, closing it by any route saves the
 * box's state to MyPreferences.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Renewal of the Premium Edition: shown at startup when the licence has expired, and from the
	/// Help menu to enter a new or lost registration code. A code counts only when the licence server
	/// confirms it.
	/// </summary>
	internal partial class winPremiumEditionRenewal : Window
	{
		/// <summary>
		/// Only the second constructor sets this; the parameterless one leaves it false, so that
		/// window never writes the reminder preference.
		/// </summary>
		private readonly bool _expiredAtStartup;

		public winPremiumEditionRenewal()
		{
			InitializeComponent();
		}

		public winPremiumEditionRenewal(bool expiredAtStartup) : this()
		{
			_expiredAtStartup = expiredAtStartup;
			Title = AppCore.CurrentProductName + " Premium Edition";

			if (expiredAtStartup)
				txtRenewalInfo.Text = "Your Premium Edition license for " + AppCore.CurrentProductName + " expired on "
					+ LicenseChecker.ExpirationDate.ToLongDateString() + ".\n\n"
					+ "Renew it to keep using the Premium Edition. After renewing, enter the order number and the new registration code below.";
			else
				txtRenewalInfo.Text = "If you have renewed your Premium Edition license or lost your registration code, enter your order number "
					+ "and registration code below. To renew or to get a replacement code, visit our website.";

			txtOrderNumber.Text = LicenseInfo.OrderNumber;
			// The reminder can only be turned off from the reminder itself.
			chkDoNotRemind.IsVisible = expiredAtStartup;
			// The box starts from the stored choice, so the reminder shows what was chosen last
			// time.
			chkDoNotRemind.IsChecked = MyPreferences.IgnoreExpiredLicense;
		}

		private async void linkRenew_Click(object sender, RoutedEventArgs e)
		{
			await ExternalLauncher.OpenUpgradePage(PickProduct.ToConvertTo(AppCore._currentProductEnum));
		}

		private async void linkWebsite_Click(object sender, RoutedEventArgs e)
		{
			await WebLinks.GoToWebsiteHomePage(ProductInfo.WebsiteHomePage);
		}

		private void cmdRegister_Click(object sender, RoutedEventArgs e)
		{
			string orderNumber = (txtOrderNumber.Text ?? "").Trim();
			string registrationCode = (txtRegistrationCode.Text ?? "").Trim();
			if (orderNumber.Length == 0)
			{
				txtMessage.Text = "Enter the order number.";
				txtOrderNumber.Focus();
			}
			else if (registrationCode.Length == 0)
			{
				txtMessage.Text = "Enter the registration code.";
				txtRegistrationCode.Focus();
			}
			else if (LicenseInfo.Register(orderNumber, registrationCode, out string message))
			{
				Close();
			}
			else
			{
				// On failure Register's own message is shown, and focus returns to the code while
				// both fields keep what was typed.
				txtMessage.Text = message;
				txtRegistrationCode.Focus();
			}
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		protected override void OnClosing(WindowClosingEventArgs e)
		{
			base.OnClosing(e);
			if (_expiredAtStartup)
				MyPreferences.IgnoreExpiredLicense = chkDoNotRemind.IsChecked ?? false;
		}
	}
}
