/*
 * Research shifts decentralization by Bonus2 and adds Bonus1 as a taxes modifier, then notifies
 * and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechHereditaryBureaucracy : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;

        protected override void Research()
        {
            // The cast truncates toward zero, so a Bonus2 of 2.9 adds 2 and -1.5 adds -1.
            GC.AddToDecentralization((int)Bonus2);
            Global.AddTaxesModifier(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
