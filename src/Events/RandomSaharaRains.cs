/*
 * Runs a five-step food bonus event that cannot start while RandomDrought is running. Begin rolls
 * a 10 or 20 percent bonus, registers it as a food modifier, queues RunEffect to start the rain
 * and shows the start dialog. Step clears the rain and counts down. End removes the modifier and
 * posts a notification whose dialog repeats the rolled strength, so _buff is shared by both
 * dialogs.
 */
using UnityEngine;

namespace Events
{
    public class RandomSaharaRains : GameEvent
    {
        private float _buff;

        public override bool Good() => true;

        public override bool CanWeStart()
        {
            return !GC.Events["RandomDrought"].IsRun;
        }

        public override void Begin()
        {
            Duration = 5;

            // A roll above 50 gives 20, anything else gives 10.
            _buff = Global.Random(0, 101) > 50 ? 20f : 10f;

            // A buff of 20 gives a food multiplier of 1.2; a buff of 10 gives 1.1.
            Global.EventModBonusSet(this, "food", 1f + .01f * _buff);

            #region UI and Sound

            UI.AddEffect(this,
                         "icon_spike", "menu_green", "ShowEvent",
                         LM.Get("task_saharaRains_title_start_text"));

            PlaySoundInQueue(EventSoundType.Positive, true);

            // RunEffect is invoked by name through the UI queue, so the rain starts in turn with
            // the other queued UI actions.
            UI.ExecuteInQueue("RunEffect");

            ShowEvent();

            #endregion
        }

        public void RunEffect()
        {
            EF.SetRain(1);
        }

        public override void Step()
        {
            // Rain is switched off on the first step, while the food modifier stays until End.
            EF.SetRain(0);

            Duration--;
        }

        public override void End()
        {
            Global.EventModifierBonusRemove(this, "food");

            EF.SetRain(0);

            #region UI

            UI.AddNotification(this, "icon_spike", "menu_gray", "ShowNotification", LM.Get("task_saharaRains_title_end_text"), true);

            #endregion
        }


        public void ShowNotification()
        {
            // _buff > 15 separates the two possible rolls, 20 and 10, to pick the wording.
            string rainForce = _buff > 15 ? LocalizationManager.Get("task_saharaRains_rainForce_max_text") : LocalizationManager.Get("task_saharaRains_rainForce_mid_text");

            UI.ShowDialog(LM.Get("task_saharaRains_title_end_text"),
                          LM.Get("task_saharaRains_end_text", rainForce, _buff),
                          "village_egyptian",
                          "top");
        }

        public void ShowEvent()
        {
            string rainForce = _buff > 15 ? LocalizationManager.Get("task_saharaRains_rainForce_max_text") : LocalizationManager.Get("task_saharaRains_rainForce_mid_text");

            UI.CreateDialog(this, LM.Get("task_saharaRains_title_start_text"),
                                  LocalizationManager.Get("task_saharaRains_text", rainForce, _buff, Duration),
                                  "blossom",
                                  "top");

            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
