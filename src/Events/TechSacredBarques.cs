/*
 * Research raises authority productivity by Bonus1 on every "h_highlands" cell of GC.City, then
 * notifies and calls AfterTech.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Events
{
    public class TechSacredBarques : TechEvent
    {
        public float Bonus1;

        protected override void Research()
        {
            // The filter is turned into an array first, so only cells present now are changed.
            // Highlands cells added later get nothing from this tech.
            CellContext[] cells = GC.City.Cells.Values.Where(x => x.CellLandscape.ID == "h_highlands").ToArray();
            
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].CellResources["authority"].Productivity += Bonus1;
            }
            
            
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog", LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name);
            SS.PlayImmediately("ui_tech_buy");
            AfterTech(techId);            
        }
    }
}
