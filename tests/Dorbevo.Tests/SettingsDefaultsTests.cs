/*
 * Two tests on where the options are kept and what a new installation starts with. The first runs
 * the console program as a child process. Its HOME is an empty temp folder and its working folder
 * is a second temp folder that already holds a stray options file. The test checks the printed
 * output and that the working folder gained no file. The second points the library's app-data
 * folder at a fresh temp folder, loads options with no file present and checks two defaults. It
 * then converts a source folder with header modules switched on and expects one module file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// Where the programs keep their options, and the options a new installation starts with.
public class SettingsDefaultsTests
{
	[Fact]
	public void ConsoleStartedWithAnEmptyHomeKeepsNothingUnderTheStartFolder()
	{
		string home = Directory.CreateTempSubdirectory("dorbevo-home").FullName;
		string start = Directory.CreateTempSubdirectory("dorbevo-start").FullName;
		// An options file under the start folder, where the options went while ~/.config was missing.
		string stray = Path.Combine(start, AppCore.CurrentProductName, AppCore.CurrentProductName + OptionsFile.OPTIONS_FILE_EXTENSION);
		// The product-named subfolder must exist before the stray file can be written into it.
		Directory.CreateDirectory(Path.GetDirectoryName(stray));
		File.WriteAllText(stray, DorbevoOptions.ExportToXml);
		string java = Path.Combine(home, "Counter.java");
		File.WriteAllText(java, PipelineTests.CounterJava);

		// Only standard output is read, and the input is redirected so the child never reads the
		// test runner's console.
		var run = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = start };
		run.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "JavaToCPlusConsole.dll"));
		run.ArgumentList.Add(java);
		run.ArgumentList.Add(Path.Combine(home, "Counter.h"));
		run.Environment["HOME"] = home;
		// Removing the inherited value means the child has only the empty HOME to go by.
		run.Environment.Remove("XDG_CONFIG_HOME");
		using Process console = Process.Start(run);
		// Reading all output before WaitForExit keeps the child from blocking on a full output
		// pipe.
		string output = console.StandardOutput.ReadToEnd();
		console.WaitForExit();

		Assert.Contains("only available with the Premium Edition", output);
		// The exact one-element match proves the run wrote nothing anywhere under the start folder
		// and left the stray file in place.
		Assert.Equal(new[] { stray }, Directory.GetFiles(start, "*", SearchOption.AllDirectories));
	}

	[Fact]
	public async Task OptionsWithoutAFileAreTheHelpTextsDefaults()
	{
		// This is set before InitializeOptions, so the options are looked for in an empty folder
		// and the defaults apply.
		FileUtility.AppDataDirectoryPath = Directory.CreateTempSubdirectory("dorbevo").FullName;
		OptionsFile.InitializeOptions();
		Assert.Equal(".cpp", Options.MiscUtil.ModuleExtension);
		Assert.False(Options.Instance.AddIncludeStatementsForUnknownTypes);

		string root = Directory.CreateTempSubdirectory("dorbevo").FullName;
		string source = Path.Combine(root, "src"), target = Path.Combine(root, "out");
		Directory.CreateDirectory(source);
		File.WriteAllText(Path.Combine(source, "Counter.java"), PipelineTests.CounterJava);
		OutputStructure.HeaderModule = true;
		try
		{
			Assert.True(await FolderConverter.Convert(source, target, true, false));
		}
		finally
		{
			// HeaderModule is static and shared by every test, so it is reset even when the
			// conversion throws.
			OutputStructure.HeaderModule = false;
		}
		// There is exactly one file, and its .cpp name follows the default module extension
		// checked above.
		Assert.Equal(new[] { Path.Combine(target, "Counter.cpp") }, Directory.GetFiles(target));
		Assert.Contains("export module", File.ReadAllText(Path.Combine(target, "Counter.cpp")));
	}
}
