/*
 * A named goal with an importance score, its related decisions and a public fulfilled flag.
 */
using UnityEngine;

public class Goal
{
	public string Name { get; private set; }
	public bool Fulfilled;
	public int Importance;
	public readonly Decision[] RelatedDecisions;
	public const string FIND_CELL_FOR_ATTACK = "FindCellForAttack";

	public Goal(string name, int importance, params Decision[] decisions)
	{
		Name = name;
		Importance = importance;
		// A null decisions argument becomes an empty array.
		RelatedDecisions = decisions ?? new Decision[0];

	}

	/// <summary>
	/// Squares its input: 3 gives 9.
	/// </summary>
	public int Discontent(int value)
	{
		return value * value;
	}
}
