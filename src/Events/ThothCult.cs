/*
 * Grants the Thoth blessing once by multiplying the GlobalProdBuff of a culture 'blessing' source
 * keyed by ModelID, creating the source when the lookup returns null. It then notifies the
 * source's subscribers and posts a notification whose click runs ShowDialog.
 */
using Newtonsoft.Json;

namespace Events
{
    public class ThothCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["thoth"]; } }

        public override void Begin()
        {
            var culture = GC.ResourcesContext["culture"].GetSourceById(ModelID);

            if (culture == null)
            {
                culture = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["culture"].AddSource(culture);
            }

            // The buff is multiplied with *=, not assigned: a ThothCultureBonus of 10 turns a buff
            // of 1 into 1.1, and one of 1.2 into 1.32.
            culture.GlobalProdBuff *= 1f + 0.01f * Global.ThothCultureBonus;
            culture.NotifySubscribers();

            UI.AddNotification(this, _cult.IconId, "menu_green", "ShowDialog", LM.Get("cult_blessed_notification", LM.Get(_cult.Name), Global.GetCultBonusText("thoth", true)));
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("cult_thoth_event_title"), LM.Get(_cult.LongDescription) + "\n\n" + Global.GetCultBonusText("thoth"), "cult_thoth");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
