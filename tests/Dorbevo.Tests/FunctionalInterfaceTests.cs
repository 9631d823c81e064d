using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// The analysis pass tells a @FunctionalInterface interface by its single method, so the main pass writes it as a std::function.
public class FunctionalInterfaceTests
{
	[Fact]
	public async Task AnnotatedInterfaceWithOneMethodBecomesAFunction()
	{
		string converted = (await ConversionEngine._ConvertString("@FunctionalInterface\npublic interface Op\n{\n\tvoid apply(int x);\n}\n@FunctionalInterface\ninterface Two\n{\n\tvoid a();\n\tvoid b();\n}\ninterface Single\n{\n\tvoid one();\n}\n@FunctionalInterface\ninterface Score\n{\n\tint score(int v);\n}\npublic class Use\n{\n\tvoid run(Op op)\n\t{\n\t\top.apply(1);\n\t}\n}\n", "", false)).ConvertedCode;
		Assert.Contains("using Op = std::function<void(int x)>;", converted);
		Assert.Contains("op(1);", converted);
		Assert.Contains("using Score = std::function<int(int v)>;", converted);
		Assert.Contains("virtual void a() = 0;", converted);
		Assert.Contains("virtual void one() = 0;", converted);
	}

	// A lambda's body is converted on a copy of its method's blocks, so the locals declared before it stay known.
	[Fact]
	public async Task LocalsDeclaredBeforeALambdaStayKnownAfterIt()
	{
		string converted = (await ConversionEngine._ConvertString("@FunctionalInterface\ninterface Scorer\n{\n\tint score(int value);\n}\npublic class Use\n{\n\tint apply(Scorer s)\n\t{\n\t\tScorer twice = v -> s.score(v) * 2;\n\t\tScorer once = v -> s.score(v);\n\t\treturn twice.score(3) + once.score(3);\n\t}\n}\n", "", false)).ConvertedCode;
		Assert.Contains("return twice(3) + once(3);", converted);
	}

	// A field initialised with a lambda keeps its body, and a call through a functional-interface field is a call.
	[Fact]
	public async Task FunctionFieldsKeepTheirLambdaBodiesAndAreCalledDirectly()
	{
		string converted = (await ConversionEngine._ConvertString("import java.util.function.*;\npublic class Funcs {\n    private Function<Integer, Integer> inc = x -> x + 1;\n    private BiFunction<Integer, Integer, Integer> add = (a, b) -> {\n        int s = a + b;\n        return s;\n    };\n    private Supplier<Integer> one = () -> 1;\n    public int apply(int v) {\n        return inc.apply(v) + add.apply(v, v) + one.get();\n    }\n}\n", "Funcs.java", false)).ConvertedCode;
		Assert.Contains("return x + 1;", converted);
		Assert.Contains("int s = a + b;", converted);
		Assert.Contains("return inc(v) + add(v, v) + one();", converted);
	}

	// An anonymous class: with one method of a functional interface it becomes a lambda of that method's statements;
	// otherwise a nested class, registered ahead of the main pass, whose outerInstance is set in the member init list.
	[Fact]
	public async Task AnonymousClassBecomesALambdaOrANestedClass()
	{
		string converted = (await ConversionEngine._ConvertString("@FunctionalInterface\ninterface Functional\n{\n\tvoid method();\n}\ninterface Two\n{\n\tvoid a();\n\tvoid b();\n}\npublic class Outer\n{\n\tvoid test()\n\t{\n\t\tFunctional f = new Functional()\n\t\t{\n\t\t\tpublic void method()\n\t\t\t{\n\t\t\t\twork();\n\t\t\t}\n\t\t};\n\t\tTwo t = new Two()\n\t\t{\n\t\t\tpublic void a()\n\t\t\t{\n\t\t\t}\n\t\t\tpublic void b()\n\t\t\t{\n\t\t\t}\n\t\t};\n\t}\n}\n", "", false)).ConvertedCode.Replace("\r\n", "\n");
		Assert.Contains("\tFunctional f = [&] ()\n\t{\n\t\twork();\n\t};", converted);
		Assert.Contains("\tprivate:\n\t\tstd::shared_ptr<Outer> outerInstance;", converted);
		Assert.Contains("Outer::TwoAnonymousInnerClass::TwoAnonymousInnerClass(std::shared_ptr<Outer> outerInstance) : outerInstance(outerInstance)\n{\n}", converted);
	}

	// An anonymous class's initializer block goes into its constructor; the member after it is still declared, so a
	// List field there is used as the vector it becomes.
	[Fact]
	public async Task AnonymousClassMemberAfterAnInitializerBlockIsDeclared()
	{
		string converted = (await ConversionEngine._ConvertString("import java.util.*;\ninterface Two\n{\n\tvoid a();\n\tint b();\n}\npublic class Outer\n{\n\tvoid init()\n\t{\n\t}\n\tTwo make()\n\t{\n\t\treturn new Two()\n\t\t{\n\t\t\t{\n\t\t\t\tinit();\n\t\t\t}\n\t\t\tList<String> items = new ArrayList<String>();\n\t\t\tpublic void a()\n\t\t\t{\n\t\t\t\titems.add(\"x\");\n\t\t\t}\n\t\t\tpublic int b()\n\t\t\t{\n\t\t\t\treturn items.size();\n\t\t\t}\n\t\t};\n\t}\n}\n", "", false)).ConvertedCode;
		Assert.Contains("items.push_back(L\"x\");", converted);
		Assert.Contains("return items.size();", converted);
	}
}
