/*
 * Research applies Bonus2 as two improvement modifiers, food on "field_grain" and production on
 * "field_flax". The notification, sound and AfterTech follow, with no game-parameter branching.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechIrrigation : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            GC.AddImprovementBonusModifier("field_grain", "food", Bonus2);
            GC.AddImprovementBonusModifier("field_flax", "production", Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
