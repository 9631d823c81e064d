namespace JavaToCPlusLogic;

/// <summary>
/// An entry that belongs to one nesting level of the converted code, such as a local variable.
/// CodeBlockHelper.RemoveLevelsFrom drops the entries of the levels being left.
/// </summary>
public class CodeLevelInfoClass
{
    public int Level { get; set; }
}
