/*
 * Research gives "workshop" a Bonus1 production modifier, and a Bonus2 luxury modifier on an
 * improvement picked by "micromanagement_construction". It then posts the notification, plays
 * "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechPotteryWheel : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            // When selected, the luxury modifier goes to "jewellery_workshop". When unselected,
            // "workshop" receives both modifiers.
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
