/*
 * Never-ending timer that tries to launch NewMummyAttack every 10 to 15 steps, spending one Seth
 * protection instead while any is left.
 */
using UnityEngine;

namespace Events {
  public class MummiesSpawner : GameEvent {
    private int _nextSpawn;

    public override void Begin() {
      // Integer Random.Range excludes its upper bound, so the first attempt comes 20 to 25 steps
      // after Begin and later ones come 10 to 15 steps apart.
      _nextSpawn = 10 + GenerateNextTurn();
    }

    private int GenerateNextTurn() {
      return Random.Range(10, 16);
    }

    public override void Step() {
      _nextSpawn--;

      if (_nextSpawn == 0) {
        if (GC.Events["NewMummyAttack"].CanWeStart()) {
          if (GC.SethProtectAmount > 0) {
            Debug.LogWarning("Seth protection activated");
            UI.ExecuteInQueue("ActivateSethProtection"); //Из-за многопоточности нельзя дергать глобал эффекты.
          } else {
            GC.RunEvent("NewMummyAttack");
          }
        }

        // The timer is rearmed even when NewMummyAttack could not start, so a failed attempt just
        // waits for the next window.
        _nextSpawn = GenerateNextTurn();
      }
    }

    public void ActivateSethProtection() {
      Global.AddSethProtects(-1);
      PlaySoundInQueue(EventSoundType.Positive);
      UI.ShowDialog(LM.Get("cult_seth_event_protect_activated_title"), LM.Get("cult_seth_event_protect_activated_text", 1), "cult_seth", "left");
    }

    public override bool IsEnded() {
      return false;
    }
  }
}
