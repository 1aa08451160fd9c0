/*
 * Shows the final game-over dialog, with a picture chosen from the selected start cult and buttons
 * to continue or observe, restart, exit to the main menu, or take a quiz. Finishing the quiz runs
 * this event again, so the dialog comes back afterwards.
 */
using UnityEngine.Events;

namespace Events
{
	public class GeneralGameoverEnd : GameEvent
	{
		public override void Begin()
		{
			// Stays empty when the cult is not Horus, Ptah or Seth.
			string regionPict = "";

			if (Global.SelectedStartBonusCult == "Horus")
				regionPict = "cult_horus";
			if (Global.SelectedStartBonusCult == "Ptah")
				regionPict = "cult_ptah";
			if (Global.SelectedStartBonusCult == "Seth")
				regionPict = "cult_seth";

			PlaySoundInQueue(EventSoundType.Neutral, false);
			bool showScores = Global.GlobalsEvent.ExitType == "ShowScoresFail" || Global.GlobalsEvent.ExitType == "ScoresFinalFail" || Global.GlobalsEvent.ExitType == "ShowScoresWin";
			UI.CreateDialog(this, LM.Get("general_gameover_end_title"), LM.Get("general_gameover_end_descr"), regionPict, "left");
			// Continue is offered only when no score screen was the exit and the game runs without
			// trials, in sandbox or in endless mode; otherwise Observe is offered in its place.
			if (!showScores && (Global.GameParamSelected("company_no_trials") || Global.GameParamSelected("company_sandbox") || Global.EndlessModeEnabled))
				UI.AddButton(LM.Get("general_after_play_choice_1"), string.Empty, "Continue");
			else
				UI.AddButton(LM.Get("general_gameover_end_choice_1"), string.Empty, "Observe");
			UI.AddButton(LM.Get("general_gameover_end_choice_3"), string.Empty, "Restart");
			UI.AddButton(LM.Get("general_gameover_end_choice_2"), string.Empty, "Exit");
			UI.AddButton(LM.Get("ui_quiz"), string.Empty, "Exam");
			UI.ShowDialog();
		}
		public void Observe()
		{
			MusicController.instance.SwitchMusicToCurrentMap();
			UI.SetTurnButtonTextKey(LM.Get("general_gameover_end_turn"));
			UI.SetTurnButtonLocked(true);
		}
		public void Exit()
		{
			UI.BackToMainMenu();
		}
		public void Restart()
		{
			UI.NewGame();
		}
		public void Exam()
		{
			UI.StartQuiz(delegate ()
			{
				GC.RunEvent("GeneralGameoverEnd");
			});
		}
		public void Continue()
		{
		}
	}
}
