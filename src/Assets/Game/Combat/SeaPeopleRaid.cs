
/*
 * Raid variant for sea raiders: the start and defeat texts both embed the SeaRaiders event's
 * debuff text, while the header and GetLostsText are inherited from Raid.
 */
namespace Assets.Game.Combat
{
	public class SeaPeopleRaid : Raid
	{
		public SeaPeopleRaid ()
		{

		}

		public override string AttackType {
			get {
				return "seaPeopleRaid";
			}
		}

        public override string GetCombatStartDescription()
        {
			return LocalizationManager.Get ("combat_seapeople_raid_description", GameContext.Current.GetEvent<Events.SeaRaiders>().GetDebuffText());
        }

		public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
		{
			if (isVictory)
            {
			    description = LocalizationManager.Get("combat_seapeople_raid_player_win");
			    // Unlike the other raids, a win offers Cripple and Trophy instead of Exterminate
			    // and Release, with Slave added only when the controller allows it.
			    if (CombatController.Instance.SlaveOptionAvailable())
			        return new CombatAction[] { CombatAction.Cripple, CombatAction.Trophy, CombatAction.Slave };
			    else
			        return new CombatAction[] { CombatAction.Cripple, CombatAction.Trophy };
            }
			else
			{
				description = LocalizationManager.Get("combat_seapeople_raid_enemy_win", GameContext.Current.GetEvent<Events.SeaRaiders>().GetDebuffText());
				return GetActionsOnDefeat (playerArmyCaptured);
			}
        }
    }
}
