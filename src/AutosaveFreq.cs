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
	Every20Turns,
	// Saving once a year means saving every turn, as a turn spans at least a year.
	YEARLY = EveryTurn
}
