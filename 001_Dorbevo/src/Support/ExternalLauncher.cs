using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using LorriVik;

/// <summary>
/// Opens folders, programs and web pages with the system's launcher: the program associated with
/// the item opens it (on Windows the shell, on Linux xdg-open, on macOS open). A launcher of the
/// user's choice can take its place (LauncherCommand).
/// </summary>
internal static class ExternalLauncher
{
	/// <summary>
	/// The address of the product's web site, a preference so that it can be pointed elsewhere.
	/// </summary>
	public static string WebsiteHomePage => MyPreferences.GetString("website_home_page", "https://www.brightfieldcodeworks.com");

	/// <summary>
	/// The program that opens folders, files and web pages in place of the system's launcher, given
	/// the item as its one argument; a preference, empty (the system's launcher) unless set.
	/// </summary>
	public static string LauncherCommand => MyPreferences.GetString("launcher_command", "");

	public static Task ViewDirectory(string folder) => OpenFolder(folder);

	public static Task OpenTargetFolderInWindowsExplorer(string folder) => OpenFolder(folder);

	/// <summary>
	/// Opens a solution or project file with the program associated with it.
	/// </summary>
	public static async Task OpenDotNetSolutionInVisualStudio(string solutionFile)
	{
		if (!File.Exists(solutionFile))
		{
			await Notification.ShowMessage("The file " + solutionFile + " was not found.");
			return;
		}
		await Launch(solutionFile);
	}

	/// <summary>
	/// The product's download page, where the newest build of the product can be had.
	/// </summary>
	public static Task OpenUpgradePage(ConverterProduct product) => Launch(WebsiteHomePage.TrimEnd('/') + "/" + Uri.EscapeDataString(ProductKind.ProgramDirectoryName(product).ToLowerInvariant()));

	public static Task GoToWebsiteHomePage(string address) => Launch(address);

	public static void ContactSupport() => _ = Launch(WebsiteHomePage.TrimEnd('/') + "/support");

	/// <summary>
	/// Starts a program file.
	/// </summary>
	public static void RunProgram(string programFile)
	{
		Process.Start(new ProcessStartInfo(programFile) { UseShellExecute = true, WorkingDirectory = Path.GetDirectoryName(programFile) ?? "" });
	}

	private static async Task OpenFolder(string folder)
	{
		if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
		{
			await Notification.ShowMessage("The folder " + folder + " was not found.");
			return;
		}
		await Launch(folder);
	}

	private static async Task Launch(string target)
	{
		try
		{
			string launcher = LauncherCommand;
			var startInfo = launcher.Length == 0 ? new ProcessStartInfo(target) { UseShellExecute = true } : new ProcessStartInfo(launcher) { ArgumentList = { target } };
			using (Process.Start(startInfo))
			{
			}
		}
		catch (Exception exception) when (exception is System.ComponentModel.Win32Exception || exception is InvalidOperationException || exception is PlatformNotSupportedException)
		{
			await Notification.ShowMessage(AppCore.CurrentProductName + " could not open " + target + ": " + exception.Message);
		}
	}
}
