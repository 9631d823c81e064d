/*
 * Each test starts from GuiTestApp.OpenMainWindow, which closes earlier windows and loads
 * preferences from a fresh temporary folder, so a preference set here, such as the launcher
 * command, reaches only that test. Controls are found by name in the logical tree and clicked by
 * raising their Click routed event. Settle then runs the dispatcher queue, so any window the
 * handler opened is in OpenWindows. Dialogs are fetched with Open<T>, the newest open window of
 * that type, and a null from it after a close shows that the window really closed. Launched
 * addresses are checked by reading the file that a shell script appends to.
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Xunit;

namespace Dorbevo.Tests.Gui;

// The Help menu and the edition, driven through the main window. Web pages go to a launcher that
// only writes down what it was given, never to a browser.
public class HelpAndEditionTests
{
	[AvaloniaFact]
	public void AboutOpensWithTheFreeEditionLines()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "mnuAbout");

		// Open<winAbout> returns null if the menu handler showed no dialog, so a failure here
		// shows up as a null reference on the next line.
		winAbout about = GuiTestApp.Open<winAbout>();
		Assert.Equal("About Dorbevo", about.Title);
		Assert.Equal("Dorbevo - Free Edition (version 26.1.1513)", GuiTestApp.Find<Label>(about, "lblProductAndVersionNumber").Content);
		Assert.StartsWith("Copyright © ", (string)GuiTestApp.Find<Label>(about, "lblCopyright").Content);
		Assert.False(GuiTestApp.Find<TextBox>(about, "txtRegCode").IsVisible);
		Assert.False(GuiTestApp.Find<Label>(about, "lblLicenseExpiry").IsVisible);
		Assert.False(GuiTestApp.Find<TextBox>(about, "txtOrderNumber").IsVisible);
		GuiTestApp.Click(about, "cmdClose");
		Assert.Null(GuiTestApp.Open<winAbout>());
	}

	/// <summary>
	/// Both fields are filled, so the form's own checks pass and the refusal comes from the server
	/// check. The window still has its free-edition title and its menu item and toolbar button for
	/// upgrading afterwards.
	/// </summary>
	[AvaloniaFact]
	public void RegistrationIsRefusedAndTheTitleStillSaysFreeEdition()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "mnuUpgrade");
		winRegDetails registration = GuiTestApp.Open<winRegDetails>();
		GuiTestApp.Find<TextBox>(registration, "txtOrderNumber").Text = "123456";
		GuiTestApp.Find<TextBox>(registration, "txtRegistrationCode").Text = "ABCD-EFGH-IJKL";
		GuiTestApp.Click(registration, "cmdOK");

		// The refusal is written into the dialog's own txtMessage rather than a separate message
		// box, and Proceed stays false.
		Assert.Equal("The registration could not be confirmed by the licence server.", GuiTestApp.Find<TextBlock>(registration, "txtMessage").Text);
		Assert.False(registration.Proceed);
		GuiTestApp.Click(registration, "cmdCancel");
		Assert.Equal("Dorbevo (Free Edition)", window.Title);
		Assert.True(GuiTestApp.Find<MenuItem>(window, "mnuUpgrade").IsVisible);
		Assert.True(GuiTestApp.Find<Button>(window, "tbUpgrade").IsVisible);
	}

	/// <summary>
	/// Empty fields are checked one at a time, in order. With both empty only the order number is
	/// asked for, and once it is filled the code is asked for; the server is never reached.
	/// </summary>
	[AvaloniaFact]
	public void RegistrationAsksForTheOrderNumberAndTheCodeBeforeAskingTheServer()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "tbUpgrade");
		winRegDetails registration = GuiTestApp.Open<winRegDetails>();
		TextBlock message = GuiTestApp.Find<TextBlock>(registration, "txtMessage");
		GuiTestApp.Click(registration, "cmdOK");
		Assert.Equal("Enter the order number.", message.Text);
		GuiTestApp.Find<TextBox>(registration, "txtOrderNumber").Text = "123456";
		GuiTestApp.Click(registration, "cmdOK");
		Assert.Equal("Enter the registration code.", message.Text);
		GuiTestApp.Click(registration, "cmdCancel");
		Assert.Equal("Dorbevo (Free Edition)", window.Title);
	}

	/// <summary>
	/// The help window takes the main window's title. Its text is matched at both ends and at one
	/// line in between, and the first line is followed by "\n\n".
	/// </summary>
	[AvaloniaFact]
	public void CommandLineHelpHoldsThePremiumOnlyLine()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "mnuCommandLineConversion");

		winHelp help = GuiTestApp.Open<winHelp>();
		Assert.Equal(window.Title, help.Title);
		string text = GuiTestApp.Find<SelectableTextBlock>(help, "txtHelp").Text;
		Assert.StartsWith("Command line conversion is only available with the Premium Edition of Dorbevo.\n\n", text);
		Assert.Contains("the path of the converted C++ header file.", text);
		Assert.EndsWith("Options imported from an options file apply to that conversion only.", text);
		GuiTestApp.Click(help, "cmdClose");
		Assert.Null(GuiTestApp.Open<winHelp>());
	}

	/// <summary>
	/// The help shown depends on the selected tab: index 0 gives the folder help and index 1 gives
	/// the snippet help.
	/// </summary>
	[AvaloniaFact]
	public void EachTabHasItsHelp()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "tbHelp");
		winHelp help = GuiTestApp.Open<winHelp>();
		Assert.Equal("Folder Conversion", help.Title);
		Assert.StartsWith("The Folder Converter tab", GuiTestApp.Find<SelectableTextBlock>(help, "txtHelp").Text);
		GuiTestApp.Click(help, "cmdClose");

		// Settle lets the tab change be processed before tbHelp reads which tab is selected.
		GuiTestApp.Find<TabControl>(window, "tabMain").SelectedIndex = 1;
		GuiTestApp.Settle();
		GuiTestApp.Click(window, "tbHelp");
		help = GuiTestApp.Open<winHelp>();
		Assert.Equal("Snippet Conversion", help.Title);
		Assert.StartsWith("The Snippet Converter tab converts the Java code", GuiTestApp.Find<SelectableTextBlock>(help, "txtHelp").Text);
		GuiTestApp.Click(help, "cmdClose");
	}

	/// <summary>
	/// Opened from the menu, the agreement is only shown: its accept button is hidden, unlike at
	/// first start where OpenMainWindow clicks it. Closing it leaves the main window up.
	/// </summary>
	[AvaloniaFact]
	public void LicenseAgreementOpensFromTheMenu()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "mnuEULA");

		winEUA agreement = GuiTestApp.Open<winEUA>();
		Assert.Equal("Dorbevo End-User License Agreement", agreement.Title);
		Assert.StartsWith("Dorbevo Free Edition - End-User License Agreement", GuiTestApp.Find<TextBox>(agreement, "txtAgreement").Text);
		Assert.False(GuiTestApp.Find<Button>(agreement, "cmdAccept").IsVisible);
		GuiTestApp.Click(agreement, "cmdClose");
		Assert.Null(GuiTestApp.Open<winEUA>());
		Assert.True(window.IsVisible);
	}

	/// <summary>
	/// The diagnostics text begins with the edition and build date, then lists the startup steps,
	/// and must include the main window's OnOpened step.
	/// </summary>
	[AvaloniaFact]
	public void DiagnosticsShowTheEditionAndTheStartupSequence()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		GuiTestApp.Click(window, "mnuDiagnostics");

		winDiagnostics diagnostics = GuiTestApp.Open<winDiagnostics>();
		string text = GuiTestApp.Find<TextBox>(diagnostics, "txtDiagnostics").Text;
		Assert.StartsWith("Dorbevo (Free Edition)\nBuild date: ", text);
		Assert.Contains("\n\nStartup sequence:\n", text);
		Assert.Contains("+ main window OnOpened", text);
		GuiTestApp.Click(diagnostics, "cmdClose");
	}

	/// <summary>
	/// Each click runs the recording script once with the address as its argument. The test expects
	/// the site address first, then the support page, in the same order as the clicks.
	/// </summary>
	[AvaloniaFact]
	public void WebSiteAndContactSupportGoToTheLauncher()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string launched = UseRecordingLauncher();

		GuiTestApp.Click(window, "mnuWebsite");
		GuiTestApp.Click(window, "mnuContactSupport");

		Assert.Equal(new[] { "https://www.brightfieldcodeworks.com", "https://www.brightfieldcodeworks.com/support" }, WaitForLines(launched, 2));
	}

	/// <summary>
	/// After launching the download page the free edition hides the main window, and no premium
	/// renewal window opens in its place.
	/// </summary>
	[AvaloniaFact]
	public void GetTheNewestVersionOpensTheDownloadPageAndClosesTheFreeEdition()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		string launched = UseRecordingLauncher();

		GuiTestApp.Click(window, "mnuUpdates");

		Assert.Equal(new[] { "https://www.brightfieldcodeworks.com/dorbevo" }, WaitForLines(launched, 1));
		Assert.False(window.IsVisible);
		Assert.Null(GuiTestApp.Open<winPremiumEditionRenewal>());
	}

	[AvaloniaFact]
	public void ALauncherThatCannotStartIsReported()
	{
		winMain window = GuiTestApp.OpenMainWindow();
		// The launcher path names a file that does not exist in the fresh data folder, so starting
		// it fails.
		MyPreferences.PutString("launcher_command", Path.Combine(FileUtility.AppDataDirectoryPath, "no-such-launcher"));

		GuiTestApp.Click(window, "mnuWebsite");

		// The error box is taken as the last opened window, so it must be the newest window after
		// the click. Its text holds the address followed by the error after the colon.
		Window message = GuiTestApp.OpenWindows.Last();
		Assert.Equal("Dorbevo", message.Title);
		Assert.StartsWith("Dorbevo could not open https://www.brightfieldcodeworks.com: ", message.GetLogicalDescendants().OfType<SelectableTextBlock>().First().Text);
		message.Close();
	}

	// Points the launcher at a script that writes each item it is given to a file; returns the file.
	private static string UseRecordingLauncher()
	{
		string folder = FileUtility.AppDataDirectoryPath;
		string launched = Path.Combine(folder, "launched.txt");
		string script = Path.Combine(folder, "record-launch.sh");
		// The script appends its first argument as one line to launched.txt, whose full path is
		// written into the script; >> keeps the lines of earlier launches.
		File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> \"" + launched + "\"\n");
		// Without the execute bit the script could not be run. File.SetUnixFileMode is not
		// supported on Windows, so these tests need a Unix-like system.
		File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		// The data folder is new for each test, so this preference lasts only until the next
		// OpenMainWindow reloads preferences.
		MyPreferences.PutString("launcher_command", script);
		return launched;
	}

	/// <summary>
	/// Polls every 25 ms, up to 200 times (about 5 seconds), until the file exists and has at least
	/// count lines. On timeout it returns the lines there are, or an empty array, so the caller's
	/// assertion shows what was recorded.
	/// </summary>
	private static string[] WaitForLines(string file, int count)
	{
		for (int i = 0; i < 200 && (!File.Exists(file) || File.ReadAllLines(file).Length < count); i++)
			System.Threading.Thread.Sleep(25);
		return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
	}
}
