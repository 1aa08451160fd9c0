/*
 * Announces that the enemy union has broken, choosing the dialog text from Reason and naming the
 * leader through LeaderCultName.
 */
namespace Events {
    public class EnemyUnionBroken : GameEvent {
        /// <summary>
        /// Both public fields are read in Begin, so whoever raises this event must fill them before
        /// it begins.
        /// </summary>
        public string LeaderCultName;
        public SocietyController.BreakUnionReason Reason;
        
        public EnemyUnionBroken() {
        }

        public override bool Good() {
            return true;
        }

        public override void Begin() {
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
            string resultText = LocalizationManager.Get("event_break_enemy_union_broken_result_text",
                                                        LeaderCultName);
            string baseText = string.Empty;
            // Each known reason wraps resultText in its own message. LeaderDestroyed and
            // LeaderBecomeFriendly also pass the leader name ahead of it. Any other Reason value
            // leaves baseText as an empty string.
            switch (Reason) {
                case SocietyController.BreakUnionReason.BreakUnionTask:
                    baseText = LocalizationManager.Get("event_break_enemy_union_broken_text", resultText);
                    break;
                case SocietyController.BreakUnionReason.LeaderDestroyed:
                    baseText = LocalizationManager.Get("event_break_enemy_union_leader_destroyed_text",
                                                       LeaderCultName, resultText);
                    break;
                case SocietyController.BreakUnionReason.LeaderBecomeFriendly:
                    baseText = LocalizationManager.Get("event_break_enemy_union_leader_friendly_text", LeaderCultName,
                                                       resultText);
                    break;
            }
            // Unlike the other union events, this dialog is created with null as its first
            // argument instead of this.
            EventDialogController.CreateDialog(null, LocalizationManager.Get("event_break_enemy_union_header"),
                                               baseText, "happy-4");
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }
    }
}
