/*
 * Research lowers WorshipDiscount.AddModifier by Bonus1 on each cult in GC.Cults, then notifies,
 * plays "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Events
{
    public class TechTheriocephalicDivineImages : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            foreach (KeyValuePair<string, CultContext> pair in GC.Cults)
            {
                // The value is subtracted, so a Bonus1 of 0.1 moves each AddModifier down by 0.1.
                pair.Value.WorshipDiscount.AddModifier -= Bonus1;
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
