/*
 * Converts short Java method bodies to C++ and checks fragments of the generated code. ConvertBody
 * wraps each body in a class Body1 that declares an int field `count`, runs a snippet conversion
 * and returns the C++ source text. Some tests change static converter options to reach other
 * outputs. They save each option first and restore it in a finally block, because the options are
 * shared by all tests. One test builds its own ConversionLogic because its source needs an import
 * above the class.
 */
using System.Linq;
using System.Text.RegularExpressions;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// Method bodies converted through the library's passes (ConversionLogic, as a folder run calls them).
public class StatementConversionTests
{
	/// <summary>
	/// Both OutputStructure flags are static, so they are cleared here to stop another test's
	/// settings from changing the output. Only the .cpp text is returned, not the header.
	/// </summary>
	private static string ConvertBody(string body)
	{
		OutputStructure.HeaderFilesOnly = false;
		OutputStructure.HeaderModule = false;
		// The `count` field gives each body a member to assign, which several assertions look for.
		var logic = new ConversionLogic("public class Body1 {\n    private int count;\n" + body + "\n}\n", false, "Body1", "", true);
		logic.ConvertSnippetWithHeaderAndCppFile();
		return logic.convertedCppCode;
	}

	[Fact]
	public void StatementsStartingWithBlockKeywordsAreConverted()
	{
		// Each statement in this body begins with a block keyword (if, else, throw, a label, for,
		// a cast, or a bare brace block), and each is checked to come through converted.
		string cpp = ConvertBody("    public static Body1 make() {\n        return new Body1();\n    }\n    public int run(String s, int n, double d) {\n        if (s.equals(\"a\")) {\n            return 1;\n        } else if (s.equals(\"b\")) {\n            throw new RuntimeException(\"x\");\n        }\n        outer:\n        for (int i = 0; i < n; i++) {\n            if (i == 3) break outer;\n        }\n        int k = (int) d;\n        {\n            int b = 2;\n            k += b;\n        }\n        return k;\n    }");
		Assert.Contains("return std::make_shared<Body1>();", cpp);
		Assert.Contains("else if (s == L\"b\")", cpp);
		Assert.Contains("throw std::runtime_error(\"x\");", cpp);
		// A labeled Java break turns into a goto to a label built from the loop's label name plus
		// `_break`.
		Assert.Contains("goto outer_break;", cpp);
		Assert.Contains("int k = static_cast<int>(d);", cpp);
		Assert.Contains("int b = 2;", cpp);
	}

	[Fact]
	public void LambdasStringsAndPlaceholderTypesAreConverted()
	{
		// Besides the literal conversions, the body must leave no internal lambda placeholder and
		// no `CoreTemp` type name in the output.
		string cpp = ConvertBody("    public String run(int n, double x) {\n        Runnable r = () -> System.out.println(\"hi\");\n        String t = \"value: \" + n;\n        String v = String.valueOf(n);\n        String u = t.substring(2);\n        long m = Math.round(x);\n        return t + v + u + m;\n    }");
		Assert.DoesNotContain("DorbevoLambdaToken", cpp);
		Assert.Contains("std::wcout << L\"hi\" << std::endl;", cpp);
		Assert.Contains("L\"value: \" + std::to_wstring(n)", cpp);
		Assert.Contains("std::wstring v = std::to_wstring(n);", cpp);
		Assert.Contains("t.substr(2)", cpp);
		Assert.Contains("static_cast<long long>(std::round(x))", cpp);
		Assert.DoesNotContain("CoreTemp", cpp);

		// A nested lambda whose block closes on a line of its own keeps the arguments on the lines after it.
		cpp = ConvertBody("    public void run() {\n        register(x -> () ->\n        {\n            count = x;\n        }\n        , () ->\n        {\n        });\n    }\n    public void register(java.util.function.Function<Integer, Runnable> f, Runnable r) {\n    }");
		// Each lambda comes out on one line with a `[&]` capture, and the second argument stays in
		// the same call.
		Assert.Contains("{ [&] () { count = x; } }, [&] () { });", cpp);
	}

	// A try-with-resources with catch and finally: the catch and finally stay inside the resource's scope, which
	// closes after the finally block (then the method's block closes).
	[Fact]
	public void ResourceScopeClosesAfterTheCatchAndFinallyBlocks()
	{
		string cpp = ConvertBody("    public void read(String path) {\n        try (BufferedReader r = new BufferedReader(new FileReader(path))) {\n            count = 1;\n        } catch (IOException ex) {\n            count = 2;\n        } finally {\n            count = 3;\n        }\n    }");
		// Trimming each line and dropping blank ones means only the order of the code lines is
		// compared, not the indentation.
		string[] lines = cpp.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		// The last three braces close the finally block, then the resource scope, then the method.
		Assert.Equal(new[] { "count = 3;", "}", "}", "}" }, lines[^4..]);
		Assert.Contains("There is no C++ equivalent to the exception 'finally' clause:", cpp);
	}

	[Fact]
	public void LocalsAreDeletedOnlyWithRawPointersAndOnlyWhenOwned()
	{
		const string body = "    public int run(String s) {\n        StringBuilder sb = new StringBuilder();\n        sb.append(s);\n        String r = sb.toString();\n        try {\n            return Integer.parseInt(r);\n        } catch (NumberFormatException e) {\n            System.out.println(e.getMessage());\n        }\n        Body1 kept = new Body1();\n        take(kept);\n        return 0;\n    }\n    public void take(Body1 b) {\n    }";
		// With smart pointers, which is the setting when this check runs, no local gets a delete.
		Assert.DoesNotContain("delete", ConvertBody(body));

		bool smart = Options.CPlusOptions.UseSmartPointers;
		Options.CPlusOptions.UseSmartPointers = false;
		try
		{
			// With raw pointers, the StringBuilder is the owned local that is deleted.
			string cpp = ConvertBody(body);
			// There are two deletes of sb, and the next check requires one of them to sit directly
			// before `return 0;`.
			Assert.Equal(2, Regex.Matches(cpp, @"delete sb;").Count);
			Assert.Matches(@"\n\s*delete sb;\r?\n\s*return 0;", cpp);
			// Neither the caught exception nor `kept`, which is handed to take, gets a delete.
			Assert.DoesNotContain("delete e;", cpp);
			Assert.DoesNotContain("delete kept;", cpp);
		}
		finally
		{
			Options.CPlusOptions.UseSmartPointers = smart;
		}
	}

	[Fact]
	public void CollectionAndOptionalUsesFollowTheirGenericTypes()
	{
		// The body covers list add, set and get, map put, get and remove, a null check on an
		// Integer, an iterator loop and a loop on a Body1 that has its own hasNext.
		string cpp = ConvertBody("    public boolean run(String s) {\n        java.util.ArrayList<Integer> list = new java.util.ArrayList<Integer>();\n        list.add(1);\n        list.set(0, count);\n        java.util.HashMap<String, Integer> map = new java.util.HashMap<String, Integer>();\n        map.put(s, list.get(0));\n        Integer current = map.get(s);\n        if (current == null) {\n            current = 0;\n        }\n        map.remove(s);\n        java.util.Iterator<Integer> it = list.iterator();\n        while (it.hasNext()) {\n            count += it.next();\n        }\n        Body1 other = new Body1();\n        while (other.hasNext()) {\n            count++;\n        }\n        return map.isEmpty();\n    }\n    public boolean hasNext() {\n        return count < 3;\n    }");
		Assert.Contains("list.push_back(1);", cpp);
		Assert.Contains("list[0] = count;", cpp);
		Assert.Contains("map.emplace(s, list[0]);", cpp);
		// The Integer taken from the map is tested for null with a negation of the variable
		// itself.
		Assert.Contains("if (!current)", cpp);
		Assert.Contains("map.erase(s);", cpp);
		Assert.Contains("return map.empty();", cpp);
		// Only an iterator's hasNext loop steps the iterator.
		Assert.Contains("while (it != list.end())", cpp);
		Assert.Contains("it++;", cpp);
		// `other` is a Body1, so its hasNext loop is left without an increment.
		Assert.DoesNotContain("other++;", cpp);
	}

	// A condition broken at its "&&" with no spaces around them loses and repeats no character, with the
	// operators at the start of the lines or at their end.
	[Fact]
	public void BrokenConditionKeepsEachPieceWhole()
	{
		// Both settings are saved before this test changes them.
		bool breakLines = Options.ConverterOptions.BreakControlStructures;
		bool atStart = Options.ConverterOptions.BreakControlStructuresLogicalOpsAtStart;
		Options.ConverterOptions.BreakControlStructures = true;
		try
		{
			const string body = "    public void run(int a, int b, int c) {\n        if (a>0&&b>0&&c>0) {\n            count = 1;\n        }\n    }";
			Options.ConverterOptions.BreakControlStructuresLogicalOpsAtStart = true;
			// With operators at the start, each line after the first begins with `&&`.
			Assert.Matches(@"if \(a>0\r?\n\s*&&b>0\r?\n\s*&&c>0\)", ConvertBody(body));
			Options.ConverterOptions.BreakControlStructuresLogicalOpsAtStart = false;
			// With operators at the end, each `&&` stays on the line before the break.
			Assert.Matches(@"if \(a>0&&\r?\n\s*b>0&&\r?\n\s*c>0\)", ConvertBody(body));
		}
		finally
		{
			Options.ConverterOptions.BreakControlStructures = breakLines;
			Options.ConverterOptions.BreakControlStructuresLogicalOpsAtStart = atStart;
		}
	}

	// A text block line that ends in a quote and Java's line-continuation backslash is converted with the
	// rest of the method.
	[Fact]
	public void TextBlockLineEndingInQuoteAndContinuationIsConverted()
	{
		// Inside the Java text block, the line `He said "\` ends in a quote followed by a
		// continuation backslash.
		string cpp = ConvertBody("    public String run() {\n        String s = \"\"\"\n            He said \"\\\n            hello\" ok\n            \"\"\";\n        return s;\n    }");
		Assert.DoesNotContain("could not be converted", cpp);
		Assert.Contains("return s;", cpp);
	}

	[Fact]
	public void ContainsKeepsAWholeCallArgument()
	{
		string cpp = ConvertBody("    public boolean run(int n) {\n        java.util.ArrayList<Integer> list = new java.util.ArrayList<Integer>();\n        return list.contains(twice(n));\n    }\n    public int twice(int n) {\n        return n * 2;\n    }");
		// The whole call `twice(n)` is kept as the value passed to std::find.
		Assert.Contains("return std::find(list.begin(), list.end(), twice(n)) != list.end();", cpp);
	}

	[Fact]
	public void FormatWidthsPadWithSpacesUnlessZeroFilled()
	{
		string cpp = ConvertBody("    public String run(int n) {\n        return String.format(\"%5d|%-5d|%05d\", n, n, n);\n    }");
		// In this example, `%5d` becomes `{0:>5d}`, `%-5d` becomes `{1:<5d}` and `%05d` becomes
		// `{2:0>5d}`, with placeholder indexes numbered in argument order.
		Assert.Contains("std::format(\"{0:>5d}|{1:<5d}|{2:0>5d}\", n, n, n)", cpp);
	}

	[Fact]
	public void QualifiedOptionalFactoriesBecomeStdNames()
	{
		string cpp = ConvertBody("    public void run() {\n        java.util.Optional<Integer> e = java.util.Optional.empty();\n        java.util.Optional<Integer> p = java.util.Optional.of(3);\n    }");
		Assert.Contains("std::optional<int> e = std::nullopt;", cpp);
		Assert.Contains("std::optional<int> p = std::make_optional(3);", cpp);
	}

	[Fact]
	public void StaticallyImportedMathCallsAreConvertedButSameNamedLocalsStay()
	{
		// The static import has to come before the class, which the ConvertBody wrapper cannot
		// supply.
		var logic = new ConversionLogic("import static java.lang.Math.*;\npublic class Body1 {\n    public double run(double x, double y) {\n        double max = 0;\n        max = max(x, y);\n        return sqrt(max);\n    }\n}\n", false, "Body1", "", true);
		logic.ConvertSnippetWithHeaderAndCppFile();
		Assert.Contains("double max = 0;", logic.convertedCppCode);
		// The call `max(x, y)` is mapped to std::max, while the local variable also named `max`
		// keeps its name.
		Assert.Contains("max = std::max(x, y);", logic.convertedCppCode);
		Assert.Contains("return std::sqrt(max);", logic.convertedCppCode);
	}

	// A braceless if whose statement holds a one-line lambda gets braces around that statement alone, and the
	// statements after it stay outside the if.
	[Fact]
	public void BracelessStatementHoldingALambdaIsBracedAlone()
	{
		// The method `other` follows `run`, so the brace after `count = 1;` can only be the one
		// that closes `run`.
		string cpp = ConvertBody("    public void run(Runnable r, boolean c) {\n        if (c)\n            r = () -> System.out.println(\"x\");\n        count = 1;\n    }\n    public void other() {\n        count = 3;\n    }");
		string[] lines = cpp.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		int assignment = System.Array.IndexOf(lines, "count = 1;");
		// The line before `count = 1;` closes the if's new braces, and the line after it closes
		// the method.
		Assert.Equal(new[] { "}", "count = 1;", "}" }, lines[(assignment - 1)..(assignment + 2)]);
	}
}
