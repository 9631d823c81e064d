/// <summary>
/// Holds a placeholder and its replacement text; Restore swaps every occurrence back. The
/// placeholder must not be empty, as string.Replace throws on an empty search string.
/// </summary>
public sealed class TextRestorer
{
    private readonly string replacement;

    private readonly string placeholder;

    public TextRestorer(string replacement, string placeholder)
    {
        this.replacement = replacement;
        this.placeholder = placeholder;
    }

    public void Restore(ref string text)
    {
        text = text.Replace(placeholder, replacement);
    }
}
