using LorriVik;

/// <summary>
/// The copyright notice's years, for the About box and the helper files written into converted
/// code.
/// </summary>
public static class CopyrightInfo
{
	/// <summary>
	/// Every product of the line is covered up to the year its build was made, so the year comes
	/// from the build, whichever product asks.
	/// </summary>
	public static string CopyrightYearRange(ConverterProduct product)
	{
		return AppCore.BuildDate.Year.ToString();
	}
}
