/*
 * Runs society war events on a countdown of Global.Random(8, 17) turns. Step counts down, waits
 * for the last run event to end, and draws from GetNextEvent, whose only candidate is
 * SocietyRaidPlayer. Nothing happens while the Egypt map is unlocked and MenesProjects has not
 * ended, or while civil war disables war actions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Events {
    public class SocietyWarEventManager : GameEvent {
        private struct EventWrapper {
            public string EventId;
            public float Chance;

            public EventWrapper(string eventId, float chance) {
                this.EventId = eventId;
                this.Chance = chance;
            }
        }

        private int _turnToActive;
        private string _currentEventId;

        private const float AiWarActionChance = 3;

        private SocietyWarEventManager.EventWrapper SocietyRaidPlayer = new SocietyWarEventManager.EventWrapper("SocietyRaidPlayer", 3f);

        public SocietyWarEventManager() {
        }

        [JsonIgnore]
        private GameEvent _currentEvent {
            get {
                return GC.Events[this._currentEventId];
            }
        }

        public override void Begin() {
            _turnToActive = GetNextActiveTurn();
        }

        /// <summary>
        /// Zero lets the decrement in Step pass the timer check immediately.
        /// </summary>
        public void ExecuteRandomEvent() {
            _turnToActive = 0;
            Step();
        }

        private int GetNextActiveTurn() {
            return Global.Random(8, 17);
        }

        public override bool IsEnded() {
            return false;
        }

        public string GetNextEvent() {
            string eventId = string.Empty;
            float chance = 0f;
            var availableEvents = new List<EventWrapper>(){
                this.SocietyRaidPlayer,
            };

            // With one candidate, this returns SocietyRaidPlayer when it can start, unless the
            // draw is exactly 0, and the empty string otherwise.
            foreach (EventWrapper e in availableEvents) {
                if (GC.Events[e.EventId].CanWeStart()) {
                    float currentChance = e.Chance * UnityEngine.Random.value;
                    if (currentChance > chance) {
                        chance = currentChance;
                        eventId = e.EventId;
                    }
                }
            }
            return eventId;
        }

        public override void Step() {
            // These returns come before the decrement, so the countdown pauses while blocked.
            if (Global.EgyptMapUnlocked
                && !GC.Events["MenesProjects"].IsEnd) {
                return;
            }
            var globals = GameContext.Current.Events["Globals"] as Globals;
            if (globals.CivilWar_DisableWarActions) {
                return;
            }
            _turnToActive--;
            if (_turnToActive > 0 || (_currentEventId != null && !_currentEvent.IsEnded())) {
                return;
            }
            // The countdown is reset before the draw, so an empty draw waits a full new interval.
            _turnToActive = GetNextActiveTurn();
            var eventId = GetNextEvent();
            if (string.IsNullOrEmpty(eventId)) {
                return;
            }
            GC.RunEvent(eventId);
            _currentEventId = eventId;
        }
    }
}
