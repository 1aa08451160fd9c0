/*
 * Applies Horus worship for Global.HorusWorshipDuration, which Step lowers by one per call. Begin
 * finds a 'blessing' source keyed by ModelID on the culture and army resources, creating it when
 * the lookup returns null, and sets each source's GlobalProdBuff to 1 plus the bonus percent. End
 * resets both buffs to 1 and either removes the effect or posts a notification.
 */
using Newtonsoft.Json;

namespace Events
{
    public class HorusCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["horus"]; } }

        public override void Begin()
        {
            Duration = Global.HorusWorshipDuration;

            //Культура
            var modCulture = GC.ResourcesContext["culture"].GetSourceById(ModelID);

            if (modCulture == null)
            {
                modCulture = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["culture"].AddSource(modCulture);
            }

            // The buff is assigned, not multiplied: a HorusCultureBonus of 15 gives 1.15 however
            // many times Begin runs.
            modCulture.GlobalProdBuff = 1f + 0.01f * Global.HorusCultureBonus;

            //Армия
            var modArmy = GC.ResourcesContext["army"].GetSourceById(ModelID);

            if (modArmy == null)
            {
                modArmy = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["army"].AddSource(modArmy);
            }

            modArmy.GlobalProdBuff = 1f + 0.01f * Global.HorusArmyBonus;

            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_horus_event_title"));

            GC.Events["globals"].Set("TutorialCultWorshipped", true);
        }

        public void ShowEffect()
        {
            var bonus = LM.Get("cult_horus_bonus_event", Global.HorusCultureBonus, Global.HorusArmyBonus);
            UI.ShowDialog(LM.Get("cult_horus_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_horus");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            //культура
            var culture = GC.ResourcesContext["culture"].GetSourceById(ModelID);

            if (culture != null)
            {
                // The source stays attached with a buff of 1, so a later Begin finds it by ModelID
                // and reuses it.
                culture.GlobalProdBuff = 1f;
            }

            //армия
            var army = GC.ResourcesContext["army"].GetSourceById(ModelID);

            if (army != null)
            {
                army.GlobalProdBuff = 1f;
            }

            // A positive Duration means End came before the count reached zero, so the effect is
            // removed without a notification. Otherwise a worship-ended notification is posted.
            if (Duration > 0)
            {
                UI.DeleteEffect(this);
            }
            else
            {
                UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_horus_event_title")));
            }
        }
    }
}
