using System.Collections.Generic;
using System.Linq;
using Dorbevo;

/// <summary>
/// The option dialogs of the Conversion Options menu, by their menu names.
/// </summary>
internal static class MenuOptions
{
	public static IEnumerable<string> TopMenuOptions => OptionDialogs.Names;

	/// <summary>
	/// Every option dialog of the menu holds options that change the converted code, so a snippet
	/// already converted is converted again after any of them is saved.
	/// </summary>
	public static bool OptionAffectsSnippetConversion(string menuName) => TopMenuOptions.Contains((menuName ?? "").Trim().TrimEnd('.'));

	// The same member under the name other callers use.
	public static bool IsKeywordOption(string menuName) => OptionAffectsSnippetConversion(menuName);
}
