/*
 * On research, adds Bonus1 as flat culture. Outside micromanaged construction it also raises the
 * population limit by Bonus2, then notifies and finishes with AfterTech.
 */
using UnityEngine;
using System;

namespace Events
{
    public class TechFirstLaws : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);
            // When "micromanagement_construction" is selected, Bonus2 has no effect here.
            if (!Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddPopulationLimitModifierFromTeches(Bonus2);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
