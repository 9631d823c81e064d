namespace JavaToCPlusLogic;

/// <summary>
/// Decides whether a constructor call ("this(...)", "base(...)" or "new T(...)") can be handled by
/// one registered constructor: its argument count must lie between the constructor's required
/// and total parameter counts.
/// </summary>
internal static class UpcastResolver
{
    /// <summary>
    /// qualifier stands at index in line. upcastClass is the class the call is converted for: the
    /// qualifier itself for "new T(...)", "" for "this" and "base". beforeIndex and afterIndex
    /// enclose the whole call, from the qualifier through its ')'. constructor holds the
    /// constructor's name, total parameter count (ReplacementIndexInSource) and required count
    /// (FindLength); parameters are its parameters (null when they were not registered: no match).
    /// isDeclaration, the overloads-differ flag (typesDiffer, set by OverloadResolution) and the last
    /// flag do not change the decision, which rests on the argument count.
    /// </summary>
    public static bool TryResolve(string line, string qualifier, int index, out string upcastClass, out int beforeIndex, out int afterIndex,
        bool isDeclaration, FindEntry constructor, IReadOnlyList<Identifier> parameters, bool typesDiffer, bool exactMatch)
    {
        upcastClass = "";
        beforeIndex = -1;
        afterIndex = -1;

        if (index < 0 || index >= line.Length || parameters == null)
            return false;

        bool isDelegation = qualifier == Keywords.ThisKeyword || qualifier == "base";
        int openParen = ExpressionParser.FindMemberAccessDot(line, index, qualifier, out string classToken);
        if (openParen == -1)
            return false;

        int closeParen = BracketHelper.FindClosingBracket(line, openParen);
        if (closeParen == -1)
            return false;

        string arguments = line.Substring(openParen + 1, closeParen - openParen - 1).Trim();
        int argumentCount = arguments.Length == 0 ? 0 : StringHelper.SplitTopLevel(arguments, ',', false).Count;
        if (argumentCount < constructor.FindLength || argumentCount > constructor.ReplacementIndexInSource)
            return false;

        upcastClass = isDelegation ? "" : classToken;
        beforeIndex = index;
        afterIndex = closeParen + 1;
        return true;
    }
}
