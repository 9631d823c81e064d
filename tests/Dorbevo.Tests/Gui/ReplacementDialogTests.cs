/*
 * Drives the main window headlessly to open the Conversion Options dialogs, edits them through
 * named controls, and checks what reaches the shared static state:
 * DorbevoOptions.StringReplacements and ConverterCommentMessages. OK commits a dialog's edits to
 * that state and Cancel drops them, so each test reopens the dialog to read back what was
 * committed. The replacement-order test converts a snippet, then waits for the output after each
 * OK, because the conversion finishes after the click. Two tests reset shared state in finally
 * blocks: ClearOptions for the replacements, and IsSlowOperation with AppCore.Initialize for the
 * cancelled conversion.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using AvaloniaMVVM.ViewModels;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The Conversion Options dialogs of the string replacements and the converter messages, and closing
// the main window during a conversion.
public class ReplacementDialogTests
{
	[AvaloniaFact]
	public void StringReplacementAddedIsStoredOnOkAndADeleteIsDroppedOnCancel()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OptionDialogTests.OpenOptionDialog(window, "Custom String Replacements");
		winCustomStringReplacements dialog = GuiTestApp.Open<winCustomStringReplacements>();
		GuiTestApp.Find<TextBox>(dialog, "txtFind").Text = "foo";
		GuiTestApp.Find<TextBox>(dialog, "txtReplace").Text = "bar";
		GuiTestApp.Find<CheckBox>(dialog, "chkPostConversion").IsChecked = true;
		GuiTestApp.Click(dialog, "cmdAdd");
		GuiTestApp.Click(dialog, "cmdOK");

		// Assert.Single also fails if replacements from an earlier test remain, so this test needs
		// the list to start empty.
		FindReplaceOption stored = Assert.Single(JavaToCPlusLogic.DorbevoOptions.StringReplacements);
		Assert.Equal(("foo", "bar", true), (stored._find, stored._replace, stored._postConversion));

		OptionDialogTests.OpenOptionDialog(window, "Custom String Replacements");
		dialog = GuiTestApp.Open<winCustomStringReplacements>();
		DataGrid grid = GuiTestApp.Find<DataGrid>(dialog, "grdStringReplacements");
		// The grid's cells are read through their TextBlocks, which shows the stored entry was
		// loaded back into the reopened dialog.
		Assert.Contains("foo", grid.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
		grid.SelectedIndex = 0;
		GuiTestApp.Click(dialog, "cmdDelete");
		// Delete empties the dialog's item list at once, before OK or Cancel is pressed.
		Assert.Empty(grid.ItemsSource.Cast<object>());
		GuiTestApp.Click(dialog, "cmdCancel");

		// After Cancel the stored list still holds the foo entry, so the delete never left the
		// dialog.
		Assert.Equal("foo", Assert.Single(JavaToCPlusLogic.DorbevoOptions.StringReplacements)._find);
	}

	[AvaloniaFact]
	public void StringReplacementsApplyInTheOrderSetWithDownAndAnUntickedOneIsSkipped()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		try
		{
			// Index 1 of tabMain is the snippet tab, which holds the source box and the output box
			// used below.
			GuiTestApp.Find<TabControl>(window, "tabMain").SelectedIndex = 1;
			GuiTestApp.Find<TextBox>(window, "txtSnippetSource").Text = "public class Foo\n{\n\tprivate int Counter;\n}\n";
			OptionDialogTests.OpenOptionDialog(window, "Custom String Replacements");
			winCustomStringReplacements dialog = GuiTestApp.Open<winCustomStringReplacements>();
			// Added in this order, Counter becomes Tally and then Tally becomes Meter, so the
			// result "int Meter =" shows both rules ran top to bottom on the same text.
			foreach ((string find, string replace) in new[] { ("Counter", "Tally"), ("Tally", "Meter") })
			{
				GuiTestApp.Find<TextBox>(dialog, "txtFind").Text = find;
				GuiTestApp.Find<TextBox>(dialog, "txtReplace").Text = replace;
				GuiTestApp.Click(dialog, "cmdAdd");
			}
			GuiTestApp.Click(dialog, "cmdOK");
			GuiTestApp.Click(window, "cmdConvertSnippet");
			// The conversion completes after the click, so the test polls until any output
			// appears.
			OptionDialogTests.WaitFor(() => OptionDialogTests.OutputText(window).Length > 0);
			Assert.Contains("int Meter =", OptionDialogTests.OutputText(window));

			OptionDialogTests.OpenOptionDialog(window, "Custom String Replacements");
			dialog = GuiTestApp.Open<winCustomStringReplacements>();
			DataGrid grid = GuiTestApp.Find<DataGrid>(dialog, "grdStringReplacements");
			grid.SelectedIndex = 0;
			// Down moves the selected first row below the second, giving Tally, Counter; Tally to
			// Meter now runs first and finds nothing, then Counter becomes Tally, so the output
			// reads "int Tally =".
			GuiTestApp.Click(dialog, "cmdDown");
			// UpdateLayout realizes the rows so the DataGridRow visuals reflect the new order
			// before they are read.
			dialog.UpdateLayout();
			// Rows are sorted by their index because the order of visual descendants need not
			// match the row order.
			Assert.Equal(new[] { "Tally", "Counter" }, grid.GetVisualDescendants().OfType<DataGridRow>().OrderBy(r => r.GetIndex()).Select(r => ((FindReplaceOption)r.DataContext)._find));
			GuiTestApp.Click(dialog, "cmdOK");
			// OK alone reconverts the snippet; the wait is for the new text rather than for any
			// output, since the earlier output is still showing.
			OptionDialogTests.WaitFor(() => OptionDialogTests.OutputText(window).Contains("int Tally ="));
			Assert.Contains("int Tally =", OptionDialogTests.OutputText(window));

			// The Active box of Counter -> Tally, unticked with the mouse.
			OptionDialogTests.OpenOptionDialog(window, "Custom String Replacements");
			dialog = GuiTestApp.Open<winCustomStringReplacements>();
			dialog.UpdateLayout();
			CheckBox active = GuiTestApp.Find<DataGrid>(dialog, "grdStringReplacements").GetVisualDescendants().OfType<CheckBox>()
				.First(c => c.Name == "chkActive" && ((FindReplaceOption)c.DataContext)._find == "Counter");
			// The box's centre is mapped into dialog coordinates so the headless mouse press lands
			// on it, as a real click would, instead of setting IsChecked directly.
			Point middle = active.TranslatePoint(new Point(active.Bounds.Width / 2, active.Bounds.Height / 2), dialog)!.Value;
			dialog.MouseDown(middle, MouseButton.Left);
			dialog.MouseUp(middle, MouseButton.Left);
			// The mouse click also selects the row that holds the box.
			Assert.Equal("Counter", ((FindReplaceOption)GuiTestApp.Find<DataGrid>(dialog, "grdStringReplacements").SelectedItem)._find);
			GuiTestApp.Click(dialog, "cmdOK");
			OptionDialogTests.WaitFor(() => OptionDialogTests.OutputText(window).Contains("int Counter ="));

			// With Counter to Tally inactive, only Tally to Meter runs and finds no Tally in the
			// source, so Counter is left unchanged.
			Assert.Contains("int Counter =", OptionDialogTests.OutputText(window));
			Assert.Equal(new[] { ("Tally", true), ("Counter", false) }, JavaToCPlusLogic.DorbevoOptions.StringReplacements.Select(r => (r._find, r._active)));
		}
		finally
		{
			// ClearOptions resets the options this test stored, for the tests that follow.
			JavaToCPlusLogic.DorbevoOptions.ClearOptions();
		}
	}

	[AvaloniaFact]
	public void MessageTurnedOffIsStoredOnOkAndTurnedBackOnlyWithOk()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OptionDialogTests.OpenOptionDialog(window, "Converter Messages");
		winMessageActivation dialog = GuiTestApp.Open<winMessageActivation>();
		CheckBox first = GuiTestApp.Find<ListBox>(dialog, "lstMessages").GetVisualDescendants().OfType<CheckBox>().First();
		// The message behind the first box is kept so its stored state can be read after each
		// dialog closes.
		var message = (SingleMessage)first.DataContext;
		Assert.True(first.IsChecked);
		first.IsChecked = false;
		GuiTestApp.Click(dialog, "cmdOK");

		// False here means the unticked box was stored when OK was pressed.
		Assert.False(ConverterCommentMessages.MessagesSelectedList(message._messageEnum));

		OptionDialogTests.OpenOptionDialog(window, "Converter Messages");
		dialog = GuiTestApp.Open<winMessageActivation>();
		first = GuiTestApp.Find<ListBox>(dialog, "lstMessages").GetVisualDescendants().OfType<CheckBox>().First();
		Assert.False(first.IsChecked);
		first.IsChecked = true;
		GuiTestApp.Click(dialog, "cmdCancel");

		// Still false: ticking the box again was discarded by Cancel.
		Assert.False(ConverterCommentMessages.MessagesSelectedList(message._messageEnum));
	}

	[AvaloniaFact]
	public void ClosingTheMainWindowDuringAConversionCancelsIt()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// With a slow operation marked as running, closing the window is taken as a request to
		// cancel it.
		AppState.IsSlowOperation = true;
		try
		{
			window.Close();
			// Settle lets the close run through before the flag is read.
			GuiTestApp.Settle();
			Assert.True(AppCore.CancellationRequested);
		}
		finally
		{
			AppState.IsSlowOperation = false;
			// Initialize follows so the cancellation set by the close does not carry into later
			// tests.
			AppCore.Initialize();
		}
	}
}
