/*
 * Unlocks the map button, reports an "Unlock egypt" analytics event, and adds two notifications,
 * one for the map dialog and one for the regions dialog. When the company_sandbox parameter is
 * selected, it also sets is_hierakonpolis_united and makes the society on ED03 Controlled. Both
 * dialogs offer DisableTutorial only in tutorial mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Analytics.Experimental;

namespace Events
{
    public class TutorialUnblockEgyptMap : GameEventWithUtils
    {
        public TutorialUnblockEgyptMap()
        {
        }

        public override void Begin()
        {
            UI.UnlockButton("map");
            // The turn number is the event's only parameter.
            AnalyticsEvent.Custom("Unlock egypt", new Dictionary<string, object>() { { "turn", GC.Turn } });
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog1", LM.Get("tutorial_egypt_map_title"), true);
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog2", LM.Get("tutorial_egypt_regions_title"), true);

            if(Global.GameParamSelected("company_sandbox"))
            {
                GC.Events["globals"].Set("is_hierakonpolis_united", true);
                
                var capitalCell = GC.Egypt.Cells["ED03"];
                // Only a cell that has a society is changed, and its resources are recomputed
                // after the control type is set.
                if(capitalCell.HasSociety)
                {
                    capitalCell.SocietyContext.ControlType = SocietyControlType.Controlled;
                    capitalCell.SocietyContext.UpdateCellResources(capitalCell);
                }
            }
        }

        public void ShowDialog1()
        {
            UI.CreateDialog(this, LM.Get("tutorial_egypt_map_title"), LM.Get("tutorial_egypt_map_text"),
                            "chief_teaches", "top", string.Empty);
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial", true, false);
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowDialog2()
        {
            UI.CreateDialog(this, LM.Get("tutorial_egypt_regions_title"), LM.Get("tutorial_egypt_regions_text"),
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
