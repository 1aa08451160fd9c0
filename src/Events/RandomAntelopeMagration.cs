/*
 * Positive one-turn animal event that places an antelope task on a random open, explored cell of a
 * suitable landscape. CanWeStart builds the candidate list of cell IDs in _cells, and Begin picks
 * from it. Begin therefore relies on CanWeStart having returned true first, because otherwise
 * _cells is null or empty. The effect icon and the find button reopen the dialog and move the
 * camera through methods named as strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomAntelopeMagration : RandomAnimalsBase
    {
        private List<string> _cells;

        public RandomAntelopeMagration() {
        }

        public override bool Good() {
            return true;
        }

        public override bool CanWeStart() {
            // With the start_land_paradise bonus selected, Random.value below 0.3 means the event
            // refuses about 30% of the time.
            if (GC.Bonuses["start_land_paradise"].Selected && Random.value < 0.3f) {
                return false;
            }
            // A candidate cell must be explored, have no society, no antelope or fire task, and no
            // improvement built or in progress. It must also be highlands, wadi, floodplain or
            // hills.
            _cells = GC.City.Cells.Values
                .Where(cell => cell.IsExplored && !cell.HasSociety && !cell.HasTask("task_antelope_name") && !cell.HasTask("task_fire_name")
                    && (cell.CellLandscape.ID == "h_highlands" || cell.CellLandscape.ID == "h_wadi" || cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "h_hills") && !cell.HasBuildedImprovementsOrInprogress()).Select(x => x.ID).ToList();
            if (_cells.Count == 0) {
                return false;
            }
            return true;
        }

        public override void Begin() {
            // A Duration of 1 means a single Step brings it to 0.
            Duration = 1;
            _cellId = _cells[Global.Random(0, _cells.Count)];
            if (_selectedCell.IsExplored) {
                UI.MoveCameraTo(_selectedCell, 1f);
            }
            // For an explored cell, the new task starts hidden and inactive, and UI.FadeInTaskIcon
            // then reveals it. Complexity and Relationship are rolled for every antelope task,
            // whether the cell is explored or not.
            TaskTemplate.CreateTaskFrom<AntelopeTaskTemplate>(_selectedCell, (cellTask) => {
                if (_selectedCell.IsExplored) {
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    this.PlaySoundInQueue(EventSoundType.TaskPositive, true);
                    UI.FadeInTaskIcon(_selectedCell, cellTask);
                }
                cellTask.Complexity = AnimalsTaskTemplateHelper.GetRandomComplexity();
                cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(20, 81);
            });
            // The effect icon reopens the dialog by calling ShowDialog by name.
            UI.AddEffect(this, "icon_antelope", "menu_green", "ShowDialog", LM.Get("random_antelope_title"));
            this.PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();
        }

        public override void Step() {
            Duration--;
        }

        public void ShowDialog() {
            ShowDialogForRandomEvent(LM.Get("random_antelope_title"), LM.Get("random_antelope_text"), "animals_antelopes");
        }
    }
}
