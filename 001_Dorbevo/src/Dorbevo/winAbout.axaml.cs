using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using JavaToCPlusLogic;

namespace Dorbevo
{
    internal partial class winAbout : Window
    {
        public winAbout()
        {
            InitializeComponent();

            //VERY IMPORTANT!!! codes below are filled in at runtime.

            if (Design.IsDesignMode)
                return;

            Title = "About " + AppCore.CurrentProductName;
            txtWarning.Text = "Warning: This software is protected by copyright law and international treaties. Unauthorized"
                + " distribution or reproduction of this program, or any portion of it, may result in severe civil or criminal"
                + " penalties, and will be prosecuted to the maximum extent possible under the law.";
            lblCopyright.Content = "Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum)
                + " " + AppCore.CompanyName + " Inc.";
            lblVersionDate.Content = AppCore.VersionDate;

            string theOrderNumber = LicenseInfo.OrderNumber;
            if (LicenseStatus.IsFreeEdition)
            {

                lblProductAndVersionNumber.Content = AppCore.CurrentProductName + " - Free Edition"
                + " (version 26.1.1513)";
                lblRegCode.IsVisible = false;
                txtRegCode.IsVisible = false;
                lblLicenseExpiry.IsVisible = false;
                // In the free edition, a non-empty order number is shown as expired. Only the
                // expiry row is hidden, so the height drops by that row plus 10 for its spacing.
                if (theOrderNumber.Length > 0)
                {
                    lblOrderNumber.Content = "Expired order number";
                    txtOrderNumber.Text = theOrderNumber;
                    txtOrderNumber.SelectionStart = 0;
                    Height = Height - (lblLicenseExpiry.Height + 10);
                }
                else
                {
                    // With no order number, the order row is hidden as well as the expiry row, so
                    // the height below drops by both rows plus 10 spacing for each.
                    lblOrderNumber.IsVisible = false;
                    txtOrderNumber.IsVisible = false;
                    Height = Height - (lblLicenseExpiry.Height + txtOrderNumber.Height + 20);
                }
            }
            else
            {
                lblProductAndVersionNumber.Content = AppCore.CurrentProductName + " - Premium Edition"
                    + " (version 26.1.1513)";
                txtRegCode.Text = LicenseInfo.RegistrationCode;
                // The caret goes to the start of the text, as it does for the order number.
                txtRegCode.SelectionStart = 0;
                if (theOrderNumber.Length > 0)
                {
                    txtOrderNumber.Text = theOrderNumber;
                    txtOrderNumber.SelectionStart = 0;
                }
                else
                {
                    lblOrderNumber.IsVisible = false;
                    txtOrderNumber.IsVisible = false;
                }

                // The expiry row is hidden when the license never expires or its order number is
                // exempt. Otherwise it shows the expiry text. This branch does not change the
                // window height.
                if (LicenseExpiry.NeverExpires)
                    lblLicenseExpiry.IsVisible = false;
                else if (LicenseExpiry.IsExpiryExempt(LicenseInfo.OrderNumber))
                    lblLicenseExpiry.IsVisible = false;
                else
                    lblLicenseExpiry.Content = LicenseInfo.LicenseExpiryText;
            }
            // The store-install flag picks between the two deployment descriptions.
            lblDeployment.Content = "Platform: Windows Desktop ("
                + (DeploymentInfo.IsStoreInstall ? "Microsoft Store" : "direct download") + ")";
        }

        public void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
