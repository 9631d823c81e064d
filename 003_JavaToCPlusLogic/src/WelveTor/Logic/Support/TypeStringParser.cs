using System.Collections.Generic;

using JavaToCPlusLogic;

namespace WelveTor.Logic.Support
{
    /// <summary>
    /// Splits a type text into its name and type arguments for the method manglers.
    /// </summary>
    internal static class TypeStringParser
    {
        /// <summary>
        /// The trimmed type arguments of "Name&lt;A, B&gt;" or "&lt;A, B&gt;", or null when there are none.
        /// </summary>
        public static List<string> GetGenericTypesFromString(string type)
        {
            CustomReplacementHelper.SplitGenericType(type, out string _, out string _, out List<string> arguments);
            return arguments;
        }

        public static void GetGenericTypesAndRemainder(string type, out string name, out string typeArgumentText, out List<string> arguments) => CustomReplacementHelper.SplitGenericType(type, out name, out typeArgumentText, out arguments);
    }
}
