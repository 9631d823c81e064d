/*
 * Runs the stages of one conversion against static components and the engine singleton. Initialize
 * sets up the application core, the conversion engine and the aliased components, then adds the
 * Object entry to the hard-coded entries. Prepare and Complete pass on to the engine, and Complete
 * also reaches two utility classes. Finish resets ExpressionTree, finishes InputCode, writes the
 * engine's code into output at the given indent level and only then finishes the engine. Release
 * calls Release on five components, and nothing here enforces the order of these calls.
 */
using System.Text;

using JavaToCPlus;
using JavaToCPlusTranslator;

namespace JavaToCPlusLogic
{
	// The components whose state a conversion starts, resets and releases, under the names the
	// steps below call them by.
	using Members = JavaTypeInfo;
	using TypeDependencyAnalysis = ImportManager;
	using CodeRef = CodeMap;
	using VB = JavaConversion;
	using History = AnonymousInnerClassConverter;
	using InputCode = CleanupPass;
	using Paths = HelperClassManager;
	using Comments = ConversionNotes;
	using NameReplacer = IdiomaticNaming;
	using Linq = LambdaConverter;
	using CSyntaxUtility = ReferenceFinder;
	using EntitySymbolTable = SymbolTable;
	using ExpressionTree = LambdaConverter;

	public static class ConversionLifecycle
	{
		public static void Initialize()
		{
			AppCore.Initialize();
			ConversionEngine.Instance.Initialize();
			Members.Initialize();
			TypeDependencyAnalysis.Initialize();
			CodeRef.Initialize();
			EntitySymbolTable.Initialize();
			VB.Initialize();
			History.Initialize();
			InputCode.Initialize();
			Paths.Initialize();
			Comments.Initialize();
			// The Object entry follows the std::any option as it stands when the conversion starts.
			ConvertMainlyMethodBodyMisc.HardCodedSolutions.AddObjectEntryToJavaToCHardCodedEntries();
		}

		public static void Release()
		{
			TypeDependencyAnalysis.Release();
			NameReplacer.Release();
			VB.Release();
			Linq.Release();
			Comments.Release();
		}

		internal static void Prepare()
		{
			ConversionEngine.Instance.Prepare();
		}

		internal static void Complete()
		{
			CSyntaxUtility.Complete();
			ASTUtility.Complete();
			ConversionEngine.Instance.Complete();
		}

		internal static void Finish(StringBuilder output, int indentLevel)
		{
			// Linq and ExpressionTree alias the same LambdaConverter type, so this Reset and the
			// Release call above act on one class.
			ExpressionTree.Reset();
			InputCode.Finish();
			ConversionEngine.Instance.WriteCode(indentLevel, output, false, "", false);
			ConversionEngine.Instance.Finish();
		}
	}
}
