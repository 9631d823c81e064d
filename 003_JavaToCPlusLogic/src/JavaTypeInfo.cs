/*
 * Provides lookup tables and name checks used while converting Java code: a list of library
 * methods whose return types are known, a set of closeable type names, and tests for iterators,
 * wrapper types, functional and known interfaces. The static constructor builds both tables.
 * AddDefaultMethods fills the method list, and part of it depends on
 * LanguageSettings.TargetIsCSharp, so Reset rebuilds the list once the target changes.
 * ApplyKnownReturnTypes runs each entry's Apply over one code string, then on a C# target swaps
 * fixed Timestamp expressions for System.DateTime.Now. ParseFormatSpecifier separately splits one
 * %-led format specifier into its parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveTor.Logic.Code;

public static class JavaTypeInfo
{
	/// <summary>
	/// One entry pairs a method signature with the type its call yields. Apply finds calls matching
	/// the signature and rewrites each through ConvertUsage with typeReplacement.
	/// </summary>
	private sealed class KnownMethodReturnType
	{
		private readonly string declaringType;
		private readonly string returnType;
		private readonly FindEntry methodSignature;
		/// <summary>
		/// Holds both the raw return type name and its converted text, so each rewrite reuses one
		/// conversion made at construction.
		/// </summary>
		private readonly Copyright_LorriVik.Type typeReplacement;
		public KnownMethodReturnType(string methodName, string declaringType, bool isStatic, int parameterCount, string returnType)
		{
			this.declaringType = declaringType;
			this.returnType = returnType;
			methodSignature = new FindEntry(methodName, true, false, false, parameterCount, parameterCount, false, isStatic, false);
			// The conversion runs once here, so it reflects whatever target settings held when the
			// entry was built, not when Apply runs.
			string returnTypeText = JavaToCPlusTypes.ConvertTypeName(this.returnType);
			typeReplacement = new Copyright_LorriVik.Type(this.returnType, returnTypeText, "", "", false, false, false, false, false);
			// Static methods with a declaring type also get a second entry under the name with
			// "DorbevoNameManglePostfix" appended. An empty declaring type never gets this extra
			// entry.
			if (isStatic && this.declaringType.Length > 0)
			{
				// A null result means the declaring type has no mangler for this signature, and no
				// extra entry is added.
				MethodMangler typeDetails = MethodManglers.GetMethodMangler(this.declaringType, methodSignature.ReplacementIndexInSource, methodSignature.FullFind);
				if (!(typeDetails is null))
				{
					int argumentCount;
					// An empty NewArguments is counted as zero arguments rather than being split,
					// so a mangled method with no arguments gets count 0.
					if (typeDetails.NewArguments.Length == 0)
						argumentCount = 0;
					else
						argumentCount = StringHelper.SplitTopLevel(typeDetails.NewArguments, ',', false).Count;
					// When NewIsInstance is set, the extra entry is an instance method on the same
					// declaring type. Otherwise it is static on NewQualifier, and that constructor
					// repeats this lookup for the new entry.
					if (typeDetails.NewIsInstance)
						JavaTypeInfo.knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType(typeDetails.NewName + "DorbevoNameManglePostfix", this.declaringType, false, argumentCount, this.returnType));
					else
						JavaTypeInfo.knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType(typeDetails.NewName + "DorbevoNameManglePostfix", typeDetails.NewQualifier, true, argumentCount, this.returnType));
				}
			}
		}
		/// <summary>
		/// Scans code left to right for the signature's FullFind text and rewrites each occurrence
		/// that IsMethodReference accepts; other occurrences are left alone.
		/// </summary>
		public void Apply(ref string code, string scope, bool option)
		{
			// Starting at -1 makes the first search begin at index 0; each later search resumes
			// one past the previous hit. Rewrites happen in place, so later positions refer to the
			// already changed string.
			int position=-1;
			while ((position = StringHelper.IndexOfCode(code, methodSignature.FullFind, position + 1, true)) > -1)
			{
				// Stops at once when CancellationRequested is set, leaving any rewrites already made in code.
				if (AppCore.CancellationRequested)
					return;
				string match;
				int start;
				int end;
				string extra;
				// The call's span comes back in start and end, and ConvertUsage takes them by ref
				// because it edits code over that span. The caller's scope and option are passed
				// through unchanged.
				if (ReferenceFinder.IsMethodReference(code, methodSignature.FullFind, position, VariableScope.Global, declaringType, 0, null, out match, out start, out end, out extra, false, scope, methodSignature, option, CodeOrigin.UserCode, null, false, false, false, false))
					Copyright_LorriVik.Type.ConvertUsage(typeReplacement, ref code, ref start, ref end);
			}
		}
	}
	/// <summary>
	/// knownMethods must exist before AddDefaultMethods runs, because entry constructors append
	/// mangled entries to it while the list is being filled.
	/// </summary>
	static JavaTypeInfo()
	{
		knownMethods = new List<JavaTypeInfo.KnownMethodReturnType>();
		closeableTypes = new HashSet<string>() {"AbstractInterruptibleChannel", "AbstractSelectableChannel", "AbstractSelector", "AsynchronousFileChannel", "AsynchronousServerSocketChannel", "AsynchronousSocketChannel", "AudioInputStream", "BufferedInputStream", "BufferedOutputStream", "BufferedReader", "BufferedWriter", "ByteArrayInputStream", "ByteArrayOutputStream", "CharArrayReader", "CharArrayWriter", "CheckedInputStream", "CheckedOutputStream", "CipherInputStream", "CipherOutputStream", "DatagramChannel", "DatagramSocket", "DataInputStream", "DataOutputStream", "DeflaterInputStream", "DeflaterOutputStream", "DigestInputStream", "DigestOutputStream", "FileCacheImageInputStream", "FileCacheImageOutputStream", "FileChannel", "FileImageInputStream", "FileImageOutputStream", "FileInputStream", "FileOutputStream", "FileReader", "FileSystem", "FileWriter", "FilterInputStream", "FilterOutputStream", "FilterReader", "FilterWriter", "Formatter", "ForwardingJavaFileManager", "GZIPInputStream", "GZIPOutputStream", "ImageInputStreamImpl", "ImageOutputStreamImpl", "InflaterInputStream", "InflaterOutputStream", "InputStream", "InputStream", "InputStream", "InputStreamReader", "JarFile", "JarInputStream", "JarOutputStream", "LineNumberInputStream", "LineNumberReader", "LogStream", "MemoryCacheImageInputStream", "MemoryCacheImageOutputStream", "MLet", "MulticastSocket", "ObjectInputStream", "ObjectOutputStream", "OutputStream", "OutputStream", "OutputStream", "OutputStreamWriter", "SinkChannel", "SourceChannel", "PipedInputStream", "PipedOutputStream", "PipedReader", "PipedWriter", "PrintStream", "PrintWriter", "PrivateMLet", "ProgressMonitorInputStream", "PushbackInputStream", "PushbackReader", "RandomAccessFile", "Reader", "RMIConnectionImpl", "RMIConnectionImpl_Stub", "RMIConnector", "RMIIIOPServerImpl", "RMIJRMPServerImpl", "RMIServerImpl", "Scanner", "SelectableChannel", "Selector", "SequenceInputStream", "ServerSocket", "ServerSocketChannel", "Socket", "SocketChannel", "SSLServerSocket", "SSLSocket", "StringBufferInputStream", "StringReader", "StringWriter", "URLClassLoader", "Writer", "ZipFile", "ZipInputStream", "ZipOutputStream"};
		AddDefaultMethods();
	}
	/// <summary>
	/// Clears and refills only the method list; closeableTypes is built once and is not touched
	/// here. Needed after LanguageSettings changes, since the C#-only entries are chosen at fill
	/// time.
	/// </summary>
	public static void Reset()
	{
		knownMethods.Clear();
		AddDefaultMethods();
	}
	private static void AddDefaultMethods()
	{
		// Each new entry is constructed before the outer Add, so any mangled entry its constructor
		// adds lands in the list ahead of it.
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("valueOf", "java.lang.String", true, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("replace", "java.lang.String", false, 2, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("replaceAll", "java.lang.String", false, 2, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("replaceFirst", "java.lang.String", false, 2, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("trim", "java.lang.String", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("strip", "java.lang.String", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("stripLeading", "java.lang.String", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("stripTrailing", "java.lang.String", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("concat", "java.lang.String", false, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("repeat", "java.lang.String", false, 1, "java.lang.String"));
		// An empty declaring type is passed for toString, toUpperCase, toLowerCase and substring,
		// unlike the String-only entries above, and such entries never get a mangled copy.
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toString", "", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toString", "", false, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toUpperCase", "", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toUpperCase", "", false, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toLowerCase", "", false, 0, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("toLowerCase", "", false, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("substring", "", false, 1, "java.lang.String"));
		knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("substring", "", false, 2, "java.lang.String"));
		// These entries are added only on a C# target. They include System.Convert methods mapped
		// back to Java type names such as "boolean" and "java.lang.String".
		if (LanguageSettings.TargetIsCSharp)
		{
			string classType = "java.lang.Class";
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getSuperclass", classType, false, 0, classType));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getDeclaringClass", classType, false, 0, classType));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getEnclosingClass", classType, false, 0, classType));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getClass", "", false, 0, classType));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("currentThread", "java.lang.Thread", true, 0, "java.lang.Thread"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("valueOf", "java.math.BigDecimal", true, 1, "java.math.BigDecimal"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("valueOf", "java.math.BigInteger", true, 1, "java.math.BigInteger"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getTime", "java.util.Calendar", false, 0, "java.util.Date"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getInstance", "java.util.Calendar", true, 0, "java.util.Calendar"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getInstance", "java.util.Calendar", true, 1, "java.util.Calendar"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("getInstance", "java.util.Calendar", true, 2, "java.util.Calendar"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToString", "System.Convert", true, 1, "java.lang.String"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToInt32", "System.Convert", true, 1, "int"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToInt64", "System.Convert", true, 1, "long"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToInt16", "System.Convert", true, 1, "short"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToBoolean", "System.Convert", true, 1, "boolean"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToDouble", "System.Convert", true, 1, "double"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToSingle", "System.Convert", true, 1, "float"));
			knownMethods.Add(new JavaTypeInfo.KnownMethodReturnType("ToChar", "System.Convert", true, 1, "char"));
		}
	}
	/// <summary>
	/// Entries are applied in list order to the same string, so later entries see rewrites made by
	/// earlier ones. The scope is read once from the current class name and shared by all entries.
	/// </summary>
	public static void ApplyKnownReturnTypes(ref string code, bool option)
	{
		string scope = EnclosingTypes.Instance.CurrentClassName();
		foreach (JavaTypeInfo.KnownMethodReturnType method in knownMethods)
			method.Apply(ref code, scope, option);
		// Each of the four patterns contains a dot, so code without any '.' cannot match them and
		// the replacements are skipped.
		if (LanguageSettings.TargetIsCSharp && code.IndexOf('.') > -1)
		{
			code = StringHelper.ReplaceWord(code, Keywords.NewKeyword + " java.sql.Timestamp(Calendar.getInstance().getTime().getTime())", "System.DateTime.Now", true, true);
			code = StringHelper.ReplaceWord(code, Keywords.NewKeyword + " java.sql.Timestamp(java.util.Calendar.getInstance().getTime().getTime())", "System.DateTime.Now", true, true);
			code = StringHelper.ReplaceWord(code, Keywords.NewKeyword + " Timestamp(Calendar.getInstance().getTime().getTime())", "System.DateTime.Now", true, true);
			code = StringHelper.ReplaceWord(code, Keywords.NewKeyword + " Timestamp(java.util.Calendar.getInstance().getTime().getTime())", "System.DateTime.Now", true, true);
		}
	}
	/// <summary>
	/// Assigned in the static constructor, not here. Besides being read by ApplyKnownReturnTypes,
	/// it is appended to by entry constructors.
	/// </summary>
	private static readonly List<JavaTypeInfo.KnownMethodReturnType> knownMethods;
	public static bool IsIterator(string typeName)
	{
		//Java iterators are similar to .NET enumerators, except they contain 2 extra methods hasNext() and remove() (which throws an exception if not overridden, but does not break a foreach loop)
		return typeName == "java.util.Iterator" || typeName == "Iterator" || typeName == "java.util.ListIterator" || typeName == "ListIterator";
	}
	/// <summary>
	/// These two overloads call the full version and drop the outputs they do not return.
	/// </summary>
	public static bool IsFunctionalInterface(string typeName)
	{
		string methodName;
		string returnType;
		string parameters;
		return IsFunctionalInterface(typeName, out methodName, out returnType, out parameters);
	}
	public static bool IsFunctionalInterface(string typeName, out string methodName)
	{
		string returnType;
		string parameters;
		return IsFunctionalInterface(typeName, out methodName, out returnType, out parameters);
	}
	/// <summary>
	/// All outputs start empty, so a true result may still leave some of them empty: Runnable sets
	/// only methodName "run", and System.Action or System.Func on a C# target return true with all
	/// three empty.
	/// </summary>
	public static bool IsFunctionalInterface(string typeName, out string methodName, out string returnType, out string parameters)
	{
		methodName = "";
		returnType = "";
		parameters = "";
		if (LanguageSettings.TargetIsCPlusPlus)
		{
			// With TargetIsCPlusPlus set, std::function counts as functional without naming a method. Other
			// names still go through the shared cases below.
			if (typeName == "std::function")
				return true;
		}
		else if (LanguageSettings.TargetIsCSharp)
		{
			// These cases are checked only on a C# target; under C++, a name like
			// "System.Predicate" falls through to the shared switch and the FindDataType lookup.
			switch (typeName)
			{
				case "System.Predicate":
					methodName = "test";
					returnType = "bool";
					return true;
				case "System.Action":
				case "System.Func":
					//can be converted to .NET predicate, action, or func
					return true;
			}
		}

		switch (typeName)
		{
			case "java.lang.Runnable":
			case "Runnable":
				methodName = "run";
				return true;
			case "java.lang.Comparable":
			case "Comparable":
				methodName = "compareTo";
				returnType = "int";
				return true;
			default:
				// Any other type is looked up through FindDataType. An unknown type gives false.
				MiscellaneousStatements interfaceInfo = ConversionSymbolTable.Instance.FindDataType(typeName);
				if (!(interfaceInfo is null))
					return interfaceInfo.TryGetDefaultConstructor(out methodName, out returnType, out parameters);
				break;
		}

		return false;
	}

	/// <summary>
	/// Built once in the static constructor and only read afterwards.
	/// </summary>
	private static readonly HashSet<string> closeableTypes;
	public static bool IsCloseable(string typeName)
	{
		// The name is passed through GetSimpleTypeName before the lookup. Matching is exact and
		// case-sensitive.
		return closeableTypes.Contains(ExpressionHelper.GetSimpleTypeName(typeName));
	}
	/// <summary>
	/// Only the bare names match; "java.lang.Integer" returns false. Accepts the same eight names
	/// that GetPrimitiveType maps.
	/// </summary>
	public static bool IsWrapperType(string typeName)
	{
		switch (typeName)
		{
			case "Integer":
			case "Boolean":
			case "Long":
			case "Byte":
			case "Short":
			case "Float":
			case "Double":
			case "Character":
				return true;
			default:
				return false;
		}
	}
	/// <summary>
	/// Maps each wrapper name to its Java primitive name, e.g. "Character" to "char"; any other
	/// input, qualified names included, gives an empty string.
	/// </summary>
	public static string GetPrimitiveType(string typeName)
	{
		switch (typeName)
		{
			case "Integer":
				return "int";
			case "Long":
				return "long";
			case "Short":
				return "short";
			case "Byte":
				return "byte";
			case "Boolean":
				return "boolean";
			case "Double":
				return "double";
			case "Float":
				return "float";
			case "Character":
				return "char";
			default:
				return "";
		}
	}
	/// <summary>
	/// Exact, case-sensitive match on both qualified and bare forms; anything else, including other
	/// java.util types, returns false.
	/// </summary>
	public static bool IsKnownInterface(string typeName)
	{
		if (typeName == "java.util.Set" || typeName == "Set")
			return true;
		switch (typeName)
		{
			case "java.lang.Runnable":
			case "java.lang.Iterable":
			case "java.util.Iterator":
			case "Runnable":
			case "Iterable":
			case "Iterator":
			case "java.lang.Comparable":
			case "java.util.Comparator":
			case "java.util.Collection":
			case "Comparable":
			case "Comparator":
			case "Collection":
			case "java.lang.Cloneable":
			case "Cloneable":
			case "java.util.ListIterator":
			case "ListIterator":
			case "java.util.Enumeration":
			case "Enumeration":
			case "java.util.Map":
			case "Map":
			case "java.util.List":
			case "List":
				return true;
			case "java.util.SortedSet":
			case "SortedSet":
				return true;
			case "java.util.SortedMap":
			case "SortedMap":
				return true;
			case "java.util.Queue":
			case "Queue":
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Parses the specifier starting at format[percentIndex]. It can shorten format, so
	/// conversionIndex refers to the updated string. Example "%2$5d" at 0: argumentIndex becomes 2,
	/// format becomes "%5d", width "5", conversion 'd' at index 2. With no conversion character
	/// found, conversionIndex stays -1 and conversion stays '\0'.
	/// </summary>
	public static void ParseFormatSpecifier(ref string format, int percentIndex, int defaultArgumentIndex, out int conversionIndex, out bool leftJustify, out int argumentIndex, out string width, out string precision, out bool zeroPad, out char conversion)
	{
		conversionIndex = -1;
		leftJustify = false;
		argumentIndex = defaultArgumentIndex;
		width = "";
		precision = "";
		zeroPad = false;
		conversion = '\0';

		//parse a number
		for (int index = percentIndex + 1; index < format.Length; index++)
		{
			if (!char.IsDigit(format[index]))
			{
				// Digits not followed by '$' are left for the width loop. Only a '$' after the
				// digits marks them as an explicit argument index.
				if (format[index] != '$')
					break;
				argumentIndex = LiteralHelper.ToInt(format.Substring(percentIndex + 1, index - percentIndex - 1));
				// Removes the digits and the '$' so the second loop sees the flags and width right
				// after '%'.
				format = format.Remove(percentIndex + 1, index - percentIndex);
				break;
			}
		}
		bool inWidth = true;
		bool inPrecision = false;
		bool atConversion = false;
		for (int index = percentIndex + 1; index < format.Length; index++)
		{
			if (inWidth)
			{
				// A '-' anywhere in the width part sets leftJustify and is skipped.
				if (format[index] == '-')
				{
					leftJustify = true;
					continue;
				}
				else if (index == percentIndex + 1 && format[index] == '0')
				{
					zeroPad = true;
					continue;
				}
				else if (format[index] == '.')
				{
					inWidth = false;
					inPrecision = true;
					continue;
				}
				else if (char.IsDigit(format[index]))
				{
					width += format[index];
					continue;
				}
				else
				{
					// The first character that is not a flag, dot or digit ends the width part and
					// drops through to the conversion check in this same pass.
					inWidth = false;
					atConversion = true;
				}
			}

			if (inPrecision)
			{
				if (char.IsDigit(format[index]))
					precision += format[index];
				else
				{
					inPrecision = false;
					atConversion = true;
				}
			}

			// Length modifiers 'l', 'L' and 'h' are skipped, so "%ld" yields conversion 'd' at the
			// index after 'l'.
			if (atConversion && format[index] != 'l' && format[index] != 'L' && format[index] != 'h')
			{
				conversionIndex = index;
				conversion = format[index];
				break;
			}
		}
	}

	// The names other passes use for the members above.
	public static void Initialize() => Reset();

	public static bool IsIteratorType(string typeName) => IsIterator(typeName);

	/// <summary>
	/// Format is passed by ref, so removing an explicit "n$" prefix is visible to the caller.
	/// </summary>
	public static void ProcessSpecifier(ref string format, int percentIndex, int defaultArgumentIndex, out int conversionIndex, out bool leftJustify, out int argumentIndex, out string width, out string precision, out bool zeroPad, out char conversion) => ParseFormatSpecifier(ref format, percentIndex, defaultArgumentIndex, out conversionIndex, out leftJustify, out argumentIndex, out width, out precision, out zeroPad, out conversion);
}
