/*
 * Grants the Seshat blessing once. Begin adds flat SeshatProductionBonus and SeshatLuxuryBonus
 * amounts to 'blessing' sources keyed by ModelID on production and luxury, creating each when the
 * lookup returns null. It notifies each source's subscribers and posts a notification whose click
 * runs ShowDialog.
 */
using Newtonsoft.Json;

namespace Events
{
    public class SeshatCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["seshat"]; } }

        private string _bonus;

        public override void Begin()
        {
            var production = GC.ResourcesContext["production"].GetSourceById(ModelID);

            if (production == null)
            {
                production = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["production"].AddSource(production);
            }

            // The amount is added with +=, so it adds onto whatever production the source already
            // holds.
            production.Production += Global.SeshatProductionBonus;
            production.NotifySubscribers();

            var luxury = GC.ResourcesContext["luxury"].GetSourceById(ModelID);

            if (luxury == null)
            {
                luxury = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["luxury"].AddSource(luxury);
            }

            luxury.Production += Global.SeshatLuxuryBonus;
            luxury.NotifySubscribers();

            // The text is built once into _bonus, so ShowDialog shows the values from Begin time
            // even if the Global values change later.
            _bonus = LM.Get("cult_seshat_bonus_view", Global.SeshatProductionBonus.ToString("0.#"), Global.SeshatLuxuryBonus.ToString("0.#"));

            UI.AddNotification(this, _cult.IconId, "menu_green", "ShowDialog",
                LM.Get("cult_blessed_notification", LM.Get(_cult.Name), LM.Get("cult_seshat_bonus_view_notification", Global.SeshatProductionBonus.ToString("0.#"), Global.SeshatLuxuryBonus.ToString("0.#"))));
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("cult_seshat_event_title"), LM.Get(_cult.LongDescription) + "\n\n" + _bonus, "cult_seshat");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
