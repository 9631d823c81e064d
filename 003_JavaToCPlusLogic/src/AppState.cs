using System;

/// <summary>
/// The state of the running program that both programs read: whether a conversion is running and
/// which file it is on.
/// </summary>
public static class AppState
{
	/// <summary>
	/// Set while a conversion runs; a second conversion is refused meanwhile.
	/// </summary>
	public static bool IsSlowOperation { get; set; }

	/// <summary>
	/// The file a folder conversion is working on; null between conversions.
	/// </summary>
	public static string FileBeingConverted { get; set; }

	/// <summary>
	/// A file is written as a header and a .cpp file.
	/// </summary>
	public static bool CreateHeaderFiles => OutputStructure.HeaderAndCPPFiles;

	/// <summary>
	/// The program is the Free Edition until the licence server confirms a registration.
	/// </summary>
	public static bool IsFreeEdition { get; set; } = true;

	public static bool FreeEdition => IsFreeEdition;

	/// <summary>
	/// No trial is offered: the Free Edition does not expire.
	/// </summary>
	public static bool IsTrialEdition => false;

	/// <summary>
	/// An expired Premium Edition licence locks conversion until it is renewed.
	/// </summary>
	public static bool FeatureLocked => LicenseChecker.ExpiredPremiumLicense;

	/// <summary>
	/// The console's licence check, made once before any conversion: the held registration is
	/// confirmed with the licence server. Command-line conversion is only available with the Premium
	/// Edition, so the Free Edition ends the run here.
	/// </summary>
	public static void ValidateLicense()
	{
		IsFreeEdition = !LicenseServer.ConfirmRegistration(LicenseInfo.OrderNumber, LicenseInfo.RegistrationCode, out _);
		if (IsFreeEdition)
		{
			Console.WriteLine("Command line conversion is only available with the Premium Edition of " + AppCore.CurrentProductName + ".");
			Environment.Exit(1);
		}
	}
}
