/*
 * Starts the lead-in to the drought trial. Begin sets a five-step Duration, sets the global
 * RandomEventsBlocked flag, runs the Drying event and picks an icon from the selected starting
 * spirits bonus. Step counts down and posts one notification.
 */
using System;

namespace Events
{
    public class PrepareDrought : GameEvent
    {
        string _iconId;
        
        public PrepareDrought() : base()
        {
        }

        public override void Begin()
        {
            Duration = 5;
            GC.Events["Globals"].Set("RandomEventsBlocked", true);
            GC.RunEvent("Drying");
            // These are separate ifs, so if several bonuses are selected the last matching one
            // wins. If none is selected, _iconId stays null.
            if (GC.Bonuses["start_spirits_frendly"].Selected)
            {
                _iconId = "sword";
            }
            if (GC.Bonuses["start_spirits_evil"].Selected)
            {
                _iconId = "luxury";
            }
            if (GC.Bonuses["start_spirits_neutral"].Selected)
            {
                _iconId = "hammer";
            }
        }
        
        public override void Step()
        {
            Duration--;
            // Duration starts at 5, so it equals 4 only after the first Step, and the notification
            // is posted once.
            if (Duration == 4)
            {
                UI.AddNotification(this, "icon_serpent", "menu_violet", string.Empty, LM.Get("trial_first_intermediate_period_prepare_notification", 5, _iconId), true);
            }
        }
    }
}
