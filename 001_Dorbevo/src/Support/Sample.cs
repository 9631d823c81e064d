/// <summary>
/// The code samples of the snippet box's context menu, in menu order; the menu adds them by
/// value from 0 to 11.
/// </summary>
public enum Sample
{
	AnonymousInnerClasses,
	Arrays,
	Casting,
	Collections,
	Enums,
	FunctionalInterfaces,
	GenericClasses,
	GenericMethods,
	Inheritance,
	Interfaces,
	Locking,
	TryCatchFinally
}
