using LorriVik;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// The C++ entry point for a converted Java main method.
	/// </summary>
	internal static class MainEntryPoint
	{
		/// <summary>
		/// The class whose main the C++ main calls, qualified with its namespace.
		/// </summary>
		internal static string MainClassName { get; private set; } = "";

		/// <summary>
		/// The Java file that holds that class in a folder conversion; its converted file takes the C++ main.
		/// </summary>
		internal static string MainClassFile { get; private set; }

		/// <summary>
		/// Called when main(String[] args) was rewritten to take std::vector&lt;std::wstring&gt; &amp;args:
		/// with the "generate a C++ main function" option on, the MainFunction helper then supplies
		/// int main(argc, argv), which builds that vector and calls the current class's main.
		/// </summary>
		public static void RegisterMainClass(bool mainTakesArguments)
		{
			if (mainTakesArguments && Options.MiscUtil.GenerateMainFunction)
			{
				MainClassName = EnclosingTypes.Instance.QualifiedClassName.Replace(".", "::");
				MainClassFile = AppState.FileBeingConverted;
				HelperClassManager.AddHelperClass(HelperClass.MainFunction);
			}
		}
	}
}
