/*
 * Research adds Bonus1 as flat authority and passes a rounded Bonus2 to Global.AddMummyKillBonus.
 * The usual notification, sound and AfterTech follow.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechLocalCultDevelopment : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);
            // Mathf.RoundToInt rounds to the nearest integer, with halves going to the even one:
            // 2.6 gives 3 and 2.5 gives 2.
            Global.AddMummyKillBonus(Mathf.RoundToInt(Bonus2));
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
