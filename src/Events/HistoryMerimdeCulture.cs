using UnityEngine;

namespace Events
{
    /// <summary>
    /// Unlike the End-driven sibling events, this one posts its notification in Begin, naming
    /// ShowEnd as a string; ShowEnd shows the localized Merimde title and description.
    /// </summary>
    public class HistoryMerimdeCulture : GameEventWithUtils
    {
        public HistoryMerimdeCulture()
        {
        }

        public override void Begin()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowEnd", LM.Get("history_merimde_culture_title"), true);
        }

        public void ShowEnd()
        {
            UI.ShowDialog(LM.Get("history_merimde_culture_title"), LM.Get("history_merimde_culture_descr"), "TODO", "top");
        }
    }
}
