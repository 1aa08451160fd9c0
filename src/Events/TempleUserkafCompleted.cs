/*
 * Reacts to Temple_Userkaf being completed in FifthDynastyPyramids. It prepares the title and
 * text, adds a notification that reopens them through ShowDialog, and queues ShowSelectionDialog
 * to start the quest's next wonder. If the quest holds no completed wonder with that id, it logs
 * an error and returns before queuing, so the quest is not advanced from here.
 */
using UnityEngine;

namespace Events
{
  public class TempleUserkafCompleted : GameEvent
  {
    private string _title;
    private string _finalText;

    public override void Begin()
    {
      var wonderId = "Temple_Userkaf";

      _title = LM.Get("wonder_title_" + wonderId);
      _finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

      var quest = (WonderQuest)GC.Events["FifthDynastyPyramids"];
      var completedWonder = quest.FindCompletedWonder(wonderId);
      if (completedWonder == null)
      {
        Debug.LogError("Pyramid not completed: " + wonderId);
        return;
      }

      // The notification calls ShowDialog by name, which reuses the _title and _finalText stored
      // above.
      UI.AddNotification(this, "icon_ra", "menu_gray", "ShowDialog", _title);

      UI.ExecuteInQueue("ShowSelectionDialog");
    }

    public void ShowDialog()
    {
      UI.CreateDialog(this, _title, _finalText, "priests_offering_sun");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowSelectionDialog()
    {
      ((WonderQuest)GC.Events["FifthDynastyPyramids"]).BeginNextWonder();
    }
  }
};
