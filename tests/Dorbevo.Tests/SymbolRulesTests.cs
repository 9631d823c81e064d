/*
 * Two test classes check symbol and overload rules. The first registers locals in the shared
 * ConversionSymbolTable singleton, then asks MemberNameConflicts whether a rename would conflict.
 * It resets the table before the test and again in a finally block, so no state leaks into other
 * tests. The second converts small class sets and inspects the header for `override` markers. It
 * also calls OverloadResolution.ArgumentsMismatch directly with several argument counts.
 */
using JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

/// <summary>
/// Symbol lookup and the name-conflict rule that renaming rests on, through the shared symbol table.
/// </summary>
public class SymbolRulesTests
{
    [Fact]
    public void RenamingOntoADeclaredLocalIsAConflictAndRegisteringItAgainShadowsIt()
    {
        var symbols = ConversionSymbolTable.Instance;
        symbols.Reset();
        try
        {
            // Adding `count` and then adding it again with another type must both succeed, so a
            // second declaration shadows the first rather than being rejected.
            Assert.NotNull(symbols.AddVariable("count", "int", 1, false, "", "", false, "int count = 0;", false, false, false, false, false));
            Assert.True(symbols.IsLocalVariable("count"));
            Assert.NotNull(symbols.AddVariable("count", "String", 2, false, "", "", false, "String count = \"\";", false, false, false, false, false));

            // Renaming `total` to the declared local `count` is a conflict, while renaming it to
            // the unknown `sum` is not.
            MemberNameConflicts.CheckRenameConflict("total", "count", out _, out bool conflict);
            Assert.True(conflict);
            MemberNameConflicts.CheckRenameConflict("total", "sum", out _, out conflict);
            Assert.False(conflict);
        }
        finally
        {
            symbols.Reset();
        }
    }
}

public class OverloadRulesTests
{
    /// <summary>
    /// Returns the header text, which is where override markers are written.
    /// </summary>
    private static string ConvertHeader(string java, string name)
    {
        var logic = new ConversionLogic(java, false, name, "", true);
        logic.ConvertSnippetWithHeaderAndCppFile();
        return logic.convertedHeaderCode;
    }

    [Fact]
    public void AMethodOverridesOnlyABaseMethodWhoseParameterTypesMatchAndGetsOneOverride()
    {
        // DogKeeper declares feed for both a List of Dog and a List of Cat, but only the Cat
        // version matches the base signature and is marked override.
        string header = ConvertHeader("import java.util.List;\nclass Cat {\n}\nclass Dog {\n}\nclass Keeper {\n    public void feed(List<Cat> animals) {\n    }\n}\n"
            + "class DogKeeper extends Keeper {\n    public void feed(List<Dog> animals) {\n    }\n    public void feed(List<Cat> animals) {\n    }\n}\n", "Keeper");
        Assert.Contains("void feed(std::vector<std::shared_ptr<Cat>>& animals) override;", header);
        Assert.DoesNotContain("void feed(std::vector<std::shared_ptr<Dog>>& animals) override;", header);

        // Both abstract redeclarations in Polygon come out as `override = 0`, whether or not they
        // carry @Override.
        header = ConvertHeader("abstract class Figure {\n    public abstract double area();\n    public abstract int sides();\n}\nabstract class Polygon extends Figure {\n    @Override\n    public abstract double area();\n    public abstract int sides();\n}\n", "Figure");
        Assert.Contains("double area() override = 0;", header);
        Assert.Contains("int sides() override = 0;", header);
    }

    [Fact]
    public void ArgumentCountOutsideTheSignaturesRangeIsAMismatchUnlessItTakesVarArgs()
    {
        var parameters = new List<Identifier> { new Identifier("s", "String", "", "", false), new Identifier("n", "int", "", "", false) };
        var fixedArity = new FindEntry("f", false, false, false, 2, 1, false, false, false);

        // For the fixed-arity entry, zero arguments and three arguments both mismatch, while a
        // single argument matches. An empty string still counts as one argument.
        Assert.True(OverloadResolution.ArgumentsMismatch(new List<string>(), fixedArity, parameters));
        Assert.True(OverloadResolution.ArgumentsMismatch(new List<string> { "a", "1", "2" }, fixedArity, parameters));
        Assert.False(OverloadResolution.ArgumentsMismatch(new List<string> { "" }, fixedArity, parameters));

        var varArgs = new FindEntry("f", false, false, false, 1, 1, true, false, false);
        // The varargs entry accepts three arguments without a mismatch.
        Assert.False(OverloadResolution.ArgumentsMismatch(new List<string> { "", "", "" }, varArgs, parameters));
    }
}
