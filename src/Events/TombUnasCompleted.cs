/*
 * Handles Tomb_Unas in FifthDynastyPyramids. After confirming it is among the completed wonders,
 * it unlocks the gallery concept, shows the art full-screen and adds a notification, but only when
 * the tomb was fully built in its default form. In both cases ShowSelectionDialog is queued to
 * start the quest's next wonder.
 */
using UnityEngine;

namespace Events
{
  public class TombUnasCompleted : GameEvent
  {
    private string _title;
    private string _finalText;

    public override void Begin()
    {
      var wonderId = "Tomb_Unas";

      _title = LM.Get("wonder_title_" + wonderId);
      _finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

      var quest = ((WonderQuest)GC.Events["FifthDynastyPyramids"]);
      var completedWonder = quest.FindCompletedWonder(wonderId);
      if (completedWonder == null)
      {
        Debug.LogError("Pyramid not completed: " + wonderId);
        return;
      }

      // The build must be complete and its FormId must equal the default template's; any other
      // form skips the gallery unlock.
      if (!completedWonder.Incompleted && GC.DefaultWonders[wonderId].FormId == completedWonder.FormId)
      {
        GC.GalleryConcepts[wonderId].Unlocked = true;
        GC.GalleryConcepts[wonderId].Year = GC.Year;

        var conceptTitle = LM.Get("wonder_concept_title", _title, LM.Get(GC.Regions["ED03"].Title),
          LM.Get("wonder_year", GC.Year));
        // The concept is unlocked before this image is shown, stamped with the current year.
        UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, conceptTitle, 0, 
           0.8f, 50, "#ed8863FF");

        UI.AddNotification(this, "icon_tech", "menu_gray", "ShowDialog", _title);
        UI.ExecuteInQueue("ShowSelectionDialog");
      }
      else
      {
        UI.ExecuteInQueue("ShowSelectionDialog");
      }
    }

    public void ShowDialog()
    {
      UI.CreateDialog(this, _title, _finalText, "pyramid_text");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowSelectionDialog()
    {
      ((WonderQuest)GC.Events["FifthDynastyPyramids"]).BeginNextWonder();
    }
  }
};
