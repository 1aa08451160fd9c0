/*
 * Runs the fifth dynasty with a Duration of 19 that Step lowers by one per call, and starts
 * SixthDynasty on End. Begin applies the colossal size debuff, a one-time culture amount, a trade
 * modifier and a 10% luxury modifier. It clears the SmallSizeForWondersLocked flag that the fourth
 * dynasty sets, then hands Begin2 by name to UI.ExecuteInQueue, which runs FifthDynastyPyramids.
 */
namespace Events
{
    public class FifthDynasty : GameEvent
    {
        private int _cultureBonus;
        private string _title;

        private int _pyramidDebuff = 50;
        private int _buff = 10;
        private int _tradeBuff = 20;
        

        public override void Begin()
        {
            Duration = 19;
            _title = LM.Get("dynasty_event_fifth_dynasty_title");

            Global.AddColossalSizeBonusDebuff(_pyramidDebuff);

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            GC.Events["globals"].Set("SmallSizeForWondersLocked", false);

            UI.AddEffect(this, "icon_number_fifth", "menu_green", "ShowDialog", LM.Get("dynasty_event_ruled", _title));
            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("dynasty_event_started", _title), LM.Get("dynasty_event_fifth_dynasty_started_text", _cultureBonus, _pyramidDebuff), "dynasty_fifth");
            Global.AddTradeModifier(_tradeBuff);
            Global.EventModBonusSet(this, "luxury", 1f + 0.01f * _buff);
            UI.ExecuteInQueue("Begin2");
            GC.SocialIcon = "icon_number_fifth";
        }

        public void Begin2()
        {
            GC.RunEvent("FifthDynastyPyramids");
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("dynasty_event_ruled", _title), LM.Get("dynasty_event_fifth_dynasty_ruled_text", LM.Get("dynasty_event_fifth_dynasty_rulers"), _buff, _tradeBuff,  Duration), "dynasty_fifth");
        }

        public override void Step()
        {
            Duration--;
        }

        /// <summary>
        /// End removes the luxury modifier by the same key Begin set. It passes RemoveTradeModifier
        /// the same _tradeBuff of 20 that Begin gave AddTradeModifier, so the two calls stay
        /// paired.
        /// </summary>
        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "luxury");
            Global.RemoveTradeModifier(_tradeBuff);
            UI.AddNotification(this, "icon_number_fifth", "menu_red", string.Empty, LM.Get("dynasty_event_completed", _title));

            GC.RunEvent("SixthDynasty");
        }
    }
}
