/*
 * A society's raid on a player cell. The attacker and the target are stored as ids, which are what
 * gets serialized; the properties marked JsonIgnore resolve those ids through GC. CanWeStart
 * requires FirstIntermediatePeriod to be running, an attacker id and a current cell, and it saves
 * that cell as the target. Begin re-checks the attacker, creates a CellUnderSocietyAttack task,
 * adds an effect icon and shows the dialog. The event ends when its two-step Duration runs out or
 * when the task is gone. End clears the effect and both ids.
 */
using System;
using Newtonsoft.Json;

namespace Events
{
    public class RuinousRaid : GameEvent
    {
        /// <summary>
        /// This is set by whoever schedules the raid, and CanWeStart refuses to start while it is
        /// empty.
        /// </summary>
        public string AttackingSocietyId;
        public string TargetCellId; // Cell gotcha the Raid
        /// <summary>
        /// Begin copies this into Duration, and Step decrements Duration once per step.
        /// </summary>
        const int DialogDuration = 2;

        [JsonIgnore]
        public SocietyContext AttackingSociety
        {
            // This returns null when the id is unset or no longer in GC.Societies, for example
            // after the society is removed, so every caller checks for null.
            get => (string.IsNullOrEmpty(AttackingSocietyId) || !GC.Societies.ContainsKey(AttackingSocietyId)) ? null : GC.Societies[AttackingSocietyId];
            // Assigning null clears the id, which is how End resets the attacker.
            set => AttackingSocietyId = value != null ? value.SocietyId : null;
        }

        [JsonIgnore]
        public CellContext TargetCell
        {
            get => GC.GetCell(TargetCellId);
            set => TargetCellId = value != null ? value.ID : null;
        }

        public override bool CanWeStart()
        {
            // The entry under this key must be a FirstIntermediatePeriod; the raid only starts
            // while that period is running.
            var fip = GC.Events["FirstIntermediatePeriod"] as FirstIntermediatePeriod;
            if (!fip.IsRun)
            {
                return false;
            }

            // A missing attacker or cell is logged as an error, and the event declines to start
            // rather than throwing.
            if (string.IsNullOrEmpty(AttackingSocietyId))
            {
                UnityEngine.Debug.LogError("Society to attack not set");
                return false;
            }

            if (CurrentCell == null)
            {
                UnityEngine.Debug.LogError("No cells to attack");
                return false;
            }

            TargetCell = CurrentCell; // save on that step, because it may be in others if in group
            return true;
        }

        public override void Begin()
        {
            // The attacker is checked again because between CanWeStart and Begin it may have been
            // removed, made controlled or dependent, or may cancel the attack. In that case Begin
            // returns before it sets Duration or creates a task.
            SocietyContext society = AttackingSociety;
            if (society == null ||
                society.ControlType == SocietyControlType.Controlled || 
                society.ControlType == SocietyControlType.Dependent || 
                SocietyController.ShouldSocietyCancelAttack(society, "raid", TargetCell) )
            {
                UnityEngine.Debug.LogWarning("Society became not independent and tried to attack");
                return;
            }

            Duration = DialogDuration;
            PlaySoundInQueue(EventSoundType.Negative, true);

            // Union raids use a different description key, and the cult name is requested with the
            // inverse of the union flag.
            bool isUnion = AttackingSociety.EnemyUnion;
            string descKey = isUnion ? "task_cell_under_society_union_raid_description" : "task_cell_under_society_raid_description";
            string cultName = AttackingSociety.GetCultName(!isUnion, CultNameContext.Map);
            string calsatroDesc = LocalizationManager.Get(descKey, cultName);

            // The task template bundles the attacker, the target, the raid ability, the losses
            // text, the icon and the description. CreateTaskFrom then places it on the target
            // cell.
            CellUnderSocietyAttack cardTemplate = new CellUnderSocietyAttack(
                society,
                TargetCell,
                AiAbilities.SocietyRuinousRaidPlayer,
                this.GetRaidLosts(),
                "ruinousRaid",
                "icon_fist",
                calsatroDesc);

            // The callback sets the new task's complexity to 2.
            TaskTemplate.CreateTaskFrom(cardTemplate, TargetCell, ct => { ct.Complexity = 2; });

            // The effect is anchored to the current cell when one is set, and otherwise to the
            // saved target.
            CellContext cell = CurrentCell ?? TargetCell;
            string cellId = cell.ID;
            // The effect's action is the string ShowDialog, so clicking the icon reopens the
            // dialog later.
            UI.AddEffect(this, "icon_fist", "menu_red", "ShowDialog", LM.Get("task_cell_under_society_attack_dialog_header"), cellId);
            ShowDialog();
        }

        public override bool IsEnded()
        {
            // The raid ends once Duration reaches 0 (2, then 1, then 0 over two Steps), or earlier
            // once the target no longer carries the attack task.
            return Duration <= 0 || (TargetCell != null && !TargetCell.HasTask(CellUnderSocietyAttack.TaskName));
        }

        public override void End()
        {
            // Clearing both ids means a later run needs a fresh attacker id, or CanWeStart fails.
            UI.DeleteEffect(this);
            TargetCell = null;
            AttackingSociety = null;
        }

        public void MoveCameraToTarget()
        {
            // The camera moves only to an explored cell, so unexplored targets are not revealed.
            if (TargetCell == null || !TargetCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(TargetCell, 1);
        }

        public void MoveCameraToOrigin()
        {
            SocietyContext society = AttackingSociety;
            if (society == null)
            {
                return;
            }
            
            // This uses the same explored-cell rule for the attacker's origin as for the target.
            CellContext originCell = society.GetSocietyOriginCell();
            if (originCell == null || !originCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(originCell, 1);
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            // The dialog can be reopened from the effect after the attacker is gone. In that case
            // the stale effect is removed and no dialog is shown.
            if (AttackingSociety == null)
            {
                UI.DeleteEffect(this);
                UnityEngine.Debug.LogError("RuinousRaid. ShowDialog: society is missing.");
                return;
            }

            string header = LM.Get("task_cell_under_society_attack_dialog_header");
            string raidLog = LM.Get("task_cell_under_society_attack_dialog_raid_description", AttackingSociety.CultOnlyName, this.GetRaidLosts());
            // The body combines the raid log, the attack force for a ruinousRaid on the target,
            // and the turns left from Duration.
            string toPlayer = LM.Get("task_cell_under_society_attack_dialog_template",
                                        raidLog,
                                        LM.Get("task_cell_under_society_attack_dialog_attack_force", AttackingSociety.GetAttackArmyCount(false, "ruinousRaid", TargetCell)),
                                        Global.GetTurnsLeftString(Duration));

            string leftCalsatro = "player_warriors";

            // Player art goes on the left. The right side is first passed the target's land
            // fresco, and then SetRightCalsatro is given enemy_ plus the attacker's race id.
            string rigthCalsatro = Global.GetFrescoByLand(TargetCell);
            string cultureCalsatro = "enemy_" + AttackingSociety.RaceId;

            EventDialogController.CreateDialog(this, header, toPlayer, leftCalsatro, "raid", false, rigthCalsatro);
            EventDialogController.DialogController.SetRightCalsatro(cultureCalsatro);

            // Each camera button is offered only when the cell it targets passes the same explored
            // check that its MoveCamera method applies.
            CellContext originCell = AttackingSociety.GetSocietyOriginCell();
            if (originCell != null && originCell.IsExplored)
            {
                EventDialogController.AddButton(
                    LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", AttackingSociety.CultOnlyName),
                    "MoveCameraToOrigin",
                    true);
            }

            if (TargetCell.IsExplored)
            {
                EventDialogController.AddButton(
                    LM.Get("ability_raid_society_success_button_watch"),
                    LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    "MoveCameraToTarget",
                    true);
            }

            EventDialogController.AddCloseButton(null);
            EventDialogController.DisplayCurrent(this, false);
        }

        string GetRaidLosts()
        {
            // Begin and ShowDialog share this losses text, which wraps the amount from
            // AiAbilities.GetRuinousRaidResourcesLost.
            return LM.Get("task_cell_under_society_attack_raid_text", AiAbilities.GetRuinousRaidResourcesLost());
        }
    }
}
