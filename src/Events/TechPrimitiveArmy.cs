/*
 * Research adds Bonus1 as flat army and Bonus2 army on "barraks", then runs the usual
 * notification, sound and AfterTech. After that it may start the "TutorialArmy" event.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechPrimitiveArmy : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "army", Bonus1);
            GC.AddImprovementBonusModifier("barraks", "army", Bonus2);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);
            // The tutorial starts only when its CanWeStart returns true, and only after AfterTech
            // has run.
            if (GC.Events["TutorialArmy"].CanWeStart())
            {
                GC.RunEvent("TutorialArmy");
            }
        }
    }
}
