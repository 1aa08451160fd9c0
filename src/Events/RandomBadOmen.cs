/*
 * Runs a timed negative event that lowers authority while any city cell has a "houses" task. Begin
 * rolls one of three omens, sets an authority penalty scaled from the maximum maat cult cost, and
 * opens a dialog whose "Pray" button matches Pray, which spends food. Step counts Duration down
 * each tick. IsEnded stops the event when Duration reaches zero or after praying, and End removes
 * the authority bonus and picks its closing text.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomBadOmen : GameEvent
    {
        private string _omen;
        private int _maatDebuff;
        private int _foodCost;
        /// <summary>
        /// Set only by Pray; it ends the event early in IsEnded and selects the "prayed" text in
        /// End.
        /// </summary>
        private bool _completed;

        public RandomBadOmen()
        {
        }

        public override bool CanWeStart()
        {
            return GC.City.Cells.Values.Any(x => x.HasTask("houses"));
        }

        public override void Begin()
        {
            Duration = 5;
            _completed = false;

            // Unity's integer Random.Range excludes the upper bound, so random is 1, 2 or 3. Each
            // value picks both the omen key and a penalty share of 10%, 30% or 50%; e.g. a max
            // cost of 25 at 30% gives ceil(7.5) = 8.
            var random = Random.Range(1, 4);
            _omen = "random_omen_" + random;

            if (random == 1)
                _maatDebuff = Mathf.CeilToInt(0.1f * GC.GetMaxMaatCultCost());

            if (random == 2)
                _maatDebuff = Mathf.CeilToInt(0.3f * GC.GetMaxMaatCultCost());

            if (random == 3)
                _maatDebuff = Mathf.CeilToInt(0.5f * GC.GetMaxMaatCultCost());

            _foodCost = Mathf.CeilToInt(1 * GC.WorkerFoodCost);

            Global.AbsolutBonusSet(this, "authority", -_maatDebuff, "events");
            UI.AddEffect(this, "icon_maat", "menu_red", "ShowEvent", LM.Get("random_omen_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEvent();
        }

        public override void End()
        {
            Global.EventModifierBonusRemove(this, "authority");
            PlaySoundInQueue(EventSoundType.Positive, true);

            if (_completed)
                UI.ShowDialog(LM.Get("random_omen_notification_tooltip"),
                    LM.Get("random_omen_notification_text_prayed", -_maatDebuff), "happy-4", "top", null);
            else
                UI.ShowDialog(LM.Get("random_omen_notification_tooltip"),
                    LM.Get("random_omen_notification_text_ended", -_maatDebuff), "happy-4", "top", null);
        }


        public override void Step()
        {
            Duration -= 1;
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || _completed;
        }

        public void ShowEvent()
        {
            // Duration is set in Begin before this first call, so the text starts at 5; later
            // calls show the remaining count.
            UI.CreateDialog(this, LM.Get("random_omen_title"), LM.Get("random_omen_text", LM.Get(_omen), -_maatDebuff, Duration), "egyptian_flee", "top", string.Empty);
            // The last argument is true while stored food is below the cost.
            UI.AddButton2(LM.Get("random_omen_button_title_1"), LM.Get("random_omen_button_tooltip_1", _foodCost), "Pray", true, () => GC.ResourcesContext["food"].Count < _foodCost);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void Pray()
        {
            _completed = true;
            GC.ResourcesContext["food"].Count -= _foodCost;
        }
    }
}
