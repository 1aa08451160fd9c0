/*
 * Handles a society on the current cell joining the player's side. It applies the gains once, then
 * tells the player through a notification and a delayed dialog. Begin runs JoinSociety first,
 * which changes the society and the game and stores the figures it produced in private fields.
 * Only then does it run InitDialogParams, which turns those stored figures into the message text,
 * so the two calls must stay in that order. The dialog is shown from a coroutine queued on the UI,
 * and Step ends the one-turn event and removes the notification.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class SocietyJoined : GameEvent
    {
        /// <summary>
        /// Serialized id of the society's cell. The private Cell property resolves it through
        /// GC.GetCell on each read.
        /// </summary>
        public string CellId;
        public string SocietyId;

        [JsonIgnore]
        private CellContext Cell
        {
            get { return GC.GetCell(CellId); }
            set { CellId = value != null ? value.ID : null; }
        }

        [JsonIgnore]
        private SocietyContext Society
        {
            get
            {
                // Falls back to RemovedSocieties when the id is no longer in Societies.
                // InitDialogParams reads this property after JoinSociety may have called
                // RemoveSociety for a city-map society.
                return GC.Societies.ContainsKey(SocietyId) ? GC.Societies[SocietyId] : GC.RemovedSocieties[SocietyId];
            }
            set { SocietyId = value != null ? value.SocietyId : null; }
        }


        private string _messageText;
        private string _notificationTooltipText;

        /// <summary>
        /// Per-turn production of the society by resource id, captured in JoinSociety. It stays
        /// empty when the society was joined by a new chiefdom, so neither a bonus nor income lines
        /// appear.
        /// </summary>
        private Dictionary<string, float> _societyProductedResourcesPerTurn = new Dictionary<string, float>();
        /// <summary>
        /// Extra population and workers granted. JoinSociety sets it, and InitDialogParams shows it
        /// only for city-map societies.
        /// </summary>
        private int _workersToAdd;
        /// <summary>
        /// Either 2 or 3, because the int overload of Random.Range excludes the upper bound. It
        /// multiplies per-turn production into a one-off bonus and stays 0 when no bonus is given.
        /// </summary>
        private int _randomTurnsBonusModifier;
        private int _societyPopulation;
        private int _societyCellsCount;

        public override void Begin()
        {
            // Without a cell holding a society there is nothing to join, so the event does nothing
            // and Duration is left as it was.
            if (CurrentCell == null)
            {
                return;
            }

            if (!CurrentCell.HasSociety)
            {
                return;
            }

            Cell = CurrentCell;
            SocietyId = CurrentCell.SocietyId;

            // The event lasts one turn, and the first Step brings it to zero.
            Duration = 1;

            // JoinSociety must run before InitDialogParams, which reads the cell count,
            // population, workers and production it stores.
            JoinSociety();
            InitDialogParams();

            // Passes the callback name ShowDialog, matching the public method below, so the
            // notification can reopen the dialog.
            UI.AddEffect(this, "icon_regalia", "menu_gold", "ShowDialog",
                _notificationTooltipText, Cell.ID);

            UI.ExecuteInQueue(() =>
            {
                CoroutineHelper.Instance.StartCoroutine(Run());
            });
        }

        private IEnumerator<object> Run()
        {
            // The half-second wait lets the sound and dialog follow the notification added in
            // Begin.
            yield return new WaitForSeconds(0.5f);
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
            ShowDialog();

            yield return null;
        }

        public override void Step()
        {
            // Duration drops from 1 to 0, and the notification is removed in the same step.
            Duration--;

            UI.DeleteEffect(this);
        }

        public void ShowDialog()
        {
            // An empty message means there is nothing to show, so only the notification is
            // cleared.
            if (string.IsNullOrEmpty(_messageText))
            {
                UI.DeleteEffect(this);
                return;
            }

            UI.CreateDialog(this,
                LocalizationManager.Get("dialogue_join_society_header"),
                _messageText,
                "happy-4",
                "top",
                string.Empty);

            UI.AddButton(LocalizationManager.Get("dialogue_join_society_button"),
                LocalizationManager.Get("dialogue_join_society_button_tooltip"),
                "OnDialogBtnClick");

            UI.AddCloseButton();

            UI.ShowDialog();
        }


        public void OnDialogBtnClick()
        {
            UI.MoveCameraTo(Cell);
        }

        private void JoinSociety()
        {
            SocietyContext society = Society;
            // The cells are shuffled by random Guid keys, so the cells that receive workers below
            // are chosen at random.
            List<CellContext> cellsToAdd = society.GetSocietyCells().OrderBy(o => System.Guid.NewGuid()).ToList();
            // Counted before the society is removed. InitDialogParams reports this figure as the
            // number of lands.
            _societyCellsCount = cellsToAdd.Count;

            // A society joined by a new chiefdom gives no one-off bonus. In that case the
            // production dictionary and the modifier keep their empty and zero defaults.
            if (!society.JoinedByNewChiefdom)
            {
                _societyProductedResourcesPerTurn = society.GetAllProductedResoures();
                _randomTurnsBonusModifier = Random.Range(2, 4);

                foreach (KeyValuePair<string, float> resourceProduction in _societyProductedResourcesPerTurn)
                {
                    // Negative production is never turned into a loss. Example: food at 4 per turn
                    // with modifier 3 adds 12 food, while food at -2 adds nothing.
                    if (resourceProduction.Value < 0)
                    {
                        continue;
                    }

                    GameContext.Current.ResourcesContext[resourceProduction.Key].Count +=
                        resourceProduction.Value * _randomTurnsBonusModifier;
                }
            }

            // Attacks are looked up only on the map the society lives on.
            Dictionary<string, CellContext> cellsDic = society.IsOnCityMap ? GC.City.Cells : GC.Egypt.Cells;

           
            // The loop walks a copy, so AttackedCells may change during CancelAttack without
            // breaking the enumeration. Ids missing from that map are skipped.
            List<string> attackedCells = society.AttackedCells.ToList();
            foreach (string cellId in attackedCells)
            {
                if (cellsDic.ContainsKey(cellId))
                {
                    CellContext cell = cellsDic[cellId];
                    // A cell without the CellUnderSocietyAttack task is treated as a raid when the
                    // attack is cancelled.
                    bool isRaid = !cell.HasTask(CellUnderSocietyAttack.TaskName);
                    society.CancelAttack(cell, "icon_weapons", isRaid);
                }
            }

            // Population is read before the society can be removed from the city map, and is kept
            // for the Egypt dialog text.
            _societyPopulation = society.Population;
            society.ExploreAllCells(false);

            Cell.RemoveWorker();
            // Random.Range(1, 3) yields 1 or 2, and a single-cell society always gives exactly 1.
            _workersToAdd = cellsToAdd.Count == 1 ? 1 : Random.Range(1, 3);

            if (society.IsOnCityMap)
            {
                SocietyController.Instance.RemoveSociety(society.SocietyId);
                GameContext.Current.Population += _workersToAdd;

                // Workers beyond the number of cells still count toward Population but are not
                // placed. Example: 2 workers and 3 shuffled cells put one worker on each of the
                // first two cells.
                int countToAdd = Mathf.Min(_workersToAdd, cellsToAdd.Count);

                for (int i = 0; i < countToAdd; i++)
                {
                    cellsToAdd[i].AddWorker();
                }
            }
            else
            {
                // On the Egypt map the society is not removed; it stays and becomes Controlled
                // instead.
                society.ControlType = SocietyControlType.Controlled;
            }


            if (society.EnemyUnion)
            {
                // If the society led the enemy union, the whole union is broken. Otherwise only
                // this member leaves, and the enemy union task on its cells is cancelled.
                if (society.SocietyId == SocietyController.Instance.GetEnemyUnionLeader().SocietyId)
                {
                    SocietyController.Instance.BreakEnemyUnion(SocietyController.BreakUnionReason.LeaderBecomeFriendly);
                }
                else
                {
                    society.EnemyUnion = false;
                    foreach (CellContext cell in cellsToAdd)
                    {
                        CellTaskContext task = cell.FindTask("task_enemy_union_name");
                        if (task != null)
                        {
                            cell.CancelTask(task);
                        }
                    }
                }
            }
        }

        private void InitDialogParams()
        {
            SocietyContext society = Society;

            // Builds four parts into the final message, each a localized string filled with the
            // figures JoinSociety stored.
            string descPart1 = LocalizationManager.Get("dialogue_join_society_message_description", society.CultName);
            string descPart2 =
                society.IsOnCityMap
                    ? LocalizationManager.Get("dialogue_join_society_message_lands", _societyCellsCount)
                    : LocalizationManager.Get("dialogue_join_society_message_lands_egypt", _societyCellsCount,
                        _societyPopulation);

            StringBuilder sb = new StringBuilder();
            StringBuilder sbTax = new StringBuilder();

            // Only the city map adds workers, so only there does the gain line start with the
            // worker count.
            if (society.IsOnCityMap)
            {
                sb.Append($"+{_workersToAdd} <icon=egyptian/> ");
            }

            foreach (KeyValuePair<string, float> resourceProduction in _societyProductedResourcesPerTurn)
            {
                if (resourceProduction.Value < 0)
                {
                    continue;
                }

                // Near-zero output is skipped as well as negative output, so no +0 entries appear.
                if (Mathf.Approximately(resourceProduction.Value, 0))
                {
                    continue;
                }

                // The income line shows the one-off bonus, and the tax line shows the per-turn
                // value. Example: 2.5 per turn with modifier 3 gives +7.5 and +2.5, and the 0.#
                // format keeps at most one decimal.
                sb.Append(
                    $@"+{(resourceProduction.Value * _randomTurnsBonusModifier).ToString("0.#")} <icon={Consts.Resource.ResourceToIcon[resourceProduction.Key]}/> ");

                sbTax.Append(
                    $@"+{resourceProduction.Value.ToString("0.#")} <icon={Consts.Resource.ResourceToIcon[resourceProduction.Key]}/> ");
            }

            string descPart3 = LocalizationManager.Get("dialogue_join_society_message_income", sb.ToString());
            // The per-turn tax line is filled only for Egypt societies, which stay on the map as
            // Controlled.
            string descPart4 = society.IsOnCityMap
                ? string.Empty
                : LocalizationManager.Get("dialogue_join_society_message_income_taxes", sbTax.ToString());

            // When no bonus was given, both income parts are blanked rather than showing an empty
            // list.
            if (society.JoinedByNewChiefdom)
            {
                descPart3 = descPart4 = string.Empty;
            }

            string messageText = LocalizationManager.Get("dialogue_join_society_message", descPart1, descPart2,
                descPart3, descPart4);

            this._messageText = messageText;

            // Tooltip text for the notification created in Begin.
            this._notificationTooltipText =
                LocalizationManager.Get("dialogue_join_society_notification", society.CultName);
        }
    }
}
