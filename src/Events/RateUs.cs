/*
 * Asks the player to rate the app unless they already did, with different wording for players who
 * rated before. The three buttons dismiss the dialog, mark the game rated and open the app page,
 * or open a localized troubleshooting link.
 */
namespace Events
{
    public class RateUs : GameEvent
    {
        public RateUs()
        {
        }

        public override void Begin()
        {
            if (InfoWrapper.WasRated) return;
            
            // WasEverRated selects the second text variant.
            string title = (InfoWrapper.WasEverRated) ? "general_rate_title2" : "general_rate_title1";
            string descr = (InfoWrapper.WasEverRated) ? "general_rate_descr2" : "general_rate_descr1";

            UI.CreateDialog(this, LM.Get(title), LM.Get(descr), "happy-4", "top", string.Empty);
            UI.AddButton(LM.Get("general_rate_choice_1"), string.Empty, Close, true, false);
            UI.AddButton(LM.Get("general_rate_choice_2"), string.Empty, Rate, true, false);
            UI.AddButton(LM.Get("general_rate_choice_3"), string.Empty, Report, true, false);
            UI.ShowDialog();
        }

        public void Close() {}

        public void Rate() {
			UI.SetRated();
			UI.OpenURL(InfoWrapper.AppUrl);
        }

        public void Report() {
            UI.OpenURL(LM.Get("troubleshooting_url"));
        }
    }
}
