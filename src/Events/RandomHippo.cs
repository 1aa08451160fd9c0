/*
 * Spawns a hippo task on one river or shore cell and shows a warning dialog. When CurrentCell is
 * set, it is the only candidate. Otherwise CanWeStart requires pure-water river land in the city
 * and builds a list of candidate cells. Begin picks a random candidate and calls AddHippoTask,
 * which creates the task, adds the effect icon and opens the dialog.
 */
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class RandomHippo : RandomAnimalsBase
    {
        private List<string> _needCells;

        public override bool CanWeStart()
        {
            if (CurrentCell != null)
            {
                _needCells = new List<string>() {CurrentCell.ID};
                return true;
            }
            else
            {
                // This lookup only gates the event; the candidate list below is built by a
                // separate filter.
                var riverCells = Global.FindAllCellsWithLandAndLandscapeType(GC.City, "e_purewater", "h_river");
                if (riverCells.Count == 0)
                {
                    return false;
                }

                // Candidates are explored cells without society, without a hippo or fire task,
                // with a river or shore landscape, and with no built or in-progress improvements.
                _needCells = GC.City.Cells.Values
                    .Where(x => x.IsExplored && !x.HasSociety)
                    .Where(x => !x.HasTask("task_hippo_name") && !x.HasTask("task_fire_name"))
                    .Where(x => x.CellLandscape.ID == "h_river" || x.CellLandscape.ID == "h_shore")
                    .Where(x => !x.HasBuildedImprovementsOrInprogress())
                    .Select(c=>c.ID).ToList();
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
            // One candidate id is chosen at random from the list built in CanWeStart.
            _cellId = _needCells[Global.Random(0, _needCells.Count)];

            if (_selectedCell.IsExplored)
            {
                UI.MoveCameraTo(_selectedCell, 1f);
            }

            AddHippoTask(_selectedCell);
        }

    public void AddHippoTask(CellContext cell)
    {
      TaskTemplate.CreateTaskFrom<HippoTaskTemplate>(cell, cellTask =>
      {
        // Only explored cells get the hidden start and fade-in; unexplored cells receive the task
        // silently.
        if (cell.IsExplored)
        {
          cellTask.Visible = false;
          cellTask.Activated = false;

          PlaySoundInQueue(EventSoundType.TaskNegative);
          UI.FadeInTaskIcon(cell, cellTask);
        }

        // Complexity and both characteristics are set for every cell, explored or not.
        cellTask.Complexity = AnimalsTaskTemplateHelper.GetRandomComplexity();
        cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(0,11);
        cellTask.Characteristics[CharacteristicType.Danger] = Global.Random(10,51);
      }, false);

            // The effect icon reopens the dialog by method name.
            UI.AddEffect(this, "icon_hippo", "menu_red", "ShowDialog", LM.Get("random_hippo_title"));

            // Текст
            PlaySoundInQueue(EventSoundType.Negative);
            ShowDialog();
        }

        public override void Step()
        {
            --Duration;
        }

        public void ShowDialog()
        {
            ShowDialogForRandomEvent(LM.Get("random_hippo_title"), LM.Get("random_hippo_text"), "animals_hippos");
        }
    }
}
