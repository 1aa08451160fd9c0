
/*
 * Reuses Annexation but replaces its header, start text and battle result with fixed alien-battle
 * keys; GetLostsText is inherited, so it still follows Annexation's PlayerAttacked and capture
 * rules.
 */
namespace Assets.Game.Combat {
    public class BattleWithAliens : Annexation{
        
        public BattleWithAliens()
        {
        }

        public override string AttackType
        {
			get { return "BattleWithAliens"; }
		}

        public override string GetCombatHeader()
        {
            return LocalizationManager.Get("combat_aliens_battle_title");
        }

        public override string GetCombatStartDescription()
        {
            return LocalizationManager.Get("combat_aliens_battle_description");
        }

        public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
        {
            if (isVictory)
                description = LocalizationManager.Get("combat_aliens_battle_player_win");
            else
                description = LocalizationManager.Get("combat_aliens_battle_player_lose");

            // Both outcomes return an empty array, so no extermination, release or defeat actions
            // are offered.
            return new CombatAction[] {};
        }
    }
}
