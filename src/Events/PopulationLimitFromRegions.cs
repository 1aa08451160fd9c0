/*
 * Adds one to the population limit for each Egypt cell other than ED03 whose society is not
 * independent.
 */
using System.Linq;

namespace Events {
  public class PopulationLimitFromRegions : GameEvent {
    private int _curLimit;
    private int _oldLimit;
    public static readonly int BonusToLimit = 1;

    public override bool IsEnded() {
      return false;
    }

    public override void Update() {
      _curLimit = GC.Egypt.Cells.Values.Count(x => x.ID != "ED03" && x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent);

      // Only the change is applied, so other contributions to the limit are kept. For example, a
      // limit of 10 with an old count of 2 and a new count of 3 becomes 11.
      if (_curLimit != _oldLimit) {
        int newLimit = GC.PopulationLimit;
        newLimit -= _oldLimit;
        newLimit += _curLimit;
        GC.PopulationLimit = newLimit;
        _oldLimit = _curLimit;
      }
    }
  }
}
