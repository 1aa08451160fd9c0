/*
 * Research adds Bonus1 as flat production plus three improvement modifiers. These are Bonus2
 * production on "workshop", Bonus4 army on "barraks", and Bonus3 luxury, whose target depends on
 * "micromanagement_construction". The notification, sound and AfterTech follow.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechMetalworking : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;
        public float Bonus4;

        protected override void Research()
        {
            // When selected, Bonus3 goes to "jewellery_workshop". Otherwise the same "workshop"
            // entry gets both the Bonus2 production and the Bonus3 luxury modifiers. The flat
            // bonus and the "barraks" modifier are identical in both branches.
            if (Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddAbsoluteBonusFromTech(this, "production", Bonus1);
                GC.AddImprovementBonusModifier("workshop", "production", Bonus2);
                GC.AddImprovementBonusModifier("jewellery_workshop", "luxury", Bonus3);
                GC.AddImprovementBonusModifier("barraks", "army", Bonus4);
            }
            else
            {
                Global.AddAbsoluteBonusFromTech(this, "production", Bonus1);
                GC.AddImprovementBonusModifier("workshop", "production", Bonus2);
                GC.AddImprovementBonusModifier("workshop", "luxury", Bonus3);
                GC.AddImprovementBonusModifier("barraks", "army", Bonus4);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
