/*
 * Applies Ra worship for Global.RaDuration, which Step lowers by one per call, by attaching a new
 * 'events' Source with this event's ModelID to every resource. Update recomputes each of those
 * sources. End removes them all by ModelID, then either clears the effect or posts a notification.
 */
using Newtonsoft.Json;

namespace Events
{
    public class RaCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["ra"]; } }

        public override void Begin()
        {
            Duration = Global.RaDuration;

            foreach (var resource in GC.ResourcesContext.Resources)
            {
                GC.ResourcesContext[resource.ID].AddSource(new Source(ModelID, "events"));
            }

            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_ra_event_title"));
        }

        public void ShowEffect()
        {
            var bonus = LM.Get("cult_ra_bonus_view_notification", Global.RaBonus);
            UI.CreateDialog(this, LM.Get("cult_ra_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_ra");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            Duration--;
        }

        public override void Update()
        {
            // Each call first sets this event's source to 0. When the resource's 'events'
            // productivity is positive, it then sets the source to that productivity times the
            // RaBonus percent; with a RaBonus of 10 and a productivity of 30, the source gets 3.
            // Zeroing first means a productivity of 0 or less leaves the source at 0 rather than
            // its last value.
            var raBonusPercent = 0.01f * Global.RaBonus;

            foreach (var resource in GC.ResourcesContext.Resources)
            {
                var decent = GC.ResourcesContext[resource.ID].GetSourceById(ModelID);
                decent.Production = 0.0f;

                var prod = GC.ResourcesContext[resource.ID].GetProductivityForSource("events");

                if (prod > 0.0f)
                {
                    decent.Production = prod * raBonusPercent;
                }
            }
        }

        public override void End()
        {
            foreach (var resource in GC.ResourcesContext.Resources)
            {
                GC.ResourcesContext[resource.ID].RemoveSource(ModelID);
            }

            if (Duration > 0)
            {
                UI.DeleteEffect(this);
            }
            else
            {
                UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_ra_event_title")));
            }
        }
    }
}
