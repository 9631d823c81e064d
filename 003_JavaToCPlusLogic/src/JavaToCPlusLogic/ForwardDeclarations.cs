/*
 * Builds forward-declaration text by passing all four arguments, in order, straight to
 * JavaConversion.ForwardDeclaration and returning its result.
 */
using JavaToCPlusTranslator;

namespace JavaToCPlusLogic
{
	internal static class ForwardDeclarations
	{
		public static string Build(string namespaceName, string className, string templatePrefix, bool renameKeywords) => JavaConversion.ForwardDeclaration(namespaceName, className, templatePrefix, renameKeywords);
	}
}
