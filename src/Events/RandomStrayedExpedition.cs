/*
 * Kills the worker on the expedition's cell and shows a dialog naming the region and a loss of 1.
 */
namespace Events
{
    public class RandomStrayedExpedition : ExpeditionEvent
    {
        private string _regionName;
        private string _bonusText;


        public RandomStrayedExpedition()
        {
        }

        public override void Begin()
        {
            // The region name is read before the worker is removed.
            _regionName =  LM.Get(GC.Regions[CurrentCell.ID].Title);
            // Removes the worker from the cell, raises the cell's killed event, then has GC kill a
            // worker.
            CurrentCell.RemoveWorker();
            CurrentCell.InvokeKilled(null);
            GC.KillWorker();
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_strayed_expedition_title"),
                LM.Get("random_strayed_expedition_text", _regionName, 1), "cruel_desert", 
                "top", string.Empty);

            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
