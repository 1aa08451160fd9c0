/*
 * Runs the third dynasty for 19 turns. Begin adds a palace gallery debuff of 50, grants a culture
 * bonus and shows the start dialog. It raises production and luxury income by 5 percent and queues
 * Begin2, which starts ThirdDynastyPyramid only if MenesProjects has finished. Step counts down
 * and can start PyramidsAgePrepare. End removes both modifiers and starts ForthDynasty.
 */
namespace Events
{
    public class ThirdDynasty : GameEvent
    {
        private int _cultureBonus;
        /// <summary>
        /// Passed to AddPalaceGalleryBonusDebuff and quoted in the start dialog text.
        /// </summary>
        private int _pyramidDebuff = 50;
        /// <summary>
        /// 5 percent gives multipliers of 1.05 for production and luxury.
        /// </summary>
        private int _buff = 5; //%
        private string _title;

        public ThirdDynasty()
        {
        }

        public override void Begin()
        {
            Duration = 19;

            _title = LM.Get("dynasty_event_third_dynasty_title");

            Global.AddPalaceGalleryBonusDebuff(_pyramidDebuff);

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            UI.AddEffect(
                this,
                "icon_number_third",
                "menu_green",
                nameof(ShowDialog),
                LM.Get("dynasty_event_ruled", _title));

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(
                LM.Get("dynasty_event_started", _title),
                LM.Get("dynasty_event_third_dynasty_started_text", _cultureBonus, _pyramidDebuff),
                "dynasty_third");

            Global.EventModBonusSet(this, "production", 1f + 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "luxury", 1f + 0.01f * _buff, "events");

            UI.ExecuteInQueue(nameof(Begin2));

            GC.SocialIcon = "icon_number_third";
        }

        public void Begin2()
        {
            // The pyramid event requires that MenesProjects has ended; otherwise this queued step
            // does nothing.
            if (GC.Events["MenesProjects"].IsEnd)
            {
                GC.RunEvent("ThirdDynastyPyramid");
            }
        }

        public void ShowDialog()
        {
            UI.ShowDialog(
                LM.Get("dynasty_event_ruled", _title),
                LM.Get("dynasty_event_third_dynasty_ruled_text", LM.Get("dynasty_event_third_dynasty_rulers"), _buff, Duration),
                "dynasty_third");
        }

        public override void Step()
        {
            Duration--;

            // Starting from 19, Duration reaches 5 after 14 steps, and only games with the
            // company_full parameter then start PyramidsAgePrepare.
            if (Duration == 5 && Global.GameParamSelected("company_full"))
            {
                GC.RunEvent("PyramidsAgePrepare");
            }
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "production");
            Global.EventModifierBonusRemove(this, "luxury");

            UI.AddNotification(
                this,
                "icon_number_third",
                "menu_red",
                string.Empty,
                LM.Get("dynasty_event_completed", _title));

            GC.RunEvent("ForthDynasty");
        }
    }
}
