namespace Options;

/// <summary>
/// Header-file options under the names FinalPass reads them by.
/// </summary>
public static class Headers
{
	public static bool UsePragmaOnce => CPlusOptions.UsePragmaOnce;
}

public static class TypeMapping
{
	public static bool KeepQualifiedCloseable => CPlusOptions.KeepQualifiedCloseable;
}
