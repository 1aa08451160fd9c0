/*
 * Handles completion of Tomb_Sneferu_2 in the ForthDynastyPyramids quest. A build that passes the
 * strictest match among these tomb events earns a notification that opens ShowDialog. Every found
 * case queues ShowSelectionDialog to begin the quest's next wonder; no gallery concept is unlocked
 * here.
 */
using UnityEngine;

namespace Events
{
	public class SneferuSecondTombCompleted : GameEvent
	{
		private string _title;
		private string _finalText;

		public SneferuSecondTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderId = "Tomb_Sneferu_2";
			_title = LM.Get("wonder_title_" + wonderId);
			_finalText = LM.Get("wonder_completed_text_" + wonderId,1);
			
			var forthDynastyQuest = (WonderQuest) GC.Events["ForthDynastyPyramids"];
			var wonder = forthDynastyQuest.FindCompletedWonder(wonderId);
			if (wonder == null)
			{
				UnityEngine.Debug.LogError("Pyramid not completed: " + wonderId);
				return;
			}

			// The build must be finished, and its FormId, SizeId and FinishId must all equal the
			// default; any one difference skips the notification.
			if (!wonder.Incompleted && GC.DefaultWonders[wonderId].FormId == wonder.FormId && GC.DefaultWonders[wonderId].SizeId == wonder.SizeId && GC.DefaultWonders[wonderId].FinishId == wonder.FinishId)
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
