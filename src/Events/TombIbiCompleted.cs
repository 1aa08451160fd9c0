/*
 * Handles completion of Tomb_Ibi in IbiPyramid. After confirming the completed wonder exists, it
 * informs FirstIntermediatePeriod if that event is running. Only when the tomb was fully built
 * with the default size and finish does it unlock the gallery concept, show the art and add a
 * notification. In every case that gets past the check, ShowSelectionDialog is queued to call
 * BeginNextWonder on IbiPyramid.
 */
using UnityEngine;

namespace Events
{
  public class TombIbiCompleted : GameEvent
  {
    private string _title;
    private string _finalText;

    public override void Begin()
    {
      var wonderId = "Tomb_Ibi";

      _title = LM.Get("wonder_title_" + wonderId);
      _finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

      var quest = (WonderQuest)GC.Events["IbiPyramid"];
      var completedWonder = quest.FindCompletedWonder(wonderId);
      // A missing wonder logs an error and returns before anything is queued, so IbiPyramid does
      // not advance from here.
      if (completedWonder == null)
      {
        Debug.LogError("Pyramid not completed: " + wonderId);
        return;
      }

      var firstIntermediatePeriod = GC.Events["FirstIntermediatePeriod"] as FirstIntermediatePeriod;
      if (firstIntermediatePeriod.IsRun)
        firstIntermediatePeriod.OnIbiPyramidCompleted();

      // All three conditions must hold: the wonder is not marked incompleted, and its size and
      // finish match the default template.
      if (!completedWonder.Incompleted && GC.DefaultWonders[wonderId].SizeId == completedWonder.SizeId &&
          GC.DefaultWonders[wonderId].FinishId == completedWonder.FinishId)
      {
        GC.GalleryConcepts[wonderId].Unlocked = true;
        GC.GalleryConcepts[wonderId].Year = GC.Year;

        var conceptTitle = LM.Get("wonder_concept_title", _title, LM.Get(GC.Regions["ED03"].Title),
          LM.Get("wonder_year", GC.Year));
        UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, conceptTitle, 0,
           0.8f, 50, "5a2512FF");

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
      ((WonderQuest)GC.Events["IbiPyramid"]).BeginNextWonder();
    }
  }
};
