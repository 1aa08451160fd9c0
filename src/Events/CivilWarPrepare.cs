/*
 * Starts the civil war trial after a five-step countdown, or skips the trial at once.
 */
using System.Collections.Generic;

namespace Events
{
    /// <summary>
    /// Prepear to civil war.
    /// </summary>
    public class CivilWarPrepare : GameEvent
    {
        public override void Begin()
        {
            // Skip trial?
            if (GC.IsTrialSkipped())
            {
                GC.SkipTrial("trial_civil_war_title");
                // Duration 0 leaves no countdown when the trial is skipped.
                Duration = 0;
            }
            else
            {
                Duration = 5;
                UI.AddNotification(this, "icon_fist", "menu_violet", string.Empty, LM.Get("trial_civil_war_prepare_notification", Duration));
            }
        }

        public override void Step()
        {
            Duration--;
        }

        public override List<string> Next()
        {
            // A skipped trial yields no follow-up events; otherwise CivilWarSeparatism and
            // CivilWarSeparatismGrowth come next.
            if (GC.IsTrialSkipped()) return new List<string>();
            return new List<string>() { "CivilWarSeparatism", "CivilWarSeparatismGrowth" };
        }
    }
}
