/*
 * Starts once some explored wadi cell in the city has workers and no society, then adds a
 * notification for the wadi dialog.
 */
using System;
using System.Linq;

namespace Events
{
    public class TutorialUnlockWadi : GameEvent
    {
        private string[] _targets;

        public TutorialUnlockWadi()
        {
        }

        public override bool CanWeStart()
        {
            // The target ids are cached on the first check: city cells with generated land of type
            // e_wadi. If none exist, the list stays empty and is rebuilt on every check.
            if (_targets == null || _targets.Length == 0)
            {
                _targets = GC.City.Cells.Values.Where(x => x.LandGenerated && x.CellLandType.ID == "e_wadi").Select(c => c.ID).ToArray();
            }
            return _targets.Any(x =>
            {
                var cell = GC.GetCell(x);
                return cell.IsExplored && !cell.HasSociety && cell.WorkersCount > 0;
            });
        }

        public override void Begin()
        {
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_wadi_title"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_wadi_title"), LM.Get("tutorial_wadi_text"),
                            "chief_teaches", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
