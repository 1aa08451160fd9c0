
/*
 * Annexation variant with its own AttackType and start text; header, losses text and battle
 * results all come from Annexation, since the result override only passes its arguments to the
 * base and returns its array.
 */
namespace Assets.Game.Combat
{
	public class CivilWarAnnexation : Annexation
	{
		public CivilWarAnnexation ()
		{

		}

		public override string AttackType
		{
			get { return "civilWarAnnexation"; }
		}

		public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description,
			float playerArmyCaptured)
        {
			var events = base.GetActionsForBattleResult(isVictory, out description, playerArmyCaptured);

            return events;
        }

		public override string GetCombatStartDescription ()
		{
            return LocalizationManager.Get("trial_civil_war_final_battle_begin_description");
		}
	}
}
