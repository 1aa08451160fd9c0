/*
 * Handles completion of Tomb_Anedjib in the FirstDynastyPyramids quest. When the built FormId
 * matches the default, a notification is added that names ShowDialog as a string, so that method
 * name must stay in step. Every found case queues ShowSelectionDialog, which runs
 * AnyPyramidCompleted with this quest as its source.
 */
namespace Events
{
	public class AnedjibTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public AnedjibTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Anedjib";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
			
			var firstDynastyQuest = (WonderQuest) GC.Events["FirstDynastyPyramids"];
			var wonder = firstDynastyQuest.FindCompletedWonder(wonderId);
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// Only FormId is compared here, and no gallery concept is unlocked for this tomb.
			if (GC.DefaultWonders[wonderId].FormId == wonder.FormId)
			{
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
			GC.Events["AnyPyramidCompleted"].Set("SourceEventId", "FirstDynastyPyramids");
			GC.RunEvent("AnyPyramidCompleted");
			
			EffectQueue.AddAction(()=>{GC.NotifySubscribers();});
		}
	}
}
