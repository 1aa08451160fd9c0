/*
 * Begin subtracts a flat 3 from food under the "events" bonus group, queues a negative sound, and
 * shows a dialog with the penalty and a close button.
 */
namespace Events
{
    public class Drying : GameEvent
    {
        readonly float _debuff = 3f;

        public override void Begin()
        {
            Global.AbsolutBonusSet(this, "food", -_debuff, "events");
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_drying_title"), LM.Get("event_drying_text", _debuff), "humifying_minor", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
