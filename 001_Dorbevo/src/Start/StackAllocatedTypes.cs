namespace Dorbevo
{
	/// <summary>
	/// The types the user has chosen to allocate on the stack, as the options dialog that lists
	/// them describes them (the list itself is DorbevoOptions.StackAllocatedTypes).
	/// </summary>
	internal static class StackAllocatedTypes
	{
		/// <summary>
		/// Help for the dialog that lists the additional stack allocation types.
		/// </summary>
		internal static string HelpText =>
			"• Additional stack allocation types: Instances of the types in this list are allocated on the stack rather than with 'new'. Variables, fields and parameters of these types are converted to C++ values instead of pointers.\n\n"
			+ "• Add, Edit, Delete: 'Add...' enters a new type, 'Edit...' (or a double-click on a row) changes the selected type, and 'Delete' removes it from the list.\n\n"
			+ "• Variables are references, if possible: Local variables of the type are converted to C++ reference variables where the variable is only assigned once from an existing instance.\n\n"
			+ "• Parameters are reference parameters: Parameters of the type are converted to C++ reference parameters rather than being passed by value.\n\n"
			+ "• Parameters are 'const': Parameters of the type that are passed by value are declared 'const'.\n\n"
			+ "• The list is saved with the other conversion options when you click 'OK'; 'Cancel' leaves it as it was.";
	}
}
