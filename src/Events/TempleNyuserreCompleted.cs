/*
 * When Temple_Nyuserre is finished, this unlocks its gallery concept with the current year and
 * shows its concept art full-screen. The queued ShowSelectionDialog then runs
 * HistoryNyuserrePharaoh and moves FifthDynastyPyramids on to its next wonder.
 */
using UnityEngine;

namespace Events
{
  public class TempleNyuserreCompleted : GameEvent
  {
    public override void Begin()
    {
      var wonderId = "Temple_Nyuserre";
      GC.GalleryConcepts[wonderId].Unlocked = true;
      GC.GalleryConcepts[wonderId].Year = GC.Year;

      var title = LM.Get("wonder_title_" + wonderId);
      var conceptTitle = LM.Get("wonder_concept_title", title, LM.Get(GC.Regions["ED03"].Title), LM.Get("wonder_year", GC.Year));

      UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, conceptTitle, 0,
         0.8f, 50, "871c00FF");

      // This is queued so the history event and the next wonder follow the full-screen image.
      UI.ExecuteInQueue("ShowSelectionDialog");
    }

    public void ShowSelectionDialog()
    {
      GC.RunEvent("HistoryNyuserrePharaoh");

      ((WonderQuest)GC.Events["FifthDynastyPyramids"]).BeginNextWonder();
    }
  }
};
