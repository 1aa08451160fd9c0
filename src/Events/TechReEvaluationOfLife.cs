/*
 * Research adds two flat bonuses from this tech, Bonus1 to culture and Bonus2 to authority. It
 * then posts the research notification, plays "ui_tech_buy" and calls AfterTech(techId).
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechReEvaluationOfLife : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus2);
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
