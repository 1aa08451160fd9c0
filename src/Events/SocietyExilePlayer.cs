/*
 * Carries out an AI society's attempt to drive the player out of a city cell, shown as a short
 * warning that lasts two steps. Code outside this class must set TargetSocietyId first. CanWeStart
 * then chooses the target cell: the explored, society-free city cell nearest to that society, with
 * cell weight used in comparing candidates. Begin either cancels the attack, when the society is
 * friendly or not independent, or creates the CellUnderSocietyAttack task, the effect and the
 * dialog. IsEnded watches the countdown and the task on the target cell.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;


//Игрока отсылают из города
namespace Events
{
    public class SocietyExilePlayer : GameEvent
    {
        public string TargetSocietyId;
        public string TargetCellId;
        private const int _dialogDuration = 2;

        [JsonIgnore]
        public SocietyContext TargetSociety
        {
            // Indexes the society dictionary directly, so the id is expected to name an existing
            // society whenever it is not empty.
            get { return string.IsNullOrEmpty(TargetSocietyId) ? null : GC.Societies[TargetSocietyId]; }
            set { TargetSocietyId = value?.SocietyId; }
        }

        [JsonIgnore]
        public CellContext TargetCell
        {
            get { return GC.GetCell(TargetCellId); }
            set { TargetCellId = value?.ID; }
        }

        public override bool CanWeStart()
        {
            if (TargetSociety == null)
            {
                Debug.LogError("society null");
                return false;
            }
            // Candidates are explored city cells with no society that the target society is able
            // to attack.
            var cities = GC.City.Cells.Values
                         .Where(c => c.IsExplored && !c.HasSociety&&TargetSociety.CellCanBeAttacked(c)).ToList();
            var cells = TargetSociety.GetSocietyCells();
            var depths = new Dictionary<string, CellInfo>();
            // For each candidate this keeps the smallest depth to any of the society's cells. The
            // weight is computed only on the first pairing.
            foreach (var cityCell in cities)
            foreach (var societyCell in cells)
            {
                var depth = GC.GetDepthBetweenCells(cityCell.ID, societyCell.ID);
                if (!depths.ContainsKey(cityCell.ID))
                {
                    var weight = TargetSociety.WeightCell(cityCell);
                    depths.Add(cityCell.ID, new CellInfo {Depth = depth, Weight = weight});
                }
                else if (depths[cityCell.ID].Depth > depth)
                    depths[cityCell.ID].Depth = depth;
            }

            // Compares candidates pairwise and keeps the left one if it is nearer or weighs more.
            // For example, with left A (depth 2, weight 1) and right B (depth 3, weight 5), A is
            // kept because 2 < 3.
            var cellId = depths.Count == 0
                ? null
                : depths.Aggregate((l, r) => l.Value.Depth < r.Value.Depth || l.Value.Weight > r.Value.Weight ? l : r)
                    .Key;
            // Empty when there are no attackable city cells or the society has no cells.
            if (string.IsNullOrEmpty(cellId))
            {
                Debug.LogWarning("Failed to find optimal cell for exile");
                return false;
            }
            TargetCell = GC.City.Cells[cellId];
            return TargetCell != null;
        }

        public override void Begin()
        {
            // Setting Duration to 0 makes IsEnded report true right away when the society is
            // missing.
            if (string.IsNullOrEmpty(TargetSocietyId) || !GC.Societies.ContainsKey(TargetSocietyId))
            {
                Duration = 0;
                return;
            }
            // Friendly or non-independent societies withdraw from the target cell instead of
            // attacking. That also ends the event at once.
            if (TargetSociety.PlayerRelationship().RelationshipId == "friendly"||TargetSociety.ControlType != SocietyControlType.Independent)
            {
                TargetSociety.CancelAttack(TargetCell, "icon_weapons",true);
                Duration = 0;
                return;
            }
            UI.HideTooltipForEffect(this);
            Duration = _dialogDuration;
            PlaySoundInQueue(EventSoundType.Negative);
            var descKey = TargetSociety.EnemyUnion
                ? "task_cell_under_society_union_attack_exile_text"
                : "task_cell_under_society_attack_exile_text";
            var attackOrUnionDescr = LM.Get(descKey, TargetSociety.CultOnlyName);
            // The loss shown in the task text is fixed at 1, matching the 1 passed into the dialog
            // description.
            var losts = LM.Get("task_cell_under_society_attack_exile_losts", 1);
            var cellUnderAttack =
                new CellUnderSocietyAttack(TargetSociety, TargetCell, AiAbilities.ExileAiVsPlayer, losts, "exile",
                    "icon_weapons", attackOrUnionDescr);
            // Lower complexity here (2) than in the annexation task (5).
            TaskTemplate.CreateTaskFrom(cellUnderAttack, TargetCell, ct => { ct.Complexity = 2; });
            UI.AddEffect(this, "icon_weapons", "menu_red", "ShowDialog",
                LM.Get("task_cell_under_society_attack_dialog_header"));
            ShowDialog();
        }

        public override bool IsEnded()
        {
            // Ends when the countdown runs out or when the attack task is gone from the target
            // cell.
            return Duration <= 0 || !TargetCell.HasTask(CellUnderSocietyAttack.TaskName);
        }

        public void MoveCameraToTarget()
        {
            if (!TargetCell.IsExplored)
                return;
            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            var originCell = TargetSociety.GetSocietyOriginCell();
            if (!originCell.IsExplored)
                return;
            UI.MoveCameraTo(originCell);
        }

        public override void Step()
        {
            Duration--;
        }

        public void CancelAttack()
        {
            // Walks backwards, so the remaining indexes stay valid if cancelling removes the entry
            // from AttackedCells. Ids that no longer resolve to a cell are skipped.
            for (var i = TargetSociety.AttackedCells.Count - 1; i >= 0; i--)
            {
                var cellId = TargetSociety.AttackedCells[i];
                var cell = GC.GetCell(cellId);
                if (cell == null)
                    continue;
                TargetSociety.CancelAttack(cell, "icon_weapons",false);
            }
        }

        public void ShowDialog()
        {
            var message = LM.Get("task_cell_under_society_attack_dialog_header");
            var description = LM.Get("task_cell_under_society_attack_dialog_exile_description",
                TargetSociety.CultOnlyName, 1);
            var text = LM.Get("task_cell_under_society_attack_dialog_template", description,
                LM.Get("task_cell_under_society_attack_dialog_attack_force",
                    TargetSociety.GetAttackArmyCount(false, "exile", TargetCell)),
                Global.GetTurnsLeftString(Duration));
            var upLeftFrescoName = "player_warriors";
            var cellCalsatroName = Global.GetFrescoByLand(TargetCell);
            var downRightFrescoName = "enemy_" + TargetSociety.RaceId;
            EventDialogController.CreateDialog(this, message, text, upLeftFrescoName, "raid", false, cellCalsatroName);
            EventDialogController.DialogController.SetRightCalsatro(downRightFrescoName);
            // Camera buttons are offered only for explored cells, which is the same check the
            // MoveCameraTo methods make.
            var chapterOriginCell = TargetSociety.GetSocietyOriginCell();
            if (chapterOriginCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", TargetSociety.CultOnlyName),
                    nameof(MoveCameraToOrigin));
            if (TargetCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("ability_raid_society_success_button_watch"),
                    LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    nameof(MoveCameraToTarget));
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(null, false);
        }

        /// <summary>
        /// Holds one candidate cell's shortest depth to the society and its attack weight, for use
        /// during cell selection.
        /// </summary>
        private class CellInfo
        {
            public float Weight;
            public int Depth;
        }
    }
}
