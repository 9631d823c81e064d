/*
 * Shows a MessagesViewModel's messages in a grid, with a line counting the messages and the files
 * they are in.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
	/// <summary>
	/// Lists the conversion messages left in the converted files: file, line and message text.
	/// </summary>
	internal partial class winRemainingMessages : Window
	{
		public winRemainingMessages()
		{
			InitializeComponent();
		}

		public winRemainingMessages(MessagesViewModel viewModel) : this()
		{
			Title = "Remaining Conversion Messages";
			grdMessages.ItemsSource = viewModel.Messages;

			int count = viewModel.Messages.Count();
			// Files are counted by distinct FileName, so three messages in two files read "3
			// messages in 2 files"; the singular is used only for exactly 1.
			int files = viewModel.Messages.Select(message => message.FileName).Distinct().Count();
			lblCount.Content = count + (count == 1 ? " message" : " messages") + " in " + files + (files == 1 ? " file" : " files");
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
