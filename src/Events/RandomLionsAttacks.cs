/*
 * Places a lion task on an undeveloped wild cell next to worked land, or on CurrentCell when that
 * is set, and warns the player. CanWeStart builds the list of candidate cell ids. Begin picks one
 * at random, points the camera at it if explored, and calls AddLionTask, which creates the task,
 * adds the effect icon and opens the dialog.
 */
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class RandomLionsAttacks : RandomAnimalsBase
    {
        private List<string> _needCells;

        public RandomLionsAttacks()
        {
        }

        public override bool CanWeStart()
        {
            // A preset CurrentCell bypasses every landscape and neighbour check.
            if (CurrentCell != null)
            {
                _needCells = new List<string>() { CurrentCell.ID };
            }
            else
            {
                // Candidates must be explored, unsettled, free of fire and lion tasks, on
                // highlands, wadi, floodplain or hills, and without built or in-progress
                // improvements. A candidate is kept only if at least one cell returned by
                // GetConnectedCells with argument 1, looked up in the city map, has workers.
                _needCells = GC.City.Cells.Values
                    .Where(x => x.IsExplored && !x.HasSociety)
                    .Where(x => !x.HasTask("task_fire_name") && !x.HasTask("task_lion_name"))
                    .Where(x =>
                        x.CellLandscape.ID == "h_highlands" ||
                        x.CellLandscape.ID == "h_wadi" ||
                        x.CellLandscape.ID == "h_floodplain" ||
                        x.CellLandscape.ID == "h_hills")
                    .Where(x => !x.HasBuildedImprovementsOrInprogress())
                    .Where(x => GameController.CurrentGameContext().GetConnectedCells(x.ID, 1)
                        .Select(c => GameContext.Current.City.Cells[c.Key])
                        .Any(neighbor => neighbor.WorkersCount > 0))
                    .Select(c => c.ID)
                    .ToList();

                if (_needCells.Count == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public override void Begin()
        {
            Duration = 1;
            // One candidate id is chosen at random from the list.
            _cellId = _needCells[Global.Random(0, _needCells.Count)];

            if (_selectedCell.IsExplored)
            {
                UI.MoveCameraTo(_selectedCell, 1f);
            }

            AddLionTask(_selectedCell);
        }

        public void AddLionTask(CellContext cell)
        {
            TaskTemplate.CreateTaskFrom<LionTaskTemplate>(cell, cellTask =>
            {
                // Explored cells get the hidden start and fade-in; unexplored cells get the task
                // without them.
                if (cell.IsExplored)
                {
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    PlaySoundInQueue(EventSoundType.TaskNegative);
                    UI.FadeInTaskIcon(cell, cellTask);
                }

                // Complexity and both characteristics are set on every lion task; danger is drawn
                // from Global.Random(10, 31), a lower band than the hippo's (10, 51).
                cellTask.Complexity = AnimalsTaskTemplateHelper.GetRandomComplexity();
                cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(0, 11);
                cellTask.Characteristics[CharacteristicType.Danger] = Global.Random(10, 31);
            }, false);

            // The effect icon reopens the dialog by method name.
            UI.AddEffect(this, "icon_lion_regular", "menu_red", "ShowDialog", LM.Get("random_lion_title"));

            // Text
            PlaySoundInQueue(EventSoundType.Negative);
            ShowDialog();
        }

        public override void Step()
        {
            --Duration;
        }

        public void ShowDialog()
        {
            ShowDialogForRandomEvent(LM.Get("random_lion_title"), LM.Get("random_lion_text"), "animals_lions");
        }
    }
}
