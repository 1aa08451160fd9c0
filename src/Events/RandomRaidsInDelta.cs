/*
 * Positive event that grants a random amount of one of four resources and shows which one was
 * chosen. The start rule depends on the turn number and on the state of three other named events.
 */
namespace Events
{
    public class RandomRaidsInDelta : GameEvent
    {
        public RandomRaidsInDelta() {
        }

        public override bool Good() {
            return true;
        }

        public override bool CanWeStart() {
            // The && operators bind tighter than ||, so this is true on turn 62 in one case. It is
            // also true when CultureUnion has ended and EgyptConquerTrial has neither run nor
            // ended. Finally, it is true when EgyptConquerTrial has ended and EgyptUnionTrial has
            // neither run nor ended.
            return GC.Turn == 62 || (GC.Events["CultureUnion"].IsEnd && !GC.Events["EgyptConquerTrial"].IsRun && !GC.Events["EgyptConquerTrial"].IsEnd) || GC.Events["EgyptConquerTrial"].IsEnd && !GC.Events["EgyptUnionTrial"].IsRun && !GC.Events["EgyptUnionTrial"].IsEnd;
        }

        public override void Begin() {
            // Range with ints excludes the upper bound, so count is 5 to 10 and num is 1 to 4.
            int count = UnityEngine.Random.Range(5, 11);
            string resource = string.Empty;
            int num = UnityEngine.Random.Range(1, 5);
            if (num == 1) {
                resource = "hammer";
                GC.ResourcesContext["production"].Count += count;
            }
            if (num == 2) {
                // Luxury redraws a smaller amount, 3 to 6. For example, num 2 with count 4 adds 4
                // luxury and uses text key random_raids_in_delta_target_2.
                count = UnityEngine.Random.Range(3, 7);
                resource = "luxury";
                GC.ResourcesContext["luxury"].Count += count;
            }
            if (num == 3) {
                resource = "spike";
                GC.ResourcesContext["food"].Count += count;
            }
            if (num == 4) {
                resource = "sword";
                GC.ResourcesContext["army"].Count += count;
            }
            // The same num picks the target text, so resource branches and text keys must stay
            // numbered alike.
            string str2 = LM.Get("random_raids_in_delta_target_" + num);
            this.PlaySoundInQueue(EventSoundType.Popup, true);
            UI.ShowDialog(LM.Get("random_raids_in_delta_title"), LM.Get("random_raids_in_delta_text", str2, count, resource), "colonization_by_water", "top", null);
        }
    }
}
