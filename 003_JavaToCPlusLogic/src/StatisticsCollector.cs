namespace StatisticsCollector
{
    /// <summary>
    /// The per-statement results of the notes recorder, as FinalPass and EnumConverter count them.
    /// </summary>
    internal static class StatisticsCollector
    {
        public static void BeginStatement() => ConversionNotes.BeginStatement();

        public static void CollectStatementResults(System.Text.StringBuilder output) => ConversionNotes.CollectStatementResults(output);

        public static void CalculateThisTranslationAsNotHandled(System.Text.StringBuilder output) => ConversionNotes.CalculateThisTranslationAsNotHandled(output);

        public static void IncrementResultFlagCount(LorriVik.ConversionIssue issue) => ConversionNotes.Add(issue);
    }
}
