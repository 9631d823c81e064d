/*
 * Tests change options through the dialogs and then check the static option values that were
 * stored. Where a snippet was converted first, they also check that the change triggered a
 * reconversion shown in txtSnippetOutput. Output arrives asynchronously, so WaitFor reruns Settle
 * until a condition holds or its rounds run out, and the following assertions then report any
 * failure. Message boxes are plain Window instances; CloseMessageBox tells them apart from the
 * dialogs by exact type, reads them and dismisses them. Options start at their defaults because
 * OpenMainWindow clears them and loads preferences from a new temporary folder.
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
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The Conversion Options menu, the search in the option dialogs, and exporting, importing and
// resetting the options, driven through the main window. The platform's file pickers cannot open
// headless; a stand-in storage provider answers them with the path a test gives, so the File menu
// handlers run whole.
public class OptionDialogTests
{
	/// <summary>
	/// The field initialised with new Foo() shows the memory option in the output (make_shared
	/// against new), and the throws clause on run shows the noexcept option.
	/// </summary>
	private const string Snippet = "public class Foo\n{\n\tprivate Foo next = new Foo();\n\tpublic void run() throws Exception\n\t{\n\t}\n}\n";

	/// <summary>
	/// With the default shared pointers the field uses std::make_shared. Choosing raw pointers and
	/// OK stores UseSmartPointers as false and reconverts, so the output switches to plain new.
	/// </summary>
	[AvaloniaFact]
	public void MemoryManagementOkStoresRawPointersAndReconvertsTheSnippet()
	{
		winMain window = ConvertedSnippet();
		Assert.Contains("std::make_shared<Foo>()", OutputText(window));

		OpenOptionDialog(window, "Memory Management");
		winCPlusTargetMemory dialog = GuiTestApp.Open<winCPlusTargetMemory>();
		Assert.True(GuiTestApp.Find<RadioButton>(dialog, "optStdSharedPtr").IsChecked);
		GuiTestApp.Find<RadioButton>(dialog, "optRawPointers").IsChecked = true;
		GuiTestApp.Click(dialog, "cmdOK");
		// WaitFor only ends the wait early. The assertions below are what fail if the reconversion
		// never comes.
		WaitFor(() => !OutputText(window).Contains("make_shared"));

		Assert.False(Options.CPlusOptions.UseSmartPointers);
		Assert.Contains("new Foo()", OutputText(window));
	}

	/// <summary>
	/// The prefix and suffix wrap a sample file name in the guard example. The example holds more
	/// than one line separated by '\r', so only its first line, the #ifndef, is compared.
	/// </summary>
	[AvaloniaFact]
	public void HeaderFileOptionsOkStoresTheIncludeGuard()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OpenOptionDialog(window, "Header File Options");
		winHeaderFileOptions dialog = GuiTestApp.Open<winHeaderFileOptions>();
		Assert.True(GuiTestApp.Find<RadioButton>(dialog, "optPragmaOnce").IsChecked);
		GuiTestApp.Find<RadioButton>(dialog, "optUseIfNDef").IsChecked = true;
		GuiTestApp.Find<TextBox>(dialog, "txtHeaderGuardPrefix").Text = "MY_";
		GuiTestApp.Find<TextBox>(dialog, "txtHeaderGuardSuffix").Text = "_H";
		GuiTestApp.Click(dialog, "cmdOK");

		Assert.False(Options.CPlusOptions.UsePragmaOnce);
		Assert.Equal("MY_", Options.CPlusOptions.HeaderGuardPrefix);
		// Reopening the dialog shows that the stored choice and prefix are read back into its
		// controls.
		OpenOptionDialog(window, "Header File Options");
		dialog = GuiTestApp.Open<winHeaderFileOptions>();
		Assert.True(GuiTestApp.Find<RadioButton>(dialog, "optUseIfNDef").IsChecked);
		Assert.Equal("#ifndef MY_SOME_FILE_H", GuiTestApp.Find<TextBox>(dialog, "txtHeaderGuardExample").Text.Split('\r')[0]);
		GuiTestApp.Click(dialog, "cmdCancel");
	}

	/// <summary>
	/// Cancel discards the noexcept choice: the throws conversion stays at Remove and the snippet
	/// output is the same text as before.
	/// </summary>
	[AvaloniaFact]
	public void MiscellaneousOptionsCancelLeavesTheOptionsAndTheSnippet()
	{
		winMain window = ConvertedSnippet();
		string converted = OutputText(window);

		OpenOptionDialog(window, "Miscellaneous Options");
		winMiscOptions dialog = GuiTestApp.Open<winMiscOptions>();
		GuiTestApp.Find<RadioButton>(dialog, "optNoExceptFalse").IsChecked = true;
		GuiTestApp.Click(dialog, "cmdCancel");

		Assert.Null(GuiTestApp.Open<winMiscOptions>());
		Assert.Equal(Options.ThrowsClauseConversion.Remove, Options.OptionalThrows.ThrowsConversion);
		Assert.Equal(converted, OutputText(window));
	}

	/// <summary>
	/// A tag of only a space is refused as empty. The error box opens over the dialog, which stays
	/// open, and the stored tag keeps its earlier value.
	/// </summary>
	[AvaloniaFact]
	public void MiscellaneousOptionsRefuseAnEmptyConflictRenamingTag()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string tag = Options.RenamingUtil.ConflictRenamingTag;

		OpenOptionDialog(window, "Miscellaneous Options");
		winMiscOptions dialog = GuiTestApp.Open<winMiscOptions>();
		GuiTestApp.Find<TextBox>(dialog, "txtConflictRenamingTag").Text = " ";
		GuiTestApp.Click(dialog, "cmdOK");

		Assert.Equal("Enter a conflict renaming tag.", CloseMessageBox("OK"));
		Assert.NotNull(GuiTestApp.Open<winMiscOptions>());
		Assert.Equal(tag, Options.RenamingUtil.ConflictRenamingTag);
		GuiTestApp.Click(dialog, "cmdCancel");
	}

	/// <summary>
	/// The keyword tag is copied from the conflict tag's current text, so the two are equal
	/// whatever the defaults are.
	/// </summary>
	[AvaloniaFact]
	public void MiscellaneousOptionsRefuseAKeywordTagEqualToTheConflictTag()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OpenOptionDialog(window, "Miscellaneous Options");
		winMiscOptions dialog = GuiTestApp.Open<winMiscOptions>();
		GuiTestApp.Find<TextBox>(dialog, "txtKeywordRenamingTag").Text = GuiTestApp.Find<TextBox>(dialog, "txtConflictRenamingTag").Text;
		GuiTestApp.Click(dialog, "cmdOK");

		Assert.Equal("The keyword renaming tag cannot be identical to the conflict renaming tag.", CloseMessageBox("OK"));
		Assert.NotNull(GuiTestApp.Open<winMiscOptions>());
		GuiTestApp.Click(dialog, "cmdCancel");
	}

	/// <summary>
	/// The stored extension remains .cpp, its value after OpenMainWindow reset the options.
	/// </summary>
	[AvaloniaFact]
	public void MiscellaneousOptionsRefuseAnEmptyModuleExtension()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OpenOptionDialog(window, "Miscellaneous Options");
		winMiscOptions dialog = GuiTestApp.Open<winMiscOptions>();
		GuiTestApp.Find<TextBox>(dialog, "txtModuleExtension").Text = "";
		GuiTestApp.Click(dialog, "cmdOK");

		Assert.Equal("Enter a C++20 module file extension.", CloseMessageBox("OK"));
		Assert.Equal(".cpp", Options.MiscUtil.ModuleExtension);
		GuiTestApp.Click(dialog, "cmdCancel");
	}

	/// <summary>
	/// Add opens an item dialog, and on its OK the type is listed in the grid. Pressing OK on the
	/// list stores it, and the reconversion then allocates Foo on the stack, so the field no longer
	/// uses make_shared.
	/// </summary>
	[AvaloniaFact]
	public void StackAllocationTypeAddedThroughItsDialogIsListedStoredAndUsed()
	{
		winMain window = ConvertedSnippet();

		OpenOptionDialog(window, "Additional Stack Allocation Types");
		winAdditionalStackAllocationTypes dialog = GuiTestApp.Open<winAdditionalStackAllocationTypes>();
		GuiTestApp.Click(dialog, "cmdAdd");
		winAdditionalStackAllocationTypeItem item = GuiTestApp.Open<winAdditionalStackAllocationTypeItem>();
		GuiTestApp.Find<TextBox>(item, "txtFullyQualifiedType").Text = "Foo";
		GuiTestApp.Find<CheckBox>(item, "chkParametersAreAlwaysReferenceParameters").IsChecked = true;
		GuiTestApp.Click(item, "cmdOK");

		DataGrid grid = GuiTestApp.Find<DataGrid>(dialog, "grdAdditionalStackAllocationTypes");
		Assert.Equal(new[] { "Foo" }, grid.GetVisualDescendants().OfType<DataGridCell>().Select(c => c.Content).OfType<TextBlock>().Select(t => t.Text));
		// Each row shows the name as a TextBlock and three flags as CheckBoxes. Only the second
		// flag, the one ticked through chkParametersAreAlwaysReferenceParameters, is set.
		Assert.Equal(new bool?[] { false, true, false }, grid.GetVisualDescendants().OfType<DataGridCell>().Select(c => c.Content).OfType<CheckBox>().Select(c => c.IsChecked));
		GuiTestApp.Click(dialog, "cmdOK");
		WaitFor(() => !OutputText(window).Contains("make_shared"));

		Assert.Equal("Foo", Assert.Single(JavaToCPlusLogic.DorbevoOptions.StackAllocatedTypes)._type);
		Assert.DoesNotContain("make_shared", OutputText(window));
	}

	[AvaloniaFact]
	public void StackAllocationTypeEditedThroughItsDialogIsStored()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// The entry is seeded directly, not through the dialog; its second constructor argument is
		// the flag read back below as _byValParametersAreConst.
		JavaToCPlusLogic.DorbevoOptions.SetStackAllocatedTypes(new List<StackAllocatedType> { new StackAllocatedType("Foo", true, false, false) });

		OpenOptionDialog(window, "Additional Stack Allocation Types");
		winAdditionalStackAllocationTypes dialog = GuiTestApp.Open<winAdditionalStackAllocationTypes>();
		GuiTestApp.Find<DataGrid>(dialog, "grdAdditionalStackAllocationTypes").SelectedIndex = 0;
		// Edit works on the selected row, so SelectedIndex must be set first. The item dialog
		// opens with the edit title and the entry's flags.
		GuiTestApp.Click(dialog, "cmdEdit");
		winAdditionalStackAllocationTypeItem item = GuiTestApp.Open<winAdditionalStackAllocationTypeItem>();
		Assert.Equal("Edit Additional Stack Allocation Type", item.Title);
		Assert.True(GuiTestApp.Find<CheckBox>(item, "chkValueParametersAreConst").IsChecked);
		GuiTestApp.Find<TextBox>(item, "txtFullyQualifiedType").Text = "Bar";
		GuiTestApp.Click(item, "cmdOK");
		GuiTestApp.Click(dialog, "cmdOK");

		// The rename replaces the entry rather than adding one, and the flag not touched in the
		// dialog keeps its value.
		StackAllocatedType stored = Assert.Single(JavaToCPlusLogic.DorbevoOptions.StackAllocatedTypes);
		Assert.Equal("Bar", stored._type);
		Assert.True(stored._byValParametersAreConst);
	}

	/// <summary>
	/// Delete removes the row only from the dialog's own list. Cancel drops that change, so the
	/// stored list still holds Foo.
	/// </summary>
	[AvaloniaFact]
	public void StackAllocationTypesCancelKeepsADeletedType()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		JavaToCPlusLogic.DorbevoOptions.SetStackAllocatedTypes(new List<StackAllocatedType> { new StackAllocatedType("Foo", false, false, false) });

		OpenOptionDialog(window, "Additional Stack Allocation Types");
		winAdditionalStackAllocationTypes dialog = GuiTestApp.Open<winAdditionalStackAllocationTypes>();
		DataGrid grid = GuiTestApp.Find<DataGrid>(dialog, "grdAdditionalStackAllocationTypes");
		grid.SelectedIndex = 0;
		GuiTestApp.Click(dialog, "cmdDelete");
		Assert.Empty(grid.ItemsSource.Cast<object>());
		GuiTestApp.Click(dialog, "cmdCancel");

		Assert.Equal("Foo", Assert.Single(JavaToCPlusLogic.DorbevoOptions.StackAllocatedTypes)._type);
	}

	/// <summary>
	/// OK with an empty type name is refused with a message, and cancelling the item dialog then
	/// adds nothing to the grid.
	/// </summary>
	[AvaloniaFact]
	public void StackAllocationTypeItemRefusesAnEmptyType()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		OpenOptionDialog(window, "Additional Stack Allocation Types");
		winAdditionalStackAllocationTypes dialog = GuiTestApp.Open<winAdditionalStackAllocationTypes>();
		GuiTestApp.Click(dialog, "cmdAdd");
		winAdditionalStackAllocationTypeItem item = GuiTestApp.Open<winAdditionalStackAllocationTypeItem>();
		GuiTestApp.Click(item, "cmdOK");

		Assert.Equal("Enter a fully qualified type name.", CloseMessageBox("OK"));
		GuiTestApp.Click(item, "cmdCancel");
		Assert.Empty(GuiTestApp.Find<DataGrid>(dialog, "grdAdditionalStackAllocationTypes").ItemsSource.Cast<object>());
		GuiTestApp.Click(dialog, "cmdCancel");
	}

	/// <summary>
	/// The search runs as the text changes, so Settle is called before the match count is read.
	/// Open shows the dialog that holds the matching option. The find window is closed after the
	/// option dialog's OK, and the test then waits for noexcept(false) to appear in the reconverted
	/// output.
	/// </summary>
	[AvaloniaFact]
	public void SearchOptionDialogsOpensTheDialogHoldingTheOptionAndReconverts()
	{
		winMain window = ConvertedSnippet();

		GuiTestApp.Click(window, "tbSearchOptions");
		winFindInOptionDialogs find = GuiTestApp.Open<winFindInOptionDialogs>();
		GuiTestApp.Find<TextBox>(find, "txtSearch").Text = "noexcept";
		GuiTestApp.Settle();
		Assert.Equal("1 matching option", GuiTestApp.Find<Label>(find, "lblMatches").Content);
		GuiTestApp.Click(find, "cmdOpen");
		winMiscOptions dialog = GuiTestApp.Open<winMiscOptions>();
		GuiTestApp.Find<RadioButton>(dialog, "optNoExceptFalse").IsChecked = true;
		GuiTestApp.Click(dialog, "cmdOK");
		GuiTestApp.Click(find, "cmdClose");
		WaitFor(() => OutputText(window).Contains("noexcept(false)"));

		Assert.Equal(Options.ThrowsClauseConversion.NoExceptFalse, Options.OptionalThrows.ThrowsConversion);
		Assert.Contains("noexcept(false)", OutputText(window));
	}

	[AvaloniaFact]
	public void ExportedOptionsComeBackWithImport()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string file = Path.Combine(FileUtility.AppDataDirectoryPath, "exported.opt");
		Options.CPlusOptions.UseSmartPointers = false;

		// The option is changed after the export, so the import is seen to bring back false.
		FilePickers.WithPickedFile(file, () => GuiTestApp.Click(window, "mnuExportOptions"));
		Options.CPlusOptions.UseSmartPointers = true;
		FilePickers.WithPickedFile(file, () => GuiTestApp.Click(window, "mnuImportOptions"));
		// The overwrite question comes after the file is picked; its OK lets the import go on.
		Assert.Equal("The existing options will be overwritten - continue?", CloseMessageBox("OK"));

		Assert.Contains("<use_smart_pointers>false</use_smart_pointers>", File.ReadAllText(file));
		Assert.False(Options.CPlusOptions.UseSmartPointers);
	}

	[AvaloniaFact]
	public void ImportOfAFileThatIsNotAnOptionsFileSaysSo()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string file = Path.Combine(FileUtility.AppDataDirectoryPath, "notes.txt");
		File.WriteAllText(file, "not options");
		Options.CPlusOptions.UseSmartPointers = false;

		// The first box is accepted without being read; in the export test the box after picking a
		// file is the overwrite question. The second box reports the wrong format, and the option
		// set before keeps its value.
		FilePickers.WithPickedFile(file, () => GuiTestApp.Click(window, "mnuImportOptions"));
		CloseMessageBox("OK");

		Assert.Equal("The file selected is not in the format expected for Dorbevo options.", CloseMessageBox("OK"));
		Assert.False(Options.CPlusOptions.UseSmartPointers);
	}

	/// <summary>
	/// The backup is written to the picked file before the defaults are restored, so the file holds
	/// false while the live option is back to its default of true.
	/// </summary>
	[AvaloniaFact]
	public void BackupAndResetSavesTheOptionsThenRestoresTheDefaults()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string file = Path.Combine(FileUtility.AppDataDirectoryPath, "backup.opt");
		Options.CPlusOptions.UseSmartPointers = false;

		FilePickers.WithPickedFile(file, () => GuiTestApp.Click(window, "mnuBackupAndResetOptionsToDefault"));

		Assert.Contains("<use_smart_pointers>false</use_smart_pointers>", File.ReadAllText(file));
		Assert.True(Options.CPlusOptions.UseSmartPointers);
	}

	/// <summary>
	/// With no file picked there is no backup, so the reset is refused with a message and the
	/// options stay as set.
	/// </summary>
	[AvaloniaFact]
	public void BackupAndResetWithoutASavedFileKeepsTheOptions()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		Options.CPlusOptions.UseSmartPointers = false;

		GuiTestApp.Click(window, "mnuBackupAndResetOptionsToDefault");

		Assert.Equal("You must save your existing options before restoring the default settings.", CloseMessageBox("OK"));
		Assert.False(Options.CPlusOptions.UseSmartPointers);
	}

	[AvaloniaFact]
	public void ImportedStdAnyOptionChangesHowTheNextConversionWritesObject()
	{
		// The options file is written directly with UseStdAny false, then the live option is set
		// back to true, so the first conversion writes the Object field as std::any. After
		// importing the file, a second conversion must no longer use std::any.
		winMain window = GuiTestApp.OpenMainWindow();
		string file = Path.Combine(FileUtility.AppDataDirectoryPath, "no std any.opt");
		Options.CPlusOptions.UseStdAny = false;
		OptionsFile.SaveOptions(file);
		Options.CPlusOptions.UseStdAny = true;
		GuiTestApp.Find<TabControl>(window, "tabMain").SelectedIndex = 1;
		GuiTestApp.Find<TextBox>(window, "txtSnippetSource").Text = "public class Box\n{\n\tprivate Object item;\n}\n";
		GuiTestApp.Click(window, "cmdConvertSnippet");
		WaitFor(() => OutputText(window).Length > 0);
		Assert.Contains("std::any item;", OutputText(window));

		FilePickers.WithPickedFile(file, () => GuiTestApp.Click(window, "mnuImportOptions"));
		Assert.Equal("The existing options will be overwritten - continue?", CloseMessageBox("OK"));
		GuiTestApp.Click(window, "cmdConvertSnippet");
		WaitFor(() => !OutputText(window).Contains("std::any"));

		Assert.False(Options.CPlusOptions.UseStdAny);
		Assert.DoesNotContain("std::any", OutputText(window));
	}

	// The snippet box holds Snippet, converted.
	private static winMain ConvertedSnippet()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// Index 1 is the snippet tab. The source text is filled in before the convert button is
		// clicked.
		GuiTestApp.Find<TabControl>(window, "tabMain").SelectedIndex = 1;
		GuiTestApp.Find<TextBox>(window, "txtSnippetSource").Text = Snippet;
		GuiTestApp.Click(window, "cmdConvertSnippet");
		WaitFor(() => OutputText(window).Length > 0);
		return window;
	}

	/// <summary>
	/// A null Text becomes an empty string, so WaitFor conditions can call Length and Contains
	/// before any output exists.
	/// </summary>
	internal static string OutputText(winMain window) => GuiTestApp.Find<TextBox>(window, "txtSnippetOutput").Text ?? "";

	// The Conversion Options menu's items have no names; they are found by their captions.
	internal static void OpenOptionDialog(winMain window, string caption)
	{
		// Captions end in "...", so that is appended to the caption given before matching; First
		// throws if no item matches.
		MenuItem item = window.GetLogicalDescendants().OfType<MenuItem>().First(m => (m.Header as string) == caption + "...");
		// The click is raised on the item directly, so the menu never has to be opened.
		item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
		GuiTestApp.Settle();
	}

	// The open message box's text, after pressing its button.
	private static string CloseMessageBox(string button)
	{
		// Message boxes are of the base Window type itself, so the exact type check skips every
		// dialog derived from Window; Last picks the newest box.
		Window box = GuiTestApp.OpenWindows.Last(w => w.GetType() == typeof(Window));
		string text = box.GetLogicalDescendants().OfType<SelectableTextBlock>().First().Text;
		// The button is found by its caption. The text was read just before, while the box was
		// still open.
		box.GetLogicalDescendants().OfType<Button>().First(b => (b.Content as string) == button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		GuiTestApp.Settle();
		return text;
	}

	/// <summary>
	/// Makes up to 100 Settle calls, each of 20 dispatcher rounds with 5 ms sleeps, so it waits at
	/// most about 100 × 20 × 5 ms = 10 seconds plus job time. It returns silently on timeout and
	/// leaves the failure to the caller's assertions.
	/// </summary>
	internal static void WaitFor(Func<bool> condition)
	{
		for (int i = 0; i < 100 && !condition(); i++)
			GuiTestApp.Settle();
	}
}
