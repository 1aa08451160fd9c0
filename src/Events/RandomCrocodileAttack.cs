/*
 * Places a crocodile task on a river cell in a one-turn animal event. CanWeStart either keeps the
 * cell already set in CurrentCell, or collects worked, explored river cells that have food, no
 * society, no crocodile or fire task and no improvement, then keeps those at or above the average
 * food productivity. Begin draws one of the stored IDs, so it relies on CanWeStart having run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomCrocodileAttack : RandomAnimalsBase
    {
        private List<string> _cells;
        public override bool CanWeStart()
        {
            if (CurrentCell != null)
            {
                _cells = new List<string> { CurrentCell.ID };
                return true;
            }
            
            var validCells = GC.City.Cells.Values.Where(c => 
                c.WorkersCount > 0 && 
                c.IsExplored && 
                !c.HasSociety && 
                !c.HasTask("task_crocodile_name") &&
                !c.HasTask("task_fire_name") && 
                !c.HasBuildedImprovementsOrInprogress() &&
                c.CellLandscape.ID == "h_river" && c.CellResources.ContainsKey("food")).ToList();

            if (validCells.Count == 0) return false;

            // For example, productivities 4, 6 and 8 average 6, leaving the cells with 6 and 8.
            var averageFood = validCells.Average(c => c.CellResources["food"].Productivity);

            _cells = validCells.Where(c => c.CellResources["food"].Productivity >= averageFood).Select(c => c.ID).ToList();

            if (_cells.Count == 0) return false;
            
            return true;
        }

        public override void Begin()
        {
            // Duration starts at 1, and each Step lowers it by one.
            Duration = 1;
            _cellId = _cells[Global.Random(0, _cells.Count)];
            if (_selectedCell.IsExplored)
            {
                UI.MoveCameraTo(_selectedCell);
            }
            AddCrocodileTaskTemplate(_selectedCell);
        }
        /// <summary>
        /// Public, so a task can be placed on a chosen cell without the selection in CanWeStart.
        /// Besides the task, it adds the effect, plays the sound and shows the dialog.
        /// </summary>
        public void AddCrocodileTaskTemplate(CellContext cell)
        {
            TaskTemplate.CreateTaskFrom<CrocodileTaskTemplate>(cell, (cellTask) =>
            {
                if (cell.IsExplored)
                {
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    UI.FadeInTaskIcon(cell, cellTask);
                }

                // Complexity and the Relationship and Danger characteristics are rolled for every
                // task, whether or not the cell is explored.
                cellTask.Complexity = AnimalsTaskTemplateHelper.GetRandomComplexity();
                cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(0, 11);
                cellTask.Characteristics[CharacteristicType.Danger] = Global.Random(10, 31);
            });
            // "ShowDialog" is the callback name for the effect, so it must keep matching
            // ShowDialog.
            UI.AddEffect(this, "icon_crocodile", "menu_red", "ShowDialog", LM.Get("random_crocodile_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowDialog();
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            ShowDialogForRandomEvent(LM.Get("random_crocodile_title"), LM.Get("random_crocodile_text"), "animals_crocodile");
        }
    }
}
