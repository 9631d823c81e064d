/// <summary>
/// The class scope the conversion is in, as the method signature conversion reads it: the scope
/// tracker's current class and method type parameters.
/// </summary>
internal static class ClassScope
{
    public static EnclosingTypes Current => EnclosingTypes.Instance;
}
