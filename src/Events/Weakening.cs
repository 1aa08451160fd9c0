/*
 * Runs an attack by the "upper_egypt" society on one of the player's city cells, picked when the
 * event is allowed to start. CanWeStart requires EgyptUnionTrial to have run and finds the society
 * among live or removed societies. It then scores eligible cells, picks the highest score and
 * records it in a list held by the Globals event. Begin lasts two turns: it randomizes the enemy
 * army, creates a CellUnderSocietyAttack task on the target, and adds a reopenable dialog. The
 * target and the society are saved to JSON as IDs and turned back into objects on first read.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class Weakening : GameEvent
    {
        private const int DialogDuration = 2;

        public string TargetCellId;
        public string UpperEgyptSocietyId;

        /// <summary>
        /// The list lives on the shared Globals event, so cells added here stay excluded for every
        /// later Weakening run.
        /// </summary>
        [JsonIgnore] public List<string> AttackedCellsIds {get { return ((Globals)GC.Events["Globals"]).NarmerWeakeningCells; }}

        [JsonIgnore] private CellContext _targetCell;
        [JsonIgnore] private SocietyContext _upperEgyptSociety;

        [JsonIgnore]
        private CellContext TargetCell
        {
            get
            {
                if (_targetCell == null && !string.IsNullOrEmpty(TargetCellId))
                {
                    // Looks in city cells first and falls back to Egypt cells without checking
                    // that the ID is there.
                    _targetCell = GC.City.Cells.ContainsKey(TargetCellId) ? GC.City.Cells[TargetCellId] : GC.Egypt.Cells[TargetCellId];
                }
                return _targetCell;
            }
            set
            {
                _targetCell = value;
                // Setting null keeps the old ID, so the next get looks the cell up again by that
                // ID.
                if (_targetCell != null)
                {
                    TargetCellId = _targetCell.ID;
                }
            }
        }

        [JsonIgnore]
        public SocietyContext UpperEgyptSociety
        {
            get
            {
                if (_upperEgyptSociety == null && !string.IsNullOrEmpty(UpperEgyptSocietyId))
                {
                    _upperEgyptSociety = GC.FindSociety(UpperEgyptSocietyId);
                }
                return _upperEgyptSociety;
            }
            set
            {
                _upperEgyptSociety = value;
                // Setting null keeps the old UpperEgyptSocietyId, so the getter will look the
                // society up again by it.
                if (value != null)
                {
                    UpperEgyptSocietyId = _upperEgyptSociety.SocietyId;
                }
            }
        }

        public override bool CanWeStart()
        {
            if (!GC.Events["EgyptUnionTrial"].IsRun) return false;

            UpperEgyptSociety = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            if (UpperEgyptSociety == null)
            {
                // The society is also searched for after its removal, so the raid can still
                // happen.
                UpperEgyptSociety = GC.RemovedSocieties.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            }

            if (UpperEgyptSociety == null)
            {
                Debug.LogError("Failed to find UpperEgyptSociety");
                return false;
            }

            var cells = GameContext.Current.City.Cells;
            var cellsWeights = new Dictionary<string, float>();
            foreach (var cellPair in cells)
            {
                // A cell is skipped if it was already attacked, is unexplored, has a society on
                // it, or the society reports it cannot be attacked.
                if (AttackedCellsIds.Contains(cellPair.Key) || !cellPair.Value.IsExplored || cellPair.Value.HasSociety || !UpperEgyptSociety.CellCanBeAttacked(cellPair.Value))
                {
                    continue;
                }

                var weight = UpperEgyptSociety.WeightCell(cellPair.Value);
                if (cellPair.Value.HasAnyImprovement)
                {
                    // Improved cells count double, for example a base weight of 1.5 becomes 3.
                    weight *= 2;
                }

                cellsWeights.Add(cellPair.Key, weight);
            }

            // Keeps the entry with the largest weight; on equal weights the later entry in
            // enumeration order wins.
            var targetCellId = cellsWeights.Count > 0 ? cellsWeights.Aggregate((l, r) => l.Value > r.Value ? l : r).Key : null;
            if (string.IsNullOrEmpty(targetCellId))
            {
                Debug.LogError("No cell to attack");
                return false;
            }

            // The cell is recorded as soon as it is chosen, before Begin runs, so later runs
            // exclude it.
            AttackedCellsIds.Add(targetCellId);
            TargetCell = cells[targetCellId];
            return true;
        }

        public override void Begin()
        {
            // Step lowers Duration once per turn, so IsEnded becomes true after two steps unless
            // the task ends first.
            Duration = DialogDuration;
            UpperEgyptSociety.RandomizeArmy();

            PlaySoundInQueue(EventSoundType.Negative, true);

            //task
            var task = new CellUnderSocietyAttack(UpperEgyptSociety, TargetCell, AiAbilities.SocietyRaidWeakeningPlayer, GetRaidWeakeningLosts(),
                "NarmerWeakening", "icon_fist", LM.Get("task_cell_under_society_attack_raid_weakening_text"));

            // The delegate runs on the created task and sets its Complexity to 2.
            TaskTemplate.CreateTaskFrom<CellUnderSocietyAttack>(task, TargetCell, delegate(CellTask ct) { ct.Complexity = 2; });

            // The effect names "ShowDialog" as a string, so renaming that method breaks reopening
            // the dialog.
            UI.AddEffect(this, "icon_fist", "menu_red", "ShowDialog", LM.Get("task_cell_under_society_attack_dialog_header"));

            ShowDialog();
        }

        public override bool IsEnded()
        {
            // The event also ends early once the target cell no longer has the attack task.
            return Duration <= 0 || !TargetCell.HasTask(CellUnderSocietyAttack.TaskName);
        }

        public void MoveCameraToTarget()
        {
            if (!TargetCell.IsExplored) return;
            UI.MoveCameraTo(TargetCell, 1);
        }

        public void MoveCameraToOrigin()
        {
            var originCell = UpperEgyptSociety.GetSocietyOriginCell();
            if (!originCell.IsExplored) return;
            UI.MoveCameraTo(originCell, 1);
        }

        public override void Step()
        {
            Duration -= 1;
        }

        public void ShowDialog()
        {
            var label = LM.Get("task_cell_under_society_attack_dialog_header");

            var narmerWeakeningText = LM.Get("task_cell_under_society_attack_raid_weakening_text");
            // The losses text is appended straight after the raid text, with nothing between them.
            narmerWeakeningText += GetRaidWeakeningLosts();

            var body = LM.Get("task_cell_under_society_attack_dialog_template",
                narmerWeakeningText,
                LM.Get("task_cell_under_society_attack_dialog_attack_force", UpperEgyptSociety.GetAttackArmyCount(false, "NarmerWeakening", TargetCell)),
                Global.GetTurnsLeftString(Duration));
            var leftCalsatro = "player_warriors";
            var landCalsatro = Global.GetFrescoByLand(TargetCell);
            var rightCalsatro = "enemy_egyptians";

            EventDialogController.CreateDialog(this, label, body, leftCalsatro, "raid", false, landCalsatro);
            EventDialogController.DialogController.SetRightCalsatro(rightCalsatro);
            var originCell = UpperEgyptSociety.GetSocietyOriginCell();
            // Each camera button only appears for an explored cell, and its move method checks the
            // same flag.
            if (originCell.IsExplored)
            {
                EventDialogController.AddButton(LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", UpperEgyptSociety.CultOnlyName),
                    "MoveCameraToOrigin");
            }
            if (TargetCell.IsExplored)
            {
                EventDialogController.AddButton(LM.Get("ability_raid_society_success_button_watch"), LM.Get("ability_raid_society_success_button_watch_tooltip"), "MoveCameraToTarget");
            }
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }

        private string GetRaidWeakeningLosts()
        {
            // Returns only the fixed localized losses text.
            var narmerWeakeningText = LM.Get("task_cell_under_society_attack_raid_weakening_losts");
            return narmerWeakeningText;
        }
    }
}
