using System.Collections.Generic;

/// <summary>
/// The names AnonymousInnerClassConverter uses for extracting a block and for the annotations in
/// front of a declaration.
/// </summary>
internal static class BlockHelper
{
    public static void ExtractBlock(List<string> lines, int headerIndex, List<string> extractedLines) => CodeBlockHelper.ExtractBlock(lines, headerIndex, extractedLines);
    public static void ParseMethodHeader(ref string line, bool isSubLine, bool inEnum, out string attributes, out bool isOverride, out bool isAnnotationDefinition, out bool isFunctionalInterface) => LineConversionHelper.HandleDeclarationAnnotations(ref line, isSubLine, inEnum, out attributes, out isOverride, out isAnnotationDefinition, out isFunctionalInterface);
    public static void AddMissingBraces(List<string> lines, int statementIndex) => CodeBlockHelper.AddMissingBraces(lines, statementIndex);

    /// <summary>
    /// How deep lineIndex lies in the braces opened from bodyStart on: 1 directly inside the block
    /// that opens at bodyStart, 2 inside a block nested in it, and so on. Braces in comments and in
    /// string or character literals do not count.
    /// </summary>
    public static int NestingDepth(List<string> lines, int bodyStart, int lineIndex)
    {
        var counter = new BraceDepthCounter();
        for (int index = bodyStart; index < lineIndex && index < lines.Count; index++)
        {
            string line = lines[index];
            CommentHelper.Remove(ref line, out _);
            counter.ProcessLine(line, out _);
        }
        return counter.Depth;
    }
}
