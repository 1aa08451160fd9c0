/*
 * Research raises GC.PopulationLimit directly by the truncated Bonus1, then notifies and calls
 * AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechPermanentSettlements : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            // Truncation drops the fraction, so 4.9 adds 4.
            GC.PopulationLimit += (int)Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
