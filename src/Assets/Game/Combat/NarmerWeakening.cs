/*
 * Raid variant whose start text, result choices and empty losses text are fixed here, while its
 * header comes from Raid. A win offers Exterminate, Release and, when allowed, Slave; a loss
 * formats the cult name and captured army into the text and hands off to GetActionsOnDefeat.
 */
using System;

namespace Assets.Game.Combat
{
	public class NarmerWeakening : Raid
	{
		public NarmerWeakening ()
		{

		}

		public override string AttackType {
			get {
				return "NarmerWeakening";
			}
		}

        public override string GetCombatStartDescription()
        {
            return LocalizationManager.Get("ai_raid_weakening_description");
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
                description = LocalizationManager.Get("ui_combat_complete_ai_raid_weakening_victory", 
                                    Society.CultOnlyName, GetCapturedArmyString(playerArmyCaptured));
				return GetActionsOnDefeat(playerArmyCaptured);
			}
		}

		public override string GetLostsText()
		{
			// An empty losses text, whatever the outcome of the battle.
			return String.Empty;
		}
	}
}
