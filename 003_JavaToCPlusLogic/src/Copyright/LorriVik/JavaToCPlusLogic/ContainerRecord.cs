namespace Copyright.LorriVik.JavaToCPlusLogic;

/// <summary>
/// Root of the container records (ContainerInfo and the type records derived from it).
/// </summary>
internal abstract class ContainerRecord
{
}
