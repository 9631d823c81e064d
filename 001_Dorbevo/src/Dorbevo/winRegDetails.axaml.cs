/*
 * Asks for the order number and registration code of a Premium Edition purchase and fills the
 * order number from LicenseInfo. OK checks that both trimmed fields are non-empty, then calls
 * LicenseInfo.Register. Success sets Proceed and closes the window, and any failure is reported
 * through ShowMessage. Cancel or closing the window leaves Proceed false.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Takes the order number and registration code of a Premium Edition purchase. Proceed is set
	/// only when the licence server confirms them.
	/// </summary>
	internal partial class winRegDetails : Window
	{
		public bool Proceed { get; private set; }

		public winRegDetails()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = "Register " + AppCore.CurrentProductName;
			txtIntroduction.Text = "Enter the order number and registration code you received when you bought the Premium Edition of "
				+ AppCore.CurrentProductName + ".";
			txtOrderNumber.Text = LicenseInfo.OrderNumber;
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			// Focus goes to the first field still to fill: the order number when none is stored,
			// otherwise the registration code.
			if (string.IsNullOrEmpty(txtOrderNumber.Text))
				txtOrderNumber.Focus();
			else
				txtRegistrationCode.Focus();
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			string orderNumber = (txtOrderNumber.Text ?? "").Trim();
			string registrationCode = (txtRegistrationCode.Text ?? "").Trim();
			if (orderNumber.Length == 0)
			{
				ShowMessage("Enter the order number.");
				txtOrderNumber.Focus();
			}
			else if (registrationCode.Length == 0)
			{
				ShowMessage("Enter the registration code.");
				txtRegistrationCode.Focus();
			}
			else if (LicenseInfo.Register(orderNumber, registrationCode, out string message))
			{
				Proceed = true;
				Close();
			}
			else
			{
				ShowMessage(message);
				txtRegistrationCode.Focus();
			}
		}

		/// <summary>
		/// Makes the message line visible as well as setting its text, and nothing here hides it
		/// again.
		/// </summary>
		private void ShowMessage(string message)
		{
			txtMessage.Text = message;
			txtMessage.IsVisible = true;
		}

		private async void cmdBuy_Click(object sender, RoutedEventArgs e)
		{
			await ExternalLauncher.OpenUpgradePage(PickProduct.ToConvertTo(AppCore._currentProductEnum));
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
