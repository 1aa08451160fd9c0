/*
 * Three end-of-trial events: the fail and success events each queue a UI routine that shows the
 * final scores. The warning event plays a popup sound and opens a dialog that has one close
 * button.
 */
namespace Events
{
    public class LastTrialFail : GameEventWithUtils
    {
        public LastTrialFail() : base()
        {
        }
        
        public override void Begin()
        {
            // The routine is chosen by a string, so this name must match the one the UI queue
            // expects.
            UI.ExecuteInQueue("ShowScoresFinalFail");
        }
    }

    public class LastTrialSuccess : GameEventWithUtils
    {
        public LastTrialSuccess() : base()
        {
        }
        
        public override void Begin()
        {
            // This uses the same queued-routine mechanism as the fail event, with the win routine
            // name.
            UI.ExecuteInQueue("ShowScoresWin");
        }
    }
    
    public class LastTrialWarning : GameEvent
    {
        public LastTrialWarning() : base()
        {
        }
        
        public override void Begin()
        {
            // The sound is queued before the dialog is built, so it plays with the popup.
            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("event_last_trial_warning_title", 10), LM.Get("event_last_trial_warning_text", 10), "last_trial", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
