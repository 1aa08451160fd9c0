/// <summary>
/// Attack reasons a combat is started with; the same ids as Consts.SocietyAttackType.
/// </summary>
public static class CombatCases
{
	/// <summary>
	/// Being a const of a const, the string is copied into every caller at compile time, so a
	/// changed Consts value reaches callers only when they are rebuilt.
	/// </summary>
	public const string Raid = Consts.SocietyAttackType.Raid;
	public const string Subjugation = Consts.SocietyAttackType.Subjugation;
	public const string SuppressionOfTheUprising = Consts.SocietyAttackType.SuppressionOfTheUprising;
	public const string Exile = Consts.SocietyAttackType.Exile;
	public const string NarmerFinalBattle = Consts.SocietyAttackType.NarmerFinalBattle;
	public const string NarmerCounterAttack = Consts.SocietyAttackType.NarmerCounterAttack;
	public const string NarmerWeakening = Consts.SocietyAttackType.NarmerWeakening;
	public const string CivilWarRaid = Consts.SocietyAttackType.CivilWarRaid;
	public const string CivilWarAnnexation = Consts.SocietyAttackType.CivilWarAnnexation;
	public const string RuinousRaid = Consts.SocietyAttackType.RuinousRaid;
	public const string SeaPeopleRaid = Consts.SocietyAttackType.SeaPeopleRaid;
	/// <summary>
	/// The name differs from its source: EventWithAliens carries the BattleWithAliens id, so search
	/// for both names when tracing this case.
	/// </summary>
	public const string EventWithAliens = Consts.SocietyAttackType.BattleWithAliens;
}
