/*
 * Handles completion of Tomb_Merneith in the FirstDynastyPyramids quest. When the built FormId
 * matches the default, a notification is added that opens ShowDialog. Every found case queues
 * ShowSelectionDialog, which runs AnyPyramidCompleted with FirstDynastyPyramids as its source.
 */
namespace Events
{
	public class MerneithTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public MerneithTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Merneith";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
			
			var firstDynastyQuest = (WonderQuest) GC.Events["FirstDynastyPyramids"];
			var wonder = firstDynastyQuest.FindCompletedWonder(wonderId);
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// Only FormId is compared, and no gallery concept is unlocked for this tomb.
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
