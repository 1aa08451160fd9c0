public enum CombatResult
{
	/// <summary>
	/// PlayerWin has the value 0, so it is the default.
	/// </summary>
	PlayerWin,
	PlayerLose,
	PlayerRetreatBeforeBattle,
	PlayerRetreatDuringBattle
}
