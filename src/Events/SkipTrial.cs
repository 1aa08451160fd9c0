namespace Events
{
    /// <summary>
    /// Tells the player that a trial was skipped because a quest is unfinished; GameContext.SkipTrial
    /// fills in the names. Skipping the last trial ends the game on the final-fail score screen.
    /// </summary>
    public class SkipTrial : GameEventWithUtils
    {
        public string SkippedTrialName;
        public string IncompleteQuestName;
        public bool GameOver;

        public override void Begin()
        {
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("trial_skip_title", SkippedTrialName),
                LM.Get("trial_skip_text", SkippedTrialName, IncompleteQuestName), Global.GetUnhappyFresco(), "top");
            UI.AddCloseButton();
            UI.ShowDialog();
            if (GameOver)
                UI.ExecuteInQueue("ShowScoresFinalFail");
        }
    }
}
