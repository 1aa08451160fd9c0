/*
 * Warns once about the first overpopulation. Begin sets the flag that CanWeStart checks and stores
 * a debuff percent for the dialog text. It always adds a notification, and it opens the dialog at
 * once only in tutorial mode.
 */
using UnityEngine;

namespace Events
{
    public class TutorialOverpopulation : GameEvent
    {
        private float _debuff;

        public TutorialOverpopulation()
        {
        }

        public override bool CanWeStart()
        {
            return !GC.Events["globals"].Get<bool>("IsFirstOverpopulation") && GC.Population > GC.PopulationLimit;
        }

        public override void Begin()
        {
            GC.Events["globals"].Set("IsFirstOverpopulation", true);
            // The debuff is 0.1 plus the relative excess, clamped to 0.1..1 and floored to a whole
            // percent. A population of 15 over a limit of 10 gives 0.6, shown as 60, and any
            // excess of 90% or more shows 100.
            _debuff = Mathf.Clamp(0.1f + (float) (GC.Population - GC.PopulationLimit)/GC.PopulationLimit , 0.1f, 1f);
            _debuff = Mathf.FloorToInt(_debuff*100);
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_overpopulation_title"), true);
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                this.PlaySoundInQueue(EventSoundType.Negative, true);
                ShowDialog();
            }
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_overpopulation_title"), 
                LM.Get("tutorial_overpopulation_text", _debuff),
                            "chief_teaches", "top", string.Empty);
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial", true, false);
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }


        public void DisableTutorial()
        {
            GC.Events["globals"].Set("tutorial_mode", false);
            GlobalState.Instance.TutorialPassed = true;
        }
    }
}
