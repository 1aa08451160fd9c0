/*
 * Research applies effects that depend on the game parameter. With "micromanagement_construction"
 * selected, Bonus1 and Bonus2 go to the workers and barracks discounts; otherwise Bonus1 raises
 * the population limit. The notification, sound and AfterTech follow in either case.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechGardens : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddWorkersDiscountModifier(Bonus1);
                Global.AddBarracksDiscountModifier(Bonus2);
            }
            else
            {
                Global.AddPopulationLimitModifierFromTeches(Bonus1);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
