
/*
 * Raid variant whose texts report the resources a ruinous raid takes.
 * AiAbilities.GetRuinousRaidResourcesLost is called anew for the start description, the defeat
 * text and the losses text, so those figures agree only as long as that method returns the same
 * value between calls.
 */
namespace Assets.Game.Combat
{
	public class RuinousRaid : Raid
	{
		public RuinousRaid ()
		{

		}

		public override string AttackType {
			get {
				return "ruinousRaid";
			}
		}

        public override string GetCombatStartDescription()
        {
            return LocalizationManager.Get("ai_raid_description", AiAbilities.GetRuinousRaidResourcesLost());
        }

		public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
		{
			if (isVictory)
            {
                description = LocalizationManager.Get("ui_ai_attacked_combat_complete_player_win");
			    if (CombatController.Instance.SlaveOptionAvailable())
			        return new CombatAction[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave};
			    else
			        return new CombatAction[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
            }
			else
			{
                // The defeat text takes three arguments in order: cult name, resources lost, then
                // the captured-army string.
                description = LocalizationManager.Get("ui_combat_complete_ai_raid_victory", 
                    Society.CultOnlyName, AiAbilities.GetRuinousRaidResourcesLost(), GetCapturedArmyString(playerArmyCaptured));
				return GetActionsOnDefeat (playerArmyCaptured);
			}
		}

		public override string GetLostsText()
		{
			return LocalizationManager.Get("task_cell_under_society_attack_raid_losts", AiAbilities.GetRuinousRaidResourcesLost()); 
		}
	}
}
