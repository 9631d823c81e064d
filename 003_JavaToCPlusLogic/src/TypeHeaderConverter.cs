/*
 * Rewrites the header line of a Java class or interface declaration into C++-style form for a
 * converter. Modifiers that C++ headers lack are removed and reported through out flags, while the
 * implements, extends and generic-parameter parts are cut off the end of the header and returned
 * separately. The trimmed header then gets access-specifier formatting, "::" in place of dots and,
 * when modules are on, an "export" prefix. Class headers also register referenced interface and
 * base types in CodeMap.
 */
using System;
using System.Collections.Generic;
using JavaToCPlus;

internal static class TypeHeaderConverter
{
	/// <summary>
	/// Implements is cut first because in Java it follows extends, so the extends search later sees
	/// only text up to the interface list.
	/// </summary>
	public static void ConvertClassHeader(ref string header, bool isPublicType, out string baseClass, out string genericParameters, List<string> implementedInterfaces, out bool isPartial, out bool isFinal, out bool isAbstract, out bool isStatic)
	{
		baseClass = "";
		isPartial = false;
		// Static is detected before it is stripped, so the caller learns of it only through
		// isStatic.
		isStatic = StringHelper.IndexOfWord(header, Keywords.Static, 0, true) > -1;
		header = StringHelper.ReplaceWord(header, "strictfp ", "", false, true);
		if (isStatic)
		{
			header = StringHelper.ReplaceWord(header, Keywords.Static + " ", "", false, true);
		}
		if (StringHelper.IndexOfWord(header, Keywords.Final, 0, true) > -1)
		{
			isFinal = true;
			header = StringHelper.ReplaceWord(header, Keywords.Final + " ", "", false, true);
		}
		else
		{
			isFinal = false;
		}

		int implementsIndex = StringHelper.IndexOfWord(header, Keywords.Implements, 0, true);
		int extendsIndex;
		bool suppressExport;
		if (implementsIndex > -1)
		{
			// A keyword found inside angle brackets counts as not found, leaving the header and
			// the interface list unchanged.
			if (BracketHelper.IsInsideBrackets(header, implementsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				implementsIndex = -1;
			}
			else
			{
				List<string> interfaceNames = StringHelper.SplitTopLevel(header.Substring(implementsIndex + Keywords.Implements.Length).Trim(), ',', false);

				for (int index = 0; index < interfaceNames.Count; index++)
				{
					string interfaceName = interfaceNames[index].Trim();
					// Since && binds tighter than ||, the fully qualified name always matches but
					// a bare "Closeable" matches only when the java.io package is known.
					if (interfaceName == "java.io.Closeable" || interfaceName == "Closeable" && ImportManager.IsKnownPackage("java.io"))
					{
						// With this option set, the interface is dropped entirely: it is neither
						// listed nor recorded as a referenced type.
						if (Options.JavaToCSharpConversionOptions.ConvertCloseableCloseToDestructor)
						{
							continue;
						}
						interfaceName = "Closeable";

						HelperClassManager.AddHelperClass(HelperClass.CloseableInterface);
					}
					implementedInterfaces.Add(interfaceName);

					string typeName, namespaceName;
					ExpressionHelper.SplitGenericType(interfaceName, out typeName, out namespaceName);
					CodeMap.AddHeaderReferencedType(typeName, TypeArgumentLogic.CountArguments(namespaceName));

				}

				// Removing everything from the keyword onward keeps the interface list out of the
				// extends and '<' searches below.
				header = header.Substring(0, implementsIndex).TrimEnd();
			}
		}

		extendsIndex = StringHelper.IndexOfWord(header, Keywords.Extends, 0, true);

		if (extendsIndex > -1)
		{
			if (BracketHelper.IsInsideBrackets(header, extendsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				// The search restarts after the first angle-bracket group, so for "class A<T
				// extends B> extends C" it skips "T extends B" and finds "extends C".
				int closingIndex = BracketHelper.FindClosingBracket(header, header.IndexOf('<'));
				extendsIndex = StringHelper.IndexOfWord(header, Keywords.Extends, closingIndex, true);
			}
			if (extendsIndex > -1)
			{
				string baseClassText = header.Substring(extendsIndex + Keywords.Extends.Length).Trim();
				baseClass = ExpressionHelper.GetRightOperand(baseClassText, -1, OperatorPrecedence.None);
				// The header loses the base clause here, so a generic base type such as B<T>
				// cannot be mistaken for the class's own parameters.
				header = header.Substring(0, extendsIndex).TrimEnd();

				string baseTypeName, baseNamespaceName;
				ExpressionHelper.SplitGenericType(baseClass, out baseTypeName, out baseNamespaceName);
				CodeMap.AddHeaderReferencedType(baseTypeName, TypeArgumentLogic.CountArguments(baseNamespaceName));

			}
		}

		// This runs only after the base clauses are removed, so "public class A<T> extends B<T>"
		// yields "<T>" and header "public class A".
		SplitGenericParameters(ref header, out genericParameters);

		OtherReplacements.ConvertToAccessSpecifierFormatting(ref header, isPublicType, out suppressExport);

		isAbstract = StringHelper.IndexOfWord(header, Keywords.Abstract, 0, true) > -1;
		if (isAbstract)
		{
			header = StringHelper.ReplaceWord(header, Keywords.Abstract + " ", "", false, true);
		}

		// Dots are replaced last, after every keyword search and split is done.
		header = header.Replace(".", "::");

		if (ConversionSettings.UseModules && isPublicType && suppressExport == false)
		{
			// The leading whitespace is kept so the prefixed line stays indented as before.
			header = StringHelper.GetLeadingWhitespace(header) + "export " + header.TrimStart();
		}
	}

	/// <summary>
	/// Base interfaces are returned as raw text after extends, with no splitting and no
	/// referenced-type registration.
	/// </summary>
	public static void ConvertInterfaceHeader(ref string header, bool isPublicType, out string genericParameters, out string baseInterfaces)
	{
		baseInterfaces = "";

		header = StringHelper.ReplaceWord(header, Keywords.Final + " ", "", false, true);
		header = StringHelper.ReplaceWord(header, Keywords.Static + " ", "", false, true);

		int extendsIndex = StringHelper.IndexOfWord(header, Keywords.Extends, 0, true);
		bool suppressExport;

		if (extendsIndex > -1)
		{
			if (BracketHelper.IsInsideBrackets(header, extendsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				int closingIndex = BracketHelper.FindClosingBracket(header, header.IndexOf('<'));
				extendsIndex = StringHelper.IndexOfWord(header, Keywords.Extends, closingIndex, true);
			}

			if (extendsIndex > -1)
			{
				baseInterfaces = header.Substring(extendsIndex + Keywords.Extends.Length).Trim();
				header = header.Substring(0, extendsIndex).TrimEnd();
			}
		}

		SplitGenericParameters(ref header, out genericParameters);

		OtherReplacements.ConvertToAccessSpecifierFormatting(ref header, isPublicType, out suppressExport);

		// C++ has no interface keyword, so the declaration becomes a class.
		header = StringHelper.ReplaceWord(header, Keywords.Interface, Keywords.ClassKeyword, false, true);

		header = header.Replace(".", "::");

		if (ConversionSettings.UseModules && isPublicType && suppressExport == false)
		{
			header = StringHelper.GetLeadingWhitespace(header) + "export " + header.TrimStart();
		}
	}

	private static void SplitGenericParameters(ref string header, out string genericParameters)
	{
		// Everything from the first '<' to the end becomes the parameter text, including any text
		// after the closing bracket.
		int openIndex = header.IndexOf('<');
		if (openIndex == -1)
		{
			genericParameters = "";
			return;
		}

		genericParameters = header.Substring(openIndex).Trim();
		header = header.Substring(0, openIndex).TrimEnd();
	}
}
