/*
 * Runs the second dynasty for 35 turns. Begin grants a culture bonus, cuts culture income by 20
 * percent, shows the start dialog and queues Begin2. Begin2 starts SecondDynastyPyramids only if
 * MenesProjects has finished. Step counts down and, one turn before the end and outside the ufo
 * mode, starts HistoryImhotep. End removes the culture modifier and starts ThirdDynasty.
 */
namespace Events
{
    public class SecondDynasty : GameEvent
    {
        private int _cultureBonus;
        private int _buff = 20; //%
        private string _title;

        public SecondDynasty()
        {
        }

        public override void Begin()
        {
            Duration = 35;

            _title = LM.Get("dynasty_event_second_dynasty_title");

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;
            // Although the field is named _buff, the multiplier here is 1 - 0.2 = 0.8, which is a
            // loss.
            Global.EventModBonusSet(this, "culture", 1f - 0.01f * _buff, "events");

            UI.AddEffect(this, "icon_number_second", "menu_green", nameof(ShowDialog), LM.Get("dynasty_event_ruled", _title));

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(
                LM.Get("dynasty_event_started", _title),
                LM.Get("dynasty_event_second_dynasty_started_text", _cultureBonus),
                "dynasty_second");

            // Begin2 is deferred through the UI queue instead of being called inline.
            UI.ExecuteInQueue(nameof(Begin2));

            GC.SocialIcon = "icon_number_second";
        }

        public void Begin2()
        {
            if (GC.Events["MenesProjects"].IsEnd)
            {
                GC.RunEvent("SecondDynastyPyramids");
            }
        }

        public void ShowDialog()
        {
            UI.ShowDialog(
                LM.Get("dynasty_event_ruled", _title),
                LM.Get("dynasty_event_second_dynasty_ruled_text", LM.Get("dynasty_event_second_dynasty_rulers"), _buff, Duration),
                "dynasty_second");
        }

        public override void Step()
        {
            Duration--;

            // Starting from 35, Duration reaches 1 after 34 steps, so this check fires once per
            // run.
            if (Duration == 1 && !Global.GameParamSelected("mode_ufo"))
            {
                GC.RunEvent("HistoryImhotep");
            }
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "culture");
            UI.AddNotification(
                this,
                "icon_number_second",
                "menu_red",
                string.Empty,
                LM.Get("dynasty_event_completed", _title));

            GC.RunEvent("ThirdDynasty");
        }
    }
}
