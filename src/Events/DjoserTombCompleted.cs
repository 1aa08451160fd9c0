/*
 * Handles completion of the wonder with id "joser" in the ThirdDynastyPyramid quest; the same id
 * builds the text keys and indexes the default wonder and gallery tables. A finished build
 * matching both the default FormId and SizeId unlocks the gallery concept, shows it full-screen
 * and adds a notification that opens ShowDialog. Every found case queues ShowSelectionDialog,
 * which begins the quest's next wonder.
 */
namespace Events
{
	public class DjoserTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public DjoserTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "joser";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);

			var thirdDynastyQuest = (WonderQuest) GC.Events["ThirdDynastyPyramid"];
			var wonder = thirdDynastyQuest.FindCompletedWonder(wonderId);
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// FormId and SizeId must both match, so any other form or size, or an unfinished
			// build, gets no reward.
			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId && GC.DefaultWonders[wonderId].SizeId == wonder.SizeId)
			{
				var galleryConcept = GC.GalleryConcepts[wonderId];
				galleryConcept.Unlocked = true;
    			galleryConcept.Year = GC.Year;

				var hierakonpolis = GC.Regions["ED03"];
				var concept_title = LM.Get("wonder_concept_title", _title, LM.Get(hierakonpolis.Title), LM.Get("wonder_year", GC.Year));
				UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, concept_title, 0, 0.8f, 50, "871d00FF");
				UI.AddNotification(this, "icon_pyramid_step", "menu_gray", "ShowDialog", _title, true);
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
			((WonderQuest) GC.Events["ThirdDynastyPyramid"]).BeginNextWonder();
		}
	}
}
