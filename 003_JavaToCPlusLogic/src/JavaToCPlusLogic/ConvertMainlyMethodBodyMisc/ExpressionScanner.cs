namespace JavaToCPlusLogic.ConvertMainlyMethodBodyMisc;

internal static class ExpressionScanner
{
    /// <summary>
    /// The object a member access reads from; position is just past the '.'.
    /// </summary>
    public static string GetObjectBefore(string line, int position) => ExpressionHelper.GetLeftOperand(line, position - 1);
}
