/*
 * Schedules society events on a turn countdown. Begin picks an event-filter rule from the start
 * bonus and sets the first countdown. Each Step counts down, waits for the previously run event to
 * end, then draws an event from GetNextEvent, runs it and records whether it was good. The
 * candidate lists depend on control of the Memphis nom, on endless mode and on the number of
 * hostile independent societies, which can force the war event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Events
{
	public class SocietyEventManager : GameEvent
	{
		/// <summary>
		/// Turns left until the next attempt; it can go below zero while a previous event is still
		/// running.
		/// </summary>
		private int _turnToActive;
		private string _lastEventId;
		/// <summary>
		/// Name of the filter method (OneNegativeInRow, AnyGoodOrBadInRow or OneGoodInRow) that
		/// GetNextEvent calls by name through SafeCall; SetRuleForEventsStart sets it.
		/// </summary>
		private string CanStartEvent;
		private string _currentEventId;

		private const float AiWarActionChance = 3;

		private struct EventWrapper
		{
			public string EventId;
			public float Chance;

			public EventWrapper(string eventId, float chance)
			{
				EventId = eventId;
				Chance = chance;
			}
		}

		/// <summary>
		/// The lists are excluded from JSON, so their values always come from these initializers.
		/// </summary>
		[JsonIgnore]
		private readonly List<EventWrapper> _cultRelationsTasks = new List<EventWrapper>
		{
			new EventWrapper("CooperativeHunting", 6),
			new EventWrapper("ExpulsionOfStranger", 6),
			new EventWrapper("IntertribalMarriage", 6),
			new EventWrapper("JointRitual", 6),
			new EventWrapper("NewKnowledge", 6),
			new EventWrapper("RiseOfStranger", 6),
		};

		[JsonIgnore]
		private readonly List<EventWrapper> _eventsBeforeNomUnion = new List<EventWrapper>
		{
			new EventWrapper("SocietyFirstContact", 6),
		};

		[JsonIgnore]
		private readonly List<EventWrapper> _eventsAfterNomUnion = new List<EventWrapper>
		{
			new EventWrapper("SocietyStrengthening", 1),
			new EventWrapper("SocietyFavor", 1),
			new EventWrapper("SocietyDynasticMarriage", 1),
			new EventWrapper("SocietyRelationsDeterioration", 1),
			new EventWrapper("RandomSocietyGift", 1),
			new EventWrapper("SocietyBan", 1),
			new EventWrapper("SocietyNationWar", 1),

		};

		private SocietyEventManager.EventWrapper EnemyUnionAppearance = new SocietyEventManager.EventWrapper("EnemyUnionAppearance", 2f);
		
		private SocietyEventManager.EventWrapper EnemyUnionStrengthening = new SocietyEventManager.EventWrapper("EnemyUnionStrengthening", 1f);

		/// <summary>
		/// Its Chance is overwritten on every GetNextEvent call.
		/// </summary>
		private SocietyEventManager.EventWrapper WarEvent = new SocietyEventManager.EventWrapper("WarEvent", 1f);

		public SocietyEventManager()
		{
			
		}

		[JsonIgnore]
		private GameEvent _currentEvent => GC.Events[_currentEventId];

		public override void Begin()
		{
			SetRuleForEventsStart();
			_turnToActive = GetNextActiveTurn();
		}

		public void ExecuteRandomEvent()
		{
			// Zero makes the decrement in Step yield -1, so the timer check passes at once; the
			// other waits in Step still apply.
			_turnToActive = 0;
			Step();
		}
		
		private int GetNextActiveTurn()
		{
			// Paradise gives +2 and order gives +1, and order wins when both are selected; each of
			// the two game params subtracts 1. Paradise with sandbox gives 1 + Global.Random(10,
			// 15).
			var mod = 0;
			if (GC.Bonuses["start_land_paradise"].Selected)
			{
				mod = 2;
			}
			if (GC.Bonuses["start_land_order"].Selected)
			{
				mod = 1;
			}
			if (Global.GameParamSelected("company_sandbox"))
			{
				mod--;
			}
			if (Global.GameParamSelected("micromanagement_large_scale_works"))
			{
				mod--;
			}
			return mod + Global.Random(10, 15);
		}

		public override bool IsEnded()
		{
			return false;
		}
		
		private SocietyEventManager.EventWrapper GetWarEvent(bool isEgyptUnited)
		{
			// Strengthening is chosen only when an enemy union exists and is weaker than the
			// player; otherwise appearance is chosen.
			if (SocietyController.Instance.IsEnemyUnionExist() && SocietyController.Instance.IsEnemyUnionWeakerThanPlayer())
			{
				return EnemyUnionStrengthening;
			}
			return EnemyUnionAppearance;
		}

		private float GetAdditionalChanceForWarEvent()
		{
			// Each qualifying cell on the city and Egypt maps adds 0.05, capped at 0.5, so 4 cells
			// give 1.2 and 10 or more give 1.5.
			var chance = 0f;
			var warChancePerCell = 0.05f;
			chance += GameContext.Current.City.Cells.Values.Count(c => IsCellHasEnemySociety(c, true)) * warChancePerCell;
			chance += GameContext.Current.Egypt.Cells.Values.Count(c => IsCellHasEnemySociety(c, false)) * warChancePerCell;
			return 1f + Mathf.Min(chance, 0.5f);
		}

		private bool IsCellHasEnemySociety(CellContext cell, bool cityCell)
		{
			// A cell counts when it is explored, has a society whose relationship level with the
			// player is below 33, and has at least one explored neighbour at distance 1 without a
			// society.
			var playerInCell = cell.IsExplored
			                   && cell.HasSociety
			                   && cell.SocietyContext.PlayerRelationship().Level < 33;
			if (!playerInCell)
			{
				return false;
			}
			var neighbourCells = GameContext.Current.GetConnectedCells(cell.ID, 1);
			var citySociety = cityCell
				? GameContext.Current.City.Cells
				: GameContext.Current.Egypt.Cells;
			foreach (var cellWithDistance in neighbourCells)
			{
				var nCell = citySociety[cellWithDistance.Key];
				if (nCell.IsExplored
				    && !nCell.HasSociety)
				{
					return true;
				}
			}
			return false;
		}

		private bool AnySocietyArmyGreaterThanPlayer(bool isEgyptUnited)
		{
			var playerArmy = GameContext.Current.Army;
			foreach (var society in GameContext.Current.Societies.Values)
			{
				// Societies off the city map are compared only once Egypt is united.
				if (!society.IsOnCityMap
				    && !isEgyptUnited)
				{
					continue;
				}
				if (society.SocietyId == "player"
				    || society.NonColonized)
				{
					continue;
				}
				if (society.Army > playerArmy)
				{
					return true;
				}
			}
			return false;
		}

		public string GetNextEvent()
		{
			var eventId = string.Empty;
			var chance = 0f;
			// When the player controls the Memphis nom, the after-union list is used; otherwise
			// the before-union list is used plus one random cult-relations event, unless endless
			// mode is on.
			var cultRelationsEventAllowed = SocietyController.Instance.MemphisNomControlledByPlayer();
			var availableEvents = new List<EventWrapper>();
			availableEvents.AddRange(cultRelationsEventAllowed
				? _eventsAfterNomUnion
				: _eventsBeforeNomUnion);
			if (!cultRelationsEventAllowed
			    && !Global.GlobalsEvent.EndlessModeEnabled)
			{
				availableEvents.Add(_cultRelationsTasks.RandomElement());
			}
			var forceStartWarEvent = false;
			var isEgyptUnited = (GC.Events["Globals"] as Globals).CivilWar_DisableWarActions;
			if (!isEgyptUnited
			    && !GC.Events[WarEvent.EventId].IsRun)
			{
				var independentSocietiesCount = GC.Societies.Values.Count(s => 
					!s.IsOnCityMap
					&& s.ControlType == SocietyControlType.Independent
					&& !s.NonColonized
					&& s.PlayerRelationship().Level < 10
					&& s.HasExploredCells());
				// Each hostile independent society adds 5, so 4 societies give a rawChance of 20
				// and a Chance of 3; 20 or more societies force WarEvent if it can start.
				var rawChance = independentSocietiesCount * 5;
				if (rawChance >= 100)
				{
					forceStartWarEvent = true;
				}
				WarEvent.Chance = 1 + rawChance * 0.1f;
				// WarEvent is a struct, so the list receives a copy holding the Chance just set.
				availableEvents.Add(WarEvent);
			}
			
			if (Global.GlobalsEvent.EndlessModeEnabled)
			{
				availableEvents.RemoveAll(x => x.EventId == "SocietyFirstContact");
			}
			// If forcing fails because WarEvent cannot start, the normal draw runs instead.
			if (forceStartWarEvent
			    && GC.Events[WarEvent.EventId].CanWeStart())
			{
				eventId = WarEvent.EventId;
			}
			else
			{
				// Each event that passes the rule draws Chance * Random.value and the highest draw
				// wins, so a larger Chance tends to win; if no event passes, the empty string is
				// returned.
				foreach (var e in availableEvents)
				{
					if (SafeCall<bool>(CanStartEvent, GC.Events[e.EventId]))
					{
						var currentChance = e.Chance * Random.value;
						if (currentChance > chance)
						{
							chance = currentChance;
							eventId = e.EventId;
						}
					}
				}
			}
			return eventId;
		}

		public override void Step()
		{
			// While blocked, the countdown is not decremented, so the schedule pauses.
			if (GC.Events["Globals"].Get<bool>("RandomEventsBlocked")
				|| GC.Events["CivilWarTrial"].IsRun
				|| GC.Events["CultureUnion"].IsRun)
			{
				return;
			}
			_turnToActive--;
			if (_turnToActive > 0 || (_currentEventId != null && !_currentEvent.IsEnded()))
			{
				return;
			}
			// In tutorial mode nothing fires before turn 8, and on turn 8 only a fresh interval is
			// scheduled.
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				if (GC.Turn < 8)
				{
					return;
				}
				if (GC.Turn == 8)
				{
					_turnToActive = GetNextActiveTurn();
					return;
				}
			}
			// The next interval is set before the draw, so a failed draw still waits a full
			// interval.
			_turnToActive = GetNextActiveTurn();
			
			var eventId = GetNextEvent();
			if (string.IsNullOrEmpty(eventId))
			{
				Debug.LogWarning("No event to run (SocietyEventManager)");
				return;
			}
			GC.RunEvent(eventId);
			_currentEventId = eventId;
			// This is stored for OneNegativeInRow and OneGoodInRow, while _lastEventId blocks an
			// immediate repeat.
			GC.Events["Globals"].Set("WasLastEventGood", _currentEvent.Good());
			_lastEventId = _currentEventId;
		}

		private void SetRuleForEventsStart()
		{
			if (GC.Bonuses["start_land_paradise"].Selected)
			{
				CanStartEvent = "OneNegativeInRow";
			}
			else if (GC.Bonuses["start_land_order"].Selected)
			{
				CanStartEvent = "AnyGoodOrBadInRow";
			}
			else if (GC.Bonuses["start_land_hell"].Selected)
			{
				CanStartEvent = "OneGoodInRow";
			}
			else
			{
				Debug.LogError("Unknown start bonus selected");
				CanStartEvent = "OneNegativeInRow";
			}
		}
		
		/// <summary>
		/// Rejects a bad event right after a bad one; like every rule, it also rejects the last
		/// event and any event that cannot start.
		/// </summary>
		private bool OneNegativeInRow(GameEvent gameEvent)
		{
			if (!GC.Events["Globals"].Get<bool>("WasLastEventGood")
			    && !gameEvent.Good())
			{
				return false;
			}
			return gameEvent.ID != _lastEventId
			       && gameEvent.CanWeStart();
		}

		private bool AnyGoodOrBadInRow(GameEvent gameEvent)
		{
			return gameEvent.ID != _lastEventId
			       && gameEvent.CanWeStart();
		}
		
		/// <summary>
		/// Mirror of OneNegativeInRow: it rejects a good event right after a good one.
		/// </summary>
		private bool OneGoodInRow(GameEvent gameEvent)
		{
			if (GC.Events["Globals"].Get<bool>("WasLastEventGood")
			    && gameEvent.Good())
			{
				return false;
			}
			return gameEvent.ID != _lastEventId
			       && gameEvent.CanWeStart();
		}
	}
}
