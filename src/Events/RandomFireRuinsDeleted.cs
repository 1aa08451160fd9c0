/*
 * Places a hidden fire task on CurrentCell with a sound and an icon fade-in. It then adds a
 * fire-spread notification whose ShowResult callback recentres the camera on the cell.
 */
namespace Events
{
    public class RandomFireRuinsDeleted : GameEvent
    {
        public override void Begin()
        {
            UI.MoveCameraTo(CurrentCell);
            TaskTemplate.CreateTaskFrom<FireTaskTemplate>(CurrentCell, task =>
            {
                task.Visible = false;
                task.Activated = false;
                this.PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(CurrentCell, task);
            }, false);

            UI.AddNotification(this, "icon_fire", "menu_red", "ShowResult", LM.Get("task_fire_propagated"), true);
        }

        public void ShowResult()
        {
            UI.MoveCameraTo(CurrentCell);
        }
    }
}
