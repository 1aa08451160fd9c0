/*
 * Starts an AI society's annexation attack on a player cell and keeps the warning up until the
 * attack task is gone or five steps pass. CanWeStart picks the attacker and the target cell. It
 * either takes over a pending request from the running WarEvent or chooses at random among
 * independent, non-friendly societies. Begin depends on those two picks: it creates the
 * CellUnderSocietyAttack task and the clickable effect, then opens the dialog. End clears both ids
 * so the next CanWeStart begins with no targets.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

//Оккупиция игроком
namespace Events
{
    public class SocietyAnnexationPlayer : GameEvent
    {
        /// <summary>
        /// Only the public id fields are serialized; the JsonIgnore properties below look the
        /// objects up again from these ids on every access.
        /// </summary>
        public string AttackingSocietyId;
        public string TargetCellId;
        private const int DialogDuration = 5;

        [JsonIgnore]
        public SocietyContext AttackingSociety
        {
            get
            {
                // Returns null instead of failing when the id is empty or the society no longer
                // exists, so callers can test for a missing attacker.
                var flag = !string.IsNullOrEmpty(AttackingSocietyId)
                           && GC.Societies.ContainsKey(AttackingSocietyId);
                return flag ? GC.Societies[AttackingSocietyId] : null;
            }
            set { AttackingSocietyId = value?.SocietyId; }
        }

        [JsonIgnore]
        public CellContext TargetCell
        {
            get { return GC.GetCell(TargetCellId); }
            set { TargetCellId = value?.ID; }
        }

        public override bool CanWeStart()
        {
            if (SocietyController.Instance.SocietiesDeniedSimpleAttacks())
                return false;

            // Blocks attacks for ten turns after the first contact. For example, with first
            // contact on turn 20, turns 21 to 29 are refused and turn 30 is allowed, because 30 is
            // not less than 20 + 10.
            if (GC.SocietyFirstContactedTurn + 10 > GC.Turn)
                return false;
            var warEvent = GC.Events["WarEvent"] as WarEvent;

            if (warEvent.IsRun)
            {
                // A running WarEvent can hand over a society to attack. That request is used on
                // the current cell and then cleared, so it is taken only once.
                if (string.IsNullOrEmpty(warEvent.SocietyIdToAttack) || CurrentCell == null)
                    return false;
                TargetCell = CurrentCell;
                AttackingSocietyId = warEvent.SocietyIdToAttack;
                warEvent.SocietyIdToAttack = string.Empty;
            }

            // Targets that are already set, such as those from the war request, skip the random
            // search below.
            if (TargetCell != null && AttackingSociety != null)
                return true;

            var cultureUnion = GC.Events["CultureUnion"] as CultureUnion;
            var flag = cultureUnion.IsRun;
            var tragetSociety = flag ? cultureUnion._targetSociety.SocietyId : string.Empty;

            var potentialTargets = new Dictionary<string, CellContext>();
            foreach (var society in GC.Societies.Values)
            {
                // A society is skipped if it belongs to the player, is not independent, has no
                // explored cells or is non-colonized. It is also skipped if its army is below a
                // tenth of the "army" resource count (an army of 12 is skipped when the count is
                // 150, because the cut-off is 15), if it is off the city map while the Egypt map
                // is locked, if it is on the city map but not yet contacted, if it is friendly, or
                // if it is the running CultureUnion's target.
                if (society.PlayerSociety
                    || society.ControlType != SocietyControlType.Independent
                    || !society.HasExploredCells()
                    || society.NonColonized
                    || society.Army < GC.ResourcesContext["army"].Count*.1f
                    || !Global.EgyptMapUnlocked && !society.IsOnCityMap
                    || society.IsOnCityMap && !GC.SocietyFirstContacted.Contains(society.SocietyId)
                    || society.PlayerRelationship().RelationshipId == "friendly"
                    || flag && society.SocietyId == tragetSociety
                )
                    continue;
                // The dictionary is keyed by society id, so each society adds at most one
                // candidate cell, chosen through the CellsToAttack filter.
                var cellToInvade = society.FindCellForAttack(true, CellsToAttack);
                if (cellToInvade != null)
                    potentialTargets.Add(society.SocietyId, cellToInvade);
            }

            if (potentialTargets.Count == 0)
                return false;

            //remove cells what already under invasion
            var targets = potentialTargets.Where(c => !c.Value.HasTask(CellUnderSocietyAttack.TaskName)).ToList();
            if (!targets.Any())
                return false;

            // One society and its cell are drawn at random from the remaining candidates.
            var invasion = targets.RandomElement();
            if (invasion.Value != null)
            {
                AttackingSociety = GC.Societies[invasion.Key];
                TargetCell = invasion.Value;
            }

            // Attackers that are not on the city map are refused until MenesProjects has ended,
            // even though the picks above have already been stored.
            if (!AttackingSociety.IsOnCityMap && (!GC.Events["MenesProjects"].IsEnd))
                return false;

            return invasion.Value != null;
        }

        /// <summary>
        /// Cell filter for FindCellForAttack. After CivilWarTrial has started and before it ends,
        /// it rejects ids that begin with "ED0" and also "ED10", which that prefix does not match.
        /// At every other time it accepts any cell.
        /// </summary>
        bool CellsToAttack(string cellId)
        {
            if (!GC.Events["CivilWarTrial"].WasRun)
                return true;

            if (GC.Events["CivilWarTrial"].IsEnd)
                return true;

            if (cellId.StartsWith("ED0") || cellId == "ED10")
                return false;
            return true;
        }

        public override void Begin()
        {
            // Rechecks the attacker at start, because it can stop being independent between
            // selection and Begin. It returns before any task, effect or dialog is created.
            if (AttackingSociety.ControlType == SocietyControlType.Controlled
                || AttackingSociety.ControlType == SocietyControlType.Dependent
                || SocietyController.ShouldSocietyCancelAttack(AttackingSociety, "annexation", TargetCell))
            {
                Debug.LogWarning("Society became not independent and tried to attack");
                return;
            }

            // Step counts this down, and IsEnded reports true at zero. The warning therefore lasts
            // five steps unless the task ends first.
            Duration = DialogDuration;

            PlaySoundInQueue(EventSoundType.Negative);

            var cellUnderAttack = new CellUnderSocietyAttack(AttackingSociety,
                TargetCell,
                AiAbilities.AnnexationAiVsPlayer,
                LM.Get("task_cell_under_society_attack_annexation_text"), "annexation", "icon_fist", string.Empty);
            // The attack itself lives in this task on the target cell. IsEnded watches for the
            // task to disappear.
            TaskTemplate.CreateTaskFrom(cellUnderAttack, TargetCell, ct => { ct.Complexity = 5; });

            // The effect calls ShowDialog by name when clicked, so the dialog can be opened again
            // later.
            UI.AddEffect(this, "icon_fist", "menu_red",
                "ShowDialog", LM.Get("task_cell_under_society_attack_dialog_header"), TargetCell.ID);
            ShowDialog();
        }

        public override bool IsEnded()
        {
            // Ends when the countdown runs out or when the target cell no longer carries the
            // attack task.
            return Duration <= 0
                   || TargetCell != null && !TargetCell.HasTask(CellUnderSocietyAttack.TaskName);
        }

        public override void End()
        {
            TargetCell = null;
            AttackingSociety = null;
        }

        public void MoveCameraToTarget()
        {
            if (TargetCell == null || !TargetCell.IsExplored)
                return;
            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            if (AttackingSociety == null)
                return;
            var originCell = AttackingSociety.GetSocietyOriginCell();
            if (originCell == null || !originCell.IsExplored)
                return;
            UI.MoveCameraTo(originCell);
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            var cell = TargetCell;
            if (cell == null)
                return;
            var message = LM.Get("task_cell_under_society_attack_dialog_header");
            var attackForce = LM.Get("task_cell_under_society_attack_dialog_attack_force",
                AttackingSociety.GetAttackArmyCount(false, "annexation", cell));
            // The wording depends on whether capturing this cell takes the whole society or only
            // the land.
            var forScore =
                AnnexationSocietyTaskTemplate.CaptureWholeSociety(cell, false) ?
                    "task_cell_under_society_attack_dialog_annexation_society_description" :
                    "task_cell_under_society_attack_dialog_annexation_land_description";
            var description = LM.Get(forScore, AttackingSociety.CultOnlyName);
            var text = LM.Get("task_cell_under_society_attack_dialog_template", description, attackForce,
                Global.GetTurnsLeftString(Duration));
            var upLeftFrescoName = "player_warriors";
            var cellCalsatroName = Global.GetFrescoByLand(cell);
            var downRightFrescoName = "enemy_" + AttackingSociety.RaceId;
            EventDialogController.CreateDialog(this, message, text, upLeftFrescoName, "raid", false, cellCalsatroName);
            EventDialogController.DialogController.SetRightCalsatro(downRightFrescoName);
            var attChapterOriginCell = AttackingSociety.GetSocietyOriginCell();
            // Each camera button is added only when its cell is explored, matching the IsExplored
            // guards in the MoveCameraTo methods.
            if (attChapterOriginCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", AttackingSociety.CultOnlyName),
                    nameof(MoveCameraToOrigin));
            if (cell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("ability_raid_society_success_button_watch"),
                    LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    nameof(MoveCameraToTarget));
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this, false);
        }
    }
}
