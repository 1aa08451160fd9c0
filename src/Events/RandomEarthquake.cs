/*
 * Damages a few improved city cells with an earthquake. CanWeStart picks a strength key from
 * _data, then draws a set of distinct target IDs. Targets are explored cells without society,
 * wonder or improvement in progress, but with a finished improvement. Begin adds a
 * ruined-improvement task for each target's last improvement, and ShowResult reports the strength
 * and the count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomEarthquake : GameEvent
    {
        private readonly Dictionary<string, string[]> _data = new Dictionary<string, string[]>
        {
            {
                "disastrous",
                new[]
                {
                    "20", "2", "3"    // Max. percentage from all buildings which can be damaged; min and max number of damaged buildings
                }
            }
        };

        private List<string> _targetCells;
        private string _powerKey;

        public override bool CanWeStart()
        {
            List<CellContext> targets = GC.City.Cells.Values.Where(x => x.IsExplored && !x.HasSociety && x.AssignedTasks.Any(task => task.IsImprovement) && !x.ImprovementInProgress() && x.GetWonderTask() == null).ToList();

            if (targets.Count == 0) return false;

            // _data has a single entry, so the key drawn is always "disastrous".
            int index = UnityEngine.Random.Range(0, _data.Count);
            _powerKey = _data.Keys.ToArray()[index];
            var strength = _data[_powerKey];
            float percentage = int.Parse(strength[0]) * 0.01f;
            // With 20%, 2 and 3: 12 targets give floor(2.4) = 2, and 30 targets give 6, clamped to
            // 3. One target gives 0, which is raised to 2 and then capped to 1.
            int finalBuildingCount =
                Mathf.Clamp(Mathf.FloorToInt(percentage * targets.Count), int.Parse(strength[1]),
                    int.Parse(strength[2]));

            if (finalBuildingCount > targets.Count)
                finalBuildingCount = targets.Count;

            _targetCells = new List<string>();
            for (int i = 0; i < finalBuildingCount; i++)
            {
                // Removing each pick from targets keeps the chosen cells distinct.
                CellContext c = targets.RandomElement();
                _targetCells.Add(c.ID);
                targets.Remove(c);
            }

            return true;
        }

        public override void Begin()
        {
            EF.RunEarthquake(6f);

            foreach (string cellId in _targetCells)
            {
                CellContext cc = GC.FindCell(cellId);
                UI.MoveCameraTo(cc);
                // Only the cell's last improvement is ruined, using its definition from
                // GC.Improvements.
                CellTaskContext cellTask = cc.GetLastImprovement();
                var ruinTemplate = new ImprovementRuinedTaskTemplate(GC.Improvements[cellTask.Name]);
                TaskTemplate.CreateTaskFrom(ruinTemplate, cc, delegate (CellTask task)
                {
                    task.Visible = false;
                    task.Activated = false;
                    PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    UI.FadeInTaskIcon(cc, task);
                });
            }

            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowResult();
        }

        public void ShowResult()
        {
            UI.ShowDialog(LM.Get("random_earthquake_title"), LM.Get("random_earthquake_text", LM.Get("earthquake_" + _powerKey),
                _targetCells.Count), "egyptian_earthquake");
        }
    }
}
