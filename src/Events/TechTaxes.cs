/*
 * Research adds Bonus2 as flat luxury and Bonus1 as a taxes modifier, then posts the notification.
 * In the "company_sandbox" mode it also sets the Globals event's "InefficiencyModifier" to 1 and
 * recomputes society cell resources, before the sound and AfterTech.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Events
{
    public class TechTaxes : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        protected override void Research()
        {
            Global.AddAbsoluteBonusFromTech(this, "luxury", Bonus2);
            Global.AddTaxesModifier(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            if (Global.GameParamSelected("company_sandbox"))
            {
                // The value is set before the loop, so every UpdateCellResources call below runs
                // after the change.
                GC.Events["Globals"].Set("InefficiencyModifier", 1f);
                
                // Only GC.Egypt cells that have a society whose ControlType is not Independent are
                // recomputed.
                CellContext[] cells = GC.Egypt.Cells.Values.Where(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent).ToArray();
        
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i].SocietyContext.UpdateCellResources(cells[i]);
                }
            }
            
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
