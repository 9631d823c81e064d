/// <summary>
/// Qualifies and unqualifies one nested type name inside a line of text. Unless skipMatcher is set,
/// the constructor builds a FindEntry matcher, which Qualify hands with the stored context to
/// ReferenceFinder.FailsReferenceChecks for each whole-word hit of Name. Each passing hit becomes
/// prefix + qualifier + "." + Name, but the scan stops at the first passing hit the symbol table
/// knows as a method or variable reference. Example: with an empty prefix, "Inner" at 4 and
/// qualifier "Outer" becomes "Outer.Inner", and the search resumes past it. Unqualify strips that
/// prefix again. Both stop on cancellation, and Copy is shallow, sharing the matcher.
/// </summary>
internal sealed class NestedTypeReference
{
    public string Name { get; }

    public bool IsFlagged { get; }

    public NestedTypeReference(string name, bool skipMatcher, bool matcherOptionA, bool matcherOptionB, int matcherValueA, int matcherValueB, bool isFlagged, bool extraOption, CodeOrigin context, bool matcherOptionC)
    {
        Name = name;
        this.skipMatcher = skipMatcher;
        IsFlagged = isFlagged;
        this.extraOption = extraOption;
        this.context = context;
        if (this.skipMatcher)
            matcher = null;
        else
            matcher = new FindEntry(name, matcherOptionB, false, matcherOptionA, matcherValueA, matcherValueB, false, true, matcherOptionC);
    }

    private readonly bool extraOption;
    private readonly bool skipMatcher;
    private readonly CodeOrigin context;
    private readonly FindEntry matcher;

    public NestedTypeReference Copy => (NestedTypeReference)MemberwiseClone();

    public void Qualify(ref string text, string prefix, string qualifier, bool option)
    {
        int position = -1;
        while ((position = StringHelper.IndexOfWord(text, Name, position + 1, true)) > -1)
        {
            if (AppCore.CancellationRequested)
                return;
            if (!ReferenceFinder.FailsReferenceChecks(text, position, Name, "", skipMatcher, option, context, VariableScope.Global, matcher, null, false, false, false, false))
            {
                if (ConversionSymbolTable.Instance.IsMethod(Name) || ConversionSymbolTable.Instance.IsVariableReference(Name))
                    break;
                text = StringExtensions.ReplaceAt(text, position, Name.Length, prefix + qualifier + "." + Name);
                position += prefix.Length + qualifier.Length + 1;
            }
        }
    }

    public void Unqualify(ref string text, string prefix, string qualifier)
    {
        if (text.IndexOf('.') == -1)
            return;
        int position = -1;
        while ((position = StringHelper.IndexOfWord(text, prefix + qualifier + "." + Name, position + 1, true)) > -1)
        {
            if (AppCore.CancellationRequested)
                return;
            text = StringExtensions.ReplaceAt(text, position, prefix.Length + qualifier.Length + 1 + Name.Length, Name);
        }
    }
}
