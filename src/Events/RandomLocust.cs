/*
 * Runs a locust event that starts when at least one cell has a field_grain, field_flax or garden
 * improvement assigned, and costs half the food stock plus one to three workers. Begin works out
 * both losses and queues one worker-removal coroutine per eligible cell. When it runs out of cells
 * it calls GC.KillWorker directly, then queues the dialog coroutine. RunDialog runs from that
 * queue, subtracts the food and shows the message, so Begin must set both loss fields first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomLocust : GameEvent
    {
        private int _foodToLoose;
        private int workersToLoose;
        private List<string> _targetCells;

        public override bool CanWeStart()
        {
            List<Improvement> improvementsToCheck = new List<Improvement>();

            List<CellContext> cellContexts = GC.City.GetAllCells();

            foreach (CellContext cell in cellContexts)
            {
                // Improvements come from tasks flagged IsImprovement, looked up by task name in
                // GameContext.Current.Improvements.
                improvementsToCheck.AddRange(cell.AssignedTasks.Where(x => x.IsImprovement)
                                            .Select(x => GameContext.Current.Improvements[x.Name])
                                            .ToList());
            }

            List<Improvement> improvements = improvementsToCheck.Where(i => i.Id == "field_grain" || i.Id == "field_flax" || i.Id == "garden").ToList();

            if (improvements.Count == 0) return false;

            return true;
        }

        public override void Begin()
        {
            // Floor of half the food, e.g. 25 food gives 12, and 1 food gives 0.
            _foodToLoose = Mathf.FloorToInt(0.5f * GC.ResourcesContext["food"].Count);

            // _foodToLoose / 10 is integer division, so RoundToInt gets an already truncated
            // value: 12 gives 1, 39 gives 3.
            workersToLoose = Mathf.RoundToInt(_foodToLoose / 10);
            // The clamp keeps at least one worker lost even with no food, and at most three, e.g.
            // 45 food gives 22, which gives 2.
            workersToLoose = Mathf.Clamp(workersToLoose, 1, 3);

            // Only the IDs are kept; each is turned back into a cell with GC.FindCell when its
            // queued action runs.
            _targetCells = GC.City.Cells.Values.Where(x => x.WorkersCount > 0
                                            && (x.HasTask("field_grain") || x.HasTask("field_flax") || x.HasTask("garden")))
                                            .Select(c => c.ID)
                                            .ToList();

            for (int i = 0; i < workersToLoose; i++)
            {
                // If more workers must be lost than there are eligible cells, the extra losses go
                // straight to GC.KillWorker with no cell attached.
                if (_targetCells.Count > 0)
                {
                    // The ID is copied into a local so the queued lambda keeps it after the list
                    // entry is removed below.
                    var cell = _targetCells[0];

                    UI.ExecuteInQueue(() => CoroutineHelper.Instance.StartCoroutine(Run(GC.FindCell(cell))));

                    _targetCells.RemoveAt(0);
                }
                else GC.KillWorker();
            }

            UI.ExecuteInQueue(() => CoroutineHelper.Instance.StartCoroutine(Dialog()));
        }

        IEnumerator Run(CellContext cell)
        {
            yield return new WaitForSeconds(.1f);
            // After a 0.1 second delay one worker leaves this cell, its killed event fires with
            // null, and GC.KillWorker is also called.
            cell.RemoveWorker();
            cell.InvokeKilled(null);
            GC.KillWorker();

            yield return null;
        }

        IEnumerator Dialog()
        {
            yield return new WaitForSeconds(.1f);
            RunDialog();

            yield return null;
        }

        public void RunDialog()
        {
            // Food is deducted here rather than in Begin, so it only applies once the queued
            // dialog coroutine reaches this point.
            GC.ResourcesContext["food"].Count -= _foodToLoose;

            PlaySoundInQueue(EventSoundType.Negative, true);

            #region UI

            // A zero loss (food below 2) shows an empty expense string.
            string foodToLooseString = _foodToLoose < 0.1f ? string.Empty : Global.GetExpensesOneTimeString(_foodToLoose, "food");

            UI.ShowDialog(LM.Get("random_locust_title"),
                          LM.Get("random_locust_text", foodToLooseString, Global.GetWorkersLostString(workersToLoose)),
                          "locust", "top");

            #endregion
        }
    }
}
