/*
 * Research adds the truncated Bonus2 to decentralization, so 1.8 becomes 1, and adds Bonus1 to the
 * taxes modifier. It then notifies, plays "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechMagnificationOfLocalAuthority : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            GC.AddToDecentralization((int)Bonus2);
            Global.AddTaxesModifier(Bonus1);
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
