/*
 * Tests the ExpressionHelper and CommentHelper text routines that the conversion passes build on.
 * These cover finding where an argument ends, checking whether parentheses wrap a whole
 * expression, splitting type names at their matching angle brackets, and separating trailing
 * comments. Each case puts a bracket, comma or comment marker inside a string literal to show that
 * it is ignored there.
 */
using Xunit;

namespace Dorbevo.Tests;

/// <summary>
/// The text rules the passes rest on: bracket matching that steps over literals, type names split at their
/// matching brackets, and comment search that skips string literals.
/// </summary>
public class TextRulesTests
{
    [Fact]
    public void ArgumentEndsAtTheFirstTopLevelCommaOutsideBracketsAndLiterals()
    {
        string text = "x(1, 2) + \"a,b\", c";
        // Starting from -1, the comma inside the parentheses and the comma inside the string are
        // both skipped. `end` is the index of the argument's last character, which is why the test
        // takes `end + 1` characters.
        ExpressionHelper.FindArgumentEnd(text, -1, out int end);
        Assert.Equal("x(1, 2) + \"a,b\"", text.Substring(0, end + 1));
    }

    [Fact]
    public void ParenthesesMatchAcrossNestingAndIgnoreParenthesesInLiterals()
    {
        Assert.True(ExpressionHelper.IsFullyParenthesized("((a) + b)"));
        // The first parenthesis closes before the end, so this expression is not fully
        // parenthesized.
        Assert.False(ExpressionHelper.IsFullyParenthesized("(a)+(b)"));
        Assert.True(ExpressionHelper.IsFullyParenthesized("(\")\" + a)"));
        // Only one layer of parentheses is removed.
        Assert.Equal("(a)", ExpressionHelper.RemoveOuterParentheses("((a))"));
    }

    [Fact]
    public void TypeNameSplitsIntoNameNestedArgumentsAndArraySuffix()
    {
        ExpressionHelper.SplitTypeName("Map<String, List<Integer>>[]", out string name, out string arguments, out string suffix);
        Assert.Equal("Map", name);
        Assert.Equal("<String, List<Integer>>", arguments);
        Assert.Equal("[]", suffix);

        // The pointer suffix ` *` appears in neither output.
        ExpressionHelper.SplitGenericType("Map<K, V> *", out name, out arguments);
        Assert.Equal("Map", name);
        Assert.Equal("<K, V>", arguments);
    }

    [Fact]
    public void TrailingCommentIsSplitOffButAMarkerInsideAStringStays()
    {
        string line = "String s = \"http://x\"; // note";
        CommentHelper.Remove(ref line, out string comment);
        Assert.Equal("String s = \"http://x\";", line);
        // The comment text excludes the `//` marker but keeps its leading space, and the code part
        // loses the space before the marker.
        Assert.Equal(" note", comment);

        line = "String s = \"a//b\";";
        CommentHelper.Remove(ref line, out comment);
        Assert.Equal("String s = \"a//b\";", line);
        Assert.Equal("", comment);
    }
}
