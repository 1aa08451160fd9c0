/*
 * Shows an informational dialog about current maat consumption, with a help dialog that offers to
 * move the camera to a cell suited for a cemetery or a temple. Each Find method searches the
 * city's cells and either stores the matching cell's ID in a field or clears it. The Show methods
 * then move the camera to whatever ID the latest search left. ShowDialog and ShowMaatHelp link to
 * each other through buttons that name them as strings.
 */
using System.Linq;

namespace Events
{
    public class AncestralDuty : GameEvent
    {
        private string _templeTarget;
        private string _cemeteryTarget;

        public override void Begin()
        {
            PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();
        }

        public void ShowDialog()
        {
            var maatCost = GC.GetMaatConsumption();
            // Consumption is formatted with at most one decimal, so 4.0 shows as "4" and 2.5 as
            // "2.5".
            UI.CreateDialog(this, LM.Get("event_ancestral_duty_header"),
                            LM.Get("event_ancestral_duty_text", maatCost.ToString("0.#"), 10),
                            "priests_funeral", "top", "");
            UI.AddButton(LM.Get("event_ancestral_duty_button"),
                         LM.Get("event_ancestral_duty_button_tooltip"), "ShowMaatHelp");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowMaatHelp()
        {
            UI.CreateDialog(this, LM.Get("lack_of_maat_warning_help_title"),
                LM.Get("lack_of_maat_warning_help_text"), "priests_offering_dead",
                "top", "");
            // The search here picks the tooltip now. The delegate repeats the search and returns
            // true when no cell matches, and every search overwrites the stored target ID.
            var locked = FindCemeteryTarget() == false;
            var tooltip = locked ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_maat_warning_help_cemetery_tooltip");
            UI.AddButton2(LM.Get("lack_of_maat_warning_help_cemetery_text"), tooltip, "ShowCemetery", true,
                () => !FindCemeteryTarget());

            locked = FindTempleTarget() == false;
            tooltip = locked ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_maat_warning_help_temple_tooltip");
            UI.AddButton2(LM.Get("lack_of_maat_warning_help_temple_text"), tooltip, "ShowTemple", true, () => !FindTempleTarget());

            UI.AddButton(LM.Get("quest_new_society_button_back_text"),
                         LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowCemetery()
        {
            // Null when the latest search found no cell or no search has run yet; in that case the
            // camera does not move.
            if (_cemeteryTarget != null)
            {
                UI.MoveCameraTo(GC.GetCell(_cemeteryTarget));
            }
        }

        public void ShowTemple()
        {
            if (_templeTarget != null)
            {
                UI.MoveCameraTo(GC.GetCell(_templeTarget));
            }
        }

        private bool FindTempleTarget()
        {
            // Takes the first match in the dictionary's enumeration order: an explored cell with
            // no society, a "houses" task and one of four last improvements.
            var target = GC.City.Cells.Values.FirstOrDefault(x => x.IsExplored && !x.HasSociety && x.HasTask("houses") &&
                (x.GetLastImprovement().Name == "advanced_planning" || x.GetLastImprovement().Name == "workshop" ||
                 x.GetLastImprovement().Name == "jewellery_workshop" || x.GetLastImprovement().Name == "barraks"));
            
            _templeTarget = target != null ? target.ID : null;
            return _templeTarget != null;
        }

        private bool FindCemeteryTarget()
        {
            // Matches explored cells without a society whose improvements task has the cemetery
            // ability activated.
            var target = GC.City.Cells.Values.FirstOrDefault(x =>
                x.IsExplored && !x.HasSociety && x.HasTask("task_improvements_name") &&
                x.FindTask("task_improvements_name").ActivatedAbilities.Any(y =>
                    y.Name == "ability_cemetery_name"));
            
            _cemeteryTarget = target != null ? target.ID : null;
            return _cemeteryTarget != null;
        }
    }
}
