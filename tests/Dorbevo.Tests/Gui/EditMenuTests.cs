/*
 * Checks that Copy and Cut on the Edit menu act on the snippet box that had focus before the menu
 * opened. The helper selects all of a box's text, focuses and opens the Edit menu, asserts the box
 * has lost focus, then raises the item's Click event. The result is read back from the window's
 * clipboard.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The Edit menu picked with the mouse: opening the menu takes the focus from the snippet boxes.
public class EditMenuTests
{
	[AvaloniaFact]
	public async Task CutAndCopyTakeTheSelectionOfTheBoxThatLastHadFocus()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		window.FindControl<TabControl>("tabMain").SelectedIndex = 1;
		TextBox source = window.FindControl<TextBox>("txtSnippetSource"), output = window.FindControl<TextBox>("txtSnippetOutput");
		source.Text = "class Point {}";
		output.Text = "class Point\n{\n};";

		// Copy is checked on both boxes in turn, so each pick has to follow the box focused most
		// recently.
		SelectAllThenPick(window, source, "mnuCopy");
		Assert.Equal("class Point {}", await window.Clipboard.TryGetTextAsync());

		SelectAllThenPick(window, output, "mnuCopy");
		Assert.Equal("class Point\n{\n};", await window.Clipboard.TryGetTextAsync());

		SelectAllThenPick(window, source, "mnuCut");
		Assert.Equal("class Point {}", await window.Clipboard.TryGetTextAsync());
		Assert.Equal("", source.Text);
		// The Cut has already emptied the box; the text is set to empty once more after the check.
		source.Text = "";
	}

	private static void SelectAllThenPick(winMain window, TextBox box, string menuItem)
	{
		box.Focus();
		box.SelectAll();
		// The Edit menu is found as the parent of the picked item rather than by its own name.
		MenuItem item = window.FindControl<MenuItem>(menuItem), edit = (MenuItem)item.Parent;
		edit.Focus();
		edit.Open();
		GuiTestApp.Settle();
		// The pick has to happen with focus away from the box, or the test would not tell
		// last-focused from focused.
		Assert.False(box.IsFocused);
		item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
		GuiTestApp.Settle();
		edit.Close();
	}
}
