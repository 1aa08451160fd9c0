/*
 * Places a hyena task on the worked cell with the highest food productivity, or on CurrentCell
 * when that is set, and shows a warning dialog. Begin points the camera at an explored target and
 * calls AddHyenas, which creates the task, adds the effect icon and opens the dialog.
 */
namespace Events
{
    /// <summary>
    /// Random event class for hyenas.
    /// </summary>
    public class RandomHyenas : RandomAnimalsBase
    {
        public RandomHyenas()
        {

        }

        /// <summary>
        /// Validating the possibility to start hyenas event.
        /// </summary>
        public override bool CanWeStart()
        {
            if (CurrentCell != null)
            {
                _selectedCell = CurrentCell;
                return true;
            }
            else
            {
                _selectedCell = null;
                // Starting from 0 with a strict comparison means a chosen cell must have food
                // productivity above zero, and on a tie the first cell seen wins; for example,
                // productivities 2, 5, 5 select the first 5.
                var productivity = 0f;
                foreach (var cell in GC.City.Cells)
                {
                    // Candidates must be explored, unsettled, worked, not river cells, and free of
                    // an existing hyena task.
                    if (cell.Value.IsExplored && !cell.Value.HasSociety &&
                        cell.Value.CellResources["food"].Productivity > productivity &&
                        cell.Value.CellLandscape.ID != "h_river" && !cell.Value.HasTask("task_hyenas_name") &&
                        cell.Value.WorkersCount > 0)
                    {
                        _selectedCell = cell.Value;
                        productivity = cell.Value.CellResources["food"].Productivity;
                    }
                }

                // If no cell qualifies, the selection stays null and the event does not start.
                if (_selectedCell == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Show notifications and animations about event.
        /// </summary>
        public override void Begin()
        {
            Duration = 1;

            if (_selectedCell.IsExplored)
            {
                UI.MoveCameraTo(_selectedCell, 1f);
            }

            AddHyenas(_selectedCell);
        }

        /// <summary>
        /// Add hyenas task to some cell.
        /// </summary>
        /// <param name="cell">Target cell.</param>
        public void AddHyenas(CellContext cell)
        {
            TaskTemplate.CreateTaskFrom<HyenasTaskTemplate>(cell, cellTask =>
             {
                 // The hidden start and fade-in apply to explored cells only.
                 if (cell.IsExplored)
                 {
                     cellTask.Visible = false;
                     cellTask.Activated = false;
                     cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(0, 11);
                     cellTask.Characteristics[CharacteristicType.Danger] = 50;
                     PlaySoundInQueue(EventSoundType.TaskNegative);
                     UI.FadeInTaskIcon(cell, cellTask);
                 }
                 // Complexity is assigned whatever the exploration state.
                 cellTask.Complexity = AnimalsTaskTemplateHelper.GetRandomComplexity();
             }, false);

            // The effect icon reopens the dialog by method name.
            UI.AddEffect(this, "icon_hyena", "menu_red", "ShowDialog", LM.Get("random_hyenas_title"));

            // Text
            PlaySoundInQueue(EventSoundType.Negative);
            ShowDialog();
        }

        public override void Step()
        {
            // Counts down the one-turn duration set in Begin.
            --Duration;
        }

        public void ShowDialog()
        {
            ShowDialogForRandomEvent(LM.Get("random_hyenas_title"), LM.Get("random_hyenas_text"), "animals_hyenas");
        }
    }
}
