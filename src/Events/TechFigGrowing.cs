/*
 * Applies the effects of a researched tech: a flat food bonus and per-improvement modifiers, then
 * a notification, a sound and AfterTech. Which improvements are affected depends on the
 * "micromanagement_construction" game parameter.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechFigGrowing : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            // With the parameter selected, gardens also get the Bonus2 food modifier. Without it,
            // only grain and flax fields do.
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddAbsoluteBonusFromTech(this, "food", Bonus1);

                // The one value Bonus2 is used for food on grain fields and for production on flax
                // fields.
                GC.AddImprovementBonusModifier("field_grain", "food", Bonus2);
                GC.AddImprovementBonusModifier("field_flax", "production", Bonus2);
                GC.AddImprovementBonusModifier("garden", "food", Bonus2);
            }
            else
            {
                Global.AddAbsoluteBonusFromTech(this, "food", Bonus1);

                GC.AddImprovementBonusModifier("field_grain", "food", Bonus2);
                GC.AddImprovementBonusModifier("field_flax", "production", Bonus2);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
