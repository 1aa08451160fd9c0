/*
 * Research adds Bonus1 as flat food, then applies Bonus2 to "pasture" twice, once for production
 * and once for food. It then notifies, plays "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechPigBreeding : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "food", Bonus1);

            GC.AddImprovementBonusModifier("pasture", "production", Bonus2);
            GC.AddImprovementBonusModifier("pasture", "food", Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
