global using DorbevoLogger = Logger;

using System;
using System.Text;

/// <summary>
/// Trace of what the program has done, as "+ step" and "- step" lines, kept so it can be written
/// out when something fails.
/// </summary>
public static class Logger
{
	private static readonly StringBuilder _trace = new StringBuilder();

	/// <summary>
	/// When set, the passes log every statement they convert and the time each file took.
	/// </summary>
	public static bool DetailedLoggingProcessOutputMode { get; set; }

	/// <summary>
	/// Every line logged so far, oldest first.
	/// </summary>
	public static string StartupSequence
	{
		get
		{
			lock (_trace)
			{
				return _trace.ToString();
			}
		}
	}

	public static void Log(string text)
	{
		lock (_trace)
		{
			_trace.Append(text).Append("\r\n");
		}
	}

	public static void LogStatement(string statement, string pass, string fileName, bool isSubLine)
	{
		Log($"{(isSubLine ? "    " : "  ")}{pass} [{fileName}]: {statement}");
	}

	public static void LogTiming(string className, int milliseconds, string pass)
	{
		Log($"  {pass} {className}: {milliseconds} ms");
	}

	// The same members under the names the main pass reads them by.
	public static bool TimeSubmodules => DetailedLoggingProcessOutputMode;
	public static void Mark(string statement, string pass, string fileName, bool isSubLine) => LogStatement(statement, pass, fileName, isSubLine);
	public static void Report(string className, int milliseconds, string pass) => LogTiming(className, milliseconds, pass);
	public static void Write(string text) => Log(text);
	public static void AddStartupStep(string text) => Log(text);
}
