/*
 * Announces the first mummy sighting. CanWeStart finds an explored city cell that holds mummies
 * and keeps its id. Begin then shows a one-turn warning effect and a dialog for that cell, and
 * Find pans the camera to it. The cell is looked up again from the stored id on every access.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events {
  public class FirstMummyContact : GameEvent {
    private string _firstMummyCellId;

    [JsonIgnore]
    private CellContext MummyCell {
      // Null while no cell id has been chosen, so Find returns early if CanWeStart has not picked
      // a cell.
      get { return string.IsNullOrEmpty(_firstMummyCellId) ? null : GC.City.Cells[_firstMummyCellId]; }
    }

    public override bool CanWeStart() {
      CellContext firstCell = GC.City.Cells.Values.FirstOrDefault(c => c.MummiesCount > 0 && c.IsExplored);
      if (firstCell == null) {
        return false;
      }

      _firstMummyCellId = firstCell.ID;
      return true;
    }

    public override void Begin() {
      Duration = 1;
      PlaySoundInQueue(EventSoundType.Negative);

      UI.AddEffect(this, Global.GetMummyIcon(MummyCell.MummiesCount), "menu_red", "ShowDialog", LM.Get("event_first_mummy_contact_title"));
      ShowDialog();
    }

    public override void Step() {
      Duration--;
    }

    public void ShowDialog() {
      string fresco = Global.GetFrescoByLand(MummyCell);
      UI.CreateDialog(this, LM.Get("event_first_mummy_contact_title"), LM.Get("event_first_mummy_contact_text") + Global.GetTurnsLeftString(Duration), fresco, "top", "mummies");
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
