/*
 * Handles completion of Tomb_Djedefre in the ForthDynastyPyramids quest. A finished build with the
 * default FormId earns a notification that opens ShowDialog, with no gallery unlock. Every found
 * case queues ShowSelectionDialog to begin the quest's next wonder.
 */
namespace Events
{
	public class DjedefreTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public DjedefreTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Djedefre";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
			
			var fourthDynastyQuest = (WonderQuest) GC.Events["ForthDynastyPyramids"];
			var wonder = fourthDynastyQuest.FindCompletedWonder(wonderId);
			// A missing record logs an error and returns before anything is queued, so the quest
			// stays where it is.
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId)
			{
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
