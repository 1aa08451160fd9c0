using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a pyramid-icon notification naming ShowDialog as a string; ShowDialog shows the
    /// localized chronicle title and text with the pharaoh image at the top.
    /// </summary>
    public class HistoryOldKingdomChronicle : GameEvent
    {
        public HistoryOldKingdomChronicle()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_old_kingdom_chronicle_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_old_kingdom_chronicle_title"), LM.Get("history_event_old_kingdom_chronicle_text"), "pharaoh_speak", "top");
        }
    }
}
