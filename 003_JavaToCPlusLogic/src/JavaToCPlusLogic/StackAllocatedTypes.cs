
/// <summary>
/// The types the user has chosen to allocate on the stack (DorbevoOptions.StackAllocatedTypes).
/// </summary>
internal static class StackAllocatedTypes
{
	/// <summary>
	/// True when the type, in its Java ("a.b.Foo") or C++ ("a::b::Foo") spelling, is one of them;
	/// such a type is handled as a value type.
	/// </summary>
	public static bool IsStackAllocatedType(string typeName)
	{
		string javaName = typeName.Replace("::", ".");
		foreach (StackAllocatedType stackAllocatedType in JavaToCPlusLogic.DorbevoOptions.StackAllocatedTypes)
		{
			if (stackAllocatedType._type == typeName || stackAllocatedType._type.Replace("::", ".") == javaName)
				return true;
		}
		return false;
	}
}
