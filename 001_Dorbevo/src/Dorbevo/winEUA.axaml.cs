/*
 * Shows the licence agreement in one of two modes picked by the constructor argument. When it must
 * be answered, it shows Accept and Decline buttons and an instruction line; when it is only
 * viewed, it shows a single Close button and hides the instruction. The caller reads Accepted
 * after the window has closed. The agreement text is built from AppCore's product and company
 * names each time it is read.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// The end-user licence agreement. On first use it must be accepted or declined; from the Help
	/// menu it is only shown.
	/// </summary>
	internal partial class winEUA : Window
	{
		/// <summary>
		/// Set only by the Accept button; closing the window any other way leaves it false.
		/// </summary>
		public bool Accepted { get; private set; }

		/// <summary>
		/// Only loads the markup. The two-mode constructor calls this one first, so the named
		/// controls exist before it sets their texts and visibility.
		/// </summary>
		public winEUA()
		{
			InitializeComponent();
		}

		/// <summary>
		/// With viewOnly true, Close is both the default and the cancel button. With viewOnly
		/// false, Decline is the cancel button and no button is made the default.
		/// </summary>
		public winEUA(bool viewOnly) : this()
		{
			Title = AppCore.CurrentProductName + " End-User License Agreement";
			txtAgreement.Text = AgreementText;

			cmdAccept.IsVisible = !viewOnly;
			cmdDecline.IsVisible = !viewOnly;
			cmdClose.IsVisible = viewOnly;
			// Escape closes the viewer; on first use it declines, and Enter does not accept.
			cmdClose.IsCancel = viewOnly;
			cmdClose.IsDefault = viewOnly;
			cmdDecline.IsCancel = !viewOnly;
			if (viewOnly)
				txtInstruction.IsVisible = false;
			else
				txtInstruction.Text = "Please read the following license agreement. You must accept its terms to use "
					+ AppCore.CurrentProductName + ".";
		}

		/// <summary>
		/// The text is rebuilt on every read, so changing AppCore.CurrentProductName or CompanyName
		/// changes the shown wording.
		/// </summary>
		private static string AgreementText =>
			AppCore.CurrentProductName + " Free Edition - End-User License Agreement\n\n"
			+ "This agreement is between you and " + AppCore.CompanyName + " (\"we\", \"us\") and covers the Free Edition of "
			+ AppCore.CurrentProductName + " (\"the software\"). By selecting \"I Accept\" or by using the software you agree to these terms. "
			+ "If you do not agree, select \"I Decline\" and do not use the software.\n\n"
			+ "1. License. We grant you a non-exclusive, non-transferable license to install and use the software free of charge, "
			+ "for personal or commercial purposes, on any number of computers you use.\n\n"
			+ "2. Your code. You keep all rights to the source code you convert and to the code the software produces from it. "
			+ "We claim no rights to it.\n\n"
			+ "3. Restrictions. You may not sell, rent, lend or sublicense the software; you may not reverse engineer, decompile "
			+ "or disassemble it except where the law expressly permits this; and you may not remove or alter any copyright or "
			+ "license notice in it. You may not circumvent any licensing or edition checks in the software.\n\n"
			+ "4. Editions. Some features are available only in the Premium Edition, which is licensed separately under its own terms.\n\n"
			+ "5. Ownership. The software is licensed, not sold. " + AppCore.CompanyName + " keeps all rights, title and interest "
			+ "in the software, including all copyrights.\n\n"
			+ "6. No warranty. The software is provided \"as is\", without warranty of any kind, express or implied, including the "
			+ "warranties of merchantability, fitness for a particular purpose and non-infringement. Converted code may need "
			+ "review and changes before use; you are responsible for testing it.\n\n"
			+ "7. Limitation of liability. To the extent the law allows, " + AppCore.CompanyName + " is not liable for any damages "
			+ "arising from the use of, or the inability to use, the software, even if advised of the possibility of such damages.\n\n"
			+ "8. Termination. This license ends automatically if you break any of its terms. You must then stop using the "
			+ "software and remove all copies of it.\n\n"
			+ "9. Entire agreement. This agreement is the whole agreement between you and us about the Free Edition of the software. "
			+ "If any part of it cannot be enforced, the rest stays in effect.";

		private void cmdAccept_Click(object sender, RoutedEventArgs e)
		{
			// Set before Close, so the value is already in place when the caller's wait on the
			// dialog ends.
			Accepted = true;
			Close();
		}

		private void cmdDecline_Click(object sender, RoutedEventArgs e)
		{
			// Only closes the window; what declining leads to is up to the caller, which sees
			// Accepted still false.
			Close();
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			// Only reached in view-only mode, because Close is hidden otherwise.
			Close();
		}
	}
}
