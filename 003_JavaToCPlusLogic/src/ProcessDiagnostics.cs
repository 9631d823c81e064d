namespace ProcessDiagnostics
{
    /// <summary>
    /// The trace logger's statement and timing entries, as FinalPass writes them.
    /// </summary>
    internal static class ProcessDiagnostics
    {
        public static bool DetailedLoggingProcessOutputMode => Logger.DetailedLoggingProcessOutputMode;

        public static void LogStatement(string statement, string pass, string fileName, bool isSubLine) => Logger.LogStatement(statement, pass, fileName, isSubLine);

        public static void LogTiming(string className, int milliseconds, string pass) => Logger.LogTiming(className, milliseconds, pass);
    }
}
