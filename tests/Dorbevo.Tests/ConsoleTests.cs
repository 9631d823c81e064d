/*
 * Runs the console's conversion paths in-process against a Java source written to a temporary
 * folder, and checks the files or console text they produce. Each test starts with a fresh folder,
 * app-data path and cleared options, because the options and the imported-options flag are static
 * and would otherwise carry over between tests. Console output and input are swapped for in-memory
 * writers and readers and put back afterwards. One test starts the built console as a separate
 * process to reach the path its Main takes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using JavaToCPlusConsole;
using ConsoleProgram = JavaToCPlusConsole.Program;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// The console's jobs, run behind its licence check (Program.Main ends a Free Edition run before them).
public class ConsoleTests
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own temporary folder.
	/// </summary>
	private readonly string folder = Directory.CreateTempSubdirectory("dorbevo").FullName;

	public ConsoleTests()
	{
		FileUtility.AppDataDirectoryPath = Path.Combine(folder, "appdata");
		Directory.CreateDirectory(FileUtility.AppDataDirectoryPath);
		DorbevoOptions.ClearOptions();
		ConsoleCommon._importedOptions = false;
	}

	private string WriteJava(string relativePath)
	{
		string path = Path.Combine(folder, relativePath);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// Every file written here holds the same Counter source, whatever its path.
		File.WriteAllText(path, PipelineTests.CounterJava);
		return path;
	}

	/// <summary>
	/// Console.Out is put back in finally, so a failing run cannot leave later tests writing into
	/// this StringWriter.
	/// </summary>
	private static async Task<string> Output(Func<Task> run)
	{
		var writer = new StringWriter();
		TextWriter original = Console.Out;
		Console.SetOut(writer);
		try
		{
			await run();
		}
		finally
		{
			Console.SetOut(original);
		}
		return writer.ToString();
	}

	[Fact]
	public async Task FileBecomesHeaderAndCppFile()
	{
		string target = Path.Combine(folder, "out", "Counter.h");
		Directory.CreateDirectory(Path.GetDirectoryName(target));
		// A target ending in .h also gets a .cpp file of the same name beside it.
		await ConsoleProgram.PerformCommandLineConversion(new[] { WriteJava("Counter.java"), target });

		Assert.Contains("class Counter", File.ReadAllText(target));
		string cpp = File.ReadAllText(Path.ChangeExtension(target, ".cpp"));
		Assert.Contains("#include \"Counter.h\"", cpp);
		Assert.Contains("Counter::next()", cpp);
	}

	[Fact]
	public async Task FolderIsConverted()
	{
		WriteJava(Path.Combine("src", "Counter.java"));
		// Given a folder, the Java file in it becomes a header and a source file of the same base
		// name in the target folder.
		await ConsoleProgram.PerformCommandLineConversion(new[] { Path.Combine(folder, "src"), Path.Combine(folder, "target") });

		Assert.True(File.Exists(Path.Combine(folder, "target", "Counter.h")));
		Assert.True(File.Exists(Path.Combine(folder, "target", "Counter.cpp")));
	}

	[Fact]
	public async Task OptionsFileArgumentIsImportedAndNotCounted()
	{
		OutputStructure.HeaderFilesOnly = true;
		string optionsFile = Path.Combine(folder, "headers only.opt");
		OptionsFile.SaveOptions(optionsFile);
		// Options are cleared after saving, so HeaderFilesOnly can only come back through
		// importing the file given as the third argument; its path holds a space.
		DorbevoOptions.ClearOptions();
		string target = Path.Combine(folder, "Counter.h");
		string[] arguments = { WriteJava("Counter.java"), target, optionsFile };

		Assert.True(await ConsoleCommon.InitializeConsoleApp(arguments));
		Assert.True(ConsoleCommon._importedOptions);
		await ConsoleProgram.PerformCommandLineConversion(arguments);

		Assert.Contains("count = start;", File.ReadAllText(target));
		// With headers only, the method bodies land in the header and no .cpp file is written.
		Assert.False(File.Exists(Path.ChangeExtension(target, ".cpp")));
	}

	// Post-conversion rules run once each, in the order of the list: Beta -> Gamma above Alpha -> Beta leaves Beta.
	[Fact]
	public async Task PostConversionRulesRunOnceInTheirOrder()
	{
		// Beta becomes Gamma first, then Alpha becomes Beta; if the rules ran again or in the
		// other order, the class would end up named Gamma.
		DorbevoOptions.SetStringReplacements(new() { new FindReplaceOption("Beta", "Gamma", true, true, true, false, false, false, false), new FindReplaceOption("Alpha", "Beta", true, true, true, false, false, false, false) });
		string source = Path.Combine(folder, "Alpha.java");
		File.WriteAllText(source, "public class Alpha {\n    public int alpha() {\n        return 1;\n    }\n}\n");
		string target = Path.Combine(folder, "Alpha.h");
		await ConsoleProgram.PerformCommandLineConversion(new[] { source, target });

		Assert.Contains("class Beta", File.ReadAllText(target));
		Assert.Contains("int Beta::alpha()", File.ReadAllText(Path.ChangeExtension(target, ".cpp")));
	}

	[Fact]
	public async Task UnreadableOptionsFileStopsTheStart()
	{
		string optionsFile = Path.Combine(folder, "broken.opt");
		File.WriteAllText(optionsFile, "not options");
		// Text that is not an options file makes initialization return false and print the import
		// message.
		string output = await Output(async () => Assert.False(await ConsoleCommon.InitializeConsoleApp(new[] { "a", "b", optionsFile })));
		Assert.Contains("could not be imported", output);
	}

	[Fact]
	public async Task LoopRunsQuotedCommandsUntilExit()
	{
		string source = WriteJava(Path.Combine("with space", "Counter.java"));
		string target = Path.Combine(folder, "with space", "Out.h");
		TextReader original = Console.In;
		// Paths holding spaces are quoted; the exit line ends the loop, so the third command never
		// runs, which the missing .never file confirms.
		Console.SetIn(new StringReader($"\"{source}\" \"{target}\"\nexit\n\"{source}\" \"{target}.never\"\n"));
		try
		{
			await ConsoleCommon.ConsoleLoop();
		}
		finally
		{
			Console.SetIn(original);
		}

		Assert.True(File.Exists(target));
		Assert.False(File.Exists(target + ".never"));
	}

	[Fact]
	public async Task WrongArgumentsGetTheUsageMessages()
	{
		// One argument is below the accepted two or three, and a first argument that names no
		// existing file or folder gets its own message.
		Assert.Contains("Expected 2 or 3 arguments.", await Output(() => ConsoleProgram.PerformCommandLineConversion(new[] { "one" })));
		Assert.Contains("The first argument should be a folder or a file.", await Output(() => ConsoleProgram.PerformCommandLineConversion(new[] { Path.Combine(folder, "missing.java"), "x.h" })));
	}

	[Fact]
	public void FreeEditionRefusesCommandLineConversion()
	{
		string target = Path.Combine(folder, "Refused.h");
		// The built console runs as its own process so that its Main runs; both streams are
		// redirected and HOME points into the test folder.
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "JavaToCPlusConsole.dll"));
		start.ArgumentList.Add(WriteJava("Counter.java"));
		start.ArgumentList.Add(target);
		start.Environment["HOME"] = folder;
		using Process console = Process.Start(start);
		string output = console.StandardOutput.ReadToEnd();
		console.WaitForExit();

		Assert.Contains("only available with the Premium Edition", output);
		// The refusal must show in the output, in a non-zero exit code and in the absence of the
		// target file.
		Assert.NotEqual(0, console.ExitCode);
		Assert.False(File.Exists(target));
	}
}
