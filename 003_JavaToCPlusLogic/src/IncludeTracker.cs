using System.Collections.Generic;

/// <summary>
/// Collects the standard headers one converted file needs, in the order the conversion first meets
/// the code that uses them. Each header is kept once.
/// </summary>
internal sealed class IncludeTracker
{
	private static readonly (string Name, string Header)[] StandardNames =
	[
		("std::function", "<functional>"),
		("std::vector", "<vector>"),
		("std::string", "<string>"),
		("std::wstring", "<string>"),
		("std::to_string", "<string>"),
		("std::to_wstring", "<string>"),
		("std::shared_ptr", "<memory>"),
		("std::make_shared", "<memory>"),
		("std::unique_ptr", "<memory>"),
		("std::make_unique", "<memory>"),
		("std::weak_ptr", "<memory>"),
		("std::enable_shared_from_this", "<memory>"),
		("std::unordered_map", "<unordered_map>"),
		("std::map", "<map>"),
		("std::unordered_set", "<unordered_set>"),
		("std::set", "<set>"),
		("std::stack", "<stack>"),
		("std::deque", "<deque>"),
		("std::queue", "<queue>"),
		("std::list", "<list>"),
		("std::optional", "<optional>"),
		("std::any", "<any>"),
		("std::pair", "<utility>"),
		("std::move", "<utility>"),
		("std::mutex", "<mutex>"),
		("std::scoped_lock", "<mutex>"),
		("std::lock_guard", "<mutex>"),
		("std::runtime_error", "<stdexcept>"),
		("std::invalid_argument", "<stdexcept>"),
		("std::out_of_range", "<stdexcept>"),
		("std::logic_error", "<stdexcept>"),
		("std::exception", "<exception>"),
		("std::sort", "<algorithm>"),
		("std::find", "<algorithm>"),
		("std::find_if", "<algorithm>"),
		("std::reverse", "<algorithm>"),
		("std::count_if", "<algorithm>"),
		("std::for_each", "<algorithm>"),
		("std::copy", "<algorithm>"),
		("std::cout", "<iostream>"),
		("std::wcout", "<iostream>"),
		("std::cin", "<iostream>"),
		("std::wcin", "<iostream>"),
		("std::is_base_of", "<type_traits>"),
		("std::derived_from", "<concepts>"),
		("std::default_initializable", "<concepts>")
	];

	private readonly List<string> headers = new List<string>();

	private void Add(string header)
	{
		if (!headers.Contains(header))
			headers.Add(header);
	}

	/// <summary>
	/// A generic constraint written as static_assert(std::is_base_of...) needs the type traits.
	/// </summary>
	public void RequireTypeTraitsHeader()
	{
		Add("<type_traits>");
	}

	public void RequireMemoryHeader()
	{
		Add("<memory>");
	}

	/// <summary>
	/// A requires clause naming a standard concept needs the concepts header.
	/// </summary>
	public void RequireConceptsHeader()
	{
		Add("<concepts>");
	}

	/// <summary>
	/// Adds the header of every standard name in the line. A name counts only as a whole name:
	/// "std::map" does not match "std::mapped".
	/// </summary>
	public void AddIncludesFor(string line)
	{
		if (line.IndexOf("std::", System.StringComparison.Ordinal) == -1)
			return;

		foreach (var (name, header) in StandardNames)
		{
			int index = line.IndexOf(name, System.StringComparison.Ordinal);
			while (index > -1)
			{
				int end = index + name.Length;
				if ((index == 0 || !IdentifierHelper.IsIdentifierChar(line[index - 1])) && (end == line.Length || !IdentifierHelper.IsIdentifierChar(line[end])))
				{
					Add(header);
					break;
				}
				index = line.IndexOf(name, end, System.StringComparison.Ordinal);
			}
		}
	}

	public void AddCMathInclude()
	{
		Add("<cmath>");
	}

	/// <summary>
	/// A custom exception class derives from the standard exceptions.
	/// </summary>
	public void IsExceptionType()
	{
		Add("<stdexcept>");
	}

	/// <summary>
	/// The inline enum helper class pairs each member with its name in a vector and throws for an
	/// unknown name.
	/// </summary>
	public void MarkUsed()
	{
		Add("<string>");
		Add("<vector>");
		Add("<stdexcept>");
		Add("<utility>");
	}

	/// <summary>
	/// Appends an include line for each collected header, in the order they were collected.
	/// </summary>
	public void AddIncludes(ref string includes)
	{
		foreach (string header in headers)
			includes += "#include " + header + "\r\n";
	}

	/// <summary>
	/// A method converted to a template checks its type arguments with static_assert and
	/// std::is_base_of, which need the type traits.
	/// </summary>
	public void MarkTemplatesUsed()
	{
		Add("<type_traits>");
	}
}
