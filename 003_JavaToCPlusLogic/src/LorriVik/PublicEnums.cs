/*
 * Declares six public enums: product choice, instance field selection, C++ string type, code
 * language, naming style and conversion comment kind. None of them sets explicit values.
 */
using System;
using System.Threading.Tasks;

using static System.Math;

namespace LorriVik
{
    public enum ConverterProduct
    {
        InstantCSharp,
        InstantVB,
        CPlusToCSharpConverter,
        CPlusToJavaConverter,
        CPlusToPythonConverter,
        JavaToCSharpConverter,
        JavaToCPlusConverter,
        JavaToPythonConverter,
        CSharpToJavaConverter,
        CSharpToCPlusConverter,
        CSharpToPythonConverter
    }

    /// <summary>
    /// ReadOnlyInstanceFields is 0, so it, not None at 2, is the default value of this type.
    /// </summary>
    public enum InstanceFieldSelection
    {
        ReadOnlyInstanceFields,
        AllInstanceFields,
        None
    }

    public enum CppStringType
    {
        StdString,
        StdWString,
        StdU8String,
        StdU16String,
        StdU32String
    }

    public enum CodeLanguage
    {
        VBCode,
        CPlusCode,
        JavaCode,
        CSharpCode,
        PythonCode,
        FooCode
    }

    /// <summary>
    /// None is last at 4, so default(NamingStyle) is LowerCamelCase.
    /// </summary>
    public enum NamingStyle
    {
        LowerCamelCase,
        UpperCamelCase,
        SnakeCase,
        AllCaps,
        None
    }

    public enum ConversionCommentKind
    {
        Note,
        Warning,
        Task
    }
}
