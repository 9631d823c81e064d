using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace Dorbevo
{
	/// <summary>
	/// Runs a piece of work when it opens and closes itself when the work is done. While it runs,
	/// it shows the file being converted; Cancel asks the conversion to stop.
	/// </summary>
	internal partial class winWait : Window
	{
		private readonly Func<Task> _work;
		private readonly bool _cancellable;
		private readonly DispatcherTimer _statusTimer;
		private bool _workDone;

		/// <summary>
		/// The exception that stopped the work, if one did.
		/// </summary>
		public Exception Failure { get; private set; }

		public winWait()
		{
			InitializeComponent();
		}

		public winWait(string caption, string message, bool cancellable, Func<Task> work) : this()
		{
			Title = caption;
			txtMessage.Text = message;
			txtMessage.IsVisible = !string.IsNullOrEmpty(message);
			_cancellable = cancellable;
			cmdCancel.IsVisible = cancellable;
			_work = work;

			_statusTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
			_statusTimer.Tick += (sender, e) => ShowStatus();
		}

		protected override async void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (Design.IsDesignMode || _work == null)
				return;

			_statusTimer.Start();
			try
			{
				await _work();
			}
			catch (Exception exception)
			{
				// A failure in the work closes the window; the caller reads it from Failure.
				Failure = exception;
			}
			finally
			{
				_statusTimer.Stop();
				_workDone = true;
				Close();
			}
		}

		private void ShowStatus()
		{
			string file = AppState.FileBeingConverted;
			if (AppCore.CancellationRequested)
				txtStatus.Text = "Cancelling...";
			else if (!string.IsNullOrEmpty(file))
				txtStatus.Text = System.IO.Path.GetFileName(file);
		}

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			RequestCancel();
		}

		private void RequestCancel()
		{
			AppCore.StartCancel();
			cmdCancel.IsEnabled = false;
			ShowStatus();
		}

		/// <summary>
		/// The window stays open until the work ends; closing it meanwhile counts as Cancel when the
		/// work can be cancelled.
		/// </summary>
		protected override void OnClosing(WindowClosingEventArgs e)
		{
			if (!_workDone && _work != null && !Design.IsDesignMode)
			{
				e.Cancel = true;
				if (_cancellable && cmdCancel.IsEnabled)
					RequestCancel();
			}
			base.OnClosing(e);
		}
	}
}
