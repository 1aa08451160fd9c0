/// <summary>
/// Anything that can be targeted through its CellContext.
/// </summary>
public interface ITarget
{
	CellContext Cell
	{
		get;
	}
}
