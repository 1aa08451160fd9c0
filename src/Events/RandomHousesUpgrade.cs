/*
 * Adds one unit of base capacity to a random worked cell on the current map and reports it in a
 * dialog with a camera button.
 */
using System.Linq;

namespace Events
{
    public class RandomHousesUpgrade : GameEvent
    {
        private string _targetCellId;

        private bool _isCity;

        public RandomHousesUpgrade()
        {
        }

        [Newtonsoft.Json.JsonIgnore]
        private CellContext _targetCell
        {
            get { return GC.GetCell(_targetCellId); }
            set { _targetCellId = value == null ? null : value.ID; }
        }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // This uses whichever map is current, not always the city, so the event can fire on
            // either map.
            MapContext mapContext = GC.GetCurrentMapContext();

            // Ищем все клетки с работником.
            CellContext[] cells = mapContext.Cells.Values.Where(x => x.WorkersCount > 0).ToArray();

            if (cells.Length == 0)
            {
                return false;
            }
            // Selects the dialog text: the city key when the map is named "city", the egypt key
            // otherwise.
            _isCity = mapContext.Name == "city";
            // Рандомим
            _targetCell = cells.RandomElement();

            return true;
        }

        public override void Begin()
        {
            Duration = 1;

            UI.MoveCameraTo(_targetCell, 1.5f);

            // Добавить труда!
            _targetCell.BaseCapacity += 1;

            PlaySoundInQueue(EventSoundType.Positive);
            UI.AddNotification(this, "icon_multistory_house", "menu_green", "ShowDialog", LM.Get("random_houses_upgrade_title"));

            ShowDialog();
        }

        public void ShowDialog()
        {
            string key = _isCity ? "random_houses_upgrade_city_text" : "random_houses_upgrade_egypt_text";
            // The value 1 passed to the text matches the capacity increase made in Begin.
            UI.CreateDialog(this, LM.Get("random_houses_upgrade_title"), LM.Get(key, 1),
                            "happy-4", "top");

            // Lets the player move the camera back to the upgraded cell.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => UI.MoveCameraTo(_targetCell, 1f));
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
