/*
 * Turns the most recent improvement on a random city cell into a ruined-improvement task and shows
 * a dialog with a camera button.
 */
using System.Linq;

namespace Events
{
    public class RandomImprovementRuined : GameEvent
    {
        private string _targetCellId;

        public RandomImprovementRuined()
        {
        }

        [Newtonsoft.Json.JsonIgnore]
        private CellContext _targetCell
        {
            get { return GC.GetCell(_targetCellId); }
            set { _targetCellId = value == null ? null : value.ID; }
        }

        public override bool CanWeStart()
        {
            // A candidate cell has no society, has at least one improvement task, has no
            // improvement in progress and no wonder, and has no task whose name ends in "_ruined",
            // so a cell is not ruined again while a ruin is present.
            var cells = GC.City.Cells.Values.Where(x => !x.HasSociety).Where(x => x.AssignedTasks.Any(task => task.IsImprovement) &&
            !x.ImprovementInProgress() && x.GetWonderTask() == null && x.AssignedTasks.All(task => !task.Name.EndsWith("_ruined"))).ToArray();

            if (cells.Length == 0)
            {
                return false;
            }

            _targetCell = cells.RandomElement();

            return true;
        }

        public override void Begin()
        {
            UI.MoveCameraTo(_targetCell, 1f);

            // The ruined template is built from the global improvement definition for the cell's
            // last improvement, so that name must exist in GC.Improvements.
            var improvement = _targetCell.GetLastImprovement();
            var ruinedTemplate = new ImprovementRuinedTaskTemplate(GC.Improvements[improvement.Name]);
            TaskTemplate.CreateTaskFrom(ruinedTemplate, _targetCell, task =>
            {
                // The task starts hidden and inactive, then fades in with a negative task sound.
                task.Visible = false;
                task.Activated = false;

                PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(_targetCell, task);
            }, false);
            var abilityAsset = GameContext.Current.AbilityAssets[Improvement.ToAbilityName(improvement.Name)];

            PlaySoundInQueue(EventSoundType.Negative);

            ShowResult();
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, LM.Get("random_improvement_ruined_title"), LM.Get("random_improvement_ruined_text", Duration), "building_demolish", "top");

            // Lets the player move the camera back to the ruined cell.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => UI.MoveCameraTo(_targetCell, 1f));
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
