using System.Collections.Generic;

namespace JavaToCPlusTranslator
{
    /// <summary>
    /// A type declared inside another type of the file, recorded with its outer type.
    /// </summary>
    public sealed class NestedTypeInfo
    {
        private readonly string outerTypeName;
        private readonly string typeName;

        public NestedTypeInfo(string declaration, string modifiers, string baseTypes, string outerTypeName, string typeName, bool isStatic, List<string> typeParameters)
        {
            this.outerTypeName = outerTypeName;
            this.typeName = typeName;
        }

        /// <summary>
        /// The outer type's name when the name is this nested type, either bare ("Inner") or
        /// qualified by its outer type ("Outer.Inner"); otherwise "" with found false.
        /// </summary>
        public string ResolveOuterType(string name, out bool found)
        {
            found = name == typeName || name == outerTypeName + "." + typeName;
            return found ? outerTypeName : "";
        }
    }
}
