/*
 * Negative event that puts a corruption task on one worked, improved cell, but only once some cell
 * holds a palace task. CanWeStart chooses the cell and stores its ID, and Begin, IsEnded and the
 * dialog all read it back through _targetCell. The event ends after one Step or as soon as the
 * corruption task is gone from the cell.
 */
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomCorruption : GameEvent
    {
        /// <summary>
        /// Only the ID is kept, and each read resolves the cell again through GC.GetCell.
        /// </summary>
        [JsonIgnore]
        private CellContext _targetCell { get { return GC.GetCell(_targetCellId); } set { _targetCellId = value == null ? null : value.ID; } }
        private string _targetCellId;

        public RandomCorruption() {
        }

        public override bool Good() {
            return false;
        }

        public override bool CanWeStart() {
            var allCells = GameContext.Current.City.GetAllCells();
            // Without any palace task on the map, corruption cannot start.
            var hasCity = allCells.Any(x => x.FindTask("palace") != null);
            if (!hasCity) {
                return false;
            }
            // Eligible cells have workers and a last improvement, and hold no wonder task.
            var cells = allCells.Where(x => x.WorkersCount > 0 && x.GetLastImprovement() != null && x.GetWonderTask() == null).ToArray();
            if (cells.Length == 0) {
                return false;
            }
            _targetCell = cells.RandomElement();
            return true;
        }

        public override void Begin() {
            Duration = 1;
            UI.MoveCameraTo(_targetCell, 1f);
            // The second argument is a tenth of the max Maat cult cost, floored and at least 1.
            // For example, a cost of 45 gives floor(4.5) = 4, and a cost of 5 gives floor(0.5) =
            // 0, which is raised to 1.
            var corruptionTask = new CorruptionTaskTemplate(Global.GetCultureProductionByTurn(), Mathf.Max(1, Mathf.FloorToInt(0.1f * GC.GetMaxMaatCultCost())));
            TaskTemplate.CreateTaskFrom<CorruptionTaskTemplate>(corruptionTask, _targetCell, (task) => {
                    // The task starts hidden and inactive, then its icon is faded in. Unlike the
                    // antelope event, there is no check that the cell is explored.
                    task.Visible = false;
                    task.Activated = false;
                    this.PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    UI.FadeInTaskIcon(_targetCell, task);
                }
            );
            UI.AddEffect(this, "icon_noble", "menu_red", "ShowDialog", LM.Get("random_event_corruption_title"));
            this.PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();
        }

        public override void Step() {
            Duration--;
        }

        public override bool IsEnded() {
            // Ending early when the task has left the cell lets the event close before Duration
            // runs out. _targetCell must still resolve here, or HasTask is called on null.
            if (Duration <= 0 || !_targetCell.HasTask("task_corruption_name")) {
                return true;
            }
            return false;
        }

        public void ShowDialog() {
            UI.CreateDialog(this, LM.Get("random_event_corruption_title"), LM.Get("random_event_corruption_text", Duration), "nobility", "top", string.Empty);
            // This button moves the camera without the explored check used elsewhere.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => {
                UI.MoveCameraTo(_targetCell, 1f);
            });
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
