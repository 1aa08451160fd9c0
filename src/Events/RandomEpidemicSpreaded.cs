/*
 * Spreads a running epidemic to CurrentCell. Once the RandomEpidemic event has ended it does
 * nothing; otherwise it counts the spread and places a hidden disease task whose characteristics
 * are copied from SourceTask. The notification's ShowResult callback recentres the camera on that
 * cell.
 */
namespace Events
{
    public class RandomEpidemicSpreaded : GameEvent
    {
        public CellTask SourceTask;

        public override void Begin()
        {
            var randomEpidemicEvent = GameContext.Current.Events["RandomEpidemic"];
            if (randomEpidemicEvent.IsEnded())
                return;

            Global.GlobalsEvent.EpidemicCellAmount++;

            UI.MoveCameraTo(CurrentCell);

			TaskTemplate.CreateTaskFrom<DiseaseTaskTemplate>(CurrentCell, task =>
            {
                foreach (var characteristic in SourceTask.Characteristics)
                    task.Characteristics[characteristic.Type] = characteristic.Value;
                task.Visible = false;
                task.Activated = false;
                PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(CurrentCell, task);
            }, false);

            UI.AddNotification(this, "icon_epidemic", "menu_red", "ShowResult", LM.Get("spead_disease_effect"), true);
        }

        public void ShowResult()
        {
            UI.MoveCameraTo(CurrentCell);
        }
    }
}
