namespace JavaToCPlusLogic;

/// <summary>
/// Marker text put in front of converted lines that the user has to look at.
/// </summary>
internal static class ConversionMarkers
{
    /// <summary>
    /// A line comment with the task marker ("//DORBEVO TASK: " with the default settings), put
    /// before a commented-out statement whose explanation stands in a comment nearby.
    /// </summary>
    public static string SeeCommentForDetails => CommentHelper.CommentHeaderStart + Options.ConverterOptions.TaskMessage;
}
