/*
 * Makes a society a dependent of the player and reports it once. CanWeStart turns the public
 * CellId and SocietyId into the private cell and society ids. It refuses to start when either id
 * is missing or the society can't be found. Begin then runs PatronizeSociety, which changes the
 * society and stores its cell ids, population and per-turn tribute. It shows the dialog built from
 * those stored values at once, and the event lasts one turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
        public class SocietyPatronized : GameEvent
    {
        /// <summary>
        /// Set from outside before the event starts. CanWeStart copies it into _cellId, which the
        /// rest of the class uses.
        /// </summary>
        public string CellId;
        public string SocietyId;

        /// <summary>
        /// Backing id for _society. Each read resolves it through GC.FindSociety and gives null
        /// while the id is empty.
        /// </summary>
        private string _societyId;
        [JsonIgnore] private SocietyContext _society
        {
            get { return string.IsNullOrEmpty(_societyId)? null : GC.FindSociety(_societyId); }
            set { _societyId = value != null ? value.SocietyId : null; }
        }

        private string _cellId;
        [JsonIgnore] private CellContext _cell
        {
            get { return GC.GetCell(_cellId); }
            set { _cellId = value != null ? value.ID : null; }
        }

        private int _workersToAdd;
        private int _societyPopulation;
        private Dictionary<string, float> _societyProductedResourcesPerTurn;
        private List<string> _societyCells;

        public override bool CanWeStart()
        {
            if (string.IsNullOrEmpty(CellId) || string.IsNullOrEmpty(SocietyId))
            {
                Debug.LogError("CellId or SocietyId is null!");
                return false;
            }

            // The cell is looked up on the city map first, and otherwise on the Egypt map.
            _cell = GC.City.Cells.ContainsKey(CellId) ? GC.City.Cells[CellId] : GC.Egypt.Cells[CellId];
            _society = GC.FindSociety(SocietyId);

            // A society id that no longer resolves stops the event from starting.
            if (_society == null)
            {
                return false;
            }

            return true;
        }

        public override void Begin()
        {
            // _society is resolved again on every read, so Begin rechecks it rather than relying
            // on CanWeStart.
            if (_society == null)
            {
                return;
            }

            Duration = 1;

            // PatronizeSociety must run before ShowDialog, which reads the cell list, population
            // and tribute it stores.
            PatronizeSociety();
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);

            UserInterfaceProvider.AddEffect(this, "icon_crown", "menu_gold",
                "ShowDialog",
                LM.Get("ability_patronize_society_notification", _society.CultName));

            ShowDialog();
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            StringBuilder ss = new StringBuilder();

            // Lists only tribute of at least 0.1 per turn. Example: 0.05 luxury is left out, while
            // 2 food shows as +2.
            foreach (KeyValuePair<string, float> resourceProduction in _societyProductedResourcesPerTurn)
            {
                if (resourceProduction.Value < 0)
                {
                    continue;
                }

                float value = resourceProduction.Value;

                if (value < 0.1f)
                {
                    continue;
                }

                ss.Append(
                    $@"+{value.ToString("0.#")} <icon={Consts.Resource.ResourceToIcon[resourceProduction.Key]}/> ");
            }

            string resourcesDescription = LocalizationManager.Get("ability_patronize_society_dialog_tribute", ss.ToString());

            // The city-map text takes the land count. The Egypt text also takes the population
            // captured before patronage.
            string description = _society.IsOnCityMap
                ? LocalizationManager.Get("ability_patronize_society_dialog_city_profit", _societyCells.Count,
                    resourcesDescription)
                : LocalizationManager.Get("ability_patronize_society_dialog_egypt_profit", _societyCells.Count,
                    _societyPopulation, resourcesDescription);

            string dialogText = LocalizationManager.Get("ability_patronize_society_dialog_description",
                _society.CultOnlyName,
                description, Global.GetNotificationTurnsLeftString(Duration));

            UI.CreateDialog(this,
                LocalizationManager.Get("ability_patronize_society_dialog_header"),
                dialogText,
                "happy-4",
                "top",
                string.Empty);

            // The lambda reads _cell when clicked, so the camera goes to whatever cell the id
            // resolves to at that moment.
            UI.AddButton(LocalizationManager.Get("dialogue_join_society_button"),
                LocalizationManager.Get("dialogue_join_society_button_tooltip"),
                () => OnDialogBtnClick(_cell));

            UI.AddCloseButton();

            UI.ShowDialog();
        }

        private void OnDialogBtnClick(CellContext cell)
        {
            UI.MoveCameraTo(cell);
        }

        private void PatronizeSociety()
        {
            SocietyContext society = _society;
            // Only the ids are kept, and they are resolved again through GC.GetCell when the union
            // tasks are cancelled.
            _societyCells = society.GetSocietyCells().Select(s => s.ID).ToList();
            _societyPopulation = society.Population;

            society.ExploreAllCells(false);

            // Removes a worker from the event's cell.
            _cell.RemoveWorker();
            society.ControlType = SocietyControlType.Dependent;

            // If the society led the enemy union, the whole union breaks. Otherwise only its own
            // cells lose the enemy union task.
            if (society.EnemyUnion)
            {
                if (society.SocietyId == SocietyController.Instance.GetEnemyUnionLeader().SocietyId)
                {
                    SocietyController.Instance.BreakEnemyUnion(SocietyController.BreakUnionReason.LeaderBecomeFriendly);
                }
                else
                {
                    society.EnemyUnion = false;
                    foreach (string cellId in _societyCells)
                    {
                        CellContext cell = GC.GetCell(cellId);
                        CellTaskContext task = cell.FindTask("task_enemy_union_name");
                        if (task != null)
                        {
                            cell.CancelTask(task);
                        }
                    }
                }
            }

            // Computed last, after the society became Dependent, and given the event cell.
            // ShowDialog lists the result as tribute.
            _societyProductedResourcesPerTurn = society.GetAllProductedResoures(true, _cell);
        }
    }
}
