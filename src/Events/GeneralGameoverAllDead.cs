/*
 * Starts once the population reaches zero or below: it queues a negative sound, a music switch and
 * a game-over dialog, then goes on to the general game-over flow in endless mode or queues the
 * failure scores otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Events
{
	public class GeneralGameoverAllDead : GameEventWithUtils
	{
		public override bool CanWeStart()
		{
			return GC.Population <= 0;
		}
		public override void Begin()
		{
			PlaySoundInQueue(EventSoundType.Negative, false);

			UI.ExecuteInQueue(() =>
			{
				MusicController.instance.SwitchMusic("event/event_music_loop4active_negative");
			});

			UI.ShowDialog(LM.Get("general_gameover_alldead_title"), LM.Get("general_gameover_alldead_descr"), "gameover_all_dead");

			if (Global.EndlessModeEnabled)
			{
				BeginGeneralGameOver();
			}
			else
			{
				UI.ExecuteInQueue("ShowScoresFail");
			}
		}
	}
}
