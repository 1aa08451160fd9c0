/*
 * Research adds Bonus1 as flat authority and shifts decentralization by Bonus2, then notifies and
 * calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechRegionalNecropolises : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);
            // The int cast truncates toward zero, so 1.6 adds 1.
            GC.AddToDecentralization((int)Bonus2);
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
