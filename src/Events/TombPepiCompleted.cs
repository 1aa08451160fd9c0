/*
 * Handles Tomb_Pepi_1 in SixthDynastyPyramids. After confirming it is among the completed wonders,
 * it adds a notification only when the tomb was fully built and the default template's form is not
 * mastaba. In both cases it queues ShowSelectionDialog, which calls BeginNextWonder.
 */
using UnityEngine;

namespace Events
{
  public class TombPepiCompleted : GameEvent
  {
    private string _title;
    private string _finalText;

    public override void Begin()
    {
      var wonderId = "Tomb_Pepi_1";

      _title = LM.Get("wonder_title_" + wonderId);
      _finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

      var quest = ((WonderQuest)GC.Events["SixthDynastyPyramids"]);
      var completedWonder = quest.FindCompletedWonder(wonderId);
      if (completedWonder == null)
      {
        Debug.LogError("Pyramid not completed: " + wonderId);
        return;
      }

      // This compares the default template's FormId, not the built wonder's, so the player's
      // chosen form does not affect the check.
      if (!completedWonder.Incompleted && GC.DefaultWonders[wonderId].FormId != "mastaba")
      {
        UI.AddNotification(this, "icon_pyramid_true", "menu_gray", "ShowDialog", _title);
        UI.ExecuteInQueue("ShowSelectionDialog");
      }
      else
      {
        UI.ExecuteInQueue("ShowSelectionDialog");
      }
    }
    
    public void ShowDialog()
    {
      UI.CreateDialog(this, _title, _finalText, "priests_offering_dead");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowSelectionDialog()
    {
      ((WonderQuest)GC.Events["SixthDynastyPyramids"]).BeginNextWonder();
    }
  };
};
