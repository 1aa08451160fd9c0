/*
 * Runs one timed wet season in the endless climate cycle, the mirror of DroughtSeasonEndless.
 * Begin rolls 20 to 60 steps and a strength of 4 to 12 percent, raises food and authority income
 * and every Egypt cell's population modifier, and shows a dialog. When the private counter drops
 * below one, End removes the same modifiers, posts a notice and starts DroughtSeasonEndless again.
 */
using UnityEngine;

namespace Events
{
    public class WetSeasonEndless : GameEvent
    {
        private int _debuff;
        private int _peopleDebuff;
        private int _duration;

        public WetSeasonEndless()
        {
        }

        public override void Begin()
        {
            _duration = Random.Range(20, 61);
            _debuff = Random.Range(4, 13);
            // Example: a roll of 5 gives food and authority multipliers of 1.05 and a population
            // modifier of +15, even though the fields are named as debuffs.
            _peopleDebuff = 3 * _debuff;

            Global.EventModBonusSet(this, "food", 1f + 0.01f * _debuff, "events");
            Global.EventModBonusSet(this, "authority", 1f + 0.01f * _debuff, "events");

            foreach (var p in GC.Egypt.Cells)
            {
                p.Value.AddPopulationModifier(_peopleDebuff);
            }

            UI.AddEffect(
                this,
                "icon_spike",
                "menu_green",
                nameof(ShowDialog),
                LM.Get("climatic_event_second_wet_season_title"));

            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(
                this,
                LM.Get("climatic_event_second_wet_season_title"),
                LM.Get("climatic_event_endless_wet_season_text", _debuff),
                "humifying_minor",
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
            // With a roll of 20, IsEnded turns true after the twentieth Step.
            return _duration < 1;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "food");
            Global.EventModifierBonusRemove(this, "authority");

            foreach (var p in GC.Egypt.Cells)
            {
                // This must remove exactly the positive value that Begin added.
                p.Value.RemovePopulationModifier(_peopleDebuff);
            }

            UI.AddNotification(
                this,
                "icon_spike",
                "menu_red",
                string.Empty,
                LM.Get("drought_season_completed"));

            GC.RunEvent("DroughtSeasonEndless");
        }
    }
}
