// Stand-in for the update server that tells whether a build newer than the running one exists.
// No update server can be reached from here, so this stand-in answers every check and never finds
// a newer build.
public static class UpdateServer
{
	public static bool CheckingEnabled => true;

	public static bool NewerVersionAvailable(string productName, System.DateTime buildDate)
	{
		return false;
	}
}
