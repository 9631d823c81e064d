/*
 * Opens main windows headlessly on the snippet tab, fills the Java source box, raises click events
 * on buttons and menu items by name, and waits for the C++ output box to fill, because the
 * conversion runs off the window's thread. Named looks controls up through the window's name scope
 * so that context menu items are reachable; Press raises the click and then settles the
 * dispatcher. WaitFor polls a condition by settling up to 200 times and returns without failing,
 * leaving the following assertion to report a timeout. xUnit disposes the class after each test,
 * and Dispose then empties every main window's source box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The snippet converter tab driven through the main window: its buttons, menus and dialogs.
public class SnippetTabTests : IDisposable
{
	/// <summary>
	/// A small class with one field and one getter, which gives a declaration in the header part
	/// and a Point::getX definition in the cpp part.
	/// </summary>
	private const string PointClass = "class Point\n{\n\tprivate int x;\n\tpublic int getX() { return x; }\n}";

	// The output choice buttons of every main window made in a run share one group, since they
	// sit in a closed menu; a later window's check reaches this window's buttons, which reconvert
	// its source into the later window. Emptied, this window converts nothing more.
	public void Dispose()
	{
		// Every open main window is reached, not only the one this test made.
		foreach (winMain window in GuiTestApp.OpenWindows.OfType<winMain>())
			Named<TextBox>(window, "txtSnippetSource").Text = "";
		// Settle runs the dispatcher so the text changes take effect before the next test.
		GuiTestApp.Settle();
	}

	[AvaloniaFact]
	public void FileEncodingChoiceReadsFilesWithoutAByteOrderMark()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		GuiTestApp.Click(window, "mnuFileEncoding");
		winFileEncoding dialog = GuiTestApp.Open<winFileEncoding>();
		GuiTestApp.Find<RadioButton>(dialog, "optSpecific").IsChecked = true;
		ListBox encodings = GuiTestApp.Find<ListBox>(dialog, "lstEncodings");
		// The item for code page 1252 is matched by its display text or, failing that, by a
		// CodePage property read through reflection.
		encodings.SelectedItem = encodings.ItemsSource.Cast<object>().First(item => item.ToString().Contains("(1252)") || item.GetType().GetProperty("CodePage")?.GetValue(item) is 1252);
		GuiTestApp.Click(dialog, "cmdOK");

		string file = Path.Combine(FileUtility.AppDataDirectoryPath, "Latin.java");
		// The last byte is not valid UTF-8 and no byte order mark precedes it, so the text reads
		// "café" only if the chosen code page 1252 is used.
		File.WriteAllBytes(file, new byte[] { (byte)'c', (byte)'a', (byte)'f', 0xE9 });
		// Reading through FileUtility shows the dialog's choice now applies to files without a
		// byte order mark.
		FileUtility._FileToStringAndEncoding(file, out string text);
		Assert.Equal("caf\u00e9", text);
	}

	[AvaloniaFact]
	public void ConvertShowsTheCppOfTheJavaSnippet()
	{
		winMain window = OpenSnippetTab();
		Named<TextBox>(window, "txtSnippetSource").Text = PointClass;

		Press(window, "cmdConvertSnippet");

		string converted = WaitForOutput(window);
		Assert.Contains("class Point", converted);
		// The header part declares the getter virtual and the cpp part defines it qualified by its
		// class.
		Assert.Contains("virtual int getX();", converted);
		Assert.Contains("int Point::getX()", converted);
	}

	[AvaloniaFact]
	public void OutputChoiceReconvertsTheSnippet()
	{
		winMain window = OpenSnippetTab();
		Named<TextBox>(window, "txtSnippetSource").Text = PointClass;
		Press(window, "cmdConvertSnippet");
		Assert.Contains("// .cpp file code:", WaitForOutput(window));

		// Ticking the radio button alone, with no Convert press, reconverts the snippet.
		Named<RadioButton>(window, "optHeaderFilesOnly").IsChecked = true;

		TextBox output = Named<TextBox>(window, "txtSnippetOutput");
		// The wait ends when the cpp section marker is gone; the header-only output keeps the body
		// inline, so no Point::getX qualifier appears.
		WaitFor(() => !output.Text.Contains("// .cpp file code:"));
		Assert.Contains("int getX()", output.Text);
		Assert.DoesNotContain("Point::getX", output.Text);
	}

	[AvaloniaFact]
	public void ConvertUsingDefaultOptionsLeavesTheOptionsAsTheyWere()
	{
		winMain window = OpenSnippetTab();
		// The header-only choice is ticked first so the default-options conversion has a setting
		// to differ from.
		Named<RadioButton>(window, "optHeaderFilesOnly").IsChecked = true;
		Named<TextBox>(window, "txtSnippetSource").Text = PointClass;

		Press(window, "ctxConvertSnippetUsingDefaultOptions");

		// The output still has a cpp part, showing the conversion ignored the header-only choice.
		Assert.Contains("// .cpp file code:", WaitForOutput(window));
		// The static option is read after the conversion to show it went back to the value chosen
		// on the window.
		WaitFor(() => OutputStructure.HeaderFilesOnly);
		Assert.True(OutputStructure.HeaderFilesOnly);
	}

	[AvaloniaFact]
	public void SaveWritesTheHeaderAndTheCppFile()
	{
		string header = Path.Combine(Directory.CreateTempSubdirectory("dorbevo").FullName, "Point.h");
		winMain window = OpenSnippetTab();
		Named<TextBox>(window, "txtSnippetSource").Text = PointClass;
		Press(window, "cmdConvertSnippet");
		WaitForOutput(window);

		// WithPickedFile makes the save dialog return this header path while the press runs.
		FilePickers.WithPickedFile(header, () => Press(window, "cmdSaveSnippet"));

		// The cpp file takes the header's name with the .cpp extension.
		string cppFile = Path.ChangeExtension(header, ".cpp");
		// Saving finishes after the press, so the test waits for the second file to exist.
		WaitFor(() => File.Exists(cppFile));
		Assert.Contains("class Point", File.ReadAllText(header));
		Assert.Contains("#include \"Point.h\"", File.ReadAllText(cppFile));
		Assert.Contains("int Point::getX()", File.ReadAllText(cppFile));
	}

	[AvaloniaFact]
	public void FindSelectsTheWordAndFindAgainTheNextOne()
	{
		winMain window = OpenSnippetTab();
		TextBox source = Named<TextBox>(window, "txtSnippetSource");
		source.Text = PointClass;
		source.Focus();
		GuiTestApp.Settle();

		Press(window, "mnuFind");
		winFind find = GuiTestApp.Open<winFind>();
		// "x;" occurs first in the field declaration and again in "return x; }".
		GuiTestApp.Find<TextBox>(find, "txtFind").Text = "x;";
		GuiTestApp.Settle();
		GuiTestApp.Click(find, "cmdFindNext");
		int first = source.SelectionStart;
		GuiTestApp.Click(find, "cmdClose");
		// Find Again, used after the dialog is closed, continues from the previous match.
		Press(window, "mnuFindAgain");

		// The first search selects the field's x; Find Again moves on to the x in the getter.
		Assert.Equal(PointClass.IndexOf("x;"), first);
		Assert.Equal(PointClass.IndexOf("x; }"), source.SelectionStart);
		Assert.Equal("x;", source.SelectedText);
	}

	[AvaloniaFact]
	public void SampleMenuLoadsTheSampleAndConvertsIt()
	{
		winMain window = OpenSnippetTab();
		MenuItem arrays = Named<MenuItem>(window, "ctxSamples").Items.OfType<MenuItem>().First(item => (string)item.Header == "Arrays");

		// The item is clicked by raising its routed Click event, without opening the menu.
		arrays.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));

		string converted = WaitForOutput(window);
		// The expected source comes from the same Samples table the menu loads from.
		Samples.GetSourceAndTarget(Sample.Arrays, out string sample, out _, false);
		Assert.Equal(sample, Named<TextBox>(window, "txtSnippetSource").Text);
		Assert.Contains("class Arrays", converted);
		Assert.Contains("std::vector<", converted);
	}

	[AvaloniaFact]
	public void ConvertingAnEmptySourceBoxChangesNothing()
	{
		winMain window = OpenSnippetTab();
		// Whitespace alone counts as empty and disables Convert.
		Named<TextBox>(window, "txtSnippetSource").Text = "  \n";
		GuiTestApp.Settle();
		Assert.False(Named<Button>(window, "cmdConvertSnippet").IsEnabled);

		// The toolbar button is pressed anyway; the output stays empty and no other window opens,
		// as the single open window shows.
		Press(window, "tbConvert");

		Assert.Equal("", Named<TextBox>(window, "txtSnippetOutput").Text);
		Assert.Single(GuiTestApp.OpenWindows);
	}

	// With synchronized scrolling, a scroll of the source that the shorter output cannot follow leaves nothing behind
	// that swallows the next scroll of the output.
	[AvaloniaFact]
	public void SynchronizedScrollingFollowsTheOutputAfterTheSourceScrolledPastItsEnd()
	{
		winMain window = OpenSnippetTab();
		Named<ToggleSwitch>(window, "chkSyncScrolling").IsChecked = true;
		// Each field is followed by four blank lines, so the source runs far longer than its
		// output and can scroll past where the output can follow.
		Named<TextBox>(window, "txtSnippetSource").Text = "class Point\n{\n" + string.Concat(Enumerable.Range(0, 60).Select(i => "\tint x" + i + ";\n\n\n\n\n")) + "}";
		Press(window, "cmdConvertSnippet");
		WaitForOutput(window);
		ScrollViewer source = Named<TextBox>(window, "txtSnippetSource").GetVisualDescendants().OfType<ScrollViewer>().First();
		ScrollViewer output = Named<TextBox>(window, "txtSnippetOutput").GetVisualDescendants().OfType<ScrollViewer>().First();

		// Scrolling to the full extent height puts the source past the output's end.
		source.Offset = new Vector(0, source.Extent.Height);
		GuiTestApp.Settle();
		// A small scroll back is still a source scroll the output cannot match.
		source.Offset = new Vector(0, source.Offset.Y - 20);
		GuiTestApp.Settle();
		// Scrolling the output to the top must now carry the source back to 0.
		output.Offset = new Vector(0, 0);
		GuiTestApp.Settle();

		Assert.Equal(0, source.Offset.Y);
	}

	private static winMain OpenSnippetTab()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		Named<TabControl>(window, "tabMain").SelectedIndex = 1;
		GuiTestApp.Settle();
		return window;
	}

	// The context menus are outside the window's logical tree; every control is in its name scope.
	private static T Named<T>(winMain window, string name) where T : Control => window.FindControl<T>(name);

	private static void Press(winMain window, string name)
	{
		Control control = Named<Control>(window, name);
		// Menu items and buttons raise different routed click events, so the kind of control
		// decides which one.
		control.RaiseEvent(new RoutedEventArgs(control is MenuItem ? MenuItem.ClickEvent : Button.ClickEvent));
		GuiTestApp.Settle();
	}

	// The conversion runs off the window's thread.
	private static string WaitForOutput(winMain window)
	{
		TextBox output = Named<TextBox>(window, "txtSnippetOutput");
		WaitFor(() => !string.IsNullOrEmpty(output.Text));
		// The text can still be null if the wait ran out, so an empty string takes its place.
		return output.Text ?? "";
	}

	private static void WaitFor(Func<bool> condition)
	{
		// 200 rounds of Settle bound the wait; on timeout it simply returns and the caller's
		// assertion fails.
		for (int i = 0; i < 200 && !condition(); i++)
			GuiTestApp.Settle();
	}
}
