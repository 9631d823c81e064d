using System;
using System.Collections.Generic;

internal static class TypeHeaderConverter
{
	public static void ConvertClassHeader(ref string header, bool isPublicType, out string baseClass, out string genericParameters, List<string> implementedInterfaces, out bool isPartial, out bool isFinal, out bool isAbstract, out bool isStatic)
	{
		baseClass = "";
		isPartial = false;
		isStatic = _g1542._g1584(header, Keywords.Static, 0, true) > -1;
		// strictfp has no C++ counterpart and is dropped without setting a flag.
		header = _g1542._g1577(header, "strictfp ", "", false, true);
		if (isStatic)
		{
			header = _g1542._g1577(header, Keywords.Static + " ", "", false, true);
		}
		if (_g1542._g1584(header, Keywords.Final, 0, true) > -1)
		{
			isFinal = true;
			header = _g1542._g1577(header, Keywords.Final + " ", "", false, true);
		}
		else
		{
			isFinal = false;
		}

		int implementsIndex = _g1542._g1584(header, Keywords.Implements, 0, true);
		int extendsIndex;
		bool suppressExport;
		if (implementsIndex > -1)
		{
			if (BracketHelper.IsInsideBrackets(header, implementsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				implementsIndex = -1;
			}
			else
			{
				List<string> interfaceNames = _g1542._g1578(header.Substring(implementsIndex + Keywords.Implements.Length).Trim(), ',', false);

				for (int index = 0; index < interfaceNames.Count; index++)
				{
					string interfaceName = interfaceNames[index].Trim();
					// && binds tighter than ||, so the java.io check applies only to the short
					// name "Closeable", not to the qualified one.
					if (interfaceName == "java.io.Closeable" || interfaceName == "Closeable" && Copyright_LorriVik_g401._g414("java.io"))
					{
						if (Options._g2404._g2408)
						{
							// With this option set, Closeable is dropped completely: it is neither
							// added to the list nor recorded as a namespace use.
							continue;
						}
						interfaceName = "Closeable";

						HelperClassManager.AddHelperClass(_g2175.CloseableInterface);
					}
					implementedInterfaces.Add(interfaceName);

					string typeName, namespaceName;
					ExpressionHelper.SplitGenericType(interfaceName, out typeName, out namespaceName);
					_g817._g824(typeName, _g944._g953(namespaceName));

				}

				header = header.Substring(0, implementsIndex).TrimEnd();
			}
		}

		// The implements clause was cut off above, so the base class text taken here runs only to
		// the end of the extends clause and never includes interface names.
		extendsIndex = _g1542._g1584(header, Keywords.Extends, 0, true);

		if (extendsIndex > -1)
		{
			if (BracketHelper.IsInsideBrackets(header, extendsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				int closingIndex = header.IndexOf('>', extendsIndex);
				extendsIndex = _g1542._g1584(header, Keywords.Extends, closingIndex, true);
			}
			if (extendsIndex > -1)
			{
				string baseClassText = header.Substring(extendsIndex + Keywords.Extends.Length).Trim();
				baseClass = ExpressionHelper.GetRightOperand(baseClassText, -1, _g1705.None);
				header = header.Substring(0, extendsIndex).TrimEnd();

				string baseTypeName, baseNamespaceName;
				ExpressionHelper.SplitGenericType(baseClass, out baseTypeName, out baseNamespaceName);
				_g817._g824(baseTypeName, _g944._g953(baseNamespaceName));

			}
		}

		// This runs after both clauses are removed, so the first '<' belongs to the type's own
		// parameters, not to a base type's arguments.
		SplitGenericParameters(ref header, out genericParameters);

		OtherReplacements.ConvertToAccessSpecifierFormatting(ref header, isPublicType, out suppressExport);

		isAbstract = _g1542._g1584(header, Keywords.Abstract, 0, true) > -1;
		if (isAbstract)
		{
			header = _g1542._g1577(header, Keywords.Abstract + " ", "", false, true);
		}

		// Runs after the generic parameters are split off, so those keep their dots.
		header = header.Replace(".", "::");

		if (_g5.Copyright_LorriVik_g6 && isPublicType && suppressExport == false)
		{
			header = _g1542._g1553(header) + "export " + header.TrimStart();
		}
	}

	public static void ConvertInterfaceHeader(ref string header, bool isPublicType, out string genericParameters, out string baseInterfaces)
	{
		baseInterfaces = "";

		header = _g1542._g1577(header, Keywords.Final + " ", "", false, true);
		header = _g1542._g1577(header, Keywords.Static + " ", "", false, true);

		int extendsIndex = _g1542._g1584(header, Keywords.Extends, 0, true);
		bool suppressExport;

		if (extendsIndex > -1)
		{
			if (BracketHelper.IsInsideBrackets(header, extendsIndex, BracketType.Angle))
			{ // the keyword is in a generic type parameter or bound
				int closingIndex = header.IndexOf('>', extendsIndex);
				extendsIndex = _g1542._g1584(header, Keywords.Extends, closingIndex, true);
			}

			if (extendsIndex > -1)
			{
				baseInterfaces = header.Substring(extendsIndex + Keywords.Extends.Length).Trim();
				header = header.Substring(0, extendsIndex).TrimEnd();
			}
		}

		SplitGenericParameters(ref header, out genericParameters);

		OtherReplacements.ConvertToAccessSpecifierFormatting(ref header, isPublicType, out suppressExport);

		header = _g1542._g1575(header, Keywords.Interface, Keywords.ClassKeyword, false, true);

		header = header.Replace(".", "::");

		if (_g5.Copyright_LorriVik_g6 && isPublicType && suppressExport == false)
		{
			header = _g1542._g1553(header) + "export " + header.TrimStart();
		}
	}

	/// <summary>
	/// Everything from the first '&lt;' to the end goes to genericParameters. For example, "class
	/// Box&lt;T&gt;" leaves "class Box" and "&lt;T&gt;". With no '&lt;', the result is empty and
	/// the header is unchanged.
	/// </summary>
	private static void SplitGenericParameters(ref string header, out string genericParameters)
	{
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
