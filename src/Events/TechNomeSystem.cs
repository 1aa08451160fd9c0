/*
 * Research adds Bonus1 to the global taxes modifier. It then posts the research notification,
 * plays "ui_tech_buy" and calls AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechNomeSystem : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            Global.AddTaxesModifier(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
