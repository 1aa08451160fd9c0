/// <summary>
/// A named source of an effect, linked to a cell and a task.
/// </summary>
public interface IEffectSource
{
	string Name
	{
		get;
	}

	CellContext Cell
	{
		get;
	}

	CellTask Task
	{
		get;
	}
}
