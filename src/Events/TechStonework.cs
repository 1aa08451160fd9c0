/*
 * Research adds two improvement modifiers, Bonus1 authority on "temple" and Bonus2 culture on
 * "palace". It then posts the research notification, plays "ui_tech_buy" and calls
 * AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechStonework : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            GC.AddImprovementBonusModifier("temple", "authority", Bonus1);
            GC.AddImprovementBonusModifier("palace", "culture", Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
