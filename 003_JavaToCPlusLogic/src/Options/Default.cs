namespace Options;

/// <summary>
/// The choices of the Memory Management dialog, stored by CPlusOptions under its keys: smart or
/// raw pointers, and with raw pointers, class destructors delete the pointer fields and local
/// pointers are tracked so that they can be deleted.
/// </summary>
public static class Default
{
	public static bool AddDestructorDeleteForClassMembers
	{
		get => CPlusOptions.GenerateDestructors;
		set => CPlusOptions.GenerateDestructors = value;
	}

	public static bool AddDeleteForLocalVars
	{
		get => CPlusOptions.TrackLocalUsage;
		set => CPlusOptions.TrackLocalUsage = value;
	}

	public static bool ConvertToSharedPtr { get => CPlusOptions.UseSmartPointers; set => CPlusOptions.UseSmartPointers = value; }
}
