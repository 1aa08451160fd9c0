/*
 * Handles completion of Tomb_Cheops in the ForthDynastyPyramids quest. A finished build that
 * matches the default FormId and SizeId unlocks the gallery concept with the current year. It also
 * shows the concept image full-screen with a title naming region ED03 and adds a notification that
 * opens ShowDialog. Every found case then queues ShowSelectionDialog, which calls BeginNextWonder
 * on this quest directly instead of going through AnyPyramidCompleted.
 */
using UnityEngine;

namespace Events
{
	public class CheopsTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public CheopsTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Cheops";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
			
			var fourthDynastyQuest = (WonderQuest) GC.Events["ForthDynastyPyramids"];
			var wonder = fourthDynastyQuest.FindCompletedWonder(wonderId);
			// A missing record logs an error and returns before anything is queued, so the quest
			// is not advanced from here.
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId && GC.DefaultWonders[wonderId].SizeId == wonder.SizeId)
			{
				var galleryConcept = GC.GalleryConcepts[wonderId];
				galleryConcept.Unlocked = true;
    			galleryConcept.Year = GC.Year;

				var hierakonpolis = GC.Regions["ED03"];
				var concept_title = LM.Get("wonder_concept_title", _title, LM.Get(hierakonpolis.Title), LM.Get("wonder_year", GC.Year));
				UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, concept_title, 0, 0.8f, 50, "743d29FF");
				
				UI.AddNotification(this, "icon_pyramid_true", "menu_gray", "ShowDialog", _title, true);
				UI.ExecuteInQueue("ShowSelectionDialog");
			}
			else
			{
				UI.ExecuteInQueue("ShowSelectionDialog");
			}
		}
		
		public void ShowDialog()
		{
			UI.CreateDialog(this, _title, _finalText, "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowSelectionDialog()
		{
			((WonderQuest) GC.Events["ForthDynastyPyramids"]).BeginNextWonder();
		}
	}
}
