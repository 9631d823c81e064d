namespace Dorbevo
{
	// frmMain is the older name of the main window (see DialogResults.cs); these are the texts the
	// stack allocation dialogs read under it.
	partial class winMain
	{
		/// <summary>
		/// The caption of the "by-value parameters are const" choice: short for a grid column
		/// header, full for the check box.
		/// </summary>
		internal static string GetConstParametersCaption(bool columnHeader)
		{
			return columnHeader ? "Parameters are 'const'" : "Parameters passed by value are 'const'";
		}

		/// <summary>
		/// Help for the dialog that adds or edits one additional stack allocation type.
		/// </summary>
		internal static string HelpSource =>
			"• Fully qualified type: The type, with its package, whose instances are allocated on the stack rather than with 'new' (e.g., java.awt.Point). Variables, fields and parameters of this type are converted to C++ values instead of pointers.\n\n"
			+ "• Variables are reference variables, if possible: Local variables of this type are converted to C++ reference variables where the variable is only assigned once from an existing instance, avoiding a copy.\n\n"
			+ "• Parameters are reference parameters: Parameters of this type are converted to C++ reference parameters rather than being passed by value.\n\n"
			+ "• Parameters passed by value are 'const': Parameters of this type that are passed by value are declared 'const'.";
	}
}
