/*
 * When the event ends, it raises one strategic improvement on a random society cell by a level. It
 * then applies that improvement's bonuses to the cell's society-creation task prices and raises
 * the development level of every strategic resource task on the cell. Nubian societies may only
 * upgrade temples or pastures, and other races may also upgrade cultivated land or settlements.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
    public class RandomStrategicImprovementUpgrade : GameEvent
    {
        [JsonIgnore]
        private CellContext _targetCell { get { return GC.GetCell(_targetCellId); } set { _targetCellId = value == null ? null : value.ID; } }
        private string _targetCellId;
        private readonly string[] _nubianImprovements = { "temples", "pastures" };
        private readonly string[] _societyImprovements = { "temples", "pastures", "cultivated_land", "settlements" };

        public RandomStrategicImprovementUpgrade() {
        }

        public override bool Good() {
            return true;
        }

        /// <summary>
        /// All the work happens in End, not in Begin.
        /// </summary>
        public override void End() {
            var societyCells = GC.Egypt.GetAllCells().Where(x => x.HasSociety).ToArray();
            // With no society cells, or no upgradable improvement on the chosen cell, nothing
            // changes.
            if (societyCells.Length == 0) {
                return;
            }
            _targetCell = societyCells.RandomElement();
            var society = GC.Societies[_targetCell.SocietyId];
            var canUpgraded = society.RaceId == "nubian" ? _nubianImprovements : _societyImprovements;
            var improvements = _targetCell.StrategicImprovements.Where(x => canUpgraded.Contains(x.Id)).ToArray();
            if (improvements.Length <= 0) {
                return;
            }
            var improvement = improvements.RandomElement();
            improvement.Level += 1;
            // Temple bonuses are added to the price and to the additive modifier.
            if (improvement.Id == "temples" || improvement.Id == "administration") {
                var task = _targetCell.FindTask(CreateSocietyTaskTemplate.TaskName);
                if (task != null) {
                    foreach (var item in improvement.Bonus) {
                        if (!task.PriceModifiers.ContainsKey(item.Key)) {
                            task.PriceModifiers.Add(item.Key, new TaskPriceModifiers());
                        }
                        // A missing modifier entry is created first, so this line always finds
                        // one.
                        task.PriceModifiers[item.Key].AddModifier += item.Value;
                        task.Prices[item.Key] += item.Value;
                    }
                }
            }
            else {
                var task = _targetCell.FindTask(CreateSocietyTaskTemplate.TaskName);
                if (task != null) {
                    foreach (var item in improvement.Bonus) {
                        if (!task.PriceModifiers.ContainsKey(item.Key)) {
                            task.PriceModifiers.Add(item.Key, new TaskPriceModifiers());
                        }
                        // Other bonuses are applied as percentages. For example, a bonus of 10
                        // turns a price of 200 into 200 × 1.1 = 220 and multiplies the modifier by
                        // 1.1.
                        task.PriceModifiers[item.Key].MultiplyModifier *= (1.0f + 0.01f * item.Value);
                        task.Prices[item.Key] *= (1.0f + 0.01f * item.Value);
                    }
                }
            }
            // Every strategic resource task assigned to the cell gains one development level,
            // whichever improvement was upgraded.
            var cellTasks = _targetCell.AssignedTasks.Where(x => x.IsStrategicResource).ToArray();
            for (var i = 0; i < cellTasks.Length; i++) {
                cellTasks[i].DevelopmentLevel += 1;
            }
        }

        public void MoveTo() {
            // Leaves the camera where it is for an unexplored cell.
            if (!_targetCell.IsExplored) {
                return;
            }
            UI.MoveCameraTo(_targetCell, 1f);
        }
    }
}
