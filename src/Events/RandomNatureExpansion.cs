/*
 * Runs a positive event that turns one to three explored, unsettled and undeveloped shore, hills
 * or floodplain cells into wild vegetation. CanWeStart gathers the candidate IDs into _cells,
 * which Begin reads, so CanWeStart must run first. Begin looks for a root candidate whose shuffled
 * neighbours give a group of three candidates, and otherwise falls back to the first three. Each
 * chosen cell goes through AddTasksToCell, which swaps its land type and bonuses and queues a
 * wildgrove task. For cells given a bonus flag it also calls AddRandomSimpleTask, which queues an
 * extra task chosen by landscape.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Events
{
    public class RandomNatureExpansion : GameEvent
    {
        private string[] _cells;

        public override bool Good() => true;

        public override bool CanWeStart()
        {
            // Cells that already have one of these wild or swamp land types, or a wildgrove task,
            // are excluded, so the event does not convert the same cell twice.
            _cells = GC.City.Cells.Values.Where(cell => cell.IsExplored && cell.HasSociety == false &&
            cell.HasBuildedImprovementsOrInprogress() == false &&
            cell.AssignedTasks.Any(t => t.IsWonder) == false &&
            cell.CellLandType.ID != "e_thicket" &&
            cell.CellLandType.ID != "e_wildgrove" &&
            cell.CellLandType.ID != "e_swamp_gathering" &&
            cell.CellLandType.ID != "e_swamp_hunting" &&
            !cell.HasTask("task_wildgrove_name") &&
            (cell.CellLandscape.ID == "h_shore" ||
            cell.CellLandscape.ID == "h_hills" ||
            cell.CellLandscape.ID == "h_floodplain")).Select(c => c.ID).ToArray();

            if (_cells.Length == 0) return false;

            return true;
        }

        public override void Begin()
        {
            var targetCells = new List<CellContext>();

            foreach (var cellId in _cells)
            {
                var rootTargetCell = GC.FindCell(cellId);

                // Ordering by fresh GUIDs shuffles the neighbours, so which candidate neighbours
                // join the group varies between runs.
                var neighboringCells = GC.GetConnectedCells(rootTargetCell.ID)
                                                         .Select(x => GameContext.Current.City.Cells[x.Key]).OrderBy(o => Guid.NewGuid())
                                                         .ToArray();

                // A root needs at least two connected cells; otherwise the partial group is
                // cleared and the next candidate is tried.
                if (neighboringCells.Length > 1)
                {
                    targetCells.Add(rootTargetCell);
                }
                else
                {
                    targetCells.Clear();
                    continue;
                }

                foreach (var cell in neighboringCells)
                {
                    // Only neighbours that are candidates themselves join, and filling stops at
                    // three cells including the root.
                    if (_cells.Contains(cell.ID))
                    {
                        targetCells.Add(cell);

                        if (targetCells.Count == 3) break;
                    }
                }

                // Only a group of exactly three ends the search. For example, a root with one
                // candidate neighbour and one non-candidate gives two cells, which are cleared
                // before the next root is tried.
                if (targetCells.Count > 2) break;
                else targetCells.Clear();
            }

            // If no root produced a group of three, up to the first three candidates in _cells
            // order are used, whether they are adjacent or not.
            if (targetCells.Count < 2)
            {
                targetCells.Clear();
                targetCells.AddRange(_cells.Take(3).Select(c => GC.FindCell(c)));
            }

            // Each chosen cell gets its own roll, and true values are sorted first. The loop below
            // pairs each flag with a randomly drawn remaining cell.
            bool[] groveOptions = targetCells.Select(x => Global.Random(0, 100) <= 35).OrderByDescending(x => x).ToArray();

            for (int i = 0; i < groveOptions.Length; i++)
            {
                var targetCell = targetCells.RandomElement();

                AddTasksToCell(targetCell, groveOptions[i]);

                // Removing the drawn cell means each cell receives exactly one flag and is
                // converted once.
                targetCells.Remove(targetCell);
            }
        }

        private void AddTasksToCell(CellContext targetCell, bool addBonus)
        {
            string text = LM.Get("random_nature_expansion_notification");
            string icon = "icon_acacia";

            // The old land type's productivity bonuses are removed before the swap and the new
            // type's are added after it, so the cell's resources reflect only the current type.
            foreach (var rb in targetCell.CellLandType.Bonus)
            {
                targetCell.CellResources[rb.ResourceId].Productivity -= rb.Amount;
            }

            // Hills become e_wildgrove; shore and floodplain become e_thicket.
            targetCell.CellLandType = targetCell.CellLandscape.ID == "h_hills" ? GameContext.Current.CellLandTypes["e_wildgrove"] :
                                                                                 GameContext.Current.CellLandTypes["e_thicket"];

            foreach (var rb in targetCell.CellLandType.Bonus)
            {
                targetCell.CellResources[rb.ResourceId].Productivity += rb.Amount;
            }

            UI.MoveCameraTo(targetCell, 1f);

            string[] iconAndText = new string[] { icon, text };

            // With a bonus, the notification uses the icon and text returned by
            // AddRandomSimpleTask instead of the default acacia message.
            if (addBonus)
                iconAndText = AddRandomSimpleTask(targetCell);

            // The wildgrove task is created whether or not a bonus task was added.
            TaskTemplate.CreateTaskFrom<WildgroveTaskTemplate>(targetCell, cellTask => OnWildGrowTaskInitialized(targetCell, cellTask));

            UserInterfaceProvider.AddNotification(targetCell, iconAndText[0], "menu_green", string.Empty, iconAndText[1]);
        }

        private string[] AddRandomSimpleTask(CellContext cell)
        {
            string[] iconAndText = new string[] { "icon_acacia", LM.Get("random_nature_expansion_notification") };
            // Landscape picks the template. Hills or highlands give acacia. Shore or floodplain
            // give fertile land with a palm icon. Any other landscape except river and wadi gives
            // fertile glade. River and wadi add no task and keep the default icon and text.
            if (cell.CellLandscape.ID == "h_hills" || cell.CellLandscape.ID == "h_highlands")
            {
                TaskTemplate.CreateTaskFrom<AcaciaTaskTemplate>(cell, cellTask => OnSimpleTaskInitialized(cell, cellTask));
                iconAndText[0] = "icon_acacia";
                iconAndText[1] = LM.Get("random_nature_expansion_found_notification", LM.Get("task_acacia_name"));
            }
            else if (cell.CellLandscape.ID == "h_shore" || cell.CellLandscape.ID == "h_floodplain")
            {
                TaskTemplate.CreateTaskFrom<FertileLandTaskTemplate>(cell, cellTask => OnSimpleTaskInitialized(cell, cellTask));
                iconAndText[0] = "icon_palm";
                iconAndText[1] = LM.Get("random_nature_expansion_found_notification", LM.Get("task_fertileland_name"));
            }
            else if (cell.CellLandscape.ID != "h_river" && cell.CellLandscape.ID != "h_wadi")
            {
                TaskTemplate.CreateTaskFrom<FertileGladeTaskTemplate>(cell, cellTask => OnSimpleTaskInitialized(cell, cellTask));
                iconAndText[0] = "icon_fruits";
                iconAndText[1] = LM.Get("random_nature_expansion_found_notification", LM.Get("task_fertileglade_name"));
            }

            return iconAndText;
        }

        private void OnWildGrowTaskInitialized(CellContext cell, CellTask cellTask)
        {
            // New tasks start hidden and inactive, and FadeInTaskIcon reveals them. The wildgrove
            // task plays a negative sound, while the bonus tasks in OnSimpleTaskInitialized play a
            // positive one.
            cellTask.Visible = false;
            cellTask.Activated = false;

            PlaySoundInQueue(EventSoundType.TaskNegative, true);

            UI.FadeInTaskIcon(cell, cellTask);
        }

        private void OnSimpleTaskInitialized(CellContext cell, CellTask cellTask)
        {
            cellTask.Visible = false;
            cellTask.Activated = false;

            PlaySoundInQueue(EventSoundType.TaskPositive, true);

            UI.FadeInTaskIcon(cell, cellTask);
        }
    }
}
