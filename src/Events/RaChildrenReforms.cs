/*
 * Grants 20 culture through an absolute bonus and shows a positive dialog. It then queues two
 * calls by method name: first unlocking the "decentralization" event, then running the
 * ActivateEndlessMode event. Both are queued only after the dialog is shown.
 */
namespace Events
{
    public class RaChildrenReforms : GameEvent
    {
        private const int _culture = 20;
        public override void Begin()
        {
            Global.AbsolutBonusSet(this, ResourceType.Culture, _culture, "events");

            PlaySoundInQueue(EventSoundType.Positive, true);

            UI.CreateDialog(this, LM.Get("event_ra_children_reforms_title"),
                            LM.Get("event_ra_children_reforms_text", _culture), "pharaoh_speak_2");
            UI.AddCloseButton();
            UI.ShowDialog(false);

            UI.ExecuteInQueue("UnlockDecentralization");

            UI.ExecuteInQueue("ActivateEndlessMode");
        }

        public void UnlockDecentralization()
        {
            ((Decentralization) GC.Events["decentralization"]).Unlock();
        }

        public void ActivateEndlessMode()
        {
            GC.RunEvent("ActivateEndlessMode");
        }
    }
}
