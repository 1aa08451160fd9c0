/*
 * Never ends. On each Update it cancels every expedition task in a cell that has unrest, or that
 * holds an independent society not friendly to the player.
 */
using System.Linq;

namespace Events {
    public class ExpeditionManager : GameEvent {
        public ExpeditionManager() {
        }
        
        public override bool IsEnded() {
            return false;
        }
        
        public override void Update() {
            var emptyCells = GC.Egypt.Cells.Values.Where(x => x.HasTask("StrategicResourcesExpedition"));
            foreach (var cell in emptyCells) {
                // && binds tighter than ||, so unrest alone is enough to cancel the expedition.
                if (cell.HasSociety
                    && cell.SocietyContext.ControlType == SocietyControlType.Independent
                    && cell.SocietyContext.PlayerRelationship().RelationshipId != "friendly"
                    || (cell.HasTask(UnrestTaskTemplate.TaskName))) {
                    cell.CancelTask(cell.FindTask("StrategicResourcesExpedition"), true, true);
                }
            }
        }
    }
}
