/// <summary>
/// Whether this installation came from the Microsoft Store. The program is distributed as a
/// direct download only.
/// </summary>
internal static class StoreEdition
{
	public static bool IsMicrosoftStore => false;

	// The same flag under the name other callers use.
	public static bool IsStoreInstall => IsMicrosoftStore;
}
