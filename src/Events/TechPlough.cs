/*
 * Research applies the single value Bonus2 as four improvement modifiers. These are food on grain
 * fields, production on flax fields, and both production and food on pastures. It then notifies,
 * plays "ui_tech_buy" and calls AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechPlough : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            GC.AddImprovementBonusModifier("field_grain", "food", Bonus2);
            GC.AddImprovementBonusModifier("field_flax", "production", Bonus2);
            GC.AddImprovementBonusModifier("pasture", "production", Bonus2);
            GC.AddImprovementBonusModifier("pasture", "food", Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
