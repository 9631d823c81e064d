using System;

/// <summary>
/// The messages of a folder conversion: refused while another runs, cancelled, and finished.
/// </summary>
public static class FolderConversionMessages
{
	public static string ConversionAlreadyRunning => "A conversion is already running. Wait for it to finish.";

	public static string ConversionCancelled => "The conversion was cancelled.";

	/// <summary>
	/// startTime is the Environment.TickCount taken when the conversion started.
	/// </summary>
	public static string ConversionComplete(int startTime, int numberOfLinesConverted)
	{
		double seconds = (Environment.TickCount - startTime) / 1000.0;
		return $"Conversion complete: {numberOfLinesConverted} lines converted in {seconds:0.0} seconds.";
	}
}
