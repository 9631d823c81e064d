using JavaToCPlusLogic;

namespace JavaToCPlus
{
    internal sealed class TypeResolver
    {
        public static TypeResolver Instance { get; } = new TypeResolver();

        /// <summary>
        /// True when the converted input declares typeName with typeArgumentCount type arguments.
        /// Such a type is written to the project's own headers, so CodeMap does not record it as a
        /// referenced type (callers pass the type-argument count).
        /// </summary>
        public bool IsDeclaredLocally(string typeName, int typeArgumentCount) => ConversionSymbolTable.Instance.IsDataType(typeName, typeArgumentCount);
    }
}
