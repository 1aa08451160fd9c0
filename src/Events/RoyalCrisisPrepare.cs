/*
 * Counts down five turns before the royal crisis trial, with random events blocked and a
 * notification shown. Step starts RoyalCrisisDrought when one turn remains. If the trial is
 * skipped, Step ends the countdown at once, unblocks random events and removes the notification,
 * and Next then chains to RoyalCrisisTrial only when it is not skipped.
 */
using System.Collections.Generic;

namespace Events
{
    public class RoyalCrisisPrepare : GameEvent
    {
        public override void Begin()
        {
            Duration = 5;
            GC.Events["Globals"].Set("RandomEventsBlocked", true);
            UI.AddNotification(this, "icon_weapons", "menu_violet", string.Empty, LM.Get("trial_egypt_conquer_prepare_notification", 5), true);
        }

        public override void Step()
        {
            Duration--;
            if (GC.IsTrialSkipped())
            {
                GC.SkipTrial("trial_royal_crisis_title");
                Duration = 0;
                GC.Events["Globals"].Set("RandomEventsBlocked", false);
                UI.DeleteNotification(this);
            }
            else
            {
                // Duration is decremented first, so this fires on the fourth Step.
                if(Duration==1)
                    GC.RunEvent("RoyalCrisisDrought");
            }
        }

        public override List<string> Next()
        {
            if (GC.IsTrialSkipped())
                return new List<string>();
            else
                return new List<string>() {"RoyalCrisisTrial"};
        }
    }
}
