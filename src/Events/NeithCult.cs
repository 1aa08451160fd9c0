/*
 * Applies Neith worship for Global.NeithWorshipDuration by setting the global LibyanArmyModifier
 * to 1 - 0.01 × NeithArmyBonus; End sets it back to 1. After the change, Begin calls
 * UpdateAllSocietiesCells. In mummy mode it also calls NotifySubscribers on every city and Egypt
 * cell with mummies, so those cells are told of the new value.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Events
{
    public class NeithCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["neith"]; } }

        public override void Begin()
        {
            Duration = Global.NeithWorshipDuration;

            // A NeithArmyBonus of 20 gives 0.8. End writes 1 directly rather than dividing the
            // factor back out.
            GC.Events["globals"].Set("LibyanArmyModifier", 1f - 0.01f * Global.NeithArmyBonus);
            
            SocietyController.Instance.UpdateAllSocietiesCells();

            if(Global.GameParamSelected("mode_mummy"))
            {
                var citygypt = GC.City.Cells.Values.Concat(GC.Egypt.Cells.Values);
                var mummcells = citygypt.Where(c=> c.MummiesCount>0).ToList();
                foreach(var item in mummcells)
                {
                    item.NotifySubscribers();
                }
            }
            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_neith_event_title"));
        }

        public void ShowEffect()
        {
            string text     = LocalizationManager.Get("cult_neith_bonus_view_neighborns");
            var bonus       = LM.Get("cult_neith_bonus_event", Global.NeithArmyBonus, text);

            UI.ShowDialog(LM.Get("cult_neith_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_neith");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            GC.Events["globals"].Set("LibyanArmyModifier", 1f);

            // A positive Duration marks an End before the count reached zero, which drops the
            // effect without a notification.
            if (Duration > 0)
            {
                UI.DeleteEffect(this);
            }
            else
            {
                UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_neith_event_title")));
            }
        }
    }
}
