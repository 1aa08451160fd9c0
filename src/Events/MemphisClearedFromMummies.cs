/*
 * From turn 2, once no city cell has mummies, clears the mummies and mummy task from ED03 and
 * makes its society controlled, which is the state NewMummyAttack checks before attacking the
 * Egypt map.
 */
using System.Linq;

namespace Events {
  public class MemphisClearedFromMummies : GameEvent {
    public override bool CanWeStart() {
      if (GC.Turn < 2) {
        return false;
      }
      return GC.City.Cells.Values.All(c => c.MummiesCount == 0);
    }

    public override void Begin() {
      CellContext cell = GC.Egypt.Cells["ED03"];
      cell.MummiesCount = 0;
      cell.CancelTask(cell.FindTask("task_mummy_name"));
      cell.SocietyContext.ControlType = SocietyControlType.Controlled;
    }
  }
}
