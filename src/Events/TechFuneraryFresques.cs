/*
 * Research grants Bonus1 as a flat authority bonus, then notifies, plays "ui_tech_buy" and calls
 * AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechFuneraryFresques : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);

            // The title is LM.Get("ui_tech_explored_title") followed directly by the tech's Name,
            // with no separator added.
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
