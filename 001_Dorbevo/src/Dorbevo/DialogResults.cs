// One OK/Cancel result for every modal dialog, under the names the dialogs and their callers use.
global using DialogResultValues = Dorbevo.DialogResult;
global using ExitType = Dorbevo.DialogResult;
global using EnumCloseReason = Dorbevo.DialogResult;
global using DialogResult = Dorbevo.DialogResult;
global using IExitTypeWindow = Dorbevo.IDialogResultWindow;
global using ICloseReasonWindow = Dorbevo.IDialogResultWindow;
global using IDialogResultWindow = Dorbevo.IDialogResultWindow;
global using DialogWindow = Dorbevo.IDialogResultWindow;
// frmMain is the older name of the main window.
global using frmMain = Dorbevo.winMain;

namespace Dorbevo
{
	/// <summary>
	/// How a modal dialog was left: OK when its choices were accepted, Cancel otherwise.
	/// </summary>
	public enum DialogResult
	{
		OK,
		Cancel
	}

	/// <summary>
	/// A modal dialog that reports whether it was left with OK or Cancel.
	/// </summary>
	public interface IDialogResultWindow
	{
		DialogResult Result { get; }
	}

	// Each dialog keeps its result under its own name; Result forwards to it.
	partial class winHeaderFileOptions
	{
		public DialogResult Result => DialogResult;
	}

	partial class winCPlusTargetMemory
	{
		public DialogResult Result => ExitType;
	}

	partial class winMiscOptions
	{
		public DialogResult Result => CloseReason;
	}

	partial class winAdditionalStackAllocationTypes
	{
		public DialogResult Result => DialogResult;
	}

	partial class winAdditionalStackAllocationTypeItem
	{
		public DialogResult Result => DialogResult;
	}
}
