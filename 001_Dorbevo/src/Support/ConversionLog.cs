using System;
using System.Linq;

/// <summary>
/// The logs a cancelled conversion leaves for support: the last lines it converted, and, in
/// detailed logging mode, the whole conversion process. Both are read from the trace the Logger
/// keeps, newest line first, from the point each was last reset.
/// </summary>
internal static class ConversionLog
{
	private const int LastLinesCount = 50;

	private static int _logStart;
	private static int _conversionProcessStart;

	/// <summary>
	/// A conversion cut short while it runs leaves the log of its last lines.
	/// </summary>
	public static bool IncludeLogIfTruncationOccurred => AppState.IsSlowOperation;

	public static string sLogInReverseChronologicalOrder
	{
		get
		{
			string lines = "File: " + (AppState.FileBeingConverted ?? "") + "\r\nLine: " + AppState.LineBeingConverted + "\r\n\r\n";
			return lines + string.Join("\r\n", TraceLinesFrom(_logStart).Take(LastLinesCount));
		}
	}

	public static void ResetLog() => _logStart = Logger.StartupSequence.Length;

	/// <summary>
	/// The passes log every statement only in detailed logging mode.
	/// </summary>
	public static bool WriteConversionProcessFile => Logger.DetailedLoggingProcessOutputMode;

	public static string ConversionProcessInReverseChronologicalOrder => string.Join("\r\n", TraceLinesFrom(_conversionProcessStart));

	public static void ResetConversionProcess() => _conversionProcessStart = Logger.StartupSequence.Length;

	private static string[] TraceLinesFrom(int start)
	{
		string trace = Logger.StartupSequence;
		start = Math.Min(start, trace.Length);
		return trace.Substring(start).Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();
	}
}
