/*
 * Switches the game into endless mode. It sets a global flag, starts the six repeatable upgrade
 * events and shows a popup dialog explaining the change.
 */
namespace Events
{
    public class ActivateEndlessMode : GameEvent
    {
        public ActivateEndlessMode()
        {
        }

        public override void Begin()
        {
            // Because of the flag check, a second run does nothing, so the upgrade events start
            // and the dialog appears only the first time.
            if (Global.EndlessActionsEnabled)
            {
                return;
            }

            Global.EndlessActionsEnabled = true;

            GC.RunEvent("UpgradeFieldsEndless");
            GC.RunEvent("UpgradeWorkshopsEndless");
            GC.RunEvent("UpgradeBarracksEndless");
            GC.RunEvent("UpgradeTaxesEndless");
            GC.RunEvent("UpgradeCultureEndless");
            GC.RunEvent("UpgradeCultsEndless");

            PlaySoundInQueue(EventSoundType.Popup);
            UI.CreateDialog(
                this,
                LM.Get("event_endless_actions_title"),
                LM.Get("event_endless_actions_text"),
                "chief_teaches",
                "top",
                string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
