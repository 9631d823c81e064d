// Stand-in for the licence server that confirms a registration (order number and registration code).
// No licence server can be reached from here and no registration exists, so this stand-in refuses
// every registration: the program stays the Free Edition.
public static class LicenseServer
{
	public static bool ConfirmRegistration(string orderNumber, string registrationCode, out string message)
	{
		message = "The registration could not be confirmed by the licence server.";
		return false;
	}
}
