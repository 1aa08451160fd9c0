/*
 * While QuestAssimilation runs, adds a random 50 to 99 assimilated settlers to it, capped at what
 * the quest still needs, and reports the number in a dialog.
 */
using UnityEngine;

namespace Events {
  public class NewSettlers : GameEvent {
    public override bool CanWeStart() {
      return GC.Events["QuestAssimilation"].IsRun;
    }

    public override void Begin() {
      PlaySoundInQueue(EventSoundType.Popup);
      QuestAssimilation quest = (GC.Events["QuestAssimilation"] as QuestAssimilation);

      int left = quest.GetTargetAmoun() - quest.AssimilatedAmount;
      // Example: a target of 500 with 460 already assimilated leaves 40, so at most 40 are added.
      int assimilation = Mathf.Min(Random.Range(50, 100), left);
      quest.AssimilatedAmount += assimilation;

      string header = LM.Get("event_new_settlers_header");
      string text = LM.Get("event_new_settlers_text", assimilation);
      UI.CreateDialog(this, header, text, "colonization_by_water", "top");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }
  }
}
