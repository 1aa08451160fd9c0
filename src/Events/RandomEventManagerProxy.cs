/*
 * Starting this event asks RandomEventManager, by method name, for an immediate random-event step.
 */
namespace Events
{
    public class RandomEventManagerProxy : GameEvent
    {
        public override void Begin()
        {
            GC.Events["RandomEventManager"].SafeCall("ExecuteRandomEvent");
        }
    }
}
