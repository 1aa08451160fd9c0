/*
 * Research passes Bonus1 to Global.AddWonderBonusModifier with the flag set to true. It then
 * notifies, plays "ui_tech_buy" and calls AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechMummificationProcedure : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            Global.AddWonderBonusModifier(Bonus1, true);
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
