public enum AutosaveFreq
{
	/// <summary>
	/// Never has the value 0 and is the default.
	/// </summary>
	Never,
	EveryTurn,
	Every2Turns,
	Every5Turns,
	Every10Turns,
	Every20Turns
}
