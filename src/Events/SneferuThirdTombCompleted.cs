/*
 * Handles completion of Tomb_Sneferu_3 in the ForthDynastyPyramids quest. A finished build with
 * the default FormId and SizeId earns a notification that opens ShowDialog, whose title wraps
 * _title in wonder_completed_notification. Every found case queues ShowSelectionDialog to begin
 * the quest's next wonder.
 */
namespace Events
{
	public class SneferuThirdTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public SneferuThirdTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Sneferu_3";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId,1);
			
			var forthDynastyQuest = (WonderQuest) GC.Events["ForthDynastyPyramids"];
			var wonder = forthDynastyQuest.FindCompletedWonder(wonderId);
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// Both FormId and SizeId must match, and the build must not be marked Incompleted.
			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId && GC.DefaultWonders[wonderId].SizeId == wonder.SizeId)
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
			UI.CreateDialog(this, LM.Get("wonder_completed_notification", _title), _finalText, "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		public void ShowSelectionDialog()
		{
			((WonderQuest) GC.Events["ForthDynastyPyramids"]).BeginNextWonder();
		}
	}
}
