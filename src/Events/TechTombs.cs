/*
 * Research adds Bonus1 as flat authority and Bonus2 as an authority modifier on "cemetery". It
 * then notifies, plays "ui_tech_buy" and calls AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechTombs : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;
        public float Bonus4;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);
            GC.AddImprovementBonusModifier("cemetery", "authority", Bonus2);
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
