/*
 * Grants the Osiris blessing once. Begin calls Global.AddCultPowerBonusFromOsiris and posts a
 * notification whose click runs ShowDialog, which shows the cult description and Global's bonus
 * text. The class sets no Duration and has no End that takes the bonus back.
 */
using Newtonsoft.Json;

namespace Events
{
    public class OsirisCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["osiris"]; } }

        public override void Begin()
        {
            Global.AddCultPowerBonusFromOsiris();

            UI.AddNotification(this, _cult.IconId, "menu_green", "ShowDialog", LM.Get("cult_blessed_notification", LM.Get(_cult.Name), Global.GetCultBonusText("osiris", true)));
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("cult_osiris_event_title"), LM.Get(_cult.LongDescription) + "\n\n" + Global.GetCultBonusText("osiris"), "cult_osiris");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
