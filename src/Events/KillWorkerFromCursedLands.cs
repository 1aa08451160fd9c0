/*
 * Each step, this rolls for every explored cell that carries the cursed-lands task. On success it
 * kills one worker from that cell or a populated neighbour, posts a notification and remembers the
 * cell so MoveTo can centre the camera on it. IsEnded returning false keeps the event running.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class KillWorkerFromCursedLands : GameEvent
    {
        private readonly List<string> _targets = new List<string>();
        private readonly List<string> _justExplored = new List<string>();

        public KillWorkerFromCursedLands()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Step()
        {
            // Only the kills of the latest step can be visited through MoveTo.
            _targets.Clear();
            var cursedCells = GC.Egypt.Cells.Values.Where(x =>
                x.IsExplored && x.HasTask(CursedLandsTaskTemplate.TaskName));

            foreach (var cell in cursedCells)
            {
                // A cell is skipped on the first step it is seen cursed and explored. It can only
                // kill from the next step on.
                if (!_justExplored.Contains(cell.ID))
                {
                    _justExplored.Add(cell.ID);
                    continue;
                }

                var source = cell.FindTask(CursedLandsTaskTemplate.TaskName).Task.TemplateSourceState;
                int chance = System.Convert.ToInt32(source.Variables["_chanceToKillWorker"]);

                // Random.Range with ints excludes the upper bound, so the roll is 1 to 99. A
                // chance of 30 fires on 30 of the 99 rolls, and 99 or more always fires.
                if (chance >= Random.Range(1, 100))
                {
                    var neighborCells = GC.GetConnectedCells(cell.ID, 1)
                        .Select(x => GC.FindCell(x.Key))
                        .Where(x => x.WorkersCount > 0)
                        .ToList();

                    // The cursed cell itself joins its direct neighbours as a candidate only if it
                    // has workers.
                    if (cell.WorkersCount > 0)
                        neighborCells.Add(cell);

                    if (neighborCells.Count > 0)
                    {
                        var targetCell = neighborCells.RandomElement();

                        targetCell.RemoveWorker();
                        targetCell.InvokeKilled(this);
                        GC.KillWorker();

                        _targets.Add(targetCell.ID);

                        UI.AddNotification(this, "Icon_poor_land", "menu_red", "MoveTo",
                            LM.Get("task_egypt_cursed_lands_kill_notification"), true);
                    }
                }
            }
        }

        public void MoveTo()
        {
            // This is reached through the notification's "MoveTo" action. Each call shows the
            // oldest remaining kill and drops it.
            if (_targets.Count == 0)
                return;

            UI.MoveCameraTo(GC.FindCell(_targets[0]));
            _targets.RemoveAt(0);
        }
    }
}
