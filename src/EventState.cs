/// <summary>
/// Lifecycle states of an event, numbered 0 for Off through 4 for Cleared.
/// </summary>
public enum EventState
{
	Off = 0,
	Waiting = 1,
	Run = 2,
	Finished = 3,
	Cleared = 4
}
