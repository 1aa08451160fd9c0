/*
 * Places a ruined-improvement task on CurrentCell for the improvement named by ImprovementName,
 * which RandomFireExecute sets before running this event.
 */
namespace Events
{
    public class RandomFireRuinsCreated : GameEvent
    {
        public string ImprovementName = null;
        public string Notification = null;
        public string IconId = null;
        public string IconBackground = null;

        public override void Begin()
        {
            // The cell must still have some improvement, though the ruin template is built from
            // ImprovementName rather than from this match.
            var match = CurrentCell.GetLastImprovement();
            if (match == null)
            {
                UnityEngine.Debug.LogWarning("Improvement null for demolish effect ");
                return;
            }

            UI.MoveCameraTo(CurrentCell);
            var template = new ImprovementRuinedTaskTemplate(GC.Improvements[ImprovementName]);
            TaskTemplate.CreateTaskFrom<ImprovementRuinedTaskTemplate>(template, CurrentCell, task =>
            {
                task.Visible = false;
                task.Activated = false;
                this.PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(CurrentCell, task);
            }, false);

            // The optional notification appears only when both its text and its icon are set.
            bool needNotification = !string.IsNullOrEmpty(Notification) && !string.IsNullOrEmpty(IconId);
            if (needNotification)
                UI.AddNotification(this, IconId, IconBackground, string.Empty, Notification, true);
        }

        public void ShowResult()
        {
            UI.MoveCameraTo(CurrentCell);
        }
    }
}
