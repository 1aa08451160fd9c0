/*
 * Research passes Bonus1 to the workers discount modifier and Bonus2 to the barracks discount
 * modifier. It then posts the research notification, plays "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechMedicine : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddWorkersDiscountModifier(Bonus1);
            Global.AddBarracksDiscountModifier(Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
