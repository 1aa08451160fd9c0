/*
 * Schedules recurring sea raids and never ends. Begin warns the player and sets the first raid
 * turn. Step queues Raid by name when the current turn matches. Raid starts SeaRaiders for 4 to 8
 * turns and schedules the next raid 4 to 6 turns after that one ends. PauseRaid pushes the next
 * raid later.
 */
using System;
using UnityEngine;

namespace Events
{
	public class SeaRaidersPrepare : GameEvent
    {
        private int _nextRaidTurn;
        private int _raidDuration;

        public SeaRaidersPrepare()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            PlaySoundInQueue(EventSoundType.Popup);
            UI.CreateDialog(this, LM.Get("event_searaiders_prepare_title"), LM.Get("event_searaiders_prepare_text"), "seapeople_sail", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog();
            _raidDuration = UnityEngine.Random.Range(4, 9);
            _nextRaidTurn = GC.Turn + _raidDuration + UnityEngine.Random.Range(4, 7);
        }

        public void Raid()
        {
            _raidDuration = UnityEngine.Random.Range(4, 9);
            GC.Events["SeaRaiders"].Duration = _raidDuration;
            GC.RunEvent("SeaRaiders");
            _nextRaidTurn = GC.Turn + _raidDuration + UnityEngine.Random.Range(4, 7);
        }

        public void PauseRaid(int turns)
        {
            _nextRaidTurn += turns;
        }

        public override void Step()
        {
            // An exact match is required, so the scheduled turn must not be moved into the past.
            if (GC.Turn == _nextRaidTurn)
                UI.ExecuteInQueue("Raid");
        }
    }
}
