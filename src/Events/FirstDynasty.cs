/*
 * Runs the first dynasty from its Begin turn up to a fixed turn. It adds a one-time culture amount
 * and a 20% culture modifier, and records MenesProjectsTurn as the turn after Begin. On End it
 * removes the modifier and effect and starts SecondDynasty.
 */
namespace Events
{
    public class FirstDynasty : GameEvent
    {
        private int _cultureBonus;
        private string _title;

        private int _buff = 20;

        public override void Begin()
        {           
            // Duration counts the turns left: begun on turn 100 it is 169 - 100 = 69. Step lowers
            // it by one per call, and the ruled dialog shows the running value.
            Duration = 169 - GC.Turn; // длится до 170 хода
            _title = LM.Get("dynasty_event_first_dynasty_title");
            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            UI.AddEffect(this, "icon_number_first", "menu_green", "ShowDialog", LM.Get("dynasty_event_ruled", _title));
            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("dynasty_event_started", _title), LM.Get("dynasty_event_first_dynasty_started_text", _cultureBonus), "dynasty_first");
            Global.EventModBonusSet(this, "culture", 1f + 0.01f * _buff);
            // This is stored as an absolute turn number, one past the turn Begin ran on.
            GC.Events["globals"].Set("MenesProjectsTurn", GC.Turn + 1);
            GC.SocialIcon = "icon_number_first";
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("dynasty_event_ruled", _title), LM.Get("dynasty_event_first_dynasty_ruled_text", LM.Get("dynasty_event_first_dynasty_rulers"), _buff, Duration), "dynasty_first");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "culture");
            UI.AddNotification(this, "icon_number_first", "menu_red", string.Empty, LM.Get("dynasty_event_completed", _title));
            
            GC.RunEvent("SecondDynasty");
            
        }
    }
}
