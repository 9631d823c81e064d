/*
 * Declares two public enums, host environments with Browser at 0 and member list kinds.
 */
namespace LorriVik
{
  public enum HostEnvironment
  {
    Browser,
    WindowsDesktop,
    WindowsConsole
  }

  public enum MemberListKind { TypesAndStaticMembers, BaseClasses, Members, BaseInterfaceMembers, Indexer }
}
