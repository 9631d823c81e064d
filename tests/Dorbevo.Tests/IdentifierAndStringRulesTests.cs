/*
 * Checks static helpers of the conversion library on fixed inputs: backward and forward identifier
 * scanning, name estimation from a type, path separator search, and the flags that static imports
 * set.
 */
using Copyright.LorriVik.JavaToCPlusLogic;
using Xunit;

namespace Dorbevo.Tests;

public class IdentifierAndStringRulesTests
{
    [Fact]
    public void IdentifierScanningStepsOverScopeOperatorsAndStopsAtOtherCharacters()
    {
        Assert.Equal("a::b->c.d", IdentifierHelper.GetQualifiedIdentifierBackwards("x = a::b->c.d"));
        Assert.Equal("bar", IdentifierHelper.GetIdentifierBackwards("foo(bar  "));
        // "f(x)" ends with ")", so no identifier sits just before the end.
        Assert.Equal("", IdentifierHelper.GetIdentifierBackwards("f(x)"));
        Assert.Equal("std::vector", IdentifierHelper.GetQualifiedIdentifierForwards("  std::vector<int>"));
        // Only identifier characters are kept: "std::map<K, V>" gives "stdmapKV".
        Assert.Equal("stdmapKV", IdentifierHelper.GetEstimatedName("std::map<K, V>"));
        Assert.True(IdentifierHelper.IsIdentifier("_count1"));
        Assert.False(IdentifierHelper.IsIdentifier("1count"));
    }

    [Fact]
    public void PathSeparatorIsForwardSlashWhereverOneOccurs()
    {
        // In "a\b/c" the forward slash at 3 wins over the backslash at 1; with no forward slash,
        // as in "a\b\c", a backslash is found.
        Assert.Equal(3, @"a\b/c".IndexOfPathSeparator());
        Assert.Equal(1, @"a\b\c".IndexOfPathSeparator());
        Assert.Equal(3, @"a\b\c".LastIndexOfPathSeparator());
    }

    [Fact]
    public void StaticImportSetsOnlyTheFirstMatchingFlag()
    {
        var info = new StaticImportInfo();
        Assert.True(info.ProcessStaticImport("java.lang.Math.*;"));
        Assert.True(info.ImportsMathAll);
        Assert.False(info.ImportsMathRandom);
        // After Math.* is recorded, importing Math.max returns false.
        Assert.False(info.ProcessStaticImport("java.lang.Math.max;"));
        Assert.True(info.ProcessStaticImport("import static System.out;"));
        Assert.True(info.ImportsSystemOut);
    }
}
