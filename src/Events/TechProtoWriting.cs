/*
 * Research grants Bonus1 as flat culture from this tech. It then raises the research notification,
 * plays "ui_tech_buy" and calls AfterTech(techId) last.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechProtoWriting : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
