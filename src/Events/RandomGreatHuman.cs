/*
 * Runs a one-turn positive event in which a great person appears at a worked cell and the player
 * chooses where that person goes. CanWeStart only lets the event start when a palace exists, and
 * it picks the target cell and the culture bonus. Begin opens a dialog whose buttons call ToPalace
 * or ToFree by name. If the player makes no choice, Step picks one of the two at random when the
 * duration runs out. Both outcomes set Duration to -1, post a notification that reopens the
 * matching result dialog, and remove the effect icon.
 */
using System.Linq;

namespace Events
{
    public class RandomGreatHuman : GameEvent
    {
        /// <summary>
        /// Only the cell id is stored; _targetCell resolves it through GC each time it is read.
        /// </summary>
        private string _targetCellId;

        private string _randomName;
        private int _cultureBonus;

        public RandomGreatHuman()
        {
        }

        /// <summary>
        /// Excluded from JSON, so only _targetCellId is persisted; assigning null stores a null id.
        /// </summary>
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
            var allCells = GameContext.Current.City.GetAllCells();
            // The palace cell is only a precondition: the event needs some city cell with a palace
            // task, but that cell is not the target.
            var cells = allCells.Where(x => x.FindTask("palace") != null).ToArray();
            if (cells.Length == 0)
            {
                return false;
            }

            // Targets are worked cells that do not already carry the task_ultimate_order_name
            // task.
            var cells2 = allCells.Where(x => x.WorkersCount > 0 && !x.HasTask("task_ultimate_order_name")).ToArray();
            if (cells2.Length == 0)
            {
                return false;
            }

            _targetCell = cells2.RandomElement();
            // The culture amount is captured at start, so the dialog and ToPalace use this value
            // even if production changes later.
            _cultureBonus = Global.GetCultureProductionByTurn();

            return true;
        }

        public override void Begin()
        {
            Duration = 1;

            // The name is a localization key; every dialog passes it through LM.Get.
            _randomName = Global.ArchitectNames.RandomElement();

            UI.MoveCameraTo(_targetCell, 1f);

            // The effect icon reopens the dialog by method name, so renaming ShowDialog breaks
            // that link.
            UI.AddEffect(this, "icon_noble", "menu_green", "ShowDialog", LM.Get("random_event_great_human_title"));

            // Текст
            PlaySoundInQueue(EventSoundType.Positive);
            ShowDialog();
        }

        public override void Step()
        {
            // A player choice sets Duration to -1, so this step reaches -2 and skips the automatic
            // pick; only an unanswered event hits 0.
            --Duration;
            
            if (Duration == 0)
            {
                // Range with int arguments excludes the upper bound, so index is 0 or 1 and
                // exactly one outcome runs.
                int index = UnityEngine.Random.Range(0, 2);
                if (index == 0)
                {
                    ToPalace();
                }
                if (index == 1)
                {
                    ToFree();
                }
            }
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("random_event_great_human_title"), LM.Get("random_event_great_human_text", LM.Get(_randomName), Duration), "nobles_man", "left");
            // Buttons call ToPalace and ToFree by name; the free option shows the fixed value 50,
            // the same number ShowResultFree displays.
            UI.AddButton(LM.Get("random_event_great_human_button_palace_title"), LM.Get("random_event_great_human_button_palace_text", _cultureBonus), "ToPalace");
            UI.AddButton(LM.Get("random_event_great_human_button_free_title"), LM.Get("random_event_great_human_button_free_text", 50), "ToFree");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("random_event_great_human_move_tooltip"), () => UI.MoveCameraTo(_targetCell, 1.5f));
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ToPalace()
        {
            Duration = -1;

            // The bonus is registered under the "events" category and keyed to this event.
            Global.AbsolutBonusSet(this, "culture", _cultureBonus, "events");

            UI.AddNotification(this, "icon_noble", "menu_gray", "ShowResultPalace", LM.Get("random_event_great_human_title"));

            ShowResultPalace();
            UI.DeleteEffect(this);
        }

        public void ToFree()
        {
            Duration = -1;

            UI.MoveCameraTo(_targetCell, 1f);

            // The task starts hidden and inactive, then fades in with a positive task sound.
            TaskTemplate.CreateTaskFrom<UltimateOrderTaskTemplate>(_targetCell, taskPar =>
            {
                taskPar.Visible = false;
                taskPar.Activated = false;

                PlaySoundInQueue(EventSoundType.TaskPositive);
                UI.FadeInTaskIcon(_targetCell, taskPar);
            }, false);

            UI.AddNotification(this, "icon_noble", "menu_gray", "ShowResultFree", LM.Get("random_event_great_human_title"));

            ShowResultFree();
            UI.DeleteEffect(this);
        }

        public void ShowResultPalace()
        {
            PlaySoundInQueue(EventSoundType.Positive);

            UI.CreateDialog(this, LM.Get("random_event_great_human_title"), LM.Get("random_event_great_human_result_palace", LM.Get(_randomName), _cultureBonus), "nobles_man", "left");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowResultFree()
        {
            PlaySoundInQueue(EventSoundType.Positive);

            UI.CreateDialog(this, LM.Get("random_event_great_human_title"), LM.Get("random_event_great_human_result_free", LM.Get(_randomName), 50), "nobles_man", "left");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
