/*
 * Offers an upgrade choice for an existing improvement on a random city cell. CanWeStart finds
 * cells holding a listed improvement that has no upgrade yet, picks one cell at random and records
 * its first qualifying improvement. Begin resolves a workshop into one of two workshop kinds and
 * creates a selection task from the matching _data entry. It then starts, through the UI queue, a
 * coroutine that shows the dialog after half a second. The event ends once Duration is zero or
 * below.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class RandomImprovementUpgrade : GameEvent
    {
        private string _targetCellId;
        private string _targetImprovementId;

        /// <summary>
        /// Only improvements named here can be chosen; each one also has a key in _data, which
        /// Begin and ShowDialog index.
        /// </summary>
        private readonly string[] IMPROVEMENTS = new[]
        {
            "pasture", "field_grain", "field_flax", "workshop", "jewellery_workshop", "barraks"
        };

        /// <summary>
        /// Each array holds, in order: dialog image, effect icon, title key and text key.
        /// </summary>
        private readonly Dictionary<string, string[]> _data = new Dictionary<string, string[]>
        {
            { "field_grain", new[] { "harvest", "icon_spike", "improvement_upgrade_field_grain_title", "improvement_upgrade_field_grain_text" } },
            { "field_flax", new[] { "flax", "icon_flex", "improvement_upgrade_field_flax_title", "improvement_upgrade_field_flax_text" } },
            { "workshop", new[] { "workshop_furniture", "icon_jug", "improvement_upgrade_workshop_title", "improvement_upgrade_workshop_text" } },
            { "jewellery_workshop", new[] { "workshop_jewelry", "icon_luxury", "improvement_upgrade_jewellery_workshop_title", "improvement_upgrade_jewellery_workshop_text" } },
            { "pasture", new[] { "pasture", "icon_goat", "improvement_upgrade_pasture_title", "improvement_upgrade_pasture_text" } },
            { "barraks", new[] { "barracks", "icon_sword", "improvement_upgrade_barracks_title", "improvement_upgrade_barracks_text" } },
        };

        public RandomImprovementUpgrade()
        {
        }

        /// <summary>
        /// Returns true only for a listed improvement whose upgrade task is absent; an unlisted
        /// name returns false.
        /// </summary>
        private bool HasNoUpgradeTask(string taskName, CellContext cell)
        {
            if (!IMPROVEMENTS.Contains(taskName))
            {
                return false;
            }

            // A plain workshop counts as upgraded if either workshop upgrade exists, because Begin
            // may turn it into a jewellery workshop.
            if (taskName == "workshop")
            {
                return cell.FindTask("workshop_upgrade") == null && cell.FindTask("jewellery_workshop_upgrade") == null;
            }

            // For example, "pasture" checks for a "pasture_upgrade" task.
            return cell.FindTask(taskName + "_upgrade") == null;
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
            // When this game parameter is selected, FilterWorkshops removes both workshop kinds
            // from the candidates.
            var constructionMode = Global.GameParamSelected("micromanagement_construction");
            // Cells with society, or with a pending upgrade-selection task, are excluded.
            var cells = GC.City.Cells.Values.Where(x => !x.HasSociety)
            .Where(x => x.FindTask("task_select_improvement_upgrade_name") == null)
            .Where(x => x.AssignedTasks.Any(task => task.IsImprovement))
            .Where(x => x.AssignedTasks.Any(task => this.HasNoUpgradeTask(task.Name, x) && this.FilterWorkshops(constructionMode, task.Name))).ToArray();

            if (cells.Length == 0)
            {
                return false;
            }

            _targetCell = cells.RandomElement();
            var targetCell = _targetCell;
            // The same predicate is applied to the chosen cell, so First always finds a match;
            // when several improvements qualify, the first one in AssignedTasks is used.
            _targetImprovementId = targetCell.AssignedTasks.First(task => this.HasNoUpgradeTask(task.Name, targetCell) && this.FilterWorkshops(constructionMode, task.Name))
            .Name;

            return true;
        }

        private bool FilterWorkshops(bool constructionMode, string improvementId)
        {
            if (!constructionMode)
            {
                return true;
            }

            return improvementId != "workshop" && improvementId != "jewellery_workshop";
        }

        public override void Begin()
        {
            Duration = 1;

            UI.MoveCameraTo(_targetCell, 1.5f);

            // Выбрать, какая это была постройка. 50/50 - между мастерскими
            if (_targetImprovementId == "workshop")
            {
                // Random.value lies in [0,1], so each workshop kind has about an even chance.
                if (UnityEngine.Random.value > 0.5f)
                {
                    _targetImprovementId = "jewellery_workshop";
                }
            }

            // The id is replaced before this lookup, so the jewellery entry is used when drawn;
            // ShowDialog later reads the same field.
            var data = _data[_targetImprovementId];
            // The template receives the improvement id and its title key.
            var newTaskTemplate = new SelectImprovementUpgradeTaskTemplate(_targetImprovementId, data[2]);
            TaskTemplate.CreateTaskFrom(newTaskTemplate, _targetCell, taskPar =>
            {
                taskPar.Visible = false;
                taskPar.Activated = false;

                PlaySoundInQueue(EventSoundType.TaskPositive);
                UI.FadeInTaskIcon(_targetCell, taskPar);
            }, false);

            UI.AddEffect(this, data[1], "menu_green", "ShowDialog", LM.Get(data[2]));

            // The dialog is deferred to the UI queue and then delayed a further half second inside
            // Run.
            UI.ExecuteInQueue(() => { CoroutineHelper.Instance.StartCoroutine(Run()); });
        }

        IEnumerator Run()
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);

            PlaySoundInQueue(EventSoundType.Positive);
            ShowDialog();
            yield return null;
        }

        public void ShowDialog()
        {
            var data = this._data[this._targetImprovementId];
            UI.CreateDialog(this, LM.Get(data[2]), LM.Get("random_improvement_upgrade_text", LM.Get(data[3]), Duration), data[0], "top");
            UI.AddButton(LM.Get("button_move_text"), string.Empty, () => UI.MoveCameraTo(_targetCell, 1.5f));

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            --Duration;
        }

        /// <summary>
        /// Begin sets Duration to 1, so a single Step ends the event.
        /// </summary>
        public override bool IsEnded()
        {
            return Duration <= 0;
        }
    }
}
