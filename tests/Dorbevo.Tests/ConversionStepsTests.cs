using System.Threading.Tasks;
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

// The first-commit steps that the final pass and the main pass call, through one text's conversion.
public class ConversionStepsTests
{
	[Theory]
	[InlineData("class Sample {\n    class Inner extends Sample {\n        void f() { }\n    }\n}\n", "\tclass Inner;\n", "class Sample::Inner : public Sample")]
	[InlineData("class A {\n    void f() { float x = 1F; double y = 2D; }\n}\n", "float x = 1.0F;", "double y = 2.0D;")]
	[InlineData("class A {\n    void f() { }\n}\nclass B extends A {\n    @Override\n    void f() { }\n}\n", "\tvoid f() override", "\tvirtual void f()")]
	[InlineData("class C {\n    void f() {\n        java.util.ArrayList<Integer> l = new java.util.ArrayList<Integer>();\n        java.util.HashMap<Integer, Integer> m = new java.util.HashMap<Integer, Integer>();\n    }\n}\n", "std::vector<int> l;", "std::unordered_map<int, int> m;")]
	[InlineData("class F {\n    static synchronized int c() { return 1; }\n}\nclass G extends F {\n}\n", "std::scoped_lock<std::mutex> lock(F::class);", "class G : public F")]
	public async Task FinalPassStepsRewriteTheirForms(string java, string expected, string alsoExpected)
	{
		OutputStructure.HeaderFilesOnly = true;
		try
		{
			string converted = (await ConversionEngine._ConvertString(java, "", false)).ConvertedCode.Replace("\r\n", "\n");
			Assert.Contains(expected, converted);
			Assert.Contains(alsoExpected, converted);
			Assert.DoesNotContain("Dorbevo", converted);
		}
		finally
		{
			OutputStructure.HeaderFilesOnly = false;
		}
	}

	// The fields synchronized (x) names become std::mutex members, and a type's one lock object is what
	// synchronized (this) locks; a type parameter is no lock object.
	[Fact]
	public async Task SynchronizedFieldsBecomeTheTypesMutexes()
	{
		await DeclarationConversionTests.AssertHeader("class Box<T> {\n    private T value;\n    private final Object guard = new Object();\n    void set(T v) {\n        synchronized (this) {\n            value = v;\n        }\n        synchronized (guard) {\n        }\n    }\n}\n",
			new[] { "\tstd::mutex guard;", "std::scoped_lock<std::mutex> lock(guard);" }, new[] { "lock(T)", "lock_object" });
	}
}
