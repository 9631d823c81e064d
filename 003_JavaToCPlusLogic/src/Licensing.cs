using System;

/// <summary>
/// The registration the program holds. A registration is kept only when the licence server confirms
/// it; until then the program is the Free Edition.
/// </summary>
public static class LicenseInfo
{
	public static string OrderNumber { get; private set; } = "";

	public static string RegistrationCode { get; private set; } = "";

	/// <summary>
	/// The last day of a Premium Edition licence; DateTime.MinValue while none is held.
	/// </summary>
	public static DateTime ExpirationDate { get; private set; } = DateTime.MinValue;

	public static string LicenseExpiryText => "License expires: " + ExpirationDate.ToLongDateString();

	/// <summary>
	/// Asks the licence server to confirm the registration; it is kept, and the edition becomes the
	/// Premium Edition, only when it does.
	/// </summary>
	public static bool Register(string orderNumber, string registrationCode, out string message)
	{
		if (!LicenseServer.ConfirmRegistration(orderNumber, registrationCode, out message))
			return false;
		OrderNumber = orderNumber;
		RegistrationCode = registrationCode;
		AppState.IsFreeEdition = false;
		return true;
	}
}

/// <summary>
/// The checks made on the held licence at start-up.
/// </summary>
public static class LicenseChecker
{
	public static DateTime ExpirationDate => LicenseInfo.ExpirationDate;

	public static bool ExpiredPremiumLicense => !AppState.IsFreeEdition && DateTime.Now.Date > ExpirationDate.Date;

	/// <summary>
	/// A held registration code that the licence server refuses is banned; "" when none is held.
	/// </summary>
	public static bool GetCodeForBannedRegistration(out string registrationCode)
	{
		registrationCode = "";
		if (LicenseInfo.RegistrationCode.Length == 0 || LicenseServer.ConfirmRegistration(LicenseInfo.OrderNumber, LicenseInfo.RegistrationCode, out _))
			return false;
		registrationCode = LicenseInfo.RegistrationCode;
		return true;
	}
}

public static class LicenseExpiry
{
	/// <summary>
	/// Only the Free Edition never expires.
	/// </summary>
	public static bool NeverExpires => AppState.IsFreeEdition;

	public static bool IsExpiryExempt(string orderNumber) => false;
}

public static class LicenseMessages
{
	public static string BannedRegistration() => "This registration code has been banned";

	public static string ContactSupportAboutBannedRegistration() => "Contact support at " + AppCore.CompanyName;
}
