/*
 * Shows the outcome dialog of a corruption case. Mode chooses the text, and the caller must fill
 * Mode and the debuff field that the chosen text shows.
 */
using Newtonsoft.Json;

namespace Events
{
    public class RandomCorruptionResult : GameEvent
    {
        public int Mode;
        public int CultureDebuff;
        public int ExecuteDebuff;

        public RandomCorruptionResult() { }

        public override void Begin() {
            // Mode 1 shows the move text with CultureDebuff. Any other value, including the
            // default 0, shows the execute text with ExecuteDebuff. Both branches play the same
            // negative sound.
            if (Mode == 1) {
                this.PlaySoundInQueue(EventSoundType.Negative, true);
                UI.ShowDialog(LM.Get("random_corruption_result_move_title"),
                    LM.Get("random_corruption_result_move_text", CultureDebuff),
                    "pharaoh_speak");
            }
            else {
                this.PlaySoundInQueue(EventSoundType.Negative, true);
                UI.ShowDialog(LM.Get("random_corruption_result_execute_title"),
                    LM.Get("random_corruption_result_execute_text", ExecuteDebuff),
                    "pharaoh_speak");
            }
        }
    }
}
