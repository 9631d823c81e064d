/// <summary>
/// The C++ compiler version the desktop program starts with: Code is the code as converted.
/// </summary>
public enum EnumCPlusCompilerVersion
{
	Code
}
