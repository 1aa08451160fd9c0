/*
 * Starts once every city cell is explored and the globals flag TutorialEgyptMapCompleted is unset.
 * It then runs TutorialUnblockEgyptMap and switches the map tooltip while it runs. When that flag
 * is set it ends and restores the turn button.
 */
using System;
using UnityEngine;

namespace Events
{
    public class TutorialCityMapExplored : GameEvent
    {
        public TutorialCityMapExplored()
        {
        }

        public override bool CanWeStart()
        {
            return GC.City.GetAllCells().TrueForAll(x => x.IsExplored)
                && !GC.Events["globals"].Get<bool>("TutorialEgyptMapCompleted");
        }

        public override void Begin()
        {
            UI.ExecuteInQueue("Begin2");
        }
        public void Begin2()
        {
            GC.RunEvent("TutorialUnblockEgyptMap");
            // In tutorial mode the turn button stays locked and the map tooltip stays fixed until
            // End undoes both.
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.SetTurnButtonTextKey(LM.Get("tutorial_switch_map_end_turn"));
                UI.SetTurnButtonLocked(true);
                UI.SetTooltip("map", LM.Get("tutorial_egypt_map_tooltip"));
                UI.SetTooltipLocked("map", true);
            }
        }
        public override void Update()
        {
            // The tooltip text depends on which map is current and is recomputed on each Update.
            if (GC.IsCurrentContextCityMap())
            {
                UI.SetTooltip("map", LM.Get("tutorial_egypt_map_tooltip"));
            }
            else
            {
                UI.SetTooltip("map", LM.Get("tutorial_city_map_tooltip"));
            }
        }
        public override bool IsEnded()
        {
            return GC.Events["globals"].Get<bool>("TutorialEgyptMapCompleted");
        }
        public override void End()
        {
            UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
            UI.SetTurnButtonLocked(false);
            UI.SetTooltipLocked("map", false);
        }
    }
}
