/*
 * Reports a lost cargo for the expedition's region and grants no resources, playing a negative
 * sound and showing a dialog with a button that moves the camera to the cell.
 */
namespace Events
{
    public class RandomMissingCargo : ExpeditionEvent
    {
        private string _regionName;

        public RandomMissingCargo()
        {
        }

        public override void Begin()
        {
            // Reads the region title while CurrentCell is set, since the dialog uses it.
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_missing_cargo_title"), LM.Get("random_missing_cargo_text", _regionName), Global.GetFrescoByLand(CurrentCell),
                "top", "expedition_unhappy");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
