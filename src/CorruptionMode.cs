/// <summary>
/// What RandomCorruptionResult reports; its Mode 1 is the culture loss, any other value the
/// execution.
/// </summary>
public enum CorruptionMode
{
	Execute
}
