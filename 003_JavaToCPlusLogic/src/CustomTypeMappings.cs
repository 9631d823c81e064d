/// <summary>
/// The name Copyright_LorriVik.Type uses for the user's type replacements.
/// </summary>
internal static class CustomTypeMappings
{
    public static bool TryGetReplacement(string typeName, string typeArguments, out string newTypeName, out string newTypeArguments) => CustomReplacementHelper.TryReplaceType(typeName, typeArguments, out newTypeName, out newTypeArguments);
}
