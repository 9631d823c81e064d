using System.IO;
using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// The analysis pass registers the types and members of every file before the main pass converts any.
public class RegistrationPassTests
{
	private static async Task<string> Convert(string java, string fileName) => (await ConversionEngine._ConvertString(java, fileName, false)).ConvertedCode;

	[Fact]
	public async Task MembersAreRegisteredForTheMainPass()
	{
		// Member access on fields follows their declared types.
		string fields = await Convert("public class Acc {\n    java.util.List<String> names;\n    Acc other;\n    int b;\n    public void run() {\n        names.add(\"q\");\n        int k = other.b;\n        other.run();\n    }\n}\n", "Acc.java");
		Assert.Contains("names.push_back(L\"q\");", fields);
		Assert.Contains("int k = other->b;", fields);
		Assert.Contains("other->run();", fields);

		// A method renamed through the naming-style option is renamed at its declaration and its calls.
		IdiomaticNaming.MethodNaming = LorriVik.NamingStyle.UpperCamelCase;
		try
		{
			string renamed = await Convert("public class Ren {\n    private int total;\n    public int getTotal() { return total; }\n    public void addTo(int n) { total = total + n; }\n    public void twice() {\n        addTo(2);\n        int t = getTotal();\n    }\n}\n", "Ren.java");
			Assert.Contains("int Ren::GetTotal()", renamed);
			Assert.Contains("void Ren::AddTo(int n)", renamed);
			Assert.Contains("AddTo(2);", renamed);
			Assert.Contains("int t = GetTotal();", renamed);
			Assert.DoesNotContain("getTotal", renamed);
		}
		finally
		{
			IdiomaticNaming.MethodNaming = LorriVik.NamingStyle.None;
		}
	}

	[Fact]
	public async Task NestedTypesAreQualifiedAndOnlyInnerClassesTakeTheOuterInstance()
	{
		string converted = await Convert("package inn;\npublic class Nest {\n    public static class Node {\n        public Node(int v) { }\n    }\n    public class Helper {\n        public Helper(int v) { }\n        int read() { return total + count; }\n    }\n    private int total;\n    private static int count;\n    static {\n        count = 0;\n    }\n    public enum Color { RED, GREEN }\n    private Color c = Color.RED;\n    public Color get() { return c; }\n    public void make() {\n        Node n = new Node(1);\n        Helper h = new Helper(2);\n    }\n}\n", "Nest.java");
		Assert.Contains("Nest::Color Nest::get()", converted);
		Assert.Contains("std::make_shared<Node>(1);", converted);
		Assert.Contains("std::make_shared<Helper>(shared_from_this(), 2);", converted);
		// An outer instance field is reached through outerInstance once, a static one by its name, also from the
		// static initializer's class, which sits among the members (in the namespace).
		Assert.Contains("return outerInstance->total + count;", converted);
		Assert.Contains("\n\t\tclass StaticConstructor", converted);
		Assert.Contains("\tcount = 0;", converted);
		Assert.DoesNotContain("outerInstance->count", converted);
	}

	// A type registered with bounded type parameters keeps them, and its base type is the one after them, also when
	// the first bound is itself generic.
	[Fact]
	public async Task GenericTypesKeepTheirParametersAndTheirBaseType()
	{
		string converted = await Convert("public class Base {\n}\npublic class Pair<A extends Comparable<A>, B extends Number> extends Base {\n    A a;\n    B b;\n}\ninterface Sorted<A extends Comparable<A>, B extends Number> extends Comparable<A> {\n}\n", "Pair.java");
		Assert.Contains("template<typename A, typename B>\nclass Pair : public Base\n", converted.Replace("\r\n", "\n"));
		Assert.Contains("template<typename A, typename B>\nclass Sorted : public Comparable<A>\n", converted.Replace("\r\n", "\n"));
	}

	[Fact]
	public async Task FolderRunIncludesTheProjectsOwnTypes()
	{
		string root = Directory.CreateTempSubdirectory("dorbevo").FullName;
		string source = Path.Combine(root, "src"), target = Path.Combine(root, "out");
		Directory.CreateDirectory(Path.Combine(source, "shapes"));
		Directory.CreateDirectory(Path.Combine(source, "zoo", "sub"));
		File.WriteAllText(Path.Combine(source, "shapes", "Shape.java"), "package shapes;\npublic interface Shape {\n    double area();\n}\n");
		File.WriteAllText(Path.Combine(source, "shapes", "Circle.java"), "package shapes;\npublic class Circle implements Shape {\n    private double radius;\n    public double area() {\n        return radius * radius;\n    }\n}\n");
		File.WriteAllText(Path.Combine(source, "zoo", "Dog.java"), "package zoo;\npublic class Dog {\n    private String name;\n}\n");
		File.WriteAllText(Path.Combine(source, "zoo", "sub", "Keeper.java"), "package zoo.sub;\nimport zoo.Dog;\npublic class Keeper {\n    private Dog dog;\n    public Keeper(Dog d) { dog = d; }\n}\n");

		Assert.True(await FolderConverter.Convert(source, target, true, false));

		Assert.Contains("#include \"Shape.h\"", File.ReadAllText(Path.Combine(target, "shapes", "Circle.h")));
		string keeper = File.ReadAllText(Path.Combine(target, "zoo", "sub", "Keeper.h"));
		Assert.Contains("#include \"../Dog.h\"", keeper);
		// The header keeps the import its declarations use.
		Assert.Contains("using Dog = zoo::Dog;", keeper);
	}
}
