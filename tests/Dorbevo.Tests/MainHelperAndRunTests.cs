/*
 * Converts a Java class with a static main and checks the generated int main(argc, argv), which
 * collects the arguments as wide strings and calls the class's main, qualified by its package as a
 * namespace. The function is checked in a single-file conversion's header and at the end of a
 * folder conversion's cpp file, with CRLF line ends only, and turning off
 * Options.MiscUtil.GenerateMainFunction removes it. A second test moves the recorded runtime start
 * back six minutes and converts again.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// The C++ main() helper in folder and single-file conversions, and a conversion run after a pause.
public class MainHelperAndRunTests
{
	private const string InventoryJava = "public class Inventory {\n    private int count;\n    public void add(int n) {\n        count += n;\n    }\n    public static void main(String[] args) {\n        Inventory inv = new Inventory();\n        inv.add(3);\n    }\n}\n";

	/// <summary>
	/// The expected text uses CRLF line ends and puts the qualified class name before ::main.
	/// </summary>
	private static string MainCalling(string mainClass) =>
		"int main(int argc, char **argv)\r\n{\r\n\tstd::vector<std::wstring> args;\r\n\tfor (int i = 1; i < argc; i++)\r\n\t{\r\n\t\tstd::string arg = argv[i];\r\n\t\targs.push_back(std::wstring(arg.begin(), arg.end()));\r\n\t}\r\n\r\n\t" + mainClass + "::main(args);\r\n\treturn 0;\r\n}";

	private static string ConvertFile(string java)
	{
		var logic = new ConversionLogic(java, false, "Inventory", "", true);
		logic.ConvertSnippetWithHeaderAndCppFile();
		return logic.convertedHeaderCode;
	}

	[Fact]
	public async Task TheMainFunctionCallsItsClassesMainInTheFolderAndFileRunsAndFollowsItsOption()
	{
		string header = ConvertFile("package demo.app;\n" + InventoryJava);
		Assert.Contains(MainCalling("demo::app::Inventory"), header);
		// No carriage return may stand without a newline after it.
		Assert.DoesNotMatch("\r(?!\n)", header);

		// The target is the source path with " - C++" appended, a sibling folder.
		string source = Directory.CreateTempSubdirectory("dorbevo").FullName, target = source + " - C++";
		File.WriteAllText(Path.Combine(source, "Inventory.java"), InventoryJava);
		File.WriteAllText(Path.Combine(source, "Square.java"), "package shapes;\npublic class Square {\n    private int side;\n    public int area() {\n        return side * side;\n    }\n}\n");

		Assert.True(await FolderConverter.Convert(source, target, true, false));

		foreach (string file in new[] { "Inventory.h", "Square.h", "Square.cpp" })
			Assert.True(File.Exists(Path.Combine(target, file)), file);
		string cpp = File.ReadAllText(Path.Combine(target, "Inventory.cpp"));
		Assert.Contains("void Inventory::main(", cpp);
		// In the folder run the main function closes the cpp file; this class has no package, so
		// it is called unqualified.
		Assert.EndsWith(MainCalling("Inventory") + "\r\n", cpp);
		Assert.DoesNotMatch("\r(?!\n)", cpp);

		Options.MiscUtil.GenerateMainFunction = false;
		try
		{
			Assert.DoesNotContain("int main(", ConvertFile(InventoryJava));
		}
		finally
		{
			// The option is set back for the tests that follow.
			Options.MiscUtil.GenerateMainFunction = true;
		}
	}

	[Fact]
	public async Task AConversionStartedSixMinutesAfterThePreviousOneConverts()
	{
		Assert.Contains("class Counter", (await ConversionEngine._ConvertString(PipelineTests.CounterJava, "Counter.java", false)).ConvertedCode);

		// The runtime guard reads as if the previous conversion ended six minutes ago.
		typeof(ConversionNotes).GetField("_runtimeStart", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, Stopwatch.GetTimestamp() - 6 * 60 * Stopwatch.Frequency);

		Assert.Contains("class Counter", (await ConversionEngine._ConvertString(PipelineTests.CounterJava, "Counter.java", false)).ConvertedCode);
	}
}
