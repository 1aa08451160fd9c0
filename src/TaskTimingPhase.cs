/// <summary>
/// Points in a task's life at which timing can apply: each turn, completion, assignment, or source
/// change.
/// </summary>
public enum TaskTimingPhase
{
	OnTurn,
	OnCompleted,
	OnAssign,
	OnSourceChanged
}
