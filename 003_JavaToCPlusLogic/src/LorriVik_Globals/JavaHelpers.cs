// MethodMangler.cs reaches this namespace as "Globals" (Globals.JavaHelpers).
global using Globals = LorriVik_Globals;

using System.Collections.Generic;

using WelveTor.Logic.Code;

namespace LorriVik_Globals
{
    /// <summary>
    /// The method-mangling rules of the current conversion, and the values the rules are matched with.
    /// </summary>
    internal static class JavaHelpers
    {
        /// <summary>
        /// A rule's NewQualifier holding this code has no qualifier of its own: the member is only
        /// renamed, wherever it stands.
        /// </summary>
        public const string UnmatchedQualifierCode = "<unmatched>";

        /// <summary>
        /// The outer type passed to the reference finders. The manglers search at global scope, where
        /// no outer type is compared, so it is empty.
        /// </summary>
        public const string DefaultMatchOptions = "";

        /// <summary>
        /// Type key, possibly with type arguments ("java.util.List&lt;?&gt;"), to the rules for that
        /// type's members.
        /// </summary>
        public static Dictionary<string, List<MethodMangler>> JavaMethodManglersDictionary { get; } = new Dictionary<string, List<MethodMangler>>();
    }
}
