using System;
using System.Collections.Generic;
using Avalonia.Controls;

namespace Dorbevo
{
	/// <summary>
	/// The conversion option dialogs, each under the name of its Options menu item (the dialog's
	/// title). Every dialog it makes reports OK or Cancel through IDialogResultWindow.
	/// </summary>
	internal static class OptionDialogs
	{
		private static readonly (string Name, Func<Window> Create)[] Dialogs =
		{
			("Header File Options", () => new winHeaderFileOptions()),
			("Memory Management", () => new winCPlusTargetMemory()),
			("Miscellaneous Options", () => new winMiscOptions()),
			("Additional Stack Allocation Types", () => new winAdditionalStackAllocationTypes()),
			("Custom String Replacements", () => new winCustomStringReplacements()),
			("Converter Messages", () => new winMessageActivation()),
		};

		/// <summary>
		/// The menu names of the option dialogs, in menu order.
		/// </summary>
		public static IEnumerable<string> Names
		{
			get
			{
				foreach (var dialog in Dialogs)
					yield return dialog.Name;
			}
		}

		/// <summary>
		/// A new option dialog for the menu item name (with or without its "..." suffix); null when
		/// no dialog has that name.
		/// </summary>
		public static Window Create(string menuName)
		{
			string name = (menuName ?? "").Trim().TrimEnd('.');
			foreach (var dialog in Dialogs)
			{
				if (string.Equals(dialog.Name, name, StringComparison.OrdinalIgnoreCase))
					return dialog.Create();
			}
			return null;
		}
	}
}
