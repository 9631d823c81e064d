using System;
using System.Collections.Generic;
using System.Text;
using JavaToCPlusLogic;
using JavaToCPlusTranslator;

/// <summary>
/// Looks up the variables MainPass meets in lambda code through the symbol table.
/// </summary>
internal sealed class TaggedCodeAnalyser
{
	public static TaggedCodeAnalyser Instance { get; } = new TaggedCodeAnalyser();

	/// <summary>
	/// Applies the pass's renames (old name to new name) to the line.
	/// </summary>
	public void ReplaceIdentifiers(ref string line, IReadOnlyDictionary<string, string> renames) => ConversionSymbolTable.Instance.ApplyTypeRenames(ref line, renames);

	public bool IsVariableName(string name) => ConversionSymbolTable.Instance.IsVariable(name);

	/// <summary>
	/// The declared variable of that name, or null if there is none.
	/// </summary>
	public CodeTag? FindTag(string name)
	{
		var variable = ConversionSymbolTable.Instance.FindVariable(name);
		if (variable == null || !ConversionSymbolTable.Instance.TryGetVariableType(name, out string typeName, out string typeArguments, out string arrayRanks))
			return null;
		if (typeArguments.Length > 0 && typeArguments[0] != '<')
			typeArguments = "<" + typeArguments + ">";
		string type = typeName + typeArguments + arrayRanks;
		return new CodeTag(new CodeTag.Variable(type, FunctionPointers.IsFunctionType(typeName) || type.StartsWith("Action<", StringComparison.Ordinal) || type.StartsWith("Func<", StringComparison.Ordinal), !variable.IsField));
	}
}

/// <summary>
/// A variable found by TaggedCodeAnalyser.FindTag.
/// </summary>
internal sealed class CodeTag
{
	public CodeTag(Variable item)
	{
		Item = item;
	}

	public Variable Item { get; }

	/// <summary>
	/// Name is the declared type text ("Action&lt;object*, long*&gt;"); IsDelegate is set for a
	/// function type; IsDeclaredInBlock for a local variable or parameter (not a field).
	/// </summary>
	internal sealed class Variable
	{
		public Variable(string name, bool isDelegate, bool isDeclaredInBlock)
		{
			Name = name;
			IsDelegate = isDelegate;
			IsDeclaredInBlock = isDeclaredInBlock;
		}

		public string Name { get; }
		public bool IsDelegate { get; }
		public bool IsDeclaredInBlock { get; }
	}
}

internal static class BodyNormalizer
{
	/// <summary>
	/// One statement line per source line: line breaks become "\r\n", each line is trimmed and
	/// blank lines are dropped, so the formatter lays the body out afresh.
	/// </summary>
	public static void Normalize(ref string text)
	{
		string[] lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
		StringBuilder result = new StringBuilder();
		foreach (string line in lines)
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0)
				continue;
			if (result.Length > 0)
				result.Append("\r\n");
			result.Append(trimmed);
		}
		text = result.ToString();
	}
}

/// <summary>
/// The count of blocks opened by the pass running now; a nested pass starts it again at zero.
/// </summary>
internal static class BlockCounter
{
	public static int Count { get; private set; }

	public static void Reset() => Count = 0;
}

/// <summary>
/// The output a top-level pass writes namespaces to, and how deep in namespaces it is.
/// </summary>
internal static class NamespaceTracker
{
	public static StringBuilder? Output { get; private set; }
	public static int Depth { get; private set; }

	public static void Reset()
	{
		Output = null;
		Depth = 0;
	}

	public static void Initialize()
	{
		Depth = 0;
	}

	public static void Attach(StringBuilder output, int depth)
	{
		Output = output;
		Depth = depth;
	}
}

internal static class IncludeTrackerRegistration
{
	/// <summary>
	/// Records the standard headers the text (e.g. converted lambda parameters) needs.
	/// </summary>
	public static void Register(this IncludeTracker tracker, string text) => tracker.AddIncludesFor(text);
}
