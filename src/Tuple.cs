/*
 * Pairs a value with a reference-typed second value; CompareInt orders int-string pairs by First
 * alone, for use as a sort comparison.
 */
using System;

public class Tuple<T1, T2>
	where T2 : class
{
	public T1 First;
	public T2 Second;

	public Tuple(T1 first, T2 second)
	{
		this.First = first;
		this.Second = second;
	}

	public static int CompareInt(Tuple<int, string> a, Tuple<int, string> b)
	{
		return a.First.CompareTo(b.First);
	}
}
