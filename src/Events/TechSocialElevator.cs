/*
 * Research shifts decentralization by the truncated Bonus2, so 2.5 becomes 2, and adds Bonus1 as
 * flat culture. It then notifies, plays "ui_tech_buy" and calls AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechSocialElevator : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            GC.AddToDecentralization((int)Bonus2);
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
