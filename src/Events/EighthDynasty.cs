/*
 * Starts the eighth dynasty. Begin grants a one-time culture amount from
 * Global.GetCultureBonusByTurn, shows a start dialog, and sets food and production modifiers of 1
 * + 0.01 × _buff, which is 1.05 for 5. IsEnded always returns false, and the class defines no End.
 */
namespace Events
{
    public class EighthDynasty : GameEvent
    {
        private int _cultureBonus;
        private string _title;
        /// <summary>
        /// This percent feeds both modifiers and the number shown in the ruled dialog text.
        /// </summary>
        private int _buff = 5;

        public override void Begin()
        {
            _title = LM.Get("dynasty_event_eighth_dynasty_title");
            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            UI.AddEffect(this, "icon_number_eight", "menu_green", "ShowDialog", LM.Get("dynasty_event_ruled", _title));
            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("dynasty_event_started", _title), LM.Get("dynasty_event_eighth_dynasty_started_text", _cultureBonus), "dynasty_eight");
            Global.EventModBonusSet(this, "food", 1f + 0.01f * _buff);
            Global.EventModBonusSet(this, "production", 1f + 0.01f * _buff);
            GC.SocialIcon = "icon_number_eight";
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("dynasty_event_ruled", _title), LM.Get("dynasty_event_eighth_dynasty_ruled_text", _buff), "dynasty_eight");
        }

        public override bool IsEnded()
        {
            return false;
        }
    }
}
