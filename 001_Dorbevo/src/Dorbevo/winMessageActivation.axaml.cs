/*
 * Lists the converter's comment messages through a MessageActivationViewModel bound as
 * DataContext. OK stores the choices and sets Result to OK. Cancel or closing the window keeps the
 * stored choices and leaves Result at Cancel.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
	/// <summary>
	/// The messages the converter can write into converted code; OK stores which ones it writes.
	/// </summary>
	internal partial class winMessageActivation : Window, IDialogResultWindow
	{
		private readonly MessageActivationViewModel _viewModel;

		public winMessageActivation()
		{
			InitializeComponent();

			if (Design.IsDesignMode)
				return;

			Title = "Converter Messages";
			_viewModel = new MessageActivationViewModel();
			DataContext = _viewModel;
		}

		public DialogResult Result { get; private set; } = DialogResult.Cancel;

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			// Each listed message is written, selected or not, so unchecking one turns it off.
			foreach (SingleMessage message in _viewModel._messages)
				ConverterCommentMessages.SelectMessage(message._messageEnum, message._selected);
			Result = DialogResult.OK;
			Close();
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
