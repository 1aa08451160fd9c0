
/*
 * Fixed texts and result choices for a counterattack, built directly on CombatAttackType without
 * Annexation's PlayerAttacked or capture checks.
 */
namespace Assets.Game.Combat
{
	public class NarmerCounterAttack : CombatAttackType
	{
		public NarmerCounterAttack ()
		{

		}

		public override string AttackType {
			get {
				return "NarmerCounterAttack";
			}
		}

		public override string GetCombatHeader ()
		{
            return LocalizationManager.Get("narmer_counterattack_header");
		}

		public override string GetCombatStartDescription ()
		{
            return LocalizationManager.Get("narmer_counterattack_description");
		}

		public override CombatAction[] GetActionsForBattleResult (bool isVictory, out string description, float playerArmyCaptured)
		{
			if (isVictory)
            {
			    description = LocalizationManager.Get("narmer_counterattack_player_win");
			    // Victory offers Exterminate and Release, plus Slave when the controller allows
			    // it.
			    if (CombatController.Instance.SlaveOptionAvailable())
			        return new CombatAction[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave};
			    else
			        return new CombatAction[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
            }
			else
			{
                description = LocalizationManager.Get("narmer_counterattack_player_lose");
				// The captured-army text is concatenated onto the lose message rather than passed
				// as a format argument.
				description += GetCapturedArmyString (playerArmyCaptured);
				return GetActionsOnDefeat (playerArmyCaptured);
			}
		}
	}
}
