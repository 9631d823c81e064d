/*
 * Declares an internal enum of four indexer type kinds, with None last at value 3.
 */
namespace LorriVik
{
  internal enum IndexerTypeKind
  {
    ArrayObjectType,
    GenericType,
    NonGenericTypeWithIndexer,
    None
  }
}
