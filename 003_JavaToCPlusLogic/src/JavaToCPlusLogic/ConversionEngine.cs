using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// Converts one Java text through the passes, and writes the converted files. Its instance steps
	/// work on the symbol table that every pass shares; ConversionLifecycle calls them at start-up,
	/// when a type starts or ends, at each code line, and when a method ends.
	/// </summary>
	public sealed class ConversionEngine
	{
		internal static ConversionEngine Instance { get; } = new ConversionEngine();

		private static ConversionSymbolTable Symbols => ConversionSymbolTable.Instance;

		private ConversionEngine()
		{
		}

		internal void Initialize() => Symbols.Reset();

		// Member lookups cached for the previous type no longer hold.
		internal void Prepare() => Symbols.ClearMemberCaches();

		// Variable and method resolutions depend on the declarations seen before the line.
		internal void Complete() => Symbols.ClearResolutionCaches();

		// The scope-exit code of the method's locals.
		internal void WriteCode(int indentLevel, StringBuilder output, bool option1, string text, bool option2) => Symbols.WriteScopeExitCode(indentLevel, output, option1, text, option2);

		internal void Finish() => Symbols.ClearLocalVariables();

		public sealed class ConversionResult
		{
			public string ConvertedCode { get; init; }
		}

		/// <summary>
		/// Converts a text as the output option says: one text, or the header and the .cpp text one
		/// after the other under their headings. An empty file name converts a snippet.
		/// </summary>
		public static Task<ConversionResult> _ConvertString(string code, string fileName, bool isProjectConversion)
		{
			return Task.Run(() =>
			{
				ConvertText(code, fileName, OutputStructure.HeaderAndCPPFiles, isProjectConversion, out string header, out string source);
				// A text with no code gives no code, though the .cpp text would hold its #include; a .cpp
				// text that holds only its #include lines is left out, and the header stands alone.
				bool sourceHasCode = source.Split('\n').Any(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#include", StringComparison.Ordinal));
				string converted = header.Trim().Length == 0 ? "" : sourceHasCode ? "// .h file code:\r\n\r\n" + header.TrimEnd() + "\r\n\r\n// .cpp file code:\r\n\r\n" + source : header.TrimEnd();
				return new ConversionResult { ConvertedCode = converted };
			});
		}

		/// <summary>
		/// The passes over one text, in the order a folder conversion runs them: clean-up, analysis,
		/// the main pass, the final pass of the header and of the .cpp text, and the helper classes
		/// the code needs, added to the header.
		/// </summary>
		internal static void ConvertText(string code, string fileName, bool split, bool isProjectConversion, out string header, out string source)
		{
			ConversionSettings.IsSnippetConversion = fileName.Length == 0;
			ConversionSettings.IsProjectConversion = isProjectConversion;
			ConversionSettings.UseModules = OutputStructure.HeaderModule;
			ConversionLifecycle.Initialize();
			Exceptions.ClearExceptionsUsed();
			try
			{
				DorbevoStringReplacements.StubBypassConversionTypes(ref code);
				string cleanCode = CleanupPass.CleanUpCode(code, out _, false, false, fileName, false);
				foreach (AnalysisMode mode in Enum.GetValues<AnalysisMode>())
					AnalysisPass.RunMode(cleanCode, mode, ConversionSettings.IsSnippetConversion, fileName, "");
				MainPass.Execute(cleanCode, false, false, false, split, out string mainHeader, out string mainSource, fileName, "");
				header = FinishText(FinalPass.Execute(mainHeader, false, fileName, false));
				HelperClassManager.WriteAddedHelperClasses(ref header);
				source = split && mainSource.Trim().Length > 0 ? FinishText(FinalPass.Execute(mainSource, true, fileName, false)) : "";
			}
			finally
			{
				ConversionLifecycle.Release();
			}
		}

		private static string FinishText(string code)
		{
			DorbevoStringReplacements.UnstubBypassConversionTypes(ref code);
			return CommentSettings.ApplyTo(code).TrimStart('\n', '\r');
		}

		/// <summary>
		/// Writes the header, and the .cpp file when the output is separated, in UTF-8.
		/// </summary>
		public static void _WriteHeaderAndSourceFiles(string headerFilePath, string sourceFilePath, string headerCode, string sourceCode, bool separateFiles)
		{
			FileUtility.WriteAllText(headerFilePath, headerCode, new UTF8Encoding(false));
			if (separateFiles && sourceFilePath != null)
				FileUtility.WriteAllText(sourceFilePath, sourceCode, new UTF8Encoding(false));
		}
	}
}
