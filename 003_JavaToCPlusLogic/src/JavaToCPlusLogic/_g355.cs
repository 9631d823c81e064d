using LorriVik;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// The C++ entry point for a converted Java main method.
	/// </summary>
	internal static class _g355
	{
		/// <summary>
		/// Called when main(String[] args) was rewritten to take std::vector&lt;std::wstring&gt; &amp;args:
		/// the MainFunction helper then supplies int main(argc, argv), which builds that vector.
		/// </summary>
		public static void _g360(bool mainTakesArguments)
		{
			if (mainTakesArguments)
			{
				HelperClassManager.AddHelperClass(HelperClass.MainFunction);
			}
		}
	}
}
