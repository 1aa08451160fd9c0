/*
 * Handles completion of Tomb_Hotepsekhemwy in the SecondDynastyPyramids quest. A finished build
 * whose GalleryId matches the default unlocks the gallery concept, shows it full-screen and adds a
 * notification that opens ShowDialog; that dialog's title wraps _title in
 * wonder_completed_notification. Every found case queues ShowSelectionDialog, which runs
 * AnyPyramidCompleted with SecondDynastyPyramids as its source so that NextWonder advances this
 * quest.
 */
namespace Events
{
	public class HotepsekhemwyTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public HotepsekhemwyTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Hotepsekhemwy";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_"+ wonderId, 1);

			var secondDynastyQuest = (WonderQuest) GC.Events["SecondDynastyPyramids"];
			var wonder = secondDynastyQuest.FindCompletedWonder(wonderId);
			// A missing record logs an error and stops here, with nothing queued.
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// This event compares GalleryId, not FormId, to decide on the reward.
			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].GalleryId == wonder.GalleryId)
			{
				var galleryConcept = GC.GalleryConcepts[wonderId];
				galleryConcept.Unlocked = true;
    			galleryConcept.Year = GC.Year;

				var hierakonpolis = GC.Regions["ED03"];
				var concept_title = LM.Get("wonder_concept_title", _title, LM.Get(hierakonpolis.Title), LM.Get("wonder_year", GC.Year));
				UI.ShowFullScreen(GC.DefaultWonders[wonderId].ConceptImageId, concept_title, 0, 0.8f, 50, "a23812FF");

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
			UI.CreateDialog(this, LM.Get("wonder_completed_notification", _title), _finalText, "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowSelectionDialog()
		{
			GC.Events["AnyPyramidCompleted"].Set("SourceEventId", "SecondDynastyPyramids");
			GC.RunEvent("AnyPyramidCompleted");
			
			EffectQueue.AddAction(()=>{GC.NotifySubscribers();});
		}
	}
}
