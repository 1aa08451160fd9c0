/*
 * Research adds flat Bonus1 production and Bonus2 luxury, then Bonus3 production on "workshop". It
 * also adds a Bonus4 luxury modifier whose improvement depends on "micromanagement_construction".
 * The notification, sound and AfterTech follow.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechWorkshops : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;
        public float Bonus4;

        protected override void Research()
        {
            // When selected, Bonus4 goes to "jewellery_workshop". Otherwise "workshop" takes both
            // the Bonus3 and the Bonus4 modifiers. The two flat bonuses are applied the same way
            // in both branches.
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddAbsoluteBonusFromTech(this, "production", Bonus1);
                Global.AddAbsoluteBonusFromTech(this, "luxury", Bonus2);
                GC.AddImprovementBonusModifier("workshop", "production", Bonus3);
                GC.AddImprovementBonusModifier("jewellery_workshop", "luxury", Bonus4);
            }
            else
            {
                Global.AddAbsoluteBonusFromTech(this, "production", Bonus1);
                Global.AddAbsoluteBonusFromTech(this, "luxury", Bonus2);
                GC.AddImprovementBonusModifier("workshop", "production", Bonus3);
                GC.AddImprovementBonusModifier("workshop", "luxury", Bonus4);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
