using System;
using System.Text;

using LorriVik;

/// <summary>
/// Application-wide state: the product this build is, and the one cancel flag that every scan loop
/// reads to stop the running conversion.
/// </summary>
public static class AppCore
{
	public static ConverterProduct _currentProductEnum { get; } = ConverterProduct.JavaToCPlusConverter;
	public static string CurrentProductName { get; } = "Dorbevo";
	public static string CompanyName { get; } = "Brightfield Codeworks";

	/// <summary>
	/// When this build was made, taken from the library file; DateTime.MinValue when the library
	/// has no file of its own.
	/// </summary>
	public static DateTime BuildDate { get; } = typeof(AppCore).Assembly.Location.Length > 0 ? System.IO.File.GetLastWriteTime(typeof(AppCore).Assembly.Location) : DateTime.MinValue;

	/// <summary>
	/// Set by StartCancel and read by the conversion loops, which return at once while it is set.
	/// Initialize clears it for the next conversion.
	/// </summary>
	public static bool CancellationRequested { get; private set; }

	/// <summary>
	/// When the current cancel was asked for; null while no cancel is pending.
	/// </summary>
	public static DateTime? CancelStarted { get; private set; }

	/// <summary>
	/// Medium conversion stops type and use analysis at the first level.
	/// </summary>
	public static bool isMediumConversion { get; set; }

	public static bool _g28 { get; set; }

	/// <summary>
	/// Text put above every file of a project conversion.
	/// </summary>
	public static string ProjectFileHeader { get; set; } = "";

	public static void Initialize()
	{
		CancellationRequested = false;
		CancelStarted = null;
	}

	public static void StartCancel()
	{
		// The first request's time is kept, so a caller can tell how long the cancel has waited.
		CancelStarted ??= DateTime.Now;
		CancellationRequested = true;
	}

	/// <summary>
	/// Called once per converted statement; returns true when the conversion is to stop.
	/// </summary>
	public static bool ReportProgressAndCheckCancellation(int progressCounter)
	{
		return CancellationRequested;
	}

	public static void AppendCancellationNotice(StringBuilder result)
	{
		result.Append("\r\n" + CommentHelper.CommentHeaderStart + " " + CurrentProductName + ": the conversion was cancelled at this point.");
	}

	// The same cancel flag under the names its readers use.
	public static bool CancelRequested => CancellationRequested;
	public static bool CancellationPending => CancellationRequested;
	public static bool StopRequested => CancellationRequested;
	public static bool IsCancelled => CancellationRequested;
	public static bool Cancelled => CancellationRequested;
	public static bool Canceling => CancellationRequested;
	public static bool SuspendConversionProcess => CancellationRequested;
	public static bool FinishedWithThisFile => CancellationRequested;

	/// <summary>
	/// The desktop program names the C++ compiler version it starts with; the converted code does
	/// not depend on it, so the start is the same as Initialize().
	/// </summary>
	public static void Initialize(EnumCPlusCompilerVersion compilerVersion) => Initialize();

	/// <summary>
	/// The date of this build as the About box shows it; empty when the build date is unknown.
	/// </summary>
	public static string VersionDate => BuildDate == DateTime.MinValue ? "" : "Version date: " + BuildDate.ToString("MMMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture);

	/// <summary>
	/// Removes the program's folder under the system temporary folder, with whatever a run left there.
	/// </summary>
	public static void DeleteTemporaryDirectory()
	{
		string temporaryDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), CurrentProductName);
		if (System.IO.Directory.Exists(temporaryDirectory))
			System.IO.Directory.Delete(temporaryDirectory, true);
	}

	/// <summary>
	/// Whether the update server is asked for newer builds, and whether it knows one newer than this
	/// build.
	/// </summary>
	public static bool UpdateCheckingEnabled => UpdateServer.CheckingEnabled;
	public static bool UpdateAvailable => UpdateCheckingEnabled && UpdateServer.NewerVersionAvailable(CurrentProductName, BuildDate);
}
