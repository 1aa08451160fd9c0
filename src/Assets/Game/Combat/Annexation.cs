/*
 * Builds the texts and the post-battle choices for an annexation fight on top of CombatAttackType.
 * Each text method first splits on PlayerAttacked, then on
 * AnnexationSocietyTaskTemplate.CaptureWholeSociety for the attacked cell, which picks between a
 * whole-society ("people") and a land-only variant of each localization key.
 * GetActionsForBattleResult crosses PlayerAttacked with isVictory into four outcomes, each setting
 * a description through its out parameter and returning an array of CombatAction choices. The
 * other combat types in this folder reuse or override these methods, and the slave choice always
 * depends on CombatController.Instance.SlaveOptionAvailable.
 */
using System;

namespace Assets.Game.Combat
{
    public class Annexation : CombatAttackType
    {
        public Annexation()
        {

        }

        public override string AttackType
        {
            get { return "annexation"; }
        }

        /// <summary>
        /// Two flags pick one of four keys: PlayerAttacked chooses the player or ai family, and
        /// CaptureWholeSociety chooses people or land, each formatted with Society.CultOnlyName.
        /// </summary>
        public override string GetCombatHeader()
        {
            if (PlayerAttacked)
            {
                if (AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked))
                {
                    return LocalizationManager.Get("ui_combat_battle_header_player_annexation_people",
                        Society.CultOnlyName);
                }
                else
                {
                    return LocalizationManager.Get("ui_combat_battle_header_player_annexation_land",
                        Society.CultOnlyName);
                }
            }
            else
            {
                if (AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked))
                {
                    return LocalizationManager.Get("ui_combat_battle_header_ai_annexation_people",
                        Society.CultOnlyName);
                }
                else
                {
                    return LocalizationManager.Get("ui_combat_battle_header_ai_annexation_land",
                        Society.CultOnlyName);
                }
            }
        }

        /// <summary>
        /// Same two-way split as the header, but the society variants and the ai land variant use
        /// Society.CultName, while the player's land variant uses CultOnlyName.
        /// </summary>
        public override string GetCombatStartDescription()
        {
            if (PlayerAttacked)
            {
                if (AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked))
                {
                    return LocalizationManager.Get("player_annexation_society_description", Society.CultName);
                }
                else
                {
                    return LocalizationManager.Get("player_annexation_land_description", Society.CultOnlyName);
                }
            }
            else
            {
                // The result is negated, so true means only land is taken; the branch order is
                // reversed from the player side but still maps land and society to their own keys.
                bool isLandAttack = (!AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked));
                if (isLandAttack)
                {
                    return LocalizationManager.Get("ai_annexation_land_description", Society.CultName);
                }
                else
                {
                    return LocalizationManager.Get("ai_annexation_society_description", Society.CultName);
                }

            }
        }

        public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description,
            float playerArmyCaptured)
        {
            // The inline comments read isVictory as the player's win, so the four branches cover
            // every pairing of isVictory and PlayerAttacked.
            if (!isVictory && PlayerAttacked) //player lost
            {
                description = LocalizationManager.Get("ui_combat_complete_player_lose", GetCapturedArmyString(playerArmyCaptured));
                return GetActionsOnDefeat(playerArmyCaptured);
            }
            else if (isVictory && !PlayerAttacked) //player win, can release slave or exterminate
            {
                description = LocalizationManager.Get("ui_ai_attacked_combat_complete_player_win");

                // Exterminate comes first and Slave is added last only when the controller allows
                // it, so the array has two or three entries.
                if (CombatController.Instance.SlaveOptionAvailable())
                    return new CombatAction[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave};
                else
                    return new CombatAction[] { CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
            }
            //player win, can release or enslave
            else if (PlayerAttacked)
            {
                if (AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked))
                {
                    description = LocalizationManager.Get("ui_combat_complete_player_annexation_society_victory",
                        Society.CultName);
                } else
                {
                    description = LocalizationManager.Get("ui_combat_complete_player_annexation_land_victory",
                        Society.CultOnlyName);
                }

                // While the QuestAssimilation event runs, the bonus text is appended to the
                // victory text rather than replacing it.
                if (GameContext.Current.Events["QuestAssimilation"].IsRun)
                {
                    description += LocalizationManager.Get("ui_combat_complete_player_assimilation_bonus", 100);
                }

                if (CombatController.Instance.SlaveOptionAvailable())
                    return new CombatAction[] { CombatAction.Release, CombatAction.Slave};
                else
                    return new CombatAction[] { CombatAction.Release };
            }
            else
            {
                // Remaining case is a loss with PlayerAttacked false: losing only land yields the
                // usual defeat actions and captured-army text, while losing the whole society
                // returns an empty array with no choice at all.
                bool isLandAttack = (!AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked));
                if (isLandAttack)
                {
                    description = LocalizationManager.Get("ui_combat_complete_ai_annexation_land_victory", 
                        Society.CultOnlyName, GetCapturedArmyString(playerArmyCaptured));
                    return GetActionsOnDefeat(playerArmyCaptured);
                }
                else
                {
                    description = LocalizationManager.Get("ui_combat_complete_ai_annexation_society_victory", 
                        Society.CultName);
                    return new CombatAction[0];
                }
            }
        }

        public override string GetLostsText()
        {
            // With PlayerAttacked set there is no losses text; otherwise the key follows whether
            // the whole society is captured.
            if (PlayerAttacked) return String.Empty;

            if (AnnexationSocietyTaskTemplate.CaptureWholeSociety(AttackedCell, PlayerAttacked))
            {
               return LocalizationManager.Get("task_cell_under_society_attack_raid_dialog_annexation_society_losts");
            }
            else
            {
                return LocalizationManager.Get("task_cell_under_society_attack_raid_dialog_annexation_land_losts");
            }
        }
    }
}
