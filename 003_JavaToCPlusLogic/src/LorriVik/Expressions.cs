/*
 * Declares four small internal enums classifying members, code origin, collection kinds and
 * identifier kinds, none with explicit values.
 */
namespace LorriVik
{
    internal enum MemberCategory { None, Fields, Methods, Properties }

    internal enum CodeOrigin
    { UserCode, CustomAssemblyCode, SystemAssemblyCode }

    internal enum CollectionKind { ListType, DictionaryType, ArrayType }

    internal enum IdentifierKind { Field, Method, Local, None, Type }
}
