/*
 * Runs the seventh dynasty for 9 turns. Begin grants a culture bonus, adds a colossal size bonus
 * debuff and shows the start dialog. It lowers food, production, luxury, army and culture income
 * by 5 percent, raises authority by 5 percent and queues IbiPyramid. End removes all six modifiers
 * and hands over to the endless RandomDynasty rotation.
 */
namespace Events
{
    public class SeventhDynasty : GameEvent
    {
        private int _cultureBonus;
        /// <summary>
        /// 5 percent gives 0.95 for the five lowered resources and 1.05 for authority.
        /// </summary>
        private int _buff = 5; //%
        /// <summary>
        /// Passed to AddColossalSizeBonusDebuff and quoted in the start dialog text.
        /// </summary>
        private readonly int _sizeBonus = 50;
        private string _title;

        public SeventhDynasty()
        {
        }

        public override void Begin()
        {
            Duration = 9;

            sortingOrder = 0;
            _title = LM.Get("dynasty_event_seventh_dynasty_title");

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;
            Global.AddColossalSizeBonusDebuff(_sizeBonus);

            UI.AddEffect(
                this,
                "icon_number_seventh_eight",
                "menu_green",
                nameof(ShowDialog),
                LM.Get("dynasty_event_ruled", _title));

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(
                LM.Get("dynasty_event_started", _title),
                LM.Get("dynasty_event_seventh_dynasty_started_text", _cultureBonus, _sizeBonus),
                "dynasty_seventh_eight");

            Global.EventModBonusSet(this, "food", 1f - 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "production", 1f - 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "luxury", 1f - 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "army", 1f - 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "culture", 1f - 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "authority", 1f + 0.01f * _buff, "events");

            GC.SocialIcon = "icon_number_seventh_eight";
            
            // IbiPyramid is started from the UI queue through a lambda rather than a named method.
            UI.ExecuteInQueue(() => GC.RunEvent("IbiPyramid"));
        }

        public void ShowDialog()
        {
            UI.ShowDialog(
                LM.Get("dynasty_event_ruled", _title),
                LM.Get("dynasty_event_seventh_dynasty_ruled_text", _buff, Duration),
                "dynasty_seventh_eight");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            // This removal list must match the six resources set in Begin.
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "food");
            Global.EventModifierBonusRemove(this, "production");
            Global.EventModifierBonusRemove(this, "luxury");
            Global.EventModifierBonusRemove(this, "army");
            Global.EventModifierBonusRemove(this, "culture");
            Global.EventModifierBonusRemove(this, "authority");

            UI.AddNotification(
                this,
                "icon_number_seventh_eight",
                "menu_red",
                string.Empty,
                LM.Get("dynasty_event_completed", _title));

            // Here the numbered chain gives way to the random dynasties, which keep starting one
            // another.
            GC.RunEvent("RandomDynasty");
        }
    }
}
