/*
 * Research writes straight into Global.GlobalsEvent.CultDurationBonus rather than going through a
 * helper, then notifies and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechMastabas : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            // Bonus1 is truncated before it is added, so 3.7 adds 3.
            Global.GlobalsEvent.CultDurationBonus += (int)Bonus1;
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
