/*
 * Runs one timed drought in the endless climate cycle. Begin rolls a duration and a strength, cuts
 * food income and lowers the population modifier of every Egypt cell, then shows a dialog. Step
 * counts the private counter down, and IsEnded fires once it drops below one. End then undoes the
 * same modifiers and starts WetSeasonEndless, whose own End starts this event again, so the two
 * seasons alternate.
 */
using UnityEngine;

namespace Events
{
    public class DroughtSeasonEndless : GameEvent
    {
        private int _debuff;
        private int _peopleDebuff;
        private int _duration;

        public DroughtSeasonEndless()
        {
        }

        public override void Begin()
        {
            // Integer Random.Range excludes the upper bound, so the drought lasts 20 to 60 steps
            // and the debuff is 4 to 12 percent. Example: a debuff of 7 gives a food multiplier of
            // 0.93 and a population modifier of -21.
            _duration = Random.Range(20, 61);
            _debuff = Random.Range(4, 13);
            _peopleDebuff = 3 * _debuff;

            Global.EventModBonusSet(this, "food", 1f - 0.01f * _debuff, "events");

            foreach (var p in GC.Egypt.Cells)
            {
                p.Value.AddPopulationModifier(-_peopleDebuff);
            }

            UI.AddEffect(
                this,
                "icon_spike",
                "menu_red",
                nameof(ShowDialog),
                LM.Get("climatic_event_second_drought_season_title"));

            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(
                this,
                LM.Get("climatic_event_second_drought_season_title"),
                LM.Get("climatic_event_endless_drought_season_text", _debuff),
                "drought_minor",
                "top",
                string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            _duration--;
        }

        public override bool IsEnded()
        {
            return _duration < 1;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "food");

            foreach (var p in GC.Egypt.Cells)
            {
                // Removal must use the same negated value that Begin added, so _peopleDebuff must
                // not change while the event runs.
                p.Value.RemovePopulationModifier(-_peopleDebuff);
            }

            UI.AddNotification(
                this,
                "icon_spike",
                "menu_green",
                string.Empty,
                LM.Get("drought_season_completed"));

            GC.RunEvent("WetSeasonEndless");
        }
    }
}
