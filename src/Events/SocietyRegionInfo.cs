/*
 * Shows a one-time dialog about the population-limit bonus from regions, using the fresco of the
 * society on the current cell, and does nothing when that cell has no society.
 */
using UnityEngine;

namespace Events
{
    public class SocietyRegionInfo : GameEvent
    {
        public override void Begin()
        {
            if (CurrentCell == null || !CurrentCell.HasSociety)
            {
                return;
            }
            
            UI.ShowDialog(
                LM.Get("event_society_region_info_title"),
                LM.Get("event_society_region_info_text", PopulationLimitFromRegions.BonusToLimit),
                CurrentCell.SocietyContext.FrescoId);      
        }
    }
}
