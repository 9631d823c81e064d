/*
 * Drives the folder converter tab end to end in a main window opened through GuiTestApp. The tests
 * cover the source and target boxes, the Convert button, the wait and message windows, the history
 * grid with its context menu, and reopening the window to see what is kept between runs. Convert
 * fills the boxes, clicks Convert, waits for the plain message window and returns its text. Reopen
 * closes winMain and shows a new one, and WaitFor pumps the UI dispatcher until a condition holds
 * or 60 seconds pass. Some tests seed the history through UserSettings and then reopen, so the
 * grid loads the seeded rows.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using AvaloniaMVVM.ViewModels;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The folder converter tab: converting a folder, the links after it and the conversion history.
public class FolderTabTests
{
	/// <summary>
	/// Shared by every test in the class and only emptied where a test clears it, just before the
	/// step whose windows it checks.
	/// </summary>
	private static readonly System.Collections.Generic.List<Type> opened = new();

	static FolderTabTests()
	{
		// A class handler on Window sees every window type as it opens, so a dialog that closes
		// again before the test looks is still recorded.
		Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window.GetType()));
	}

	[AvaloniaFact]
	public void ConvertingAFolderWritesTheConvertedFilesAndAddsAHistoryRow()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		string target = source + " - C++";
		// Setting the flag makes the free edition nag a part of this run, which the test then
		// expects to find open.
		AppState.IsFreeEditionNagPending = true;

		opened.Clear();

		string completion = Convert(window, source, target);

		// The wait window may be gone by the time Convert returns, so its opening is checked
		// through the recorded types.
		Assert.Contains(typeof(winWait), opened);
		Assert.StartsWith("Conversion complete: ", completion);
		Assert.NotNull(GuiTestApp.Open<winFreeEditionNag>());
		CloseDialogs(window);
		Assert.Contains("class Adder", File.ReadAllText(Path.Combine(target, "Adder.h")));
		Assert.True(File.Exists(Path.Combine(target, "Adder.cpp")));
		// Names.java is in the sub folder, so its header has to land in the matching sub folder of
		// the target.
		Assert.True(File.Exists(Path.Combine(target, "sub", "Names.h")));
		HistoryItem row = Assert.Single(HistoryRows(window));
		Assert.Equal((source, target), (row.OriginalSource, row.ConvertedOutput));
		Assert.True(GuiTestApp.Find<HyperlinkButton>(window, "linkViewOutputFolder").IsEnabled);
	}

	[AvaloniaFact]
	public void ASourceFolderThatDoesNotExistGivesTheCodesMessage()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// A fresh Guid in the name gives a path that does not exist.
		string missing = Path.Combine(Path.GetTempPath(), "dorbevo-missing-" + Guid.NewGuid().ToString("N"));

		string message = Convert(window, missing, missing + " - C++");

		Assert.Equal("The Java source folder specified was not found.", message);
		Assert.Empty(HistoryRows(window));
		// Besides the message, no target folder may have been created for the missing source.
		Assert.False(Directory.Exists(missing + " - C++"));
	}

	[AvaloniaFact]
	public void AFolderWithoutJavaFilesGivesTheCodesMessage()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string empty = Directory.CreateTempSubdirectory("dorbevo-empty").FullName;

		Assert.Equal("No Java source files were found in the folder specified.", Convert(window, empty, empty + " - C++"));
		Assert.Empty(HistoryRows(window));
	}

	[AvaloniaFact]
	public void ATargetInsideTheSourceFolderIsRefused()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();

		Assert.Equal("The target folder cannot be the source folder or a folder within it.", Convert(window, source, Path.Combine(source, "out")));
		// The refusal has to come before anything is written, so the nested target folder must not
		// exist.
		Assert.False(Directory.Exists(Path.Combine(source, "out")));
	}

	[AvaloniaFact]
	public void CancelInTheWaitWindowStopsTheConversion()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = Directory.CreateTempSubdirectory("dorbevo-many").FullName;
		// The 400 small files give the run enough work for the wait window to be open when Cancel
		// is clicked.
		for (int i = 0; i < 400; i++)
			File.WriteAllText(Path.Combine(source, "C" + i + ".java"), "public class C" + i + "\n{\n\tpublic int get()\n\t{\n\t\treturn " + i + ";\n\t}\n}\n");
		GuiTestApp.Find<ComboBox>(window, "cboFolderSource").Text = source;
		GuiTestApp.Find<TextBox>(window, "txtTarget").Text = source + " - C++";

		GuiTestApp.Click(window, "cmdConvertAggregate");
		// Cancel is only clicked once the wait window has shown up, since the conversion starts
		// from the click.
		WaitFor(() => GuiTestApp.Open<winWait>() != null);
		GuiTestApp.Click(GuiTestApp.Open<winWait>(), "cmdCancel");

		Assert.Equal("The conversion was cancelled.", CloseMessage());
		Assert.Empty(HistoryRows(window));
		// After the cancel no history row is added and the Convert button is enabled again.
		Assert.True(GuiTestApp.Find<Button>(window, "cmdConvertAggregate").IsEnabled);
	}

	[AvaloniaFact]
	public void DoubleClickingAnEmptyTargetSuggestsOneBesideTheSource()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		GuiTestApp.Find<ComboBox>(window, "cboFolderSource").Text = source;

		// The target is still empty here, so the double tap has to fill in the source path with "
		// - C++" appended.
		DoubleTap(GuiTestApp.Find<TextBox>(window, "txtTarget"));

		Assert.Equal(source + " - C++", GuiTestApp.Find<TextBox>(window, "txtTarget").Text);
	}

	[AvaloniaFact]
	public void TheHistoryIsKeptBetweenRunsAndARecentFolderOrADoubleClickedRowLoadsItsFolders()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		Convert(window, source, source + " - C++");
		CloseDialogs(window);

		// The history row written by the run must come back in the new window.
		window = Reopen(window);

		Assert.Equal(source, Assert.Single(HistoryRows(window)).OriginalSource);
		var folders = GuiTestApp.Find<ComboBox>(window, "cboFolderSource");
		// Picking the first recent folder also fills the target from its history row.
		folders.SelectedIndex = 0;
		Assert.Equal(source + " - C++", GuiTestApp.Find<TextBox>(window, "txtTarget").Text);
		GuiTestApp.Find<TextBox>(window, "txtTarget").Text = "";
		// Both boxes are emptied so the double click below has to load them again from the row.
		folders.Text = "";
		var grid = GuiTestApp.Find<DataGrid>(window, "grdHistory");
		grid.SelectedIndex = 0;
		DoubleTap(grid);
		Assert.Equal(source, folders.Text);
		Assert.Equal(source + " - C++", GuiTestApp.Find<TextBox>(window, "txtTarget").Text);
		Assert.True(GuiTestApp.Find<HyperlinkButton>(window, "linkCompare").IsEnabled);
	}

	[AvaloniaFact]
	public void ClickingAColumnHeaderSortsTheHistoryAndTheSortIsKept()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// The three rows have distinct sources and targets, so each column sorts them into its own
		// order.
		UserSettings.AddConversionToHistory("/b-source", "/b-target", 0, 0, 0);
		UserSettings.AddConversionToHistory("/a-source", "/c-target", 0, 0, 0);
		UserSettings.AddConversionToHistory("/c-source", "/a-target", 0, 0, 0);
		window = Reopen(window);

		// The first click on the target column sorts a, b, c and the second turns it to c, b, a.
		ClickColumnHeader(window, 1);
		Assert.Equal(new[] { "/a-target", "/b-target", "/c-target" }, ShownRows(window).Select(row => row.ConvertedOutput));
		ClickColumnHeader(window, 1);
		Assert.Equal(new[] { "/c-target", "/b-target", "/a-target" }, ShownRows(window).Select(row => row.ConvertedOutput));

		// The descending sort must survive a reopen, as must the later sort on the source column.
		window = Reopen(window);
		Assert.Equal(new[] { "/c-target", "/b-target", "/a-target" }, ShownRows(window).Select(row => row.ConvertedOutput));
		ClickColumnHeader(window, 0);
		Assert.Equal(new[] { "/a-source", "/b-source", "/c-source" }, ShownRows(window).Select(row => row.OriginalSource));
		window = Reopen(window);
		Assert.Equal(new[] { "/a-source", "/b-source", "/c-source" }, ShownRows(window).Select(row => row.OriginalSource));
	}

	[AvaloniaFact]
	public void RepeatingAConversionFromTheHistoryMenuWritesTheFilesAgain()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		string target = source + " - C++";
		Convert(window, source, target);
		CloseDialogs(window);
		// With the target deleted, the repeated conversion has to write the files again for the
		// wait below to end.
		Directory.Delete(target, true);

		SelectRow(window, 0);
		ClickHistoryMenu(window, "ctxRepeatConversion");

		// The repeat runs in the background, so the test waits for the last file written, the one
		// in the sub folder.
		WaitFor(() => File.Exists(Path.Combine(target, "sub", "Names.h")));
		CloseDialogs(window);
		// Repeating a conversion leaves one history row, not two.
		Assert.Single(HistoryRows(window));
	}

	[AvaloniaFact]
	public void TheHistoryMenuRemovesARowAndClearsTheList()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		UserSettings.AddConversionToHistory("/one", "/one - C++", 0, 0, 0);
		UserSettings.AddConversionToHistory("/two", "/two - C++", 0, 0, 0);
		window = Reopen(window);

		// The row for /two is found by its source, since its position in the grid is not assumed.
		SelectRow(window, HistoryRows(window).ToList().FindIndex(row => row.OriginalSource == "/two"));
		ClickHistoryMenu(window, "ctxDeleteFromList");
		Assert.Equal("/one", Assert.Single(HistoryRows(window)).OriginalSource);

		ClickHistoryMenu(window, "ctxClearEntireList");
		Assert.Empty(HistoryRows(window));
		// Clearing the list empties the stored history as well as the grid.
		Assert.Empty(UserSettings.HistoryItemList);
	}

	[AvaloniaFact]
	public void TheOutputFolderIsOpenedFromTheLinkAndFromTheHistoryMenu()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		string target = source + " - C++";
		// The launcher preference is pointed at a recording script before the run, so opening the
		// folder writes its path into a file.
		string opened = UseRecordingLauncher();
		Convert(window, source, target);
		CloseDialogs(window);

		GuiTestApp.Click(window, "linkViewOutputFolder");
		WaitFor(() => File.Exists(opened));
		// The script writes its first argument unchanged; Trim drops any surrounding whitespace
		// before the compare.
		Assert.Equal(target, File.ReadAllText(opened).Trim());

		// The record is deleted so the wait after the menu pick cannot pass on the link's earlier
		// file.
		File.Delete(opened);
		SelectRow(window, 0);
		ClickHistoryMenu(window, "ctxViewDestinationFolder");
		WaitFor(() => File.Exists(opened));
		Assert.Equal(target, File.ReadAllText(opened).Trim());
	}

	[AvaloniaFact]
	public void CompareShowsTheConvertedCodeBesideTheOriginalFromTheLinkAndFromTheHistoryMenu()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		Convert(window, source, source + " - C++");
		CloseDialogs(window);

		GuiTestApp.Click(window, "linkCompare");
		CompareWindow compare = GuiTestApp.Open<CompareWindow>();
		// The compare window lists the two converted sources, Adder and Names.
		Assert.Equal(2, GuiTestApp.Find<ListBox>(compare, "lstFiles").ItemCount);
		Assert.Contains("class Adder", GuiTestApp.Find<TextBox>(compare, "txtTarget").Text);
		Assert.Contains("public class Adder", GuiTestApp.Find<TextBox>(compare, "txtSource").Text);
		compare.Close();
		GuiTestApp.Settle();

		SelectRow(window, 0);
		ClickHistoryMenu(window, "ctxCompareConvertedCodeToOriginalCode");
		Assert.Equal(2, GuiTestApp.Find<ListBox>(GuiTestApp.Open<CompareWindow>(), "lstFiles").ItemCount);
	}

	[AvaloniaFact]
	public void ConversionMessagesAreListedFromTheLinkAndFromTheHistoryMenu()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string source = MakeSourceFolder();
		Convert(window, source, source + " - C++");
		CloseDialogs(window);

		GuiTestApp.Click(window, "linkConversionMessages");
		winRemainingMessages messages = GuiTestApp.Open<winRemainingMessages>();
		Assert.NotNull(messages);
		var rows = GuiTestApp.Find<DataGrid>(messages, "grdMessages").ItemsSource!.Cast<RemainingMessage>().ToList();
		Assert.NotEmpty(rows);
		// Every message row names a file under the target folder.
		Assert.All(rows, row => Assert.StartsWith(source + " - C++", row.FileName));
		messages.Close();
		GuiTestApp.Settle();

		SelectRow(window, 0);
		ClickHistoryMenu(window, "ctxConversionMessages");
		Assert.NotNull(GuiTestApp.Open<winRemainingMessages>());
		CloseDialogs(window);
	}

	[AvaloniaFact]
	public void MessagesForATargetFolderThatIsGoneSayItWasNotFound()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		UserSettings.AddConversionToHistory("/gone", "/gone - C++", 0, 0, 0);
		window = Reopen(window);

		SelectRow(window, 0);
		ClickHistoryMenu(window, "ctxConversionMessages");

		// The seeded target folder was never created, so asking for its messages gives the
		// not-found message.
		Assert.Equal("The path /gone - C++ was not found.", CloseMessage());
	}

	// ---- helpers ----

	private static string MakeSourceFolder()
	{
		string source = Directory.CreateTempSubdirectory("dorbevo-src").FullName;
		// Adder is a plain class whose header and source file the first test checks.
		File.WriteAllText(Path.Combine(source, "Adder.java"),
			"public class Adder\n{\n\tpublic int add(int x, int y)\n\t{\n\t\treturn x + y;\n\t}\n}\n");
		Directory.CreateDirectory(Path.Combine(source, "sub"));
		// Names sits in the sub folder with a package, a volatile field, try with finally and a
		// local named delete, which is a C++ keyword.
		File.WriteAllText(Path.Combine(source, "sub", "Names.java"),
			"package sub;\n\npublic class Names\n{\n\tprivate volatile int count;\n\n\tpublic void add(String name)\n\t{\n\t\tint delete = 1;\n\t\ttry\n\t\t{\n\t\t\tcount += delete;\n\t\t}\n\t\tfinally\n\t\t{\n\t\t\tcount--;\n\t\t}\n\t}\n}\n");
		return source;
	}

	/// <summary>
	/// Fills in the two folders, clicks Convert and waits for the conversion's message, which is
	/// closed and its text returned.
	/// </summary>
	internal static string Convert(winMain window, string source, string target)
	{
		GuiTestApp.Find<ComboBox>(window, "cboFolderSource").Text = source;
		GuiTestApp.Find<TextBox>(window, "txtTarget").Text = target;
		GuiTestApp.Click(window, "cmdConvertAggregate");
		// The returned text is the message box's; the box is closed before the test goes on.
		return CloseMessage();
	}

	/// <summary>
	/// Closes the main window and opens it again on the same preferences and history, as the next
	/// run of the program does.
	/// </summary>
	private static winMain Reopen(winMain window)
	{
		window.Close();
		GuiTestApp.Settle();
		var next = new winMain();
		next.Show();
		GuiTestApp.Settle();
		// Any dialog that opens with the new window is closed, so later lookups of the message box
		// find the right window.
		CloseDialogs(next);
		return next;
	}

	private static void DoubleTap(Control control)
	{
		// The double tap is raised straight on the control, with no pointer event behind it.
		control.RaiseEvent(new TappedEventArgs(InputElement.DoubleTappedEvent, null!));
		GuiTestApp.Settle();
	}

	private static void SelectRow(winMain window, int index)
	{
		GuiTestApp.Find<DataGrid>(window, "grdHistory").SelectedIndex = index;
		GuiTestApp.Settle();
	}

	// The history's context menu is no child of the window until it opens.
	private static void ClickHistoryMenu(winMain window, string name)
	{
		// The items are reached through the ContextMenu property and clicked by raising their
		// Click event.
		MenuItem item = GuiTestApp.Find<DataGrid>(window, "grdHistory").ContextMenu!.Items.OfType<MenuItem>().First(m => m.Name == name);
		item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
		GuiTestApp.Settle();
	}

	private static void ClickColumnHeader(winMain window, int column)
	{
		// The layout is updated first, so the header has bounds to aim at.
		window.UpdateLayout();
		var grid = GuiTestApp.Find<DataGrid>(window, "grdHistory");
		// The visual header is the one whose content equals the column's Header.
		DataGridColumnHeader header = grid.GetVisualDescendants().OfType<DataGridColumnHeader>()
			.First(h => Equals(h.Content, grid.Columns[column].Header));
		// The header's middle is translated into window coordinates, and a left press and release
		// there go through the window's mouse input like a real click.
		Point middle = header.TranslatePoint(new Point(header.Bounds.Width / 2, header.Bounds.Height / 2), window)!.Value;
		window.MouseDown(middle, MouseButton.Left);
		window.MouseUp(middle, MouseButton.Left);
		GuiTestApp.Settle();
	}

	// The rows in the order the grid shows them.
	private static HistoryItem[] ShownRows(winMain window)
	{
		window.UpdateLayout();
		// Rows are taken from the visual tree ordered by Index, dropping hidden rows and any not
		// bound to a HistoryItem.
		return GuiTestApp.Find<DataGrid>(window, "grdHistory").GetVisualDescendants().OfType<DataGridRow>()
			.Where(row => row.IsVisible && row.DataContext is HistoryItem)
			.OrderBy(row => row.Index).Select(row => (HistoryItem)row.DataContext!).ToArray();
	}

	/// <summary>
	/// Points the launcher preference at a script that writes what it is asked to open into a file,
	/// and gives that file's path.
	/// </summary>
	private static string UseRecordingLauncher()
	{
		string folder = Directory.CreateTempSubdirectory("dorbevo-launcher").FullName;
		string script = Path.Combine(folder, "launch.sh");
		string opened = Path.Combine(folder, "opened.txt");
		// The script writes its first argument, with no newline, into the file whose path is built
		// into it.
		File.WriteAllText(script, "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + "'\n");
		// The script is made executable for the user so the launcher can run it.
		File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		MyPreferences.PutString("launcher_command", script);
		return opened;
	}

	private static void WaitFor(Func<bool> condition)
	{
		// The deadline is 60 seconds from the start of the wait.
		var stop = DateTime.Now.AddSeconds(60);
		while (!condition() && DateTime.Now < stop)
		{
			// Queued UI jobs run on each pass, then a short sleep follows before the next check.
			Dispatcher.UIThread.RunJobs();
			System.Threading.Thread.Sleep(10);
		}
		// The condition is checked once more after the loop, so a timeout fails with the message
		// "timed out".
		Assert.True(condition(), "timed out");
	}

	// The message boxes of Notification are plain windows.
	private static Window MessageBox() => GuiTestApp.OpenWindows.LastOrDefault(w => w.GetType() == typeof(Window));

	private static string CloseMessage()
	{
		WaitFor(() => MessageBox() != null);
		Window box = MessageBox()!;
		// The first SelectableTextBlock in the box holds the message, and a null text is read as
		// empty.
		string text = box.GetVisualDescendants().OfType<SelectableTextBlock>().First().Text ?? "";
		box.Close();
		GuiTestApp.Settle();
		return text;
	}

	internal static void CloseDialogs(winMain window)
	{
		// Every open window except the given main window is closed.
		foreach (Window dialog in GuiTestApp.OpenWindows.Where(w => w != window))
			dialog.Close();
		GuiTestApp.Settle();
	}

	/// <summary>
	/// Before the grid has an ItemsSource it counts as empty, so the tests can assert on no rows.
	/// </summary>
	internal static HistoryItem[] HistoryRows(winMain window) =>
		(GuiTestApp.Find<DataGrid>(window, "grdHistory").ItemsSource ?? Array.Empty<HistoryItem>()).Cast<HistoryItem>().ToArray();
}
