/*
 * Handles completion of Tomb_Aha in the FirstDynastyPyramids quest. Begin sets _title and
 * _finalText from keys built on the wonder id, and ShowDialog reads them later, so Begin must run
 * first. A finished build with the default FormId unlocks the gallery concept, shows it
 * full-screen and adds a notification that opens ShowDialog. Either way, ShowSelectionDialog is
 * queued to hand over to AnyPyramidCompleted.
 */
namespace Events
{
	public class AhaTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public AhaTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Aha";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
			
			var firstDynastyQuest = (WonderQuest) GC.Events["FirstDynastyPyramids"];
			var wonder = firstDynastyQuest.FindCompletedWonder(wonderId);
			// Without a completed record, only an error is logged, and AnyPyramidCompleted is
			// never run from this event.
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId)
			{
				var galleryConcept = GC.GalleryConcepts[wonderId];
				galleryConcept.Unlocked = true;
    			galleryConcept.Year = GC.Year;

				var hierakonpolis = GC.Regions["ED03"];
				var concept_title = LM.Get("wonder_concept_title", _title, LM.Get(hierakonpolis.Title), LM.Get("wonder_year", GC.Year));
				UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, concept_title, 0, 0.8f, 50, "773118FF");

				UI.AddNotification(this, "icon_mastaba", "menu_gray", "ShowDialog", _title, true);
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
			// SourceEventId is set before RunEvent so that AnyPyramidCompleted.NextWonder advances
			// this quest.
			GC.Events["AnyPyramidCompleted"].Set("SourceEventId", "FirstDynastyPyramids");
			GC.RunEvent("AnyPyramidCompleted");
			
			EffectQueue.AddAction(()=>{GC.NotifySubscribers();});
		}
	}
}
