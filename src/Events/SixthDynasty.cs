/*
 * Runs the sixth dynasty for 21 turns. Begin grants a culture bonus, shows the start dialog, cuts
 * culture income by 20 percent and queues Begin2, which always starts SixthDynastyPyramids. Step
 * counts Duration down. End removes the modifiers, posts a notice and starts SeventhDynasty.
 */
namespace Events
{
    public class SixthDynasty : GameEvent
    {
        private int _cultureBonus;
        /// <summary>
        /// 20 percent becomes a culture multiplier of 0.8.
        /// </summary>
        private int _debuffCulture = 20; //%
        private string _title;

        public SixthDynasty()
        {
        }

        public override void Begin()
        {
            Duration = 21;

            _title = LM.Get("dynasty_event_sixth_dynasty_title");

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            UI.AddEffect(
                this,
                "icon_number_sixth",
                "menu_green",
                nameof(ShowDialog),
                LM.Get("dynasty_event_ruled", _title));

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(
                LM.Get("dynasty_event_started", _title),
                LM.Get("dynasty_event_sixth_dynasty_started_text", _cultureBonus),
                "dynasty_sixth");

            Global.EventModBonusSet(this, "culture", 1f - 0.01f * _debuffCulture, "events");

            // Unlike the second and third dynasties, this queued step has no MenesProjects check.
            UI.ExecuteInQueue(nameof(Begin2));

            GC.SocialIcon = "icon_number_sixth";
        }

        public void Begin2()
        {
            GC.RunEvent("SixthDynastyPyramids");
        }

        public void ShowDialog()
        {
            UI.ShowDialog(
                LM.Get("dynasty_event_ruled", _title),
                LM.Get("dynasty_event_sixth_dynasty_ruled_text", LM.Get("dynasty_event_sixth_dynasty_rulers"), _debuffCulture, Duration),
                "dynasty_sixth");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "culture");
            Global.EventModifierBonusRemove(this, "authority");

            UI.AddNotification(
                this,
                "icon_number_sixth",
                "menu_red",
                string.Empty,
                LM.Get("dynasty_event_completed", _title));

            sortingOrder = 0;
            GC.RunEvent("SeventhDynasty");
        }
    }
}
