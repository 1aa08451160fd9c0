/*
 * Runs two events: one announces a region on the current cell, creates a task there through a
 * callback that hides and deactivates it, and offers a dialog that moves the camera back; the
 * other never ends and keeps GC.PopulationLimit adjusted to the cells that have a houses task.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;

namespace Events
{
  public class BloomingRegion : GameEvent
  {
    string _title;

    public BloomingRegion() { }

    public override void Begin()
    {
      // Duration 1 and the single decrement in Step give the event one step; the value also goes
      // into the dialog text.
      Duration = 1;
      _title = LM.Get(GC.Regions[CurrentCell.ID].Title);
      UI.MoveCameraTo(CurrentCell, 1, null);

      TaskTemplate.CreateTaskFrom<BloomingRegionTaskTemplate>(CurrentCell,
          delegate (CellTask taskPar) {
            taskPar.Visible = false;
            taskPar.Activated = false;
            PlaySoundInQueue(EventSoundType.TaskPositive, true);
            UI.FadeInTaskIcon(CurrentCell, taskPar);
          }, false);

      PlaySoundInQueue(EventSoundType.Positive, true);
      UI.AddEffect(this, "icon_fig", "menu_green", "ShowDialog", LM.Get("event_blooming_region_title"), null);
      ShowDialog();
    }

    public void ShowDialog()
    {
      UI.CreateDialog(this, LM.Get("event_blooming_region_title"), LM.Get("event_blooming_region_text", _title,
        30, Duration), "nobility", "top");
      UI.AddButton(LM.Get("button_move_text"), LM.Get("event_blooming_region_find_tooltip", _title), () => {
        UI.MoveCameraTo(CurrentCell, 1, null);
      });
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public override void Step()
    {
      Duration--;
    }
  }

  public class FlatPlaceTracker : GameEvent {
    int _oldValue;
    int _newValue;

    public FlatPlaceTracker() {}

    public override bool IsEnded() {
      return false;
    }

    public override void Update() {
      var housesCells = GC.City.Cells.Values.Where(x => (x.HasTask("houses")));
      var limit = GC.GetTotalPopulationLimit(GC.Improvements["houses"]);
      _newValue = 0;
      foreach (var cell in housesCells) {
        // Flooring happens per cell before summing, so fractions are lost: modifier 25 and limit
        // 42 give floor(10.5) = 10 for that cell.
        _newValue += Mathf.FloorToInt(0.01f * cell.FlatPlaceModifier * limit);
      }

      // Only the change since the last Update is applied, so repeated calls don't stack: with
      // _oldValue 10 and a new sum of 12 the limit rises by 2.
      GC.PopulationLimit = GC.PopulationLimit - _oldValue + _newValue;
      _oldValue = _newValue;
    }
  }
}
