using System.Text;

namespace JavaToCPlusLogic
{
	/// <summary>
	/// The conversion engine's steps over the symbol table that every pass shares. ConversionLifecycle
	/// calls them at start-up, when a type starts or ends, at each code line, and when a method ends.
	/// </summary>
	internal sealed class ConversionEngine
	{
		internal static ConversionEngine Instance { get; } = new ConversionEngine();

		private static ElvaLin_g2456 Symbols => ElvaLin_g2456._g2420;

		private ConversionEngine()
		{
		}

		internal void Initialize() => Symbols.Reset();

		// Member lookups cached for the previous type no longer hold.
		internal void Prepare() => Symbols.ClearMemberCaches();

		// Variable and method resolutions depend on the declarations seen before the line.
		internal void Complete() => Symbols.ClearResolutionCaches();

		// The scope-exit code of the method's locals.
		internal void WriteCode(int indentLevel, StringBuilder output, bool option1, string text, bool option2) => Symbols._g660(indentLevel, output, option1, text, option2);

		internal void Finish() => Symbols.ClearLocalVariables();
	}
}
