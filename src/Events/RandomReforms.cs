/*
 * Random reform event that picks one of five outcomes. The first four grant authority, culture,
 * food, or production plus luxury, and the fifth takes away culture. The roll is stored in
 * _choice, so Good and Begin see the same outcome, and Begin resets it afterwards.
 */
using UnityEngine;

namespace Events
{
    public class RandomReforms : GameEvent
    {
        /// <summary>
        /// -1 means no outcome has been rolled yet.
        /// </summary>
        private int _choice = -1;

        public RandomReforms() {
        }

        public override bool Good() {
            // Good may run before Begin, so it rolls here and Begin reuses the roll. The event
            // counts as bad only when the roll is 5.
            if (this._choice < 0) {
                this._choice = Global.Random(1, 6);
            }
            return this._choice != 5;
        }

        public override void Begin() {
            string header = LM.Get("random_reforms_title");
            if (this._choice < 0) {
                this._choice = Global.Random(1, 6);
            }
            if (this._choice == 1) {
                // This is a tenth of the max Maat cult cost, at least 1. For example, a cost of 45
                // gives 4.
                int val = Mathf.Max(1, Mathf.FloorToInt((float)(0.1f * GC.GetMaxMaatCultCost())));
                Global.AbsolutBonusSet(new GameEvent(), "authority", val, "events");
                this.PlaySoundInQueue(EventSoundType.Positive, true);
                UI.ShowDialog(header, LM.Get("random_reforms_result1", val), "pharaoh_speak", "top", null);
            } else if (this._choice == 2) {
                int cultureProductionByTurn = Global.GetCultureProductionByTurn();
                Global.AbsolutBonusSet(new GameEvent(), "culture", cultureProductionByTurn, "events");
                this.PlaySoundInQueue(EventSoundType.Positive, true);
                UI.ShowDialog(header, LM.Get("random_reforms_result2", cultureProductionByTurn), "pharaoh_speak", "top", null);
            } else if (this._choice == 3) {
                // This is a tenth of the worker food cost, at least 1. For example, a cost of 25
                // gives floor(2.5) = 2, and a cost of 8 gives 0, which is raised to 1.
                int val = Mathf.Max(1, Mathf.FloorToInt((float)(0.1f * ((float)GC.WorkerFoodCost))));
                Global.AbsolutBonusSet(new GameEvent(), "food", val, "events");
                this.PlaySoundInQueue(EventSoundType.Positive, true);
                UI.ShowDialog(header, LM.Get("random_reforms_result3", val), "pharaoh_speak", "top", null);
            } else if (this._choice == 4) {
                // The same amount goes to both production and luxury, and it is passed twice to
                // the text.
                int num3 = Mathf.Max(1, Mathf.FloorToInt((float)(0.1f * ((float)GC.WorkerFoodCost))));
                Global.AbsolutBonusSet(new GameEvent(), "production", num3, "events");
                Global.AbsolutBonusSet(new GameEvent(), "luxury", num3, "events");
                this.PlaySoundInQueue(EventSoundType.Positive, true);
                UI.ShowDialog(header, LM.Get("random_reforms_result4", num3, num3), "pharaoh_speak", "top", null);
            } else {
                // Any roll other than 1 to 4 lands here and subtracts one turn of culture
                // production.
                int num4 = Global.GetCultureProductionByTurn();
                Global.AbsolutBonusSet(new GameEvent(), "culture", -num4, "events");
                this.PlaySoundInQueue(EventSoundType.Negative, true);
                UI.ShowDialog(header, LM.Get("random_reforms_result5", num4), "pharaoh_speak", "top", null);
            }
            // Clearing the roll makes the next run of this event roll afresh.
            this._choice = -1;
        }
    }
}
