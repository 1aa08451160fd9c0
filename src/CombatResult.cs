public enum CombatResult
{
	/// <summary>
	/// PlayerWin has the value 0, so it is the default.
	/// </summary>
	PlayerWin,
	PlayerLose,
	PlayerRetreatBeforeBattle,
	PlayerRetreatDuringBattle,
	// Other names of a player win.
	Victory = PlayerWin, PlayerWon = PlayerWin, Win = PlayerWin, Recieved = PlayerWin, AttackerWon = PlayerWin
}
