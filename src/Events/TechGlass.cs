/*
 * Research boosts workshops: Bonus1 always adds production to "workshop". Where Bonus2's luxury
 * modifier lands depends on "micromanagement_construction", and the usual notification, sound and
 * AfterTech follow.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechGlass : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            // When selected, luxury goes to the separate "jewellery_workshop" improvement.
            // Otherwise the plain "workshop" carries both the production and the luxury modifiers.
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                GC.AddImprovementBonusModifier("workshop", "production", Bonus1);
                GC.AddImprovementBonusModifier("jewellery_workshop", "luxury", Bonus2);
            }
            else
            {
                GC.AddImprovementBonusModifier("workshop", "production", Bonus1);
                GC.AddImprovementBonusModifier("workshop", "luxury", Bonus2);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
