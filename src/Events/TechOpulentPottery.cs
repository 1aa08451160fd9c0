/*
 * Research gives Bonus2 production on "workshop", Bonus3 luxury on a workshop improvement, and
 * Bonus1 as flat luxury. It then notifies, plays a sound and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechOpulentPottery : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;

        protected override void Research()
        {
            // With "micromanagement_construction" selected, Bonus3 targets "jewellery_workshop".
            // Otherwise it stacks onto "workshop" beside the production modifier. The flat luxury
            // bonus is applied last in both branches.
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                GC.AddImprovementBonusModifier("workshop", "production", Bonus2);
                GC.AddImprovementBonusModifier("jewellery_workshop", "luxury", Bonus3);
                Global.AddAbsoluteBonusFromTech(this, "luxury", Bonus1);
            }
            else
            {
                GC.AddImprovementBonusModifier("workshop", "production", Bonus2);
                GC.AddImprovementBonusModifier("workshop", "luxury", Bonus3);
                Global.AddAbsoluteBonusFromTech(this, "luxury", Bonus1);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
