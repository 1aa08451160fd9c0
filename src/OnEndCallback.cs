/// <summary>
/// Parameterless void delegate type for end-of-operation callbacks.
/// </summary>
public delegate void OnEndCallback();
