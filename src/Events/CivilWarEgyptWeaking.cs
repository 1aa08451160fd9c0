/*
 * Opens the civil-war weakening dialog after calling SocietyController's CancelAllPlayerAttacks
 * with a predicate that returns false for every cell ID. It also sets the
 * CivilWar_DisableWarActions flag on the globals event and queues a negative sound.
 */
namespace Events
{
    public class CivilWarEgyptWeaking : GameEvent
    {
        public override void Begin()
        {
            string raidAttackCancel = string.Empty;
            // The cancel notice goes into the text only when the call returns true; otherwise an
            // empty string fills that slot.
            if (CancelAllPlayerAttacks())
                raidAttackCancel = LM.Get("trial_civil_war_egypt_weaking_attack_canceled");

            string raidAttackDebuff = string.Empty;

            (GC.Events["globals"] as Globals).CivilWar_DisableWarActions = true;

            // Play sound
            PlaySoundInQueue(EventSoundType.Negative, true);

            UI.CreateDialog(this, LM.Get("trial_civil_war_egypt_weaking_title"),
                LM.Get("trial_civil_war_egypt_weaking_text", raidAttackCancel, raidAttackDebuff),
                "unhappy-4", "top");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        private bool CancelAllPlayerAttacks()
        {
            return SocietyController.Instance.CancelAllPlayerAttacks(cellId => false);
        }
    }
}
