using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Copies of collections whose elements are copied with the given function (or kept as they
/// are when it is null).
/// </summary>
public static class CollectionHelper
{
	public static List<T> DeepCopy<T>(List<T> source, Func<T, T> copyElement)
	{
		return source == null ? null : source.Select(e => copyElement == null ? e : copyElement(e)).ToList();
	}

	public static List<T> DeepCopy<T>(IReadOnlyList<T> source, Func<T, T> copyElement)
	{
		return source == null ? null : source.Select(e => copyElement == null ? e : copyElement(e)).ToList();
	}

	public static Stack<T> DeepCopy<T>(Stack<T> source, Func<T, T> copyElement)
	{
		// A stack enumerates from the top, so the copies are pushed bottom first.
		return source == null ? null : new Stack<T>(source.Reverse().Select(e => copyElement == null ? e : copyElement(e)));
	}

	public static HashSet<T> DeepCopy<T>(HashSet<T> source, Func<T, T> copyElement)
	{
		return source == null ? null : new HashSet<T>(source.Select(e => copyElement == null ? e : copyElement(e)), source.Comparer);
	}

	public static Dictionary<TKey, TValue> DeepCopy<TKey, TValue>(Dictionary<TKey, TValue> source)
	{
		return source == null ? null : new Dictionary<TKey, TValue>(source, source.Comparer);
	}

	public static List<T> ClonedCopy<T>(List<T> source, Func<T, T> copyElement) => DeepCopy(source, copyElement);
	public static List<T> ClonedCopy<T>(IReadOnlyList<T> source, Func<T, T> copyElement) => DeepCopy(source, copyElement);
	public static HashSet<T> Clone<T>(HashSet<T> source, Func<T, T> copyElement) => DeepCopy(source, copyElement);
}
