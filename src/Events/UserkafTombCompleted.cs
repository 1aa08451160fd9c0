/*
 * Handles Tomb_Userkaf in FifthDynastyPyramids. When the tomb was fully built in its default form,
 * it adds a notification that opens the completion text. In either case it queues
 * ShowSelectionDialog to start the quest's next wonder. A missing wonder only logs an error.
 */
using UnityEngine;

namespace Events
{
  public class UserkafTombCompleted : GameEvent
  {
    private string _title;
    private string _finalText;

    public override void Begin()
    {
      var wonderId = "Tomb_Userkaf";

      _title = LM.Get("wonder_title_" + wonderId);
      _finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

      var quest = ((WonderQuest)GC.Events["FifthDynastyPyramids"]);
      var completedWonder = quest.FindCompletedWonder(wonderId);
      if (completedWonder == null)
      {
        Debug.LogError("Pyramid not completed: " + wonderId);
        return;
      }

      // Both conditions must hold: the wonder is not marked incompleted, and its FormId equals the
      // default template's.
      if (!completedWonder.Incompleted && GC.DefaultWonders[wonderId].FormId == completedWonder.FormId)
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
      ((WonderQuest)GC.Events["FifthDynastyPyramids"]).BeginNextWonder();
    }
  };
};
