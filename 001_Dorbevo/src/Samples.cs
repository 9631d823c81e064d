/// <summary>
/// Supplies fixed example texts for each Sample: a display label, and a Java snippet paired with
/// the C++ text it is expected to become. GetSourceAndTarget is the entry point for the texts; it
/// picks the snippet pair by Sample value and uses headerFilesOnly to choose between one inline
/// block and output split into marked header and .cpp sections. Every snippet is built by joining
/// literal lines with a lone carriage return, not a carriage return and line feed. Sample values
/// without a case give empty strings from both public methods.
/// </summary>
public static class Samples
{
	/// <summary>
	/// Returns a readable label, which is the enum name split into words, with TryCatchFinally
	/// becoming "Try-Catch-Finally". Any value without a case, including an integer cast out of
	/// range, returns an empty string.
	/// </summary>
	public static string DisplayedName(Sample sample)
	{
		switch (sample)
		{
			case Sample.AnonymousInnerClasses:
				return "Anonymous Inner Classes";
			case Sample.Arrays:
				return "Arrays";
			case Sample.Casting:
				return "Casting";
			case Sample.Collections:
				return "Collections";
			case Sample.Enums:
				return "Enums";
			case Sample.FunctionalInterfaces:
				return "Functional Interfaces";
			case Sample.GenericClasses:
				return "Generic Classes";
			case Sample.GenericMethods:
				return "Generic Methods";
			case Sample.Inheritance:
				return "Inheritance";
			case Sample.Interfaces:
				return "Interfaces";
			case Sample.Locking:
				return "Locking";
			case Sample.TryCatchFinally:
				return "Try-Catch-Finally";
			default:
				return "";
		}
	}

	/// <summary>
	/// Both out parameters are assigned on every path, and only target depends on headerFilesOnly.
	/// For example, Sample.Arrays with true gives ArraysSource and ArraysTargetHeadersOnly, while
	/// false gives ArraysTargetSeparated, whose text starts with "// .h file code:".
	/// </summary>
	public static void GetSourceAndTarget(Sample sample, out string source, out string target, bool headerFilesOnly)
	{
		switch (sample)
		{
			case Sample.Arrays:
				source = ArraysSource();
				if (headerFilesOnly)
				{
					target = ArraysTargetHeadersOnly();
				}
				else
				{
					target = ArraysTargetSeparated();
				}
				break;
			case Sample.AnonymousInnerClasses:
				source = AnonymousInnerClassesSource();
				if (headerFilesOnly)
				{
					target = AnonymousInnerClassesTargetHeadersOnly();
				}
				else
				{
					target = AnonymousInnerClassesTargetSeparated();
				}
				break;
			case Sample.Casting:
				source = CastingSource();
				if (headerFilesOnly)
				{
					target = CastingTargetHeadersOnly();
				}
				else
				{
					target = CastingTargetSeparated();
				}
				break;
			case Sample.Collections:
				source = CollectionsSource();
				if (headerFilesOnly)
				{
					target = CollectionsTargetHeadersOnly();
				}
				else
				{
					target = CollectionsTargetSeparated();
				}
				break;
			case Sample.Enums:
				source = EnumsSource();
				if (headerFilesOnly)
				{
					target = EnumsTargetHeadersOnly();
				}
				else
				{
					target = EnumsTargetSeparated();
				}
				break;
			case Sample.FunctionalInterfaces:
				source = FunctionalInterfacesSource();
				if (headerFilesOnly)
				{
					target = FunctionalInterfacesTargetHeadersOnly();
				}
				else
				{
					target = FunctionalInterfacesTargetSeparated();
				}
				break;
			case Sample.GenericClasses:
				source = GenericClassesSource();
				if (headerFilesOnly)
				{
					target = GenericClassesTargetHeadersOnly();
				}
				else
				{
					target = GenericClassesTargetSeparated();
				}
				break;
			case Sample.GenericMethods:
				source = GenericMethodsSource();
				if (headerFilesOnly)
				{
					target = GenericMethodsTargetHeadersOnly();
				}
				else
				{
					target = GenericMethodsTargetSeparated();
				}
				break;
			case Sample.Inheritance:
				source = InheritanceSource();
				if (headerFilesOnly)
				{
					target = InheritanceTargetHeadersOnly();
				}
				else
				{
					target = InheritanceTargetSeparated();
				}
				break;
			case Sample.Interfaces:
				source = InterfacesSource();
				if (headerFilesOnly)
				{
					target = InterfacesTargetHeadersOnly();
				}
				else
				{
					target = InterfacesTargetSeparated();
				}
				break;
			case Sample.Locking:
				source = LockingSource();
				if (headerFilesOnly)
				{
					target = LockingTargetHeadersOnly();
				}
				else
				{
					target = LockingTargetSeparated();
				}
				break;
			case Sample.TryCatchFinally:
				source = TryCatchFinallySource();
				if (headerFilesOnly)
				{
					target = TryCatchFinallyTargetHeadersOnly();
				}
				else
				{
					target = TryCatchFinallyTargetSeparated();
				}
				break;
			// A value with no case here gets empty source and target. DisplayedName has its own
			// switch, so a new Sample member needs a case in both methods to show a label and
			// text.
			default:
				source = "";
				target = "";
				break;
		}
	}

	/// <summary>
	/// A Java class with member and local arrays: one-dimensional and jagged, of primitive and of
	/// class type z, sized with new, built with new and braces, and built from a bare brace list.
	/// </summary>
	private static string ArraysSource()
	{
		return "class Arrays" + "\r" + "{" + "\r" + "	int[] x1;" + "\r" + "	private z[][] x2;" + "\r" + "\r" + "	private void LocalArrays()" + "\r" + "	{" + "\r" + "		int[] x3;" + "\r" + "		z[] x4 = new z[e];" + "\r" + "		int[][] x5 = new int[2][];" + "\r" + "		short[] x6 = new short[2];" + "\r" + "		short[] x7 = new short[] {1,2};" + "\r" + "		short[] x8 = {1,2};" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The whole class stays inline. Arrays become std::vector, jagged arrays become nested
	/// vectors, and class-type elements are wrapped in std::shared_ptr. A sized new becomes a size
	/// constructor argument, and both brace forms become = {1, 2}. The modifier-less x1 goes under
	/// public: and the private members under private:.
	/// </summary>
	private static string ArraysTargetHeadersOnly()
	{
		return "#include <vector>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "class Arrays" + "\r" + "{" + "\r" + "public:" + "\r" + "	std::vector<int> x1;" + "\r" + "private:" + "\r" + "	std::vector<std::vector<std::shared_ptr<z>>> x2;" + "\r" + "" + "\r" + "	void LocalArrays()" + "\r" + "	{" + "\r" + "		std::vector<int> x3;" + "\r" + "		std::vector<std::shared_ptr<z>> x4(e);" + "\r" + "		std::vector<std::vector<int>> x5(2);" + "\r" + "		std::vector<short> x6(2);" + "\r" + "		std::vector<short> x7 = {1, 2};" + "\r" + "		std::vector<short> x8 = {1, 2};" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// The same mapping, split into two sections. The header section declares only LocalArrays, and
	/// the .cpp section includes "snippet.h" and defines Arrays::LocalArrays with one less level of
	/// indentation.
	/// </summary>
	private static string ArraysTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include <vector>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "class Arrays" + "\r" + "{" + "\r" + "public:" + "\r" + "	std::vector<int> x1;" + "\r" + "private:" + "\r" + "	std::vector<std::vector<std::shared_ptr<z>>> x2;" + "\r" + "" + "\r" + "	void LocalArrays();" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void Arrays::LocalArrays()" + "\r" + "{" + "\r" + "	std::vector<int> x3;" + "\r" + "	std::vector<std::shared_ptr<z>> x4(e);" + "\r" + "	std::vector<std::vector<int>> x5(2);" + "\r" + "	std::vector<short> x6(2);" + "\r" + "	std::vector<short> x7 = {1, 2};" + "\r" + "	std::vector<short> x8 = {1, 2};" + "\r" + "}";
	}

	/// <summary>
	/// A Java method calling add, set, get, put, size, isEmpty and remove on an ArrayList of
	/// Integer and a HashMap from String to Integer.
	/// </summary>
	private static string CollectionsSource()
	{
		return "class Collections" + "\r" + "{" + "\r" + "	private void ArrayListsAndHashMaps()" + "\r" + "	{" + "\r" + "		java.util.ArrayList<Integer> myList = new java.util.ArrayList<Integer>();" + "\r" + "		myList.add(1);" + "\r" + "		int i = 1;" + "\r" + "		myList.set(0, i);" + "\r" + "		i = myList.get(0);" + "\r" + "" + "\r" + "		java.util.HashMap<String, Integer> myDictionary = new java.util.HashMap<String, Integer>();" + "\r" + "		String s = \"test\";" + "\r" + "		myDictionary.put(s, 1);" + "\r" + "		int j = myDictionary.get(s);" + "\r" + "		j = myDictionary.size();" + "\r" + "		boolean b = myDictionary.isEmpty();" + "\r" + "		myDictionary.remove(s);" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// Each call maps to a standard container operation: add to push_back, set and get to indexing,
	/// put to emplace, isEmpty to empty and remove to erase. Integer becomes int, String becomes
	/// std::wstring with an L-prefixed literal, boolean becomes bool, and each new collection
	/// becomes a default-constructed local.
	/// </summary>
	private static string CollectionsTargetHeadersOnly()
	{
		return "#include <string>" + "\r" + "#include <unordered_map>" + "\r" + "#include <vector>" + "\r" + "" + "\r" + "class Collections" + "\r" + "{" + "\r" + "private:" + "\r" + "	void ArrayListsAndHashMaps()" + "\r" + "	{" + "\r" + "		std::vector<int> myList;" + "\r" + "		myList.push_back(1);" + "\r" + "		int i = 1;" + "\r" + "		myList[0] = i;" + "\r" + "		i = myList[0];" + "\r" + "" + "\r" + "		std::unordered_map<std::wstring, int> myDictionary;" + "\r" + "		std::wstring s = L\"test\";" + "\r" + "		myDictionary.emplace(s, 1);" + "\r" + "		int j = myDictionary[s];" + "\r" + "		j = myDictionary.size();" + "\r" + "		bool b = myDictionary.empty();" + "\r" + "		myDictionary.erase(s);" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// The header section declares only ArrayListsAndHashMaps. Its body moves to
	/// Collections::ArrayListsAndHashMaps in the .cpp section, with the same statements at one less
	/// indent.
	/// </summary>
	private static string CollectionsTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include <string>" + "\r" + "#include <unordered_map>" + "\r" + "#include <vector>" + "\r" + "" + "\r" + "class Collections" + "\r" + "{" + "\r" + "private:" + "\r" + "	void ArrayListsAndHashMaps();" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void Collections::ArrayListsAndHashMaps()" + "\r" + "{" + "\r" + "	std::vector<int> myList;" + "\r" + "	myList.push_back(1);" + "\r" + "	int i = 1;" + "\r" + "	myList[0] = i;" + "\r" + "	i = myList[0];" + "\r" + "" + "\r" + "	std::unordered_map<std::wstring, int> myDictionary;" + "\r" + "	std::wstring s = L\"test\";" + "\r" + "	myDictionary.emplace(s, 1);" + "\r" + "	int j = myDictionary[s];" + "\r" + "	j = myDictionary.size();" + "\r" + "	bool b = myDictionary.empty();" + "\r" + "	myDictionary.erase(s);" + "\r" + "}";
	}

	/// <summary>
	/// A Java class showing the lock forms: a synchronized method, synchronized blocks on this and
	/// on an instance object, and a synchronized block on a static object inside a static method.
	/// </summary>
	private static string LockingSource()
	{
		return "public class FooSync" + "\r" + "{" + "\r" + "	private Object myInstanceObject = new Object();" + "\r" + "	private static Object myStaticObject = new Object();" + "\r" + "" + "\r" + "	public synchronized void instanceMethod1()" + "\r" + "	{" + "\r" + "		// ..." + "\r" + "	}" + "\r" + "" + "\r" + "	public void instanceMethod2()" + "\r" + "	{" + "\r" + "		synchronized (this)" + "\r" + "		{" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "" + "\r" + "		synchronized (myInstanceObject)" + "\r" + "		{" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "	}" + "\r" + "" + "\r" + "	public static void staticMethod()" + "\r" + "	{" + "\r" + "		synchronized (myStaticObject)" + "\r" + "		{" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The synchronized method and synchronized (this) both lock a generated lock_object member.
	/// The named lock objects become std::mutex members, and each locked region is a
	/// std::scoped_lock in its own scope. The public instance methods become virtual, and the class
	/// derives from std::enable_shared_from_this&lt;FooSync&gt;.
	/// </summary>
	private static string LockingTargetHeadersOnly()
	{
		return "#include <mutex>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "class FooSync : public std::enable_shared_from_this<FooSync>" + "\r" + "{" + "\r" + "private:" + "\r" + "	std::mutex lock_object;" + "\r" + "" + "\r" + "	std::mutex myInstanceObject;" + "\r" + "	static std::mutex myStaticObject;" + "\r" + "" + "\r" + "public:" + "\r" + "	virtual void instanceMethod1()" + "\r" + "	{" + "\r" + "		std::scoped_lock<std::mutex> lock(lock_object);" + "\r" + "		// ..." + "\r" + "	}" + "\r" + "" + "\r" + "	virtual void instanceMethod2()" + "\r" + "	{" + "\r" + "		{" + "\r" + "			std::scoped_lock<std::mutex> lock(lock_object);" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "" + "\r" + "		{" + "\r" + "			std::scoped_lock<std::mutex> lock(myInstanceObject);" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "	}" + "\r" + "" + "\r" + "	static void staticMethod()" + "\r" + "	{" + "\r" + "		{" + "\r" + "			std::scoped_lock<std::mutex> lock(myStaticObject);" + "\r" + "			// ..." + "\r" + "		}" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// In the split form, the header keeps the three mutex members and the method declarations. The
	/// .cpp section defines FooSync::instanceMethod1, instanceMethod2 and staticMethod with the
	/// same scoped locks as the inline form.
	/// </summary>
	private static string LockingTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include <mutex>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "class FooSync : public std::enable_shared_from_this<FooSync>" + "\r" + "{" + "\r" + "private:" + "\r" + "	std::mutex lock_object;" + "\r" + "" + "\r" + "	std::mutex myInstanceObject;" + "\r" + "	static std::mutex myStaticObject;" + "\r" + "" + "\r" + "public:" + "\r" + "	virtual void instanceMethod1();" + "\r" + "" + "\r" + "	virtual void instanceMethod2();" + "\r" + "" + "\r" + "	static void staticMethod();" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void FooSync::instanceMethod1()" + "\r" + "{" + "\r" + "	std::scoped_lock<std::mutex> lock(lock_object);" + "\r" + "	// ..." + "\r" + "}" + "\r" + "" + "\r" + "void FooSync::instanceMethod2()" + "\r" + "{" + "\r" + "	{" + "\r" + "		std::scoped_lock<std::mutex> lock(lock_object);" + "\r" + "		// ..." + "\r" + "	}" + "\r" + "" + "\r" + "	{" + "\r" + "		std::scoped_lock<std::mutex> lock(myInstanceObject);" + "\r" + "		// ..." + "\r" + "	}" + "\r" + "}" + "\r" + "" + "\r" + "void FooSync::staticMethod()" + "\r" + "{" + "\r" + "	{" + "\r" + "		std::scoped_lock<std::mutex> lock(myStaticObject);" + "\r" + "		// ..." + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// A Java interface with one method and a class implementing it.
	/// </summary>
	private static string InterfacesSource()
	{
		return "interface IFoo" + "\r" + "{" + "\r" + "	void InterfaceMethod();" + "\r" + "}" + "\r" + "" + "\r" + "class Foo implements IFoo" + "\r" + "{" + "\r" + "	void InterfaceMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The interface becomes a class with a pure virtual method. implements becomes public
	/// inheritance, and the implementing method goes under public: and is marked override.
	/// </summary>
	private static string InterfacesTargetHeadersOnly()
	{
		return "class IFoo" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void InterfaceMethod() = 0;" + "\r" + "};" + "\r" + "" + "\r" + "class Foo : public IFoo" + "\r" + "{" + "\r" + "public:" + "\r" + "	void InterfaceMethod() override" + "\r" + "	{" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// The header section declares the override without a body. The .cpp section includes
	/// "snippet.h" and defines Foo::InterfaceMethod with an empty body.
	/// </summary>
	private static string InterfacesTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "class IFoo" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void InterfaceMethod() = 0;" + "\r" + "};" + "\r" + "" + "\r" + "class Foo : public IFoo" + "\r" + "{" + "\r" + "public:" + "\r" + "	void InterfaceMethod() override;" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void Foo::InterfaceMethod()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// A Java class extending FooBase, with one final method and one ordinary method.
	/// </summary>
	private static string InheritanceSource()
	{
		return "class Foo extends FooBase" + "\r" + "{" + "\r" + "	public final void SealedMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "	public void VirtualMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// extends becomes public inheritance. Under public:, the final method becomes a plain member
	/// function and the non-final one becomes virtual.
	/// </summary>
	private static string InheritanceTargetHeadersOnly()
	{
		return "class Foo : public FooBase" + "\r" + "{" + "\r" + "public:" + "\r" + "	void SealedMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "	virtual void VirtualMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// The header section keeps the plain and virtual declarations, and the .cpp section defines
	/// both Foo methods with empty bodies.
	/// </summary>
	private static string InheritanceTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "class Foo : public FooBase" + "\r" + "{" + "\r" + "public:" + "\r" + "	void SealedMethod();" + "\r" + "	virtual void VirtualMethod();" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void Foo::SealedMethod()" + "\r" + "{" + "\r" + "}" + "\r" + "" + "\r" + "void Foo::VirtualMethod()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// A Java method with a throws clause, whose catch rethrows the caught exception, followed by
	/// an empty finally block.
	/// </summary>
	private static string TryCatchFinallySource()
	{
		return "private void TryCatch() throws SomeException" + "\r" + "{" + "\r" + "	try" + "\r" + "	{" + "\r" + "	}" + "\r" + "	catch (SomeException e)" + "\r" + "	{" + "\r" + "		throw e;" + "\r" + "	}" + "\r" + "	finally" + "\r" + "	{" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The throws clause is dropped and the exception is caught by const reference. The finally
	/// block is kept, preceded by a marker comment line. A generated SomeException class derived
	/// from std::exception is appended; it stores a narrow message and converts wide strings to
	/// UTF-8 with std::wstring_convert. The source method has no enclosing class, so the output
	/// opens with an access label instead of a class.
	/// </summary>
	private static string TryCatchFinallyTargetHeadersOnly()
	{
		return "#include \"converter_exception_helper.h\"" + "\r" + "" + "\r" + "private:" + "\r" + "void TryCatch()" + "\r" + "{" + "\r" + "	try" + "\r" + "	{" + "\r" + "	}" + "\r" + "	catch (const SomeException &e)" + "\r" + "	{" + "\r" + "		throw e;" + "\r" + "	}" + "\r" + "// JAVA TO C++ CONVERTER TASK: There is no C++ equivalent to the exception 'finally' clause:" + "\r" + "	finally" + "\r" + "	{" + "\r" + "	}" + "\r" + "}" + "\r" + "" + "\r" + "// Helper class added by Java to C++ Converter:" + "\r" + "" + "\r" + "#include <string>" + "\r" + "#include <exception>" + "\r" + "#include <codecvt>" + "\r" + "#include <locale>" + "\r" + "" + "\r" + "class SomeException : public std::exception" + "\r" + "{" + "\r" + "private:" + "\r" + "    std::string msg;" + "\r" + "" + "\r" + "public:" + "\r" + "    SomeException(const std::string &message = \"\") : msg(message)" + "\r" + "    {" + "\r" + "    }" + "\r" + "" + "\r" + "    SomeException(const std::wstring &message)" + "\r" + "    {" + "\r" + "        msg = std::wstring_convert<std::codecvt_utf8<wchar_t>, wchar_t>().to_bytes(message);" + "\r" + "    }" + "\r" + "" + "\r" + "    const char * what() const noexcept" + "\r" + "    {" + "\r" + "        return msg.c_str();" + "\r" + "    }" + "\r" + "};";
	}

	/// <summary>
	/// The header section holds the include, the TryCatch declaration and the SomeException class.
	/// With no enclosing class in the source, the .cpp definition qualifies TryCatch with a fixed
	/// angle-bracketed name.
	/// </summary>
	private static string TryCatchFinallyTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include \"converter_exception_helper.h\"" + "\r" + "" + "\r" + "private:" + "\r" + "void TryCatch();" + "\r" + "" + "\r" + "// Helper class added by Java to C++ Converter:" + "\r" + "" + "\r" + "#include <string>" + "\r" + "#include <exception>" + "\r" + "#include <codecvt>" + "\r" + "#include <locale>" + "\r" + "" + "\r" + "class SomeException : public std::exception" + "\r" + "{" + "\r" + "private:" + "\r" + "    std::string msg;" + "\r" + "" + "\r" + "public:" + "\r" + "    SomeException(const std::string &message = \"\") : msg(message)" + "\r" + "    {" + "\r" + "    }" + "\r" + "" + "\r" + "    SomeException(const std::wstring &message)" + "\r" + "    {" + "\r" + "        msg = std::wstring_convert<std::codecvt_utf8<wchar_t>, wchar_t>().to_bytes(message);" + "\r" + "    }" + "\r" + "" + "\r" + "    const char * what() const noexcept" + "\r" + "    {" + "\r" + "        return msg.c_str();" + "\r" + "    }" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void " + "" + "<missing_class_definition>" + "" + "::TryCatch()" + "\r" + "{" + "\r" + "	try" + "\r" + "	{" + "\r" + "	}" + "\r" + "	catch (const SomeException &e)" + "\r" + "	{" + "\r" + "		throw e;" + "\r" + "	}" + "\r" + "// JAVA TO C++ CONVERTER TASK: There is no C++ equivalent to the exception 'finally' clause:" + "\r" + "	finally" + "\r" + "	{" + "\r" + "	}" + "\r" + "}";
	}

	private static string AnonymousInnerClassesSource()
	{
		return "@FunctionalInterface" + "\r" + "public interface Functional" + "\r" + "{" + "\r" + "	void method();" + "\r" + "}" + "\r" + "" + "\r" + "public interface NonFunctional" + "\r" + "{" + "\r" + "	void method1();" + "\r" + "	void method2(int i, boolean b);" + "\r" + "}" + "\r" + "" + "\r" + "public class ConversionOfAnonymousInnerClasses" + "\r" + "{" + "\r" + "	private void Test()" + "\r" + "	{" + "\r" + "		Functional funcVar = new Functional()" + "\r" + "		{" + "\r" + "			public void method()" + "\r" + "			{" + "\r" + "				someCode();" + "\r" + "			}" + "\r" + "		};" + "\r" + "" + "\r" + "		NonFunctional localVar = new NonFunctional()" + "\r" + "		{" + "\r" + "			public void method1()" + "\r" + "			{" + "\r" + "				someCode();" + "\r" + "			}" + "\r" + "			public void method2(int i, boolean b)" + "\r" + "			{" + "\r" + "				someCode();" + "\r" + "			}" + "\r" + "		};" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The one-method interface becomes a std::function&lt;void()&gt; alias, and its anonymous
	/// class becomes a [&amp;] lambda. The two-method interface becomes an abstract class, and its
	/// anonymous class becomes the private nested NonFunctionalAnonymousInnerClass. That class
	/// holds a shared_ptr to the outer object and is created with std::make_shared and
	/// shared_from_this().
	/// </summary>
	private static string AnonymousInnerClassesTargetHeadersOnly()
	{
		return "#include <functional>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "using Functional = std::function<void()>;" + "\r" + "" + "\r" + "class NonFunctional" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void method1() = 0;" + "\r" + "	virtual void method2(int i, bool b) = 0;" + "\r" + "};" + "\r" + "" + "\r" + "class ConversionOfAnonymousInnerClasses" + "\r" + "{" + "\r" + "private:" + "\r" + "	void Test()" + "\r" + "	{" + "\r" + "		Functional funcVar = [&] ()" + "\r" + "		{" + "\r" + "			someCode();" + "\r" + "		};" + "\r" + "" + "\r" + "		std::shared_ptr<NonFunctional> localVar = std::make_shared<NonFunctionalAnonymousInnerClass>(shared_from_this());" + "\r" + "	}" + "\r" + "" + "\r" + "private:" + "\r" + "	class NonFunctionalAnonymousInnerClass : public NonFunctional" + "\r" + "	{" + "\r" + "	private:" + "\r" + "		std::shared_ptr<ConversionOfAnonymousInnerClasses> outerInstance;" + "\r" + "" + "\r" + "	public:" + "\r" + "		NonFunctionalAnonymousInnerClass(std::shared_ptr<ConversionOfAnonymousInnerClasses> outerInstance) : outerInstance(outerInstance)" + "\r" + "		{" + "\r" + "		}" + "\r" + "" + "\r" + "		void method1() override" + "\r" + "		{" + "\r" + "			someCode();" + "\r" + "		}" + "\r" + "		void method2(int i, bool b) override" + "\r" + "		{" + "\r" + "			someCode();" + "\r" + "		}" + "\r" + "	};" + "\r" + "};";
	}

	/// <summary>
	/// The header section keeps the alias, the abstract class and the nested class declarations.
	/// The .cpp section defines Test, the nested constructor and both overrides, each qualified
	/// through ConversionOfAnonymousInnerClasses.
	/// </summary>
	private static string AnonymousInnerClassesTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include <functional>" + "\r" + "#include <memory>" + "\r" + "" + "\r" + "using Functional = std::function<void()>;" + "\r" + "" + "\r" + "class NonFunctional" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void method1() = 0;" + "\r" + "	virtual void method2(int i, bool b) = 0;" + "\r" + "};" + "\r" + "" + "\r" + "class ConversionOfAnonymousInnerClasses" + "\r" + "{" + "\r" + "private:" + "\r" + "	void Test();" + "\r" + "" + "\r" + "private:" + "\r" + "	class NonFunctionalAnonymousInnerClass : public NonFunctional" + "\r" + "	{" + "\r" + "	private:" + "\r" + "		std::shared_ptr<ConversionOfAnonymousInnerClasses> outerInstance;" + "\r" + "" + "\r" + "	public:" + "\r" + "		NonFunctionalAnonymousInnerClass(std::shared_ptr<ConversionOfAnonymousInnerClasses> outerInstance);" + "\r" + "" + "\r" + "		void method1() override;" + "\r" + "		void method2(int i, bool b) override;" + "\r" + "	};" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void " + "ConversionOfAnonymousInnerClasses::Test()" + "\r" + "{" + "\r" + "	Functional funcVar = [&] ()" + "\r" + "	{" + "\r" + "		someCode();" + "\r" + "	};" + "\r" + "" + "\r" + "	std::shared_ptr<NonFunctional> localVar = std::make_shared<NonFunctionalAnonymousInnerClass>(shared_from_this());" + "\r" + "}" + "\r" + "" + "\r" + "ConversionOfAnonymousInnerClasses::NonFunctionalAnonymousInnerClass::NonFunctionalAnonymousInnerClass(std::shared_ptr<ConversionOfAnonymousInnerClasses> outerInstance) : outerInstance(outerInstance)" + "\r" + "{" + "\r" + "}" + "\r" + "" + "\r" + "void ConversionOfAnonymousInnerClasses::NonFunctionalAnonymousInnerClass::method1()" + "\r" + "{" + "\r" + "	someCode();" + "\r" + "}" + "\r" + "" + "\r" + "void ConversionOfAnonymousInnerClasses::NonFunctionalAnonymousInnerClass::method2(int i, bool b)" + "\r" + "{" + "\r" + "	someCode();" + "\r" + "}";
	}

	/// <summary>
	/// A Java enum with three constants.
	/// </summary>
	private static string EnumsSource()
	{
		return "public enum Colors" + "\r" + "{" + "\r" + "	RED," + "\r" + "	GREEN," + "\r" + "	BLUE" + "\r" + "}";
	}

	/// <summary>
	/// The enum becomes an enum class plus a ColorsHelper class whose pairs() list maps each
	/// constant to its wide-string name. values, enumName, ordinal and enumFromString each scan
	/// that list in order and throw std::runtime_error when nothing matches. For example,
	/// ordinal(Colors::GREEN) returns 1, the index of the GREEN pair.
	/// </summary>
	private static string EnumsTargetHeadersOnly()
	{
		return "#include <string>" + "\r" + "#include <vector>" + "\r" + "#include <stdexcept>" + "\r" + "#include <utility>" + "\r" + "" + "\r" + "enum class Colors" + "\r" + "{" + "\r" + "	RED," + "\r" + "	GREEN," + "\r" + "	BLUE" + "\r" + "};" + "\r" + "" + "\r" + "class ColorsHelper" + "\r" + "{" + "\r" + "private:" + "\r" + "	static std::vector<std::pair<Colors, std::wstring>> pairs()" + "\r" + "	{" + "\r" + "		return" + "\r" + "		{" + "\r" + "			{Colors::RED, L\"RED\"}," + "\r" + "			{Colors::GREEN, L\"GREEN\"}," + "\r" + "			{Colors::BLUE, L\"BLUE\"}" + "\r" + "		};" + "\r" + "	}" + "\r" + "" + "\r" + "public:" + "\r" + "	static std::vector<Colors> values()" + "\r" + "	{" + "\r" + "		std::vector<Colors> temp;" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			temp.push_back(pair.first);" + "\r" + "		}" + "\r" + "		return temp;" + "\r" + "	}" + "\r" + "" + "\r" + "	static std::wstring enumName(Colors value)" + "\r" + "	{" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			if (pair.first == value)" + "\r" + "				return pair.second;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "" + "\r" + "	static int ordinal(Colors value)" + "\r" + "	{" + "\r" + "		std::vector<std::pair<Colors, std::wstring>> temp = pairs();" + "\r" + "		for (std::size_t i = 0; i < temp.size(); i++)" + "\r" + "		{" + "\r" + "			if (temp[i].first == value)" + "\r" + "				return i;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "" + "\r" + "	static Colors enumFromString(std::wstring value)" + "\r" + "	{" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			if (pair.second == value)" + "\r" + "				return pair.first;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// Returns text identical to EnumsTargetHeadersOnly, with no .h or .cpp section markers, so
	/// headerFilesOnly does not change the Enums target.
	/// </summary>
	private static string EnumsTargetSeparated()
	{
		return "#include <string>" + "\r" + "#include <vector>" + "\r" + "#include <stdexcept>" + "\r" + "#include <utility>" + "\r" + "" + "\r" + "enum class Colors" + "\r" + "{" + "\r" + "	RED," + "\r" + "	GREEN," + "\r" + "	BLUE" + "\r" + "};" + "\r" + "" + "\r" + "class ColorsHelper" + "\r" + "{" + "\r" + "private:" + "\r" + "	static std::vector<std::pair<Colors, std::wstring>> pairs()" + "\r" + "	{" + "\r" + "		return" + "\r" + "		{" + "\r" + "			{Colors::RED, L\"RED\"}," + "\r" + "			{Colors::GREEN, L\"GREEN\"}," + "\r" + "			{Colors::BLUE, L\"BLUE\"}" + "\r" + "		};" + "\r" + "	}" + "\r" + "" + "\r" + "public:" + "\r" + "	static std::vector<Colors> values()" + "\r" + "	{" + "\r" + "		std::vector<Colors> temp;" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			temp.push_back(pair.first);" + "\r" + "		}" + "\r" + "		return temp;" + "\r" + "	}" + "\r" + "" + "\r" + "	static std::wstring enumName(Colors value)" + "\r" + "	{" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			if (pair.first == value)" + "\r" + "				return pair.second;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "" + "\r" + "	static int ordinal(Colors value)" + "\r" + "	{" + "\r" + "		std::vector<std::pair<Colors, std::wstring>> temp = pairs();" + "\r" + "		for (std::size_t i = 0; i < temp.size(); i++)" + "\r" + "		{" + "\r" + "			if (temp[i].first == value)" + "\r" + "				return i;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "" + "\r" + "	static Colors enumFromString(std::wstring value)" + "\r" + "	{" + "\r" + "		for (auto pair : pairs())" + "\r" + "		{" + "\r" + "			if (pair.second == value)" + "\r" + "				return pair.first;" + "\r" + "		}" + "\r" + "" + "\r" + "		throw std::runtime_error(\"Enum not found.\");" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// Three Java classes combining type parameters, extends, and implements of a generic
	/// interface.
	/// </summary>
	private static string GenericClassesSource()
	{
		return "class Foo1<T1, T2> extends FooBase" + "\r" + "{" + "\r" + "}" + "\r" + "class Foo2 implements IFoo<g>" + "\r" + "{" + "\r" + "}" + "\r" + "class Foo3<T1, T2> extends FooBase implements IFoo<g>" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// Type parameters become a template&lt;typename T1, typename T2&gt; line before the class.
	/// extends and implements both become public bases, the class-type argument g is wrapped as
	/// std::shared_ptr&lt;g&gt;, and &lt;memory&gt; is included.
	/// </summary>
	private static string GenericClassesTargetHeadersOnly()
	{
		return "#include <memory>" + "\r" + "" + "\r" + "template<typename T1, typename T2>" + "\r" + "class Foo1 : public FooBase" + "\r" + "{" + "\r" + "};" + "\r" + "class Foo2 : public IFoo<std::shared_ptr<g>>" + "\r" + "{" + "\r" + "};" + "\r" + "template<typename T1, typename T2>" + "\r" + "class Foo3 : public FooBase, public IFoo<std::shared_ptr<g>>" + "\r" + "{" + "\r" + "};";
	}

	/// <summary>
	/// Returns text identical to GenericClassesTargetHeadersOnly, with no section markers, so
	/// headerFilesOnly does not change this target.
	/// </summary>
	private static string GenericClassesTargetSeparated()
	{
		return "#include <memory>" + "\r" + "" + "\r" + "template<typename T1, typename T2>" + "\r" + "class Foo1 : public FooBase" + "\r" + "{" + "\r" + "};" + "\r" + "class Foo2 : public IFoo<std::shared_ptr<g>>" + "\r" + "{" + "\r" + "};" + "\r" + "template<typename T1, typename T2>" + "\r" + "class Foo3 : public FooBase, public IFoo<std::shared_ptr<g>>" + "\r" + "{" + "\r" + "};";
	}

	private static string FunctionalInterfacesSource()
	{
		return "@FunctionalInterface" + "\r" + "public interface FooFunctional" + "\r" + "{" + "\r" + "	void invoke();" + "\r" + "}" + "\r" + "" + "\r" + "public class UseFunctionalInterface" + "\r" + "{" + "\r" + "	void method()" + "\r" + "	{" + "\r" + "		FooFunctional funcVar = () -> voidMethod();" + "\r" + "		funcVar.invoke();" + "\r" + "	}" + "\r" + "	void voidMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "}";
	}

	/// <summary>
	/// The interface becomes a std::function&lt;void()&gt; alias, the Java lambda becomes a [&amp;]
	/// lambda, and invoke() becomes the direct call funcVar(). Both modifier-less methods become
	/// virtual under public:.
	/// </summary>
	private static string FunctionalInterfacesTargetHeadersOnly()
	{
		return "#include <functional>" + "\r" + "" + "\r" + "using FooFunctional = std::function<void()>;" + "\r" + "" + "\r" + "class UseFunctionalInterface" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void method()" + "\r" + "	{" + "\r" + "		FooFunctional funcVar = [&] ()" + "\r" + "		{" + "\r" + "			voidMethod();" + "\r" + "		};" + "\r" + "		funcVar();" + "\r" + "	}" + "\r" + "	virtual void voidMethod()" + "\r" + "	{" + "\r" + "	}" + "\r" + "};";
	}

	/// <summary>
	/// The header section keeps the alias and the two virtual declarations. The .cpp section
	/// defines UseFunctionalInterface::method and voidMethod.
	/// </summary>
	private static string FunctionalInterfacesTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "#include <functional>" + "\r" + "" + "\r" + "using FooFunctional = std::function<void()>;" + "\r" + "" + "\r" + "class UseFunctionalInterface" + "\r" + "{" + "\r" + "public:" + "\r" + "	virtual void method();" + "\r" + "	virtual void voidMethod();" + "\r" + "};" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void UseFunctionalInterface::method()" + "\r" + "{" + "\r" + "	FooFunctional funcVar = [&] ()" + "\r" + "	{" + "\r" + "		voidMethod();" + "\r" + "	};" + "\r" + "	funcVar();" + "\r" + "}" + "\r" + "" + "\r" + "void UseFunctionalInterface::voidMethod()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// A lone generic Java method with no enclosing class.
	/// </summary>
	private static string GenericMethodsSource()
	{
		return "public <T> void Generic()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// The method type parameter &lt;T&gt; becomes a template&lt;typename T&gt; line after a
	/// public: label.
	/// </summary>
	private static string GenericMethodsTargetHeadersOnly()
	{
		return "public:" + "\r" + "template<typename T>" + "\r" + "void Generic()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// Identical to GenericMethodsTargetHeadersOnly, with no .h or .cpp sections.
	/// </summary>
	private static string GenericMethodsTargetSeparated()
	{
		return "public:" + "\r" + "template<typename T>" + "\r" + "void Generic()" + "\r" + "{" + "\r" + "}";
	}

	/// <summary>
	/// Four Java casts to int: of a name, of a parenthesised name, of a member access, and of a
	/// chained call, index and member access.
	/// </summary>
	private static string CastingSource()
	{
		return "private void SampleCasts()" + "\r" + "{" + "\r" + "	int i1 = (int)z;" + "\r" + "	int i2 = (int)(z);" + "\r" + "	int i3 = (int)z.d;" + "\r" + "	int i4 = (int)z.d()[3].e;" + "\r" + "}";
	}

	/// <summary>
	/// Each cast becomes static_cast&lt;int&gt;, so (int)(z) and (int)z both give
	/// static_cast&lt;int&gt;(z). z.d is written z::d, and in the chained case only the first dot
	/// becomes ::, giving z::d()[3].e.
	/// </summary>
	private static string CastingTargetHeadersOnly()
	{
		return "private:" + "\r" + "void SampleCasts()" + "\r" + "{" + "\r" + "	int i1 = static_cast<int>(z);" + "\r" + "	int i2 = static_cast<int>(z);" + "\r" + "	int i3 = static_cast<int>(z::d);" + "\r" + "	int i4 = static_cast<int>(z::d()[3].e);" + "\r" + "}";
	}

	/// <summary>
	/// The header section declares SampleCasts after private:. The .cpp definition qualifies it
	/// with a fixed angle-bracketed name, as in the TryCatch sample, and keeps the four static_cast
	/// lines.
	/// </summary>
	private static string CastingTargetSeparated()
	{
		return "// .h file code:" + "\r" + "" + "\r" + "private:" + "\r" + "void SampleCasts();" + "\r" + "" + "\r" + "// .cpp file code:" + "\r" + "" + "\r" + "#include \"snippet.h\"" + "\r" + "" + "\r" + "void " + "" + "<missing_class_definition>" + "" + "::SampleCasts()" + "\r" + "{" + "\r" + "	int i1 = static_cast<int>(z);" + "\r" + "	int i2 = static_cast<int>(z);" + "\r" + "	int i3 = static_cast<int>(z::d);" + "\r" + "	int i4 = static_cast<int>(z::d()[3].e);" + "\r" + "}";
	}
}
