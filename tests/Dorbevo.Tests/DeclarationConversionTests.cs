using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// Declarations and types through the conversion as the snippet tab and a folder run call it.
public class DeclarationConversionTests
{
	// The header-only conversion of the Java text holds each of the present texts and none of the absent ones.
	internal static async Task AssertHeader(string java, string[] present, string[] absent)
	{
		DorbevoOptions.ClearOptions();
		OutputStructure.HeaderFilesOnly = true;
		try
		{
			string converted = (await ConversionEngine._ConvertString(java, "", false)).ConvertedCode;
			foreach (string text in present)
				Assert.Contains(text, converted);
			foreach (string text in absent)
				Assert.DoesNotContain(text, converted);
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
		}
	}

	[Fact]
	public async Task FieldsWithModifiersGoThroughTheFieldConverter()
	{
		await AssertHeader("import java.util.List;\nimport java.util.Map;\npublic class Zoo {\n    public static final double PI = 3.14159;\n    private Dog buddy;\n    private static int counter;\n    private long total = 5L;\n    private byte b;\n    private Map<String, List<Integer>> index;\n}\n",
			new[] { "static constexpr double PI = 3.14159;", "std::shared_ptr<Dog> buddy;", "static inline int counter = 0;", "long long total = 5L;", "signed char b = 0;", "std::unordered_map<std::wstring, std::vector<int>> index;" },
			new[] { "final", "shared_ptr<long long>" });
	}

	[Fact]
	public async Task ArraysBecomeVectors()
	{
		await AssertHeader("public class Arrays1 {\n    private int[] slots = new int[10];\n    private String[] names;\n    public int sum(int[] values, int n) {\n        int[] local = new int[n];\n        short[] pair = {1,2};\n        int[][] grid = new int[n][2];\n        return n;\n    }\n    public String[][] table() { return null; }\n}\n",
			new[] { "std::vector<int> slots = std::vector<int>(10);", "std::vector<std::wstring> names;", "std::vector<short> pair = {1, 2};", "sum(std::vector<int>& values, int n)", "std::vector<int> local(n);", "std::vector<std::vector<int>> grid = RectangularVectors::RectangularIntVector(n, 2);", "std::vector<std::vector<std::wstring>> table()" },
			new[] { "array<", "[]" });
	}

	// Without the vector option an array becomes a pointer; a plain declarator after an array one in the same
	// declaration keeps its own type, and an array one after a plain one its own pointer.
	[Fact]
	public async Task ArraysBecomePointersWithoutTheVectorOption()
	{
		DorbevoOptions.ClearOptions();
		Options.CPlusOptions.UseVectorsForArrays = false;
		OutputStructure.HeaderFilesOnly = true;
		try
		{
			string converted = (await ConversionEngine._ConvertString("public class Arrays2 {\n    private int x, y[], z;\n    private Dog d, ds[];\n    public int sum(int n) {\n        int a, b[] = new int[n], c = 5;\n        return c;\n    }\n}\n", "", false)).ConvertedCode;
			Assert.Contains("int* b = new int[n];", converted);
			Assert.Contains("\tint c = 5;", converted);
			Assert.Contains("int x = 0; int* y; int z = 0;", converted);
			Assert.Contains("std::shared_ptr<Dog> d; Dog** ds;", converted);
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
			DorbevoOptions.ClearOptions();
		}
	}

	[Fact]
	public async Task BasesArePublicAndSuperCallsBecomeInitializers()
	{
		DorbevoOptions.ClearOptions();
		OutputStructure.HeaderFilesOnly = false;
		string converted = (await ConversionEngine._ConvertString("public class Puppy extends Dog implements Cloneable, Runnable {\n    public Puppy(String name) {\n        super(name, 4);\n    }\n    public String sound() { String s = \"yip \" + super.sound(); return s; }\n}\n", "", false)).ConvertedCode;
		Assert.Contains("class Puppy : public Dog, public Cloneable, public Runnable", converted);
		Assert.Contains("Puppy::Puppy(const std::wstring& name) : Dog(name, 4)", converted);
		Assert.Contains("L\"yip \" + Dog::sound();", converted);
		Assert.DoesNotContain("super", converted);
	}

	[Fact]
	public async Task FolderRunKeepsEachFilesIncludesAndDropsMappedImports()
	{
		string root = Directory.CreateTempSubdirectory("dorbevo").FullName;
		string source = Path.Combine(root, "src"), target = Path.Combine(root, "out");
		Directory.CreateDirectory(source);
		File.WriteAllText(Path.Combine(source, "Animal.java"), "package zoo;\nimport java.util.List;\nimport java.util.ArrayList;\npublic abstract class Animal implements Comparable<Animal> {\n    private List<String> names = new ArrayList<String>();\n    public int compareTo(Animal other) { return 0; }\n}\n");
		File.WriteAllText(Path.Combine(source, "Plain.java"), "package zoo;\npublic class Plain {\n    private int x;\n    public int get() { return x; }\n}\n");
		DorbevoOptions.ClearOptions();
		Options.CPlusOptions.IncludeReferencedTypes = true;
		try
		{
			Assert.True(await FolderConverter.Convert(source, target, true, false));
		}
		finally
		{
			DorbevoOptions.ClearOptions();
		}

		string animalHeader = File.ReadAllText(Path.Combine(target, "Animal.h"));
		Assert.Contains("#include \"Comparable.h\"", animalHeader);
		Assert.Contains("public Comparable<std::shared_ptr<Animal>>", animalHeader);
		Assert.DoesNotContain("Comparable.h", File.ReadAllText(Path.Combine(target, "Plain.h")));
		Assert.DoesNotContain("java::util", File.ReadAllText(Path.Combine(target, "Animal.cpp")));
		Assert.DoesNotContain("java::util", animalHeader);
	}

	// A labelled continue goes to a label at the end of its loop's body (the break label follows the loop), and the
	// access labels of a class indented with spaces stand at the class's indentation.
	[Fact]
	public async Task LabelledContinueReachesItsLabelAndAccessLabelsAreNotIndented()
	{
		await AssertHeader("public class Grid {\n    private int count;\n    public int scan(int[][] grid) {\n        int found = 0;\n        outer:\n        for (int i = 0; i < grid.length; i++) {\n            for (int j = 0; j < count; j++) {\n                if (grid[i][j] < 0) {\n                    continue outer;\n                }\n                found++;\n            }\n        }\n        return found;\n    }\n}\n",
			new[] { "goto outer_continue;", "\t\t\touter_continue:;\r\n\t\t}\r\n\t\touter_break:", "{\r\nprivate:\r\n", "\r\npublic:\r\n" },
			new[] { " private:", " public:" });
	}

	// With "Add #include statements for unknown types" ticked, a field of an unknown type gets the type's header;
	// unticked (the default), it gets none.
	[Fact]
	public async Task UnknownFieldTypeIsIncludedOnlyWithTheOption()
	{
		const string java = "public class Holder {\n    private Foo foo;\n    public int get() { return 1; }\n}\n";
		DorbevoOptions.ClearOptions();
		Assert.DoesNotContain("Foo.h", (await ConversionEngine._ConvertString(java, "", false)).ConvertedCode);
		Options.CPlusOptions.IncludeReferencedTypes = true;
		try
		{
			Assert.Contains("#include \"Foo.h\"", (await ConversionEngine._ConvertString(java, "", false)).ConvertedCode);
		}
		finally
		{
			DorbevoOptions.ClearOptions();
		}
	}

	// A method of an enum is commented out with its body, and a bodiless one alone: the enum's closing brace and the
	// members after the enum stay code.
	[Fact]
	public async Task EnumMethodsAreCommentedOutWithTheirBodiesOnly()
	{
		await AssertHeader("public class Holder {\n    public enum Kind {\n        A, B;\n        public static Kind first() { return A; }\n        public abstract void go();\n    }\n    private int x;\n    public int get() { return x; }\n}\n",
			new[] { "//        \treturn A;", "\tint x = 0;", "virtual int get()" },
			new[] { "\t\t{\r\n\t\t\t}" });
	}

	// The samples of the snippet tab's Samples menu that convert to their expected text, but for the order of the
	// #include lines.
	[Theory]
	[InlineData(Sample.Arrays, false)]
	[InlineData(Sample.Arrays, true)]
	[InlineData(Sample.Casting, false)]
	[InlineData(Sample.Casting, true)]
	[InlineData(Sample.Interfaces, false)]
	[InlineData(Sample.Interfaces, true)]
	[InlineData(Sample.Inheritance, false)]
	[InlineData(Sample.Inheritance, true)]
	[InlineData(Sample.GenericClasses, false)]
	[InlineData(Sample.GenericClasses, true)]
	[InlineData(Sample.FunctionalInterfaces, false)]
	[InlineData(Sample.FunctionalInterfaces, true)]
	[InlineData(Sample.Enums, false)]
	[InlineData(Sample.Enums, true)]
	[InlineData(Sample.Collections, false)]
	[InlineData(Sample.Collections, true)]
	[InlineData(Sample.Locking, false)]
	[InlineData(Sample.Locking, true)]
	public async Task SampleConvertsToItsExpectedText(Sample sample, bool headerFilesOnly)
	{
		DorbevoOptions.ClearOptions();
		OutputStructure.HeaderFilesOnly = headerFilesOnly;
		try
		{
			Samples.GetSourceAndTarget(sample, out string source, out string expected, headerFilesOnly);
			string converted = (await ConversionEngine._ConvertString(source, "", false)).ConvertedCode;
			string[] Lines(string text) => text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(l => l.TrimEnd()).ToArray();
			bool IsInclude(string line) => line.StartsWith("#include", StringComparison.Ordinal);
			Assert.Equal(Lines(expected).Where(l => !IsInclude(l)), Lines(converted).Where(l => !IsInclude(l)));
			Assert.Equal(Lines(expected).Where(IsInclude).Order(), Lines(converted).Where(IsInclude).Order());
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
		}
	}
}
