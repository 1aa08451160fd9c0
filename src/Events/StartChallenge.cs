/*
 * Challenge start event that can start only when four specific start bonuses are all selected.
 * Begin turns on challenge mode, adds 2 to final_scores_possible and posts a notification whose
 * button calls ShowEnd, which shows the challenge dialog with that score.
 */
using UnityEngine;

namespace Events
{
	public class StartChallenge : GameEvent
	{
		private int finalScores;
		
		public StartChallenge()
		{
			
		}
		
		public override bool CanWeStart()
		{
			return GC.Bonuses["start_resettlement_surviving"].Selected
			       && GC.Bonuses["start_land_hell"].Selected
			       && GC.Bonuses["start_random_predetermination"].Selected
			       && GC.Bonuses["start_spirits_evil"].Selected;
		}

		public override void Begin()
		{
			GC.Events["globals"].Set("challenge_mode", true);
			finalScores = 2;
			var scores = GC.Events["globals"].Get<int>("final_scores_possible");
			GC.Events["globals"].Set("final_scores_possible", scores + finalScores);
			UI.AddNotification(this, "icon_set_animal", "menu_gray", "ShowEnd",
				LM.Get("start_challenge_title"), true);
		}
		
		public void ShowEnd()
		{
			 UI.ShowDialog(LM.Get("start_challenge_title"), LM.Get("start_challenge_descr", finalScores), "cult_set_conqueror", "top");
		}

	}

}
