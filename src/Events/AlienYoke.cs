/*
 * Opens an alien demand: Begin plays a negative sound, shows a dialog with a close button, then
 * queues RunAliens, which starts the "Aliens" event.
 */
namespace Events
{
    public class AlienYoke : GameEvent
    {
        public AlienYoke()
        {
        }

        public override void Begin()
        {
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowDialog();
            UI.ExecuteInQueue("RunAliens");
        }

        public void ShowDialog()
        {
            // Passed to LM.Get as the value for the dialog text.
            var addReward = 100;
            UI.CreateDialog(this, LM.Get("event_alien_yoke_title"), LM.Get("event_alien_yoke_text", addReward),
                            "reptiloids_charge", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void RunAliens()
        {
            GC.RunEvent("Aliens");
        }
    }
}
