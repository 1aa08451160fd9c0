/*
 * Applies a food penalty while the royal crisis trial runs. Begin rolls 3 or 4 percent, adds more
 * for the selected land start bonus, sets a food event modifier and reports it. End removes that
 * modifier once IsEnded sees the RoyalCrisisTrial event finished.
 */
using UnityEngine;

namespace Events
{
    public class RoyalCrisisDrought : GameEvent
    {
        public int DroughtDebuff;

        public override void Begin()
        {
            DroughtDebuff = Random.Range(3, 5);
            if (GC.Bonuses[@"start_land_paradise"].Selected)
                DroughtDebuff += 2;
            if (GC.Bonuses["start_land_order"].Selected)
                DroughtDebuff += 4;
            if (GC.Bonuses["start_land_hell"].Selected)
                DroughtDebuff += 6;
            // Example: a roll of 4 with start_land_order gives 8, which is a food multiplier of
            // 0.92.
            Global.EventModBonusSet(this, "food", 1 - 0.01f * DroughtDebuff);

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("trial_royal_crisis_drought_title"), LM.Get("trial_royal_crisis_drought_text", DroughtDebuff), "drought", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override void End()
        {
            Global.EventModifierBonusRemove(this, "food");
        }

        public override bool IsEnded()
        {
            return GC.Events["RoyalCrisisTrial"].IsEnd;
        }
    }
}
