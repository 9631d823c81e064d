namespace Options;

/// <summary>
/// The raw-pointer choices of the Memory Management dialog, stored by CPlusOptions under its keys:
/// class destructors delete the pointer fields, and local pointers are tracked so that they can
/// be deleted.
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
}
