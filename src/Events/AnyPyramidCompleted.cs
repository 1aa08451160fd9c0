/*
 * Shared follow-up for the first and second dynasty tomb events. The calling event sets
 * SourceEventId and runs this event. End then either goes straight on to that quest's next wonder
 * or offers a one-off choice. Saqqara adds 1 authority and Abidos raises the population limit by
 * 2. Both then queue NextWonder, which casts the event named by SourceEventId to WonderQuest and
 * calls BeginNextWonder.
 */
using UnityEngine;

namespace Events
{
	public class AnyPyramidCompleted : GameEvent
	{
		public string SourceEventId;
		private const float _saqqaraBonus = 1f;
		private const int _abidosBonus = 2;
		
		public AnyPyramidCompleted()
		{
		}
		
		public override void End()
		{
			// The globals flag is set before the choice dialog is shown. So later completions take
			// the NextWonder branch, and the choice appears only while the flag is still unset.
			if (GC.Events["globals"].Get<bool>("FirstPyramidsPlaceSelected"))
			{
				UI.ExecuteInQueue("NextWonder");
			}
			else
			{
				GC.Events["globals"].Set("FirstPyramidsPlaceSelected", true);
				PlaySoundInQueue(EventSoundType.Popup, true);
				
				UI.ExecuteInQueue(ShowDialog);
			}
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("wonder_pyramids_completed_title"), LM.Get("wonder_pyramids_completed_text"), "priests_offering_dead", "top");
			UI.AddButton(LM.Get("wonder_pyramids_completed_saqqara_text"), LM.Get("wonder_pyramids_completed_saqqara_tooltip", _saqqaraBonus), "Saqqara", true);
			UI.AddButton(LM.Get("wonder_pyramids_completed_abidos_text"), LM.Get("wonder_pyramids_completed_abidos_tooltip", _abidosBonus), "Abidos", true);
			
			UI.ShowDialog(true);
		}
		
		public void Saqqara()
		{
			Global.AbsolutBonusSet(this, "authority", _saqqaraBonus, "events");
			PlaySoundInQueue(EventSoundType.Positive, true);
			UI.CreateDialog(this, LM.Get("wonder_pyramids_completed_saqqara_selected_title"), LM.Get("wonder_pyramids_completed_saqqara_selected_text", _saqqaraBonus), "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
			
			UI.ExecuteInQueue("NextWonder");
		}
		
		public void Abidos()
		{
			GC.PopulationLimit += _abidosBonus;
			PlaySoundInQueue(EventSoundType.Positive, true);
			UI.CreateDialog(this, LM.Get("wonder_pyramids_completed_abidos_selected_title"), LM.Get("wonder_pyramids_completed_abidos_selected_text", _abidosBonus), "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
			
			UI.ExecuteInQueue("NextWonder");
		}

		public void NextWonder()
		{
			((WonderQuest) GC.Events[SourceEventId]).BeginNextWonder();
		}
	}
}
