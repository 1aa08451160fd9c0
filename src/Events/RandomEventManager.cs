/*
 * Schedules and chooses the game's random events. Begin fills three candidate pools, picks from
 * the start bonus which eligibility rule method applies, and sets a turn countdown; Step relies on
 * all of these, so Begin must run first. Each Step counts down. When the countdown is due or an
 * extra evil roll hits, Step filters the pools through the rule (called by name via SafeCall),
 * applies wonder, endless-mode and fire or corruption biases, and hands the list to SelectEventId.
 * The ID and good/bad flag of whatever runs are stored, and the rules read them back to keep
 * sequences varied.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomEventManager : GameEvent
    {
        /// <summary>
        /// Events excluded while CurrentDynasty is below 1; the dynasty arrays are used only as
        /// removal filters in SelectEventId.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _firstDynastyEvents = {
            "RandomFire",
            "RandomEarthquake",
            "RandomLocust",
            "RandomCaravan",
            "RandomImprovementRuined",
            "RandomImprovementUpgrade",
            "RandomNatureExpansion",
            "RandomGreatHuman",
            "RandomEpidemic"
        };

        /// <summary>
        /// Excluded while the dynasty is below 2.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _secondDynastyEvents = {
            "RandomCriminals",
            "RandomReforms",
            "RandomPharaohTravel",
            "RandomCorruption",
            "RandomPharaohBirthday",
            "RandomUnrest"
        };

        /// <summary>
        /// Excluded below dynasty 2 and again in dynasty 8; RandomPharaohBirthday is also in the
        /// second list, so in dynasty 8 only this list removes it.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _thirdDynastyEvents = {
            "RandomPharaohBirthday",
            "RandomTempleLands"
        };

        /// <summary>
        /// Kept only in dynasties 2 and 3 and removed in every other dynasty.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _forthDynastyEvents = {
            "RandomExpedition",
            "RandomHardTime"
        };

        /// <summary>
        /// Third-tier favourites, joined with _priority3 and _priority4 in the last of the three
        /// priority rolls in SelectEventId.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _priority2 = {
            "RandomBastetRage",
            "RandomReforms",
            "RandomPharaohTravel",
            "RandomTempleLands",
            "RandomUnrest",
            "RandomPharaohBirthday",
            "RandomCorruption",
            "RandomPharaonHunt"
        };

        /// <summary>
        /// In the third priority roll these count as one entry, the AnimalsGroup placeholder, so
        /// together they get the weight of a single event there.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _animalsGroup = {
            "RandomAntelopeMagration",
            "RandomCrocodileAttack",
            "RandomHippo",
            "RandomHyenas",
            "RandomLionsAttacks"
        };

        /// <summary>
        /// Joined with _priority4 in the second priority roll.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _priority3 = {
            "RandomImprovementUpgrade",
            "RandomGoldenAge"
        };

        /// <summary>
        /// Holds the same two IDs as _forthDynastyEvents, so the first priority roll in
        /// SelectEventId can only succeed in dynasties 2 and 3.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _priority4 = {
            "RandomExpedition",
            "RandomHardTime"
        };

        /// <summary>
        /// Removed from the candidates after all pool filtering whenever endless mode is on.
        /// </summary>
        [JsonIgnore]
        private static readonly string[] _endlessModeExcept = {
            "RandomHyenas",
            "RandomCrocodileAttack",
            "RandomLionsAttacks",
            "RandomHippo",
            "RandomAntelopeMagration",
            "RandomNatureExpansion",
            "RandomPharaonHunt",
            "RandomExpedition",
            "RandomHardTime",
        };

        /// <summary>
        /// Compared with Random.Range(1, 100), which with int arguments yields 1 to 99, so the
        /// architect event passes on 50 of 99 rolls.
        /// </summary>
        private static readonly int ArchitectEventChance = 50;

        /// <summary>
        /// Same 50-of-99 odds; used for the dynasty 6 RandomPharaohDeath roll and the good
        /// wonder-event roll.
        /// </summary>
        private const int WonderEventChance = 50;
        /// <summary>
        /// Ordinary pool; an ID added twice gets two entries in the candidate list.
        /// </summary>
        private List<string> _availableRandomEvents;
        /// <summary>
        /// Second pool, filtered the same way and merged with the ordinary pool in Step.
        /// </summary>
        private List<string> _availableEffectRandomEvents;
        /// <summary>
        /// Considered only on scheduled turns while a wonder quest is in progress.
        /// </summary>
        private List<string> _wonderRandomEvents;

        /// <summary>
        /// Steps left until the next scheduled event; decremented once per Step and refilled by
        /// GetNextActiveTurn.
        /// </summary>
        private int _turnToActive;

        /// <summary>
        /// ID of the last event run here or reported through ExpeditionEventExecuted; every rule
        /// method rejects it, so no event repeats back to back.
        /// </summary>
        private string _lastEventId;

        /// <summary>
        /// Name of the rule method (OneNegativeInRow, AnyGoodOrBadInRow or OneGoodInRow) passed to
        /// SafeCall for each candidate; set once in Begin.
        /// </summary>
        private string _canStartEvent;

        /// <summary>
        /// Picks one ID from candidates that already passed the start rule. It first strips IDs the
        /// current dynasty excludes, then makes up to three priority rolls, each hitting with
        /// probability 1/Count, and otherwise falls back to a uniform pick; returns null when
        /// nothing is left.
        /// </summary>
        private string SelectEventId(List<string> events)
        {
            var dynasty = GC.CurrentDynasty;
            if (dynasty < 1)
            {
                events = events.Except(_firstDynastyEvents).ToList();
            }
            if (dynasty < 2)
            {
                events = events.Except(_secondDynastyEvents).ToList();
            }
            if (dynasty < 2 || dynasty == 8)
            {
                events = events.Except(_thirdDynastyEvents).ToList();
            }
            if (!(dynasty == 2 || dynasty == 3))
            {
                events = events.Except(_forthDynastyEvents).ToList();
            }

            // In dynasties 2 and 3 none of the Except calls ran, so these RemoveAll calls edit the
            // caller's list itself; RandomGoldenAge survives only in dynasties 4 through 8.
            if (dynasty < 4 || dynasty > 8)
            {
                events.RemoveAll(x => x == "RandomGoldenAge");
            }
            // RandomPharaonHunt survives only while the dynasty is at most 1.
            if (dynasty > 1)
            {
                events.RemoveAll(x => x == "RandomPharaonHunt");
            }

            // Each of the three rolls below hits with this probability; with 20 candidates that is
            // 0.05 per roll. With zero candidates it is infinity, so every roll hits, the
            // intersections are empty and control reaches the null return.
            var priority4Chance = 1f / events.Count;

            // First roll: only the _priority4 events.
            if (priority4Chance > Random.value)
            {
                var priorityEvents = events.Intersect(_priority4).ToArray();
                if (priorityEvents.Length > 0)
                {
                    return priorityEvents.RandomElement();
                }
            }

            // Second roll widens to _priority3 and _priority4.
            if (priority4Chance > Random.value)
            {
                var priorityEvents = events.Intersect(_priority3.Union(_priority4)).ToArray();
                if (priorityEvents.Length > 0)
                {
                    return priorityEvents.RandomElement();
                }
            }

            // Third roll widens to all priority tiers and adds AnimalsGroup once if any animal
            // event is a candidate; three priority events plus two animal events give four
            // entries, each drawn with chance 1/4.
            if (priority4Chance > Random.value)
            {
                var animalEvents = events.Intersect(_animalsGroup).ToArray();
                var priorityEvents = events.Intersect(_priority2.Union(_priority3).Union(_priority4)).ToList();
                if (animalEvents.Length > 0)
                {
                    priorityEvents.Add("AnimalsGroup");
                }
                if (priorityEvents.Count > 0)
                {
                    var selectedEventId = priorityEvents.RandomElement();
                    if (selectedEventId == "AnimalsGroup")
                    {
                        const float step1Chance = 0.7f;
                        const float step23Chance = 0.1f;
                        // Random.value lies between 0 and 1, so the placeholder becomes a real
                        // animal event about 70% of the time up to dynasty 3 and about 10% after.
                        var chance = GC.CurrentDynasty > 3 ? step23Chance : step1Chance;
                        if (chance >= Random.value)
                        {
                            selectedEventId = animalEvents.RandomElement();
                            return selectedEventId;
                        }
                        // A failed animal roll falls back to the other priority events; if
                        // AnimalsGroup was the only entry, control drops to the uniform pick,
                        // which can still return an animal event.
                        if (priorityEvents.Count > 1)
                        {
                            priorityEvents.Remove("AnimalsGroup");
                            return priorityEvents.RandomElement();
                        }
                    }
                    else
                    {
                        return selectedEventId;
                    }
                }
            }

            if (events.Count == 0)
            {
                return null;
            }

            // Uniform pick over everything left; duplicate entries raise an ID's odds.
            var eventId = events.RandomElement();

            // RandomWaterflood is kept only when the roll is at most the Globals WaterfloodChance;
            // otherwise one redraw is made and its result kept even if it is RandomWaterflood
            // again.
            if (eventId == "RandomWaterflood" && GC.Events["Globals"].Get<float>("WaterfloodChance") < Random.value)
            {
                eventId = events.RandomElement();
            }

            return eventId;
        }

        public override void Begin()
        {
            // Runs first so _canStartEvent is set before any Step; the pools below are rebuilt
            // from scratch each time Begin runs.
            SetRuleForEventsStart();
            _availableRandomEvents = new List<string>();
            _availableEffectRandomEvents = new List<string>();
            _wonderRandomEvents = new List<string>();
            _availableRandomEvents.Add("RandomBadOmen");
            _availableRandomEvents.Add("RandomCaravan");
            _availableRandomEvents.Add("RandomCaravan"); // Give more chance to this event
            _availableRandomEvents.Add("RandomDrought");
            _availableRandomEvents.Add("RandomExpedition");
            _availableRandomEvents.Add("RandomGoldenAge");
            _availableRandomEvents.Add("RandomGoodWaterflood");
            _availableRandomEvents.Add("RandomHardTime");
            _availableRandomEvents.Add("RandomNomads");
            _availableRandomEvents.Add("RandomPharaohBirthday");
            _availableRandomEvents.Add("RandomPharaohTravel");
            _availableRandomEvents.Add("RandomPharaonHunt");
            _availableRandomEvents.Add("RandomReforms");
            _availableRandomEvents.Add("RandomSandstorm");
            _availableRandomEvents.Add("RandomWaterflood");
            _availableRandomEvents.Add("RandomBastetRage");
            _availableRandomEvents.Add("RandomRaidsInDelta");
            _availableRandomEvents.Add("RandomHapiGifts");
            _availableRandomEvents.Add("RandomNatureExpansion");
            _availableRandomEvents.Add("RandomSaharaRains");
            _availableRandomEvents.Add("RandomCriminals");
            _availableRandomEvents.Add("RandomHyenas");
            _availableRandomEvents.Add("RandomCrocodileAttack");
            _availableRandomEvents.Add("RandomLionsAttacks");
            _availableRandomEvents.Add("RandomHippo");
            _availableRandomEvents.Add("RandomAntelopeMagration");
            _availableEffectRandomEvents.Add("RandomEpidemic");
            _availableEffectRandomEvents.Add("RandomEarthquake");
            _availableEffectRandomEvents.Add("RandomGreatHuman");
            _availableEffectRandomEvents.Add("RandomCorruption");
            _availableEffectRandomEvents.Add("RandomLocust");
            _availableEffectRandomEvents.Add("RandomFire");
            _availableEffectRandomEvents.Add("RandomImprovementUpgrade");
            _availableEffectRandomEvents.Add("RandomImprovementRuined");
            _availableEffectRandomEvents.Add("RandomTempleLands");
            _availableEffectRandomEvents.Add("RandomUnrest");
            _wonderRandomEvents.Add("RandomGoodPlan");
            _wonderRandomEvents.Add("RandomRockfall");
            _wonderRandomEvents.Add("RandomFlowage");
            _wonderRandomEvents.Add("RandomNewApproach");
            _wonderRandomEvents.Add("RandomWonderGoodOmen");
            _wonderRandomEvents.Add("RandomWonderBadOmen");
            _wonderRandomEvents.Add("RandomArchitect");
            _wonderRandomEvents.Add("RandomPharaohDeath");
            // First countdown, with the same start-bonus adjustments as later ones.
            _turnToActive = GetNextActiveTurn();
        }

        /// <summary>
        /// Turns until the next scheduled event: a start-bonus offset (paradise 2, order 1, checked
        /// in that order so order wins if both are set, else 0), minus 1 for each of the two game
        /// parameters, plus Global.Random(4, 7). Paradise with both parameters gives an offset of
        /// 0.
        /// </summary>
        private int GetNextActiveTurn()
        {
            var firstTurns = 0;
            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                firstTurns = 2;
            }
            if (GC.Bonuses["start_land_order"].Selected)
            {
                firstTurns = 1;
            }

            if (Global.GameParamSelected("company_sandbox"))
            {
                firstTurns -= 1;
            }
            if (Global.GameParamSelected("micromanagement_large_scale_works"))
            {
                firstTurns -= 1;
            }

            return firstTurns + Global.Random(4, 7);
        }

        /// <summary>
        /// The manager never finishes, so it keeps receiving Step calls.
        /// </summary>
        public override bool IsEnded()
        {
            return false;
        }

        /// <summary>
        /// Zeroing the countdown makes the next Step treat this as a scheduled turn, because Step
        /// decrements it to -1; if random events are blocked, Step instead restarts the countdown
        /// and nothing runs.
        /// </summary>
        public void ExecuteRandomEvent()
        {
            _turnToActive = 0;
            Step();
        }

        public override void Step()
        {
            // While blocked, the countdown is restarted rather than paused and no evil roll is
            // made.
            if (GC.Events["Globals"].Get<bool>("RandomEventsBlocked"))
            {
                _turnToActive = GetNextActiveTurn();
                return;
            }

            _turnToActive--;

            // In tutorial mode nothing runs before turn 6 apart from the countdown dropping; turn
            // 6 always runs Tutorial6Animals and restarts the countdown.
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                if (GC.Turn < 6) {
                    return;
                }
                if (GC.Turn == 6)
                {
                    _turnToActive = GetNextActiveTurn();
                    GC.RunEvent("Tutorial6Animals");
                    return;
                }
            }

            // isEvil and ignoreTurn both let a bad event fire off schedule; the Bastet roll is
            // made only when the general evil roll missed.
            var isEvil = false;
            var ignoreTurn = false;

            var extraChanceEvil = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunEvilEvents");
            if (extraChanceEvil > 0f && extraChanceEvil >= Random.value)
            {
                isEvil = true;
            }
            else if (GC.Events["RandomBastetRage"].IsRun)
            {
                var ef = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunEvilEventsFromBastet");
                if (ef > 0f && ef >= Random.value)
                {
                    ignoreTurn = true;
                }
            }

            if (_turnToActive <= 0 || isEvil || ignoreTurn)
            {
                // Only scheduled turns restart the countdown and may offer the architect or wonder
                // events; an evil trigger leaves the countdown running.
                var isTurn = _turnToActive <= 0;
                if (isTurn)
                {

                    _turnToActive = GetNextActiveTurn();
                }

                var allowedEvents = new List<string>();

                // Checked in order: scheduled turn, start rule, then the chance roll; any failure
                // moves to the else branch.
                if (isTurn && this.SafeCall<bool>(_canStartEvent, GC.Events["RandomArchitect"]) && ArchitectEventChance >= Random.Range(1, 100))
                {
                    allowedEvents.Add("RandomArchitect");
                }
                else
                {
                    if (isTurn && !string.IsNullOrEmpty(Global.InProgressWonderQuestId))
                    {
                        // Wonder candidates that pass the start rule; the three rolls below are
                        // tried in order, each only while nothing has been added yet.
                        var wonderEvents = _wonderRandomEvents.Where(ev => this.SafeCall<bool>(_canStartEvent, GC.Events[ev])).ToArray();
                        if (GC.CurrentDynasty == 6)
                        {
                            // Dynasty 6 tries RandomPharaohDeath first, at 50 of 99.
                            if (wonderEvents.Any(x => x == "RandomPharaohDeath") && WonderEventChance >= Random.Range(1, 100))
                            {
                                allowedEvents.Add("RandomPharaohDeath");
                            }
                        }

                        // Next, all bad wonder events together, at 75 of 99.
                        if (allowedEvents.Count == 0 && wonderEvents.Any(ev => !GC.Events[ev].Good()) && 75f >= Random.Range(1, 100))
                        {
                            allowedEvents.AddRange(wonderEvents.Where(x => !GC.Events[x].Good()));
                        }

                        // Then all good wonder events at 50 of 99; this can still add nothing,
                        // which leaves the list to the fallback below.
                        if (allowedEvents.Count == 0 && WonderEventChance >= Random.Range(1, 100))
                        {
                            allowedEvents.AddRange(wonderEvents.Where(x => GC.Events[x].Good()));
                        }
                    }

                    // The ordinary and effect pools are used whenever no architect or wonder event
                    // was added, which includes every off-schedule step.
                    if (allowedEvents.Count == 0)
                    {
                        allowedEvents.AddRange(_availableRandomEvents.Where(ev => this.SafeCall<bool>(_canStartEvent, GC.Events[ev])));
                        allowedEvents.AddRange(_availableEffectRandomEvents.Where(ev => this.SafeCall<bool>(_canStartEvent, GC.Events[ev])));
                    }
                }

                if (Global.GlobalsEvent.EndlessModeEnabled)
                {
                    allowedEvents = allowedEvents.Except(_endlessModeExcept).ToList();
                }

                if (allowedEvents.Count > 0)
                {
                    GameEvent evilEvent = null;

                    // Evil path: only bad candidates are considered, optionally narrowed toward
                    // fire or corruption, and Seth protection is checked before selection.
                    if (ignoreTurn || isEvil)
                    {
                        var badEvents = allowedEvents.Where(x => !GC.Events[x].Good()).ToArray();
                        if (badEvents.Length > 0)
                        {
                            // Fire bias: on a hit, keep only RandomFire and
                            // RandomImprovementRuined if either is present; otherwise the list
                            // stays as it was.
                            var fireChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunFire");
                            if (fireChance > 0f && fireChance >= Random.value)
                            {
                                var inc = badEvents.Where(x => x == "RandomFire" || x == "RandomImprovementRuined").ToArray();
                                if (inc.Length > 0)
                                {
                                    badEvents = inc;
                                }
                            }

                            // Runs after the fire bias, so if fire already narrowed the list it
                            // finds nothing and changes nothing.
                            var corruptionChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunCorruption");
                            if (corruptionChance > 0f && corruptionChance >= Random.value)
                            {
                                var inc = badEvents.Where(x => x == "RandomCorruption" || x == "RandomUnrest").ToArray();
                                if (inc.Length > 0)
                                {
                                    badEvents = inc;
                                }
                            }

                            // A Seth charge cancels the whole step, including any normal fallback,
                            // and the queued ActivateSethProtection spends one charge.
                            if (GC.SethProtectAmount > 0)
                            {
                                UI.ExecuteInQueue("ActivateSethProtection");
                                return;
                            }

                            var eventId = SelectEventId(badEvents.ToList());
                            if (!string.IsNullOrEmpty(eventId))
                            {
                                if (ignoreTurn)
                                {
                                    // The Bastet notice appears only when the trigger came from
                                    // the Bastet roll.
                                    UI.AddNotification(this, "icon_sekhmet_evil", "menu_red", string.Empty, LM.Get("random_bastet_rage_activated_title"), true);
                                }
                                GC.RunEvent(eventId);
                                evilEvent = GC.Events[eventId];
                            }
                        }
                    }

                    // No bad event ran: an off-schedule trigger stops here, while a scheduled turn
                    // goes on to normal selection over the full list.
                    if (evilEvent == null)
                    {
                        if (ignoreTurn || isEvil)
                        {
                            if (!isTurn)
                            {
                                return;
                            }
                        }

                        {
                            // The same fire and corruption biases as on the evil path, applied to
                            // the whole candidate list.
                            var fireChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunFire");
                            if (fireChance > 0f && fireChance >= Random.value)
                            {
                                var inc = allowedEvents.Where(x => x == "RandomFire" || x == "RandomImprovementRuined").ToList();
                                if (inc.Count > 0)
                                {
                                    allowedEvents = inc;
                                }
                            }

                            var corruptionChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunCorruption");
                            if (corruptionChance > 0f && corruptionChance >= Random.value)
                            {
                                var inc = allowedEvents.Where(x => x == "RandomCorruption" || x == "RandomUnrest").ToList();
                                if (inc.Count > 0)
                                {
                                    allowedEvents = inc;
                                }
                            }
                        }

                        var eventId = SelectEventId(allowedEvents);

                        // SelectEventId returned null because every candidate was filtered out.
                        if (string.IsNullOrEmpty(eventId))
                        {
                            return;
                        }

                        // On this path protection is spent only when the chosen event is bad.
                        if (!GC.Events[eventId].Good() && GC.SethProtectAmount > 0)
                        {
                            UI.ExecuteInQueue("ActivateSethProtection");
                            return;
                        }
                        GC.RunEvent(eventId);
                        evilEvent = GC.Events[eventId];
                    }
                    // Whichever event ran is recorded; the start rules read WasLastEventGood and
                    // _lastEventId on their next check.
                    GC.Events["Globals"].Set("WasLastEventGood", evilEvent.Good());
                    _lastEventId = evilEvent.ID;
                }
            }
        }

        /// <summary>
        /// Records an event started elsewhere as the last event and restarts the countdown, so the
        /// start rules treat it like one chosen here.
        /// </summary>
        public void ExpeditionEventExecuted(string eventId)
        {
            var eventContext = GC.Events[eventId];
            GC.Events["Globals"].Set("WasLastEventGood", eventContext.Good());
            _lastEventId = eventId;
            _turnToActive = GetNextActiveTurn();
        }

        /// <summary>
        /// Queued by Step when it cancels a bad event; removes one protection charge and shows the
        /// notice.
        /// </summary>
        public void ActivateSethProtection()
        {
            Global.AddSethProtects(-1);
            PlaySoundInQueue(EventSoundType.Positive);
            UI.ShowDialog(LM.Get("cult_seth_event_protect_activated_title"), LM.Get("cult_seth_event_protect_activated_text", 1), "cult_seth", "left");
        }

        /// <summary>
        /// Start bonuses are checked in the order paradise, order, hell; with none selected an
        /// error is logged and the paradise rule is used.
        /// </summary>
        private void SetRuleForEventsStart()
        {
            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                _canStartEvent = "OneNegativeInRow";
            }
            else if (GC.Bonuses["start_land_order"].Selected)
            {
                _canStartEvent = "AnyGoodOrBadInRow";
            }
            else if (GC.Bonuses["start_land_hell"].Selected)
            {
                _canStartEvent = "OneGoodInRow";
            }
            else
            {
                Debug.LogError("Unknown start bonus selected");
                _canStartEvent = "OneNegativeInRow";
            }
        }

        /// <summary>
        /// Blocks a bad event right after a bad one; unlike the other two rules it does not apply
        /// CanStartTempleLands.
        /// </summary>
        private bool OneNegativeInRow(GameEvent gameEvent)
        {
            if (!GC.Events["Globals"].Get<bool>("WasLastEventGood") && !gameEvent.Good())
            {
                return false;
            }
            return gameEvent.ID != _lastEventId && gameEvent.CanWeStart();
        }

        /// <summary>
        /// Allows any run of good and bad events and forbids only a repeat of the last ID.
        /// </summary>
        private bool AnyGoodOrBadInRow(GameEvent gameEvent)
        {
            return gameEvent.ID != _lastEventId && gameEvent.CanWeStart() && CanStartTempleLands(gameEvent.ID);
        }

        /// <summary>
        /// Blocks a good event right after a good one.
        /// </summary>
        private bool OneGoodInRow(GameEvent gameEvent)
        {
            if (GC.Events["Globals"].Get<bool>("WasLastEventGood") && gameEvent.Good())
            {
                return false;
            }
            return gameEvent.ID != _lastEventId && gameEvent.CanWeStart() && CanStartTempleLands(gameEvent.ID);
        }

        /// <summary>
        /// RandomTempleLands is allowed only when the last event is one of its requirements and is
        /// no longer running; the &amp;&amp; means GC.Events is indexed only with an ID found among
        /// the requirements, never with a null _lastEventId.
        /// </summary>
        private bool CanStartTempleLands(string eventId)
        {
            if (eventId == "RandomTempleLands")
            {
                return RandomTempleLands.EventRequirements.Any(x => x == _lastEventId) && !GC.Events[_lastEventId].IsRun;
            }
            return true;
        }
    }
}
