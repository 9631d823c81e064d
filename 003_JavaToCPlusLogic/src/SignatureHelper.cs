using System.Collections.Generic;
using JavaToCPlusLogic;

/// <summary>
/// Steps of MethodSignatureConverter on a method header.
/// </summary>
internal static class SignatureHelper
{
    public static void StripAnnotations(ref string line, out string attributes, out bool isOverride, out bool isFunctionalInterface) => OtherReplacements.ConvertAnnotations(ref line, out attributes, out isOverride, out isFunctionalInterface);

    public static string ConvertTypeArguments(string typeArguments) => GenericsHelper.ConvertGenericArguments(typeArguments);

    public static void ConvertTypeArgumentsInPlace(ref string typeArguments) => OtherReplacements.ConvertGenericArguments(ref typeArguments);

    public static string ToTemplateDeclaration(string typeParameters, List<string>? lines, int lineIndex) => OtherReplacements.ConvertTypeParameters(typeParameters, lines, lineIndex);

    /// <summary>
    /// With addVoid set, "void " goes before the method name of a header that has no return type:
    /// "public run()" becomes "public void run()".
    /// </summary>
    public static void AddVoidReturnType(ref string line, bool addVoid)
    {
        if (!addVoid)
            return;

        int parenIndex = line.IndexOf('(');
        if (parenIndex == -1)
            return;

        string name = IdentifierHelper.GetIdentifierBackwards(line.Substring(0, parenIndex).TrimEnd());
        if (name.Length == 0)
            return;

        int nameIndex = line.Substring(0, parenIndex).TrimEnd().Length - name.Length;
        line = line.Insert(nameIndex, "void ");
    }
}
