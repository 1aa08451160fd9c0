/*
 * Starts a mummy attack. CanWeStart picks up to three eligible cells, preferring ones next to
 * other mummies or to unexplored land. Begin fills those cells with mummies, replaces their tasks
 * with a mummy task and announces the largest group. Cells are kept as ids and resolved through
 * GC.GetCell on access. The dialog and Find use the cell with the largest group, and Duration
 * keeps the warning for one turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Events {
  public class NewMummyAttack : GameEvent {
    private string[] _cellsIds;
    private string _cellId;

    [JsonIgnore]
    private CellContext[] MummyCells {
      // Builds a new array on every access.
      get { return _cellsIds == null ? null : _cellsIds.Select(c => GC.GetCell(c)).ToArray(); }
    }

    [JsonIgnore]
    private CellContext MummyCell {
      get { return string.IsNullOrEmpty(_cellId) ? null : GC.GetCell(_cellId); }
    }

    public override bool Good() {
      return false;
    }

    public override bool CanWeStart() {
      bool egyptConquered = GC.Egypt.Cells["ED03"].SocietyContext.ControlType == SocietyControlType.Controlled;

      // Attacks move to the Egypt map only once ED03 is controlled and at least two Egypt cells
      // qualify; otherwise the city map is used.
      if (egyptConquered && GC.Egypt.Cells.Values.Count(c => MatchForMummyTask(c)) < 2) {
        egyptConquered = false;
      }

      var map = egyptConquered ? GC.Egypt.Cells : GC.City.Cells;
      var allowCells = map.Values.Where(c => MatchForMummyTask(c)).Select(c => c.ID).ToList();
      string lastMummyCellId = Global.GlobalsEvent.LastMummyKilledCell;
      Dictionary<string, float> weights = new Dictionary<string, float>();

      foreach (var cellId in allowCells) {
        // The cell where mummies were last killed is skipped for this attack.
        if (cellId == lastMummyCellId) continue;
        CellContext cell = map[cellId];
        weights.Add(cellId, WeigthCell(cell, map));
      }

      if (!weights.Any())
        return false;

      int targetCount = 3;

      if (GC.Turn < 50)
        targetCount = 2;

      if (GC.Turn < 30)
        targetCount = 1;

      // The list is shuffled by random Guid and then stable-sorted by weight, so cells with equal
      // weight stay in random order. For example, weights A 3, B 2, C 2 and D 0 at turn 40 take A
      // plus B or C at random.
      _cellsIds = weights
                  .OrderByDescending(o => Guid.NewGuid())
                  .OrderByDescending(o => o.Value)
                  .Take(targetCount)
                  .Select(k => k.Key).ToArray();

      if (_cellsIds.Length == 0)
        return false;

      return true;
    }

    /// <summary>
    /// Returns at the first neighbour that has a mummy task (3) or is unexplored (2), so the order
    /// of the neighbours decides between those two scores. Otherwise the cell scores 1 at the map
    /// edge and 0 elsewhere.
    /// </summary>
    private float WeigthCell(CellContext cell, Dictionary<string, CellContext> map) {
      var connected = GC.GetConnectedCells(cell.ID, 1);

      foreach (var connectedCell in connected) {
        CellContext connectedCellContext = map[connectedCell.Key];

        if (connectedCellContext.HasTask("task_mummy_name"))
          return 3;

        if (!connectedCellContext.IsExplored)
          return 2;
      }

      if (Global.IsCellAtMapEgde(cell.ID))
        return 1;

      return 0;
    }

    private bool MatchForMummyTask(CellContext cell) {
      bool lowResult = cell.IsExplored && cell.CellLandscape.ID != "h_river" &&
                       cell.CellLandscape.ID != "landscape_sea" &&
                       cell.CellLandType.ID != "e_purewater" && cell.CellLandType.ID != "land_sea" &&
                       !cell.HasTask("task_mummy_name");

      if (!lowResult)
        return false;

      // City cells with a society and cells whose mummy level is 0 are never eligible.
      if ((cell.CityCell && cell.HasSociety) || Global.GetMummyLevel(cell) == 0)
        return false;

      return true;
    }

    public override void Begin() {
      if (MummyCells == null)
        return;

      foreach (CellContext cell in MummyCells) {
        int mummyLevel = Global.GetMummyLevel(cell);
        // Example: at turn 57, each cell gets 5 mummies on top of its level's base count.
        cell.MummiesCount = Global.GetMummyCount(mummyLevel) + GC.Turn / 10;

        if (cell.IsExplored && cell.CityCell)
          UI.MoveCameraTo(cell);

        if (cell.ActiveEffectTask != null)
          cell.CancelTask(cell.ActiveEffectTask);
        cell.RemoveWorker();

        MummyTaskTemplate mummyTaskTemplate = new MummyTaskTemplate(cell);
        // For explored cells, the new task starts hidden and inactive, and its icon is faded in
        // with a sound.
        TaskTemplate.CreateTaskFrom(mummyTaskTemplate, cell, (taskPar => {
          if (cell.IsExplored) {
            taskPar.Visible = false;
            taskPar.Activated = false;
            PlaySoundInQueue(EventSoundType.TaskNegative);
            UI.FadeInTaskIcon(cell, taskPar);
          }
        }));
      }

      // The largest group sets the effect icon and the cell that the dialog and Find show.
      CellContext mummyCell = MummyCells.OrderByDescending(o => o.MummiesCount).First();
      _cellId = mummyCell.ID;

      Duration = 1;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.AddEffect(this, Global.GetMummyIcon(mummyCell.MummiesCount), "menu_red", "ShowDialog", LM.Get("event_new_mummy_attack_title"));

      ShowDialog();
    }

    public override void Step() {
      Duration--;
    }

    public void ShowDialog() {
      string fresco = Global.GetFrescoByLand(MummyCell);
      UI.CreateDialog(this, LM.Get("event_new_mummy_attack_title"), LM.Get("event_new_mummy_attack_text") + Global.GetTurnsLeftString(Duration), fresco, "top", "mummies");
      UI.AddButton2(LM.Get("ui_find"), LM.Get("button_move_tooltip"), "Find", true);
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public void Find() {
      CellContext cell = MummyCell;
      if (cell == null || !cell.IsExplored) {
        return;
      }

      UI.MoveCameraTo(cell);
    }
  }
}
