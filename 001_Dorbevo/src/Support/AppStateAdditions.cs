/// <summary>
/// Members of the library's AppState that only the desktop program reads, joined to it as static
/// extension members.
/// </summary>
internal static class AppStateAdditions
{
	private static bool _freeEditionNagPending = true;

	extension(AppState)
	{
		public static bool IsButtonClicksLimitedByStartupGate => StartupWarningGate.IsActive;

		/// <summary>
		/// The source line the conversion is on, for the trace of an unexpected error.
		/// </summary>
		public static string LineBeingConverted => ConversionSettings.CurrentSourceLine ?? "";

		/// <summary>
		/// The holder of a Premium Edition licence.
		/// </summary>
		public static bool Premium => !AppState.IsFreeEdition;

		/// <summary>
		/// The Free Edition's notice is shown once per run, after the first folder conversion that
		/// converted lines.
		/// </summary>
		public static bool IsFreeEditionNagPending
		{
			get => _freeEditionNagPending;
			set => _freeEditionNagPending = value;
		}
	}
}
