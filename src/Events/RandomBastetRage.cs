/*
 * Raises the extra chance of evil events by 30% for up to 20 ticks once the "MenesProjects" event
 * has ended and this one is not already running. Begin adds the chance and shows a dialog with a
 * food-costing pray option. Pray or the countdown ends it, and End subtracts exactly the amount
 * Begin added, so the two calls must stay paired.
 */
using UnityEngine;

namespace Events
{
    public class RandomBastetRage : GameEvent
    {
        private int _prayCost;
        private bool _prayed;

        public RandomBastetRage()
        {
        }

        /// <summary>
        /// Used as a percent: 30 becomes 0.3 when passed to Global and 30 in the texts.
        /// </summary>
        public static readonly int EvilEventChance = 30;

        public override bool CanWeStart()
        {
            return GC.Events["MenesProjects"].IsEnd && !GC.Events["RandomBastetRage"].IsRun;
        }

        public override void Begin()
        {
            Duration = 20;
            _prayed = false;
            // Ceiling of twice a worker's food cost; e.g. 1.2 gives ceil(2.4) = 3.
            _prayCost = Mathf.CeilToInt(2 * GC.WorkerFoodCost);
            Global.AddExtraChanceToRunEvilEventsFromBastet(0.01f * EvilEventChance);
            UI.AddEffect(this, "icon_sekhmet_evil", "menu_red", "ShowEffect", LM.Get("random_bastet_rage_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_bastet_rage_title"), LM.Get("random_bastet_rage_text", EvilEventChance, Duration), "cult_sekhmet_evil", "left", string.Empty);
            UI.AddButton2(LM.Get("random_bastet_rage_button_title"), LM.Get("random_bastet_rage_button_tooltip", _prayCost), "Pray", true,
                () => GC.ResourcesContext["food"].Count < _prayCost);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            Duration -= 1;
        }

        public override bool IsEnded()
        {
            return Duration < 1 || _prayed;
        }

        public void Pray()
        {
            _prayed = true;
            GC.ResourcesContext["food"].Count -= _prayCost;
        }

        public override void End()
        {
            // Exactly 0 means the timer ran out. Any other value, such as days left after Pray,
            // shows the prayed dialog instead.
            if (Duration == 0)
            {
                UI.AddNotification(this, "icon_sekhmet_evil", "menu_green", string.Empty,
                    LM.Get("random_bastet_rage_completed_self"), true);
            }
            else
            {
                PlaySoundInQueue(EventSoundType.Positive, false);

                UI.CreateDialog(this, LM.Get("random_bastet_rage_prayed_title"), LM.Get("random_bastet_rage_prayed_text", EvilEventChance), "cult_sekhmet",
                    "left", string.Empty);
                UI.AddCloseButton();
                UI.ShowDialog(false);
            }

            // Negates the 0.3 added in Begin, so it runs on both ending paths.
            Global.AddExtraChanceToRunEvilEventsFromBastet(-0.01f * EvilEventChance);
        }
    }
}
