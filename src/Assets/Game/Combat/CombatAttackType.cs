/*
 * Maps attack-type names to combat rule objects that supply the header, the opening text, the
 * outcome text and the follow-up actions offered after a fight. CombatAttackTypeManager keeps one
 * instance per name. GetCombatAttackType re-initialises that shared instance with the attacked
 * cell, the society involved and whether the player started the fight, then hands it out. The
 * subclasses read those three fields to pick localization keys and to choose among the base
 * helpers for defeat actions, captured-army text and capture options. Each battle result returns
 * its action list and passes the result text back through an out parameter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Combat
{
    /// <summary>
    /// Base for the per-attack rules. Init must run first, because the overrides read AttackedCell,
    /// Society or PlayerAttacked, which stay null or false until then.
    /// </summary>
    public abstract class CombatAttackType
    {
        protected CellContext AttackedCell;
        protected SocietyContext Society;
        protected bool PlayerAttacked;

        /// <summary>
        /// The subclasses shown override the getter with a fixed name that matches their key in
        /// CombatAttackTypeManager. Nothing here sets the base property, so without an override it
        /// stays null.
        /// </summary>
        public virtual string AttackType { get; private set; }
            
        /// <summary>
        /// Overwrites all three fields. The manager hands out one shared instance per type, so a
        /// later call replaces the context seen by anyone still holding the earlier result.
        /// </summary>
        public void Init(CellContext attackedCell, SocietyContext society, bool playerAttacked)
        {
            AttackedCell = attackedCell;
            Society = society;
            PlayerAttacked = playerAttacked;
        }

        public abstract string GetCombatHeader();
        public abstract string GetCombatStartDescription();
        /// <summary>
        /// isVictory is from the player's side: Raid pairs an AI attack plus a win with the
        /// player-win text. playerArmyCaptured feeds both the outcome text and the defeat actions.
        /// </summary>
        public abstract CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured);

        public virtual string GetLostsText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Offers defeat choices only when the captured amount rounds to at least one. For example,
        /// 0.4 rounds to 0 and gives an empty array. 1.2 rounds to 1 and gives Descend, built from
        /// 50, the captured amount and the controller's relation penalty, followed by Proud.
        /// </summary>
        protected CombatAction[] GetActionsOnDefeat(float playerArmyCaptured)
        {
            if (Mathf.RoundToInt(playerArmyCaptured) == 0)
            {
                return new CombatAction[0];
            }

            return new[] {CombatAction.Descend(50, playerArmyCaptured, CombatController.Instance.DescendActionRelationMinus), CombatAction.Proud };
        }

        /// <summary>
        /// Post-victory choices against a beaten society: Exterminate with the society's name and
        /// Release, plus Slave only when the controller allows it.
        /// </summary>
        protected CombatAction[] ReleaseAndSlaves()
        {
            return CombatController.Instance.SlaveOptionAvailable()
                ? new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave}
                : new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
        }

	    /// <summary>
	    /// Gives an empty string when the amount is approximately zero, so callers can pass the
	    /// result straight into a format slot or append it.
	    /// </summary>
	    protected string GetCapturedArmyString(float playerArmyCaptured)
	    {
		    if (Mathf.Approximately(playerArmyCaptured, 0))
		    {
			    return string.Empty;
		    }

		    return LocalizationManager.Get("ui_combat_complete_army_captured", playerArmyCaptured);
	    }
	}

    /// <summary>
    /// Registry of one CombatAttackType instance per name. The constructor creates them once, and
    /// every lookup reuses them.
    /// </summary>
    public class CombatAttackTypeManager
    {
        private Dictionary<string, CombatAttackType> _combatAttackTypes;

        public CombatAttackTypeManager()
        {
            _combatAttackTypes = new Dictionary<string, CombatAttackType>()
            {
                {"chiefdomFormation", new ChiefdomFormation()},
                {"NarmerFinalBattle", new NarmerFinalBattle()},
                {"raid", new Raid()},
                {"civilWarRaid", new CivilWarRaid()},
                {"annexation", new Annexation()},
                {"civilWarAnnexation", new CivilWarAnnexation()},
                {"NarmerCounterAttack", new NarmerCounterAttack()},
                {"NarmerWeakening", new NarmerWeakening()},
                {"ruinousRaid", new RuinousRaid()},
                {"seaPeopleRaid", new SeaPeopleRaid()},
                {"BattleWithAliens", new BattleWithAliens()},
            };
        }

        /// <summary>
        /// Unknown names return null instead of throwing, so callers must check. A found entry is
        /// the shared instance after Init, not a new object.
        /// </summary>
        public CombatAttackType GetCombatAttackType(string attackType, CellContext attackedCell, SocietyContext society, bool playerAttacked)
        {
            if (!_combatAttackTypes.ContainsKey(attackType))
            {
                return null;
            }

            CombatAttackType result = _combatAttackTypes[attackType];
            result.Init(attackedCell, society, playerAttacked);
            return result;
        }
    }

	public class ChiefdomFormation : CombatAttackType
	{
        public override string AttackType => "chiefdomFormation";

        public override string GetCombatHeader()
        {
            return LocalizationManager.Get("ui_combat_battle_header_player_chiefdomFormation", Society.CultOnlyName);
        }

        public override string GetCombatStartDescription()
        {
            // Only a fight the player started has opening text. An AI-started chiefdom formation
            // returns an empty string.
            return PlayerAttacked 
                ? LocalizationManager.Get("player_chiefdomFormation_description", Society.CultOnlyName)
                : string.Empty;
        }

	    public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
	    {
		    // A win offers Release, plus Slave when the controller allows it, with no Exterminate
		    // option.
		    if (isVictory)
		    {
			    description = LocalizationManager.Get("ui_combat_complete_player_chiefdomFormation_win", Society.CultOnlyName, 1);
				return CombatController.Instance.SlaveOptionAvailable()
					? new[] { CombatAction.Release, CombatAction.Slave }
					: new[] { CombatAction.Release };
		    }

		    description = LocalizationManager.Get("ui_combat_complete_player_chiefdomFormation_lose", GetCapturedArmyString(playerArmyCaptured));
		    return GetActionsOnDefeat(playerArmyCaptured);
	    }
	}

    public class NarmerFinalBattle : CombatAttackType
    {
        public override string AttackType => "NarmerFinalBattle";

        public override string GetCombatHeader()
        {
            return LocalizationManager.Get("ui_combat_battle_header_narmer_annexation");
        }

        public override string GetCombatStartDescription()
        {
            return LocalizationManager.Get("narmer_finalbattle_description");
        }

        public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
        {
            if (isVictory)
            {
                description = LocalizationManager.Get("ui_ai_attacked_combat_complete_player_win");
                return CombatController.Instance.SlaveOptionAvailable()
                    ? new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave}
                    : new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
            }

            description = LocalizationManager.Get("ui_combat_complete_narmer_finalbattle_lose");
	        // The captured-army sentence is appended to the defeat text rather than passed as a
	        // format argument.
	        description += GetCapturedArmyString(playerArmyCaptured);
            return GetActionsOnDefeat(playerArmyCaptured);
        }
    }

	public class Raid : CombatAttackType
	{
        public override string AttackType => "raid";

        public override string GetCombatHeader()
		{
			if (PlayerAttacked)
			{
				return LocalizationManager.Get("ui_combat_battle_header_player_raid", Society.CultOnlyName);
			}

			return LocalizationManager.Get("ui_combat_battle_header_ai_raid", Society.CultOnlyName);
		}

		public override string GetCombatStartDescription()
		{
			if (PlayerAttacked)
			{
				return LocalizationManager.Get("player_raid_description", RaidSocietyTaskTemplate.GetRaidResourceBonus(AttackedCell));
			}

			return LocalizationManager.Get("ai_raid_description", AiAbilities.GetRaidResourcesLost());
		}

	    /// <summary>
	    /// Chooses among four cases by who attacked and who won, tested in this order: player
	    /// attacked and lost; AI attacked and player won; player attacked and won; and last, AI
	    /// attacked and player lost.
	    /// </summary>
	    public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
	    {
		    if (!isVictory && PlayerAttacked)
		    {
			    description = LocalizationManager.Get("ui_combat_complete_player_lose", GetCapturedArmyString(playerArmyCaptured));
			    return GetActionsOnDefeat(playerArmyCaptured);
		    }

		    if (isVictory && !PlayerAttacked)
		    {
			    description = LocalizationManager.Get("ui_ai_attacked_combat_complete_player_win");
			    return CombatController.Instance.SlaveOptionAvailable()
				    ? new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release, CombatAction.Slave}
				    : new[] {CombatAction.Exterminate(Society.CultOnlyName), CombatAction.Release};
		    }

		    // Reached only when the player attacked and won, since both other PlayerAttacked
		    // outcomes returned above. The player then picks Devastate or Leave, plus Slave when
		    // allowed.
		    if (PlayerAttacked)
		    {
			    description = LocalizationManager.Get("ui_combat_complete_player_raid_victory", RaidSocietyTaskTemplate.GetRaidResourceBonus(AttackedCell));
			    return CombatController.Instance.SlaveOptionAvailable()
				    ? new[] {CombatAction.Devastate(Society.CultOnlyName), CombatAction.Leave, CombatAction.Slave}
				    : new[] {CombatAction.Devastate(Society.CultOnlyName), CombatAction.Leave};
		    }

		    // Only remaining case: an AI raid that the player lost. The text names the raider, the
		    // resources lost and any captured army, and the defeat actions are reused.
		    description = LocalizationManager.Get("ui_combat_complete_ai_raid_victory", Society.CultOnlyName, AiAbilities.GetRaidResourcesLost(), GetCapturedArmyString(playerArmyCaptured));
		    return GetActionsOnDefeat(playerArmyCaptured);
		}

        public override string GetLostsText()
        {
            return LocalizationManager.Get("task_cell_under_society_attack_raid_losts", AiAbilities.GetRaidResourcesLost());
        }
    }

    public class CivilWarRaid : Raid
    {
        public override string AttackType => "civilWarRaid";

        /// <summary>
        /// Returns exactly what Raid computes, so civil-war raids share its four outcome cases.
        /// </summary>
        public override CombatAction[] GetActionsForBattleResult(bool isVictory, out string description, float playerArmyCaptured)
        {
            CombatAction[] result = base.GetActionsForBattleResult(isVictory, out description, playerArmyCaptured);
            return result;
        }
    }
}
