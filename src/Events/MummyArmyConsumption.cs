/*
 * Keeps an army source named after this event. On every Update it sets that source's consumption
 * to the summed per-turn army losses of all explored city and Egypt cells that have an active
 * mummy attack task.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Events {
  public class MummyArmyConsumption : GameEvent {

    [JsonIgnore]
    private SourceContext _armyFromMummies {
      get { return GC.ResourcesContext["army"].GetSourceById(ModelID); }
    }

    public override void Begin() {
      GC.ResourcesContext["army"].AddSource(new Source(ModelID, "events"));
    }

    public override void Update() {
      int totalArmyLostsPerTurn = 0;

      totalArmyLostsPerTurn += SumArmyLosts(GC.City.Cells.Values.Where(c => CellMatch(c)).ToArray());
      totalArmyLostsPerTurn += SumArmyLosts(GC.Egypt.Cells.Values.Where(c => CellMatch(c)).ToArray());

      // The value is overwritten, not added to, so the drain follows the current attacks and drops
      // to 0 when no cell matches.
      _armyFromMummies.Consumption = totalArmyLostsPerTurn;
    }

    private int SumArmyLosts(CellContext[] cells) {
      int totalArmyLostsPerTurn = 0;

      for (int i = 0; i < cells.Length; i++)
        totalArmyLostsPerTurn += MummyTaskTemplate.GetArmyLostsPerTurn(cells[i].MummiesCount);

      return totalArmyLostsPerTurn;
    }

    private bool CellMatch(CellContext cell) {
      return cell.IsExplored && cell.HasTask("task_mummy_attack_name");
    }

    public override bool IsEnded() {
      return false;
    }
  }
}
