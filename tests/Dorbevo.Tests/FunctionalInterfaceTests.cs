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
}
