namespace JavaToCPlusLogic;

internal static class VariableAssignmentHelper
{
    /// <summary>
    /// Converts a Java statement written by a rewrite (such as the declaration of an instanceof
    /// pattern variable) through a nested main pass on context.
    /// </summary>
    public static string ReplaceAssignmentExpression(string statement, bool resetContext, ConversionContext context, bool insideClass) => MainPass.Convert(statement, resetContext, context, insideClass);
}
