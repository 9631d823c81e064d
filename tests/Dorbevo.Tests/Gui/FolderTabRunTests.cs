/*
 * Runs three folder tab cases in a main window opened through GuiTestApp. In the first, a
 * conversion's messages window must list as many rows as the numbers in its history row's message
 * add up to. In the second, the Clear menu item and toolbar button must empty both folder boxes.
 * In the third, a conversion that fails on an unreadable file must leave no history row. Each
 * conversion goes through FolderTabTests.Convert, which fills the boxes, clicks Convert and
 * returns the closed message box's text. FolderTabTests.CloseDialogs shuts whatever else is open
 * between steps.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using AvaloniaMVVM.ViewModels;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The folder tab's messages window, Clear, and a folder conversion that fails.
public class FolderTabRunTests
{
	[AvaloniaFact]
	public void TheMessagesWindowListsEveryMessageTheHistoryRowCounts()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = Directory.CreateTempSubdirectory("dorbevo-src").FullName;
		// The note on the converted string switch follows the method's opening brace on its line.
		File.WriteAllText(Path.Combine(source, "Commands.java"), "public class Commands {\n    public void run(String cmd) {\n        switch (cmd) {\n            case \"a\":\n                System.out.println(\"A\");\n                break;\n            default:\n                return;\n        }\n    }\n}\n");
		FolderTabTests.Convert(window, source, source + " - C++");
		FolderTabTests.CloseDialogs(window);
		// Every run of digits in OriginalMessages is parsed and summed. For example, a text
		// holding 2 and 1 gives 3, the row count the messages window must show.
		int counted = Regex.Matches(Assert.Single(FolderTabTests.HistoryRows(window)).OriginalMessages, @"\d+").Sum(count => int.Parse(count.Value));

		GuiTestApp.Click(window, "linkConversionMessages");

		// The grid's ItemsSource is cast to RemainingMessage so the rows' text can be searched.
		var rows = GuiTestApp.Find<DataGrid>(GuiTestApp.Open<winRemainingMessages>(), "grdMessages").ItemsSource!.Cast<RemainingMessage>().ToList();
		Assert.Equal(counted, rows.Count);
		Assert.Contains(rows, row => row.Message.Contains("The following 'switch' operated on a string"));
		FolderTabTests.CloseDialogs(window);
	}

	[AvaloniaFact]
	public void ClearFromTheMenuAndTheToolbarEmptiesBothFolderBoxes()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		var folders = GuiTestApp.Find<ComboBox>(window, "cboFolderSource");
		var target = GuiTestApp.Find<TextBox>(window, "txtTarget");

		// The same check runs once for the menu item and once for the toolbar button, refilling
		// both boxes before each click.
		foreach (string clear in new[] { "mnuClear", "tbErase" })
		{
			folders.Text = "/typed/source";
			target.Text = "/typed/target";
			GuiTestApp.Click(window, clear);
			// The combo box's text may come back null or empty, so either passes; the control name
			// labels a failure.
			Assert.True(string.IsNullOrEmpty(folders.Text), clear);
			Assert.Equal("", target.Text);
		}
	}

	[AvaloniaFact]
	public void AFolderConversionThatFailsIsNeitherCompleteNorInTheHistory()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = Directory.CreateTempSubdirectory("dorbevo-src").FullName;
		// A file that is listed but cannot be read stops the conversion in the wait window.
		File.CreateSymbolicLink(Path.Combine(source, "Gone.java"), Path.Combine(source, "missing"));

		string message = FolderTabTests.Convert(window, source, source + " - C++");

		Assert.DoesNotContain("Conversion complete", message);
		Assert.Contains("Gone.java", message);
		// A failed run adds no history row and leaves the Convert button enabled for another try.
		Assert.Empty(FolderTabTests.HistoryRows(window));
		Assert.True(GuiTestApp.Find<Button>(window, "cmdConvertAggregate").IsEnabled);
	}
}
