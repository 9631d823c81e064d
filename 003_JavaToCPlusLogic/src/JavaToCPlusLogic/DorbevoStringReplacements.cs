/*
 * Before conversion, appends a fixed marker after every occurrence found by
 * DorbevoCode.CodeIndexOf of each bypass type, both the qualified name and the part after its last
 * dot. After conversion, all markers are removed.
 */
namespace JavaToCPlusLogic;

public static class DorbevoStringReplacements
{
	private const string _bypassEnableStub = "_dorbevo_bypass_conversion";

	public static void StubBypassConversionTypes(ref string javaCode)
	{
		foreach (var qualifiedType in DorbevoOptions.BypassConversionTypes)
		{
			int start = -1;
			while ((start = DorbevoCode.CodeIndexOf(javaCode, qualifiedType, start + 1, true)) > -1)
			{
				javaCode = javaCode.Insert(start + qualifiedType.Length, _bypassEnableStub);
			}

			var dotPos = qualifiedType.LastIndexOf('.');
			if (dotPos > -1)
			{
				var shortType = qualifiedType.Substring(dotPos + 1);
				start = -1;
				while ((start = DorbevoCode.CodeIndexOf(javaCode, shortType, start + 1, true)) > -1)
				{
					javaCode = javaCode.Insert(start + shortType.Length, _bypassEnableStub);
				}
			}
		}
	}

	public static void UnstubBypassConversionTypes(ref string cSharpCode)
	{
		// Removes every copy of the marker, wherever it appears in the text.
		cSharpCode = cSharpCode.Replace(_bypassEnableStub, "");
	}
}
