/*
 * Runs the opening dynasty of the dynasty chain. Begin grants a culture bonus and shows a start
 * dialog. It raises army and luxury income by 20 percent, lowers culture income by 20 percent and
 * sets the social icon. There is no countdown: the event ends once NewKingdom is running or
 * finished, and End removes the three modifiers and starts FirstDynasty.
 */
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Onetime Event, протодинистия
    /// </summary>
    public class ProtoDynasty : GameEvent
    {
        private int _cultureBonus;
        /// <summary>
        /// Both percentages become multipliers in Begin: 20 gives 1.2 for army and luxury and 0.8
        /// for culture.
        /// </summary>
        private int _buff = 20; //%
        private int _debuff = 20; //%
        private string _title; 

        public ProtoDynasty()
        {
        }

        public override void Begin()
        {
            _title = LM.Get("dynasty_event_protodynasty_title");

            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            UI.AddEffect(
                this,
                "icon_number_zero",
                "menu_green",
                nameof(ShowDialog),
                LM.Get("dynasty_event_ruled", _title));

            PlaySoundInQueue(EventSoundType.Popup);
            // The start dialog is shown only here in Begin; ShowDialog, linked to the effect icon,
            // shows the ongoing rule text instead.
            UI.ShowDialog(
                LM.Get("dynasty_event_started", _title),
                LM.Get("dynasty_event_protodynasty_started_text", _cultureBonus),
                "dynasty_zero");

            Global.EventModBonusSet(this, "army", 1f + 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "luxury", 1f + 0.01f * _buff, "events");
            Global.EventModBonusSet(this, "culture", 1f - 0.01f * _debuff, "events");

            GC.SocialIcon = "icon_number_zero";
        }

        public void ShowDialog()
        {
            UI.ShowDialog(
                LM.Get("dynasty_event_ruled", _title),
                LM.Get("dynasty_event_protodynasty_ruled_text", LM.Get("dynasty_event_protodynasty_rulers"), _buff, _debuff),
                "dynasty_zero");
        }

        public override bool IsEnded()
        {
            // Either state counts, so this dynasty ends as soon as NewKingdom starts, not only
            // when NewKingdom finishes.
            return GC.Events["NewKingdom"].IsEnd || GC.Events["NewKingdom"].IsRun;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "army");
            Global.EventModifierBonusRemove(this, "luxury");
            Global.EventModifierBonusRemove(this, "culture");

            UI.AddNotification(
                this,
                "icon_number_zero",
                "menu_red",
                string.Empty,
                LM.Get("dynasty_event_completed", _title));

            GC.RunEvent("FirstDynasty");
        }
    }
}
