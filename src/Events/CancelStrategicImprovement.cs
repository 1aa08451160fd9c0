/*
 * Rolls back the first strategic improvement in the current cell whose upgrade is active, and does
 * nothing when there is none.
 */
using System.Linq;

namespace Events {
    public class CancelStrategicImprovement : GameEvent {
        public CancelStrategicImprovement() {
        }

        public override void End() {
            var upgrade = CurrentCell.StrategicImprovements.FirstOrDefault(x => x.UpgradeActivated);
            if (upgrade != null) {
                upgrade.CancelUpgradeLevel();
            }
        }
    }
}
