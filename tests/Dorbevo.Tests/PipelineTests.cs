/*
 * Runs the conversion library directly: ConversionLogic for a header and cpp pair,
 * ConversionEngine._ConvertString for one text, FolderConverter.Convert for a tree of files, and
 * OptionsFile for saving and importing options. The tests share static options such as
 * OutputStructure.HeaderFilesOnly, and the two header-only tests set it back in finally blocks.
 * CounterJava is also used by other test classes.
 */
using System.IO;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorbevo.Tests;

// The conversion runs through the library's passes as the console and the desktop program call them.
public class PipelineTests
{
	/// <summary>
	/// Holds a package, a constructor, a loop, a String field with an initializer and a println,
	/// each mapped to a C++ form asserted below.
	/// </summary>
	internal const string CounterJava = "package demo;\npublic class Counter {\n    private int count;\n    private String name = \"counter\";\n    public Counter(int start) {\n        count = start;\n    }\n    public int next() {\n        for (int i = 0; i < 3; i++) {\n            count++;\n        }\n        System.out.println(name);\n        return count;\n    }\n}\n";

	[Fact]
	public void JavaClassBecomesHeaderAndCppFile()
	{
		// Both output switches are set explicitly so this test does not depend on what an earlier
		// test left.
		OutputStructure.HeaderFilesOnly = false;
		OutputStructure.HeaderModule = false;
		var logic = new ConversionLogic(CounterJava, false, "Counter", "", true);
		logic.ConvertSnippetWithHeaderAndCppFile();

		string header = logic.convertedHeaderCode;
		Assert.Contains("#pragma once", header);
		Assert.Contains("class Counter", header);
		// An int field without an initializer gets "= 0", and a String becomes std::wstring with a
		// wide literal.
		Assert.Contains("int count = 0;", header);
		Assert.Contains("std::wstring name = L\"counter\";", header);
		Assert.Matches(@"\n\s*Counter\(int start\);", header);
		Assert.Contains("int next();", header);

		string cpp = logic.convertedCppCode;
		Assert.Contains("#include \"Counter.h\"", cpp);
		// The constructor is defined with its class qualifier and one tab of indent, with either
		// line end accepted.
		Assert.Matches(@"\n\tCounter::Counter\(int start\)\r?\n\t\{\r?\n\t\tcount = start;", cpp);
		Assert.Contains("int Counter::next()", cpp);
		Assert.Contains("for (int i = 0; i < 3; i++)", cpp);
		// println becomes a write to std::wcout followed by std::endl.
		Assert.Contains("std::wcout << name << std::endl;", cpp);
	}

	[Fact]
	public async Task HeaderFilesOnlyGivesOneTextWithTheBodies()
	{
		OutputStructure.HeaderFilesOnly = true;
		try
		{
			string converted = (await ConversionEngine._ConvertString(CounterJava, "Counter.java", false)).ConvertedCode;
			// With header files only, no cpp section marker appears and the constructor body stays
			// in the single text.
			Assert.DoesNotContain(".cpp file code", converted);
			Assert.Contains("class Counter", converted);
			Assert.Contains("count = start;", converted);
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
		}
	}

	[Fact]
	public async Task QualifiedTypeArgumentIsWrappedWhole()
	{
		OutputStructure.HeaderFilesOnly = true;
		try
		{
			string converted = (await ConversionEngine._ConvertString("import java.util.*;\npublic class Names {\n    private ArrayList<Exception> names = new ArrayList<Exception>();\n}\n", "Names.java", false)).ConvertedCode;
			// Exception maps to std::runtime_error, and the whole mapped type goes inside
			// std::shared_ptr within the vector.
			Assert.Contains("std::vector<std::shared_ptr<std::runtime_error>> names", converted);
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
		}
	}

	[Fact]
	public async Task EmptyInputConvertsToNothing()
	{
		// Empty source and file name give output that is empty once trimmed.
		Assert.Equal("", (await ConversionEngine._ConvertString("", "", false)).ConvertedCode.Trim());
	}

	[Fact]
	public async Task FolderConversionKeepsTheSubFolders()
	{
		string root = Directory.CreateTempSubdirectory("dorbevo").FullName;
		string source = Path.Combine(root, "src"), target = Path.Combine(root, "out");
		Directory.CreateDirectory(Path.Combine(source, "shapes"));
		File.WriteAllText(Path.Combine(source, "Counter.java"), CounterJava);
		File.WriteAllText(Path.Combine(source, "shapes", "Square.java"), "package demo.shapes;\npublic class Square {\n    private int side;\n    public int area() {\n        return side * side;\n    }\n}\n");

		Assert.True(await FolderConverter.Convert(source, target, true, false));

		Assert.Contains("class Counter", File.ReadAllText(Path.Combine(target, "Counter.h")));
		Assert.Contains("Counter::next()", File.ReadAllText(Path.Combine(target, "Counter.cpp")));
		// The shapes subfolder of the source is kept under the target.
		Assert.Contains("class Square", File.ReadAllText(Path.Combine(target, "shapes", "Square.h")));
		Assert.Contains("#include \"Square.h\"", File.ReadAllText(Path.Combine(target, "shapes", "Square.cpp")));
		// No .tmp files remain anywhere in the target after the run.
		Assert.Empty(Directory.GetFiles(target, "*.tmp", SearchOption.AllDirectories));
	}

	[Fact]
	public async Task FolderConversionRefusesATargetInsideTheSource()
	{
		string source = Directory.CreateTempSubdirectory("dorbevo").FullName;
		File.WriteAllText(Path.Combine(source, "Counter.java"), CounterJava);
		// The target lies inside the source, so the run returns false and creates no target
		// folder.
		Assert.False(await FolderConverter.Convert(source, Path.Combine(source, "out"), true, false));
		Assert.False(Directory.Exists(Path.Combine(source, "out")));
	}

	[Fact]
	public void OptionsFileCarriesAnOptionAndRefusesOtherFiles()
	{
		string folder = Directory.CreateTempSubdirectory("dorbevo").FullName;
		string optionsFile = Path.Combine(folder, "mine.opt");
		// A non-default module extension is saved so its round trip can be seen.
		Options.CPlusOptions.ModuleExtension = ".cppm";
		OptionsFile.SaveOptions(optionsFile);
		DorbevoOptions.ClearOptions();
		// ClearOptions brings the extension back to the default ".cpp".
		Assert.Equal(".cpp", Options.CPlusOptions.ModuleExtension);

		Assert.True(OptionsFile.ImportOptionsFile(optionsFile));
		Assert.Equal(".cppm", Options.CPlusOptions.ModuleExtension);

		string textFile = Path.Combine(folder, "mine.txt");
		File.Copy(optionsFile, textFile);
		DorbevoOptions.ClearOptions();
		// The same content under a .txt name is refused, leaving the default in place.
		Assert.False(OptionsFile.ImportOptionsFile(textFile));
		Assert.Equal(".cpp", Options.CPlusOptions.ModuleExtension);
	}
}
