/*
 * Declares an internal enum of name conflict kinds whose default value, 0, is None.
 */
namespace LorriVik
{
    internal enum NameConflictKind
    {
        None,
        MemberSameNameAsEnclosingType,
        FieldSameNameAsClassMethod,
        MethodSameNameAsChangedMethodName
    }
}
