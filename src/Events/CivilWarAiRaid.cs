/*
 * Sets up a raid by the upper_egypt society on one of four fixed Egypt cells. CanWeStart picks a
 * random eligible cell and stores only its ID in TargetCellId, which is serialized, while the
 * society is looked up again lazily. Begin stops if no cell was picked or the civil war has moved
 * on. Otherwise it creates a CellUnderSocietyAttack task on the cell, registers a map effect and
 * opens the dialog. The event lasts two steps and ends sooner once the attack task is gone from
 * the cell.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
    /// <summary>
    /// Run attack on target cell by predefined cult
    /// </summary>
    public class CivilWarAiRaid : GameEvent
    {
        private const int DialogDuration = 2;
        /// <summary>
        /// Candidate targets; CanWeStart looks each one up in GC.Egypt.Cells by key.
        /// </summary>
        private string[] _cellsToAttack = { "ED01", "ED02", "ED03", "ED04" };
        [JsonIgnore]
        private SocietyContext _upperEgypt;
        public string TargetCellId;

        [JsonIgnore]
        public SocietyContext AttackingSociety
        {
            // Resolved on first use and cached; FirstOrDefault yields null when no society has the
            // upper_egypt origin cult.
            get { return _upperEgypt ?? (_upperEgypt = GameContext.Current.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt")); }
        }

        [JsonIgnore]
        public CellContext TargetCell
        {
            get { return GC.GetCell(TargetCellId); }
            // Assigning null stores a null ID through the null-conditional operator.
            set { TargetCellId = value?.ID; }
        }

        public override bool CanWeStart()
        {
            var availableSectors = new System.Collections.Generic.List<CellContext>();

            for (var i = 0; i < _cellsToAttack.Length; i++)
            {
                var cell = GC.Egypt.Cells[_cellsToAttack[i]];

                // Skip sectors with task_despoile already
                if (cell.HasTask("task_despoile_name") || cell.SocietyId == AttackingSociety.SocietyId)
                    continue;

                // Cells whose SocietyId already equals the attacker's are skipped as well, so only
                // cells with neither condition remain as candidates.
                availableSectors.Add(cell);
            }

            if (availableSectors.Count == 0)
            {
                // An empty ID is what Begin checks to skip the raid; CanWeStart still returns
                // true, so the event starts either way.
                TargetCellId = string.Empty;
            }
            else
            {
                TargetCell = availableSectors.RandomElement();
            }

            return true;
        }

        public override void Begin()
        {
            // Returns before any task or dialog is created when no target was picked, when
            // CivilWarFinalBattle is running, or when CivilWarTrial has ended.
            if (string.IsNullOrEmpty(TargetCellId) || GC.Events["CivilWarFinalBattle"].IsRun || GC.Events["CivilWarTrial"].IsEnd) return;

            Duration = DialogDuration;

            // Play sound
            PlaySoundInQueue(EventSoundType.Negative, true);

            var isUnion = AttackingSociety.EnemyUnion;
            var format = isUnion ? "task_cell_under_society_union_raid_description" : "task_cell_under_society_raid_description";
            // For an enemy union the name is requested with false and the union format is used;
            // otherwise with true and the plain raid format.
            var attackerName = AttackingSociety.GetCultName(!isUnion, CultNameContext.Map);
            var taskDescription = LocalizationManager.Get(format, attackerName);

            // Create task
            var taskBody = new CellUnderSocietyAttack(AttackingSociety, TargetCell, AiAbilities.CivilWarRaidPlayer, GetRaidLosts(), "civilWarRaid", "icon_fist", taskDescription);
            // The task's complexity is set to 2; IsEnded later watches for this task by
            // CellUnderSocietyAttack.TaskName.
            TaskTemplate.CreateTaskFrom(taskBody, TargetCell, ((ct) => { ct.Complexity = 2; }));

            // The effect calls ShowDialog by name, so the same dialog can be reopened later.
            UI.AddEffect(this, "icon_fist", "menu_red", nameof(ShowDialog), LM.Get("task_cell_under_society_attack_dialog_header"));
            ShowDialog();
        }

        /// <summary>
        /// Two Step calls take Duration from 2 to 0 and end the event, unless the attack task has
        /// already left the cell.
        /// </summary>
        public override bool IsEnded() { return Duration <= 0 || !TargetCell.HasTask(CellUnderSocietyAttack.TaskName); }

        public void MoveCameraToTarget()
        {
            if (!TargetCell.IsExplored)
                return;

            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            var originCell = AttackingSociety.GetSocietyOriginCell();
            if (!originCell.IsExplored)
                return;

            UI.MoveCameraTo(originCell);
        }

        public override void Step() { Duration--; }

        public void ShowDialog()
        {
            var header = LM.Get("task_cell_under_society_attack_dialog_header");
            var desc = LM.Get("task_cell_under_society_attack_dialog_raid_description", AttackingSociety.CultOnlyName, GetRaidLosts());
            var text = LM.Get("task_cell_under_society_attack_dialog_template",
                                 desc,
                                 LM.Get("task_cell_under_society_attack_dialog_attack_force", AttackingSociety.GetAttackArmyCount(false, "civilWarRaid", TargetCell)),
                                 Global.GetTurnsLeftString(Duration));

            var spriteLeft = "player_warriors";
            var spriteRight = Global.GetFrescoByLand(TargetCell);
            // Built as "enemy_" plus the attacker's RaceId and passed to SetRightCalsatro below.
            var spriteLeftCaption = "enemy_" + AttackingSociety.RaceId;

            EventDialogController.CreateDialog(this, header, text, spriteLeft, "raid", false, spriteRight);
            EventDialogController.DialogController.SetRightCalsatro(spriteLeftCaption);

            var originCell = AttackingSociety.GetSocietyOriginCell();
            // Camera buttons are offered only for explored cells, and the matching move methods
            // check the same flag again.
            if (originCell.IsExplored)
            {
                EventDialogController.AddButton(
                    LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", AttackingSociety.CultOnlyName),
                    nameof(MoveCameraToOrigin), true);
            }

            if (TargetCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("ability_raid_society_success_button_watch"),
                    LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    nameof(MoveCameraToTarget), true);

            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(null, false);
        }

        /// <summary>
        /// Wraps the resources lost in a raid into localized text; both the task body and the
        /// dialog description use it.
        /// </summary>
        private string GetRaidLosts()
        {
            return LM.Get("task_cell_under_society_attack_raid_text", AiAbilities.GetRaidResourcesLost());
        }
    }
}
