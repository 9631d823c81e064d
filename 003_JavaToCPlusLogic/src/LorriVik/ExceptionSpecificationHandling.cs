/*
 * Declares a public enum with two choices, NoExcept at 0 and RemoveClause at 1.
 */
namespace LorriVik
{
  public enum ExceptionSpecificationHandling
  {
    NoExcept,
    RemoveClause
  }
}
