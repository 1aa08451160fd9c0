/*
 * Shows a notice that favor was lost: a negative sound, then a dialog with the rebellion image and
 * a close button.
 */
namespace Events
{
    public class LostFavor : GameEvent
    {
        public LostFavor() : base()
        {
        }

        public override void Begin()
        {
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_lost_favor_title"), LM.Get("event_lost_favor_text"), "rebellion", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
