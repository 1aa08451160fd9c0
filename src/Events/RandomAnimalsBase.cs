/*
 * Base for random animal events. It keeps one chosen map cell, stored as its ID, and gives
 * subclasses a shared dialog with a button that moves the camera to that cell.
 */
using Newtonsoft.Json;

namespace Events
{
    public class RandomAnimalsBase : GameEvent
    {
        /// <summary>
        /// JsonIgnore keeps this property out of serialization. Each read looks the cell up again
        /// through GC.GetCell(_cellId), and assigning null clears the ID.
        /// </summary>
        [JsonIgnore]
        protected CellContext _selectedCell { get { return GC.GetCell(_cellId); } set { _cellId = value == null ? null : value.ID; } }
        protected string _cellId;

        public RandomAnimalsBase() {

        }

        /// <summary>
        /// Appends the turns-left string for one turn to the message. The find button names
        /// MoveCameraTo as a string, so that method's name must stay in step with it.
        /// </summary>
        public void ShowDialogForRandomEvent(string header, string message, string calsatroId) {
            UI.CreateDialog(this, header, message + Global.GetTurnsLeftString(1), calsatroId, "top", string.Empty);
            UI.AddButton(LM.Get("ui_random_animal_find"), LM.Get("ui_random_animal_find_tooltop"), "MoveCameraTo");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void MoveCameraTo() {
            // Does nothing when no cell is selected or the cell is unexplored.
            if (!(_selectedCell != null && _selectedCell.IsExplored)) {
                return;
            }
            UI.MoveCameraTo(_selectedCell, 1f);
        }
    }
}
