/*
 * Ends a demo session: it plays a positive sound, then shows a dialog whose first choice opens the
 * buy-full-version dialog and whose second shows the demo scores and locks the turn button.
 */
using UnityEngine;

namespace Events
{
	public class GeneralDemo : GameEventWithUtils
	{
		public override void Begin()
		{
			PlaySoundInQueue(EventSoundType.Positive, false);
			ShowEnd();
		}
		public void ShowEnd()
		{
			UI.CreateDialog(this, LM.Get("general_demo_is_over_title"), LM.Get("general_demo_is_over_descr"), "happy-4", "top", string.Empty);
			UI.AddButton(LM.Get("general_demo_is_over_choice_1"), LM.Get("general_demo_is_over_choice_1_hint"), "Choice1");
			UI.AddButton(LM.Get("general_demo_is_over_choice_2"), LM.Get("general_demo_is_over_choice_2_hint"), "Choice2");
			UI.ShowDialog();
		}
		public void Choice1()
		{
			EventDialogController.DialogController.ShowBuyFullVersionDialog();
		}
		public void Choice2()
		{
			ShowScoresDemo();
			UI.SetTurnButtonLockedByDemo(locked: true);
		}
	}
}
