/*
 * Declares two public enums; a default TypeKind is ClassType at 0, while a default PrimitiveType
 * is None at 0.
 */
using System;

namespace LorriVik
{
  public enum TypeKind
  {
    ClassType,
    InterfaceType,
    EnumType,
    DelegateType,
    RecordType,
    None
  }
  public enum PrimitiveType
  {
    None,
    Int,
    Long,
    Short,
    Byte,
    SByte,
    Double,
    Float,
    Decimal,
    Char,
    String,
    Boolean,
    UnsignedInt,
    UnsignedLong,
    UnsignedShort,
    IntPtr,
    UIntPtr,
    Date,
    Object
  }
}
