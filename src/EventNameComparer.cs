using System;
using System.Collections.Generic;

/// <summary>
/// Compares event ids with the given string comparer, e.g. ignoring case.
/// </summary>
public class EventNameComparer : IEqualityComparer<string>
{
	private readonly StringComparer _comparer;

	public EventNameComparer(StringComparer comparer)
	{
		_comparer = comparer;
	}

	public bool Equals(string x, string y)
	{
		return _comparer.Equals(x, y);
	}

	public int GetHashCode(string id)
	{
		return _comparer.GetHashCode(id);
	}
}
