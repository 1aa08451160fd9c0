/*
 * Runs a war between two independent societies, and the player can back one side at a cost in
 * army. CanWeStart collects one cell per distinct society, and Begin draws two different opponents
 * from that list, sets a random duration and win chances, and registers an army source. Each Step
 * drains population and army from both sides, grows the win chances, raises relationships with
 * helped sides and, from the third Step on, rolls for a winner; a side that becomes Controlled
 * hands the win to the other. End picks a winner by coin flip if none was decided, then applies
 * the population and relationship outcomes and shows the result.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Events
{
    public class SocietyNationWar : GameEvent
    {
        [JsonIgnore]
        protected CellContext _opponentA
        {
            get { return GC.GetCell(_opponentAId); }
            set { _opponentAId = value != null ? value.ID : null; }
        }

        [JsonIgnore]
        protected CellContext _opponentB
        {
            get { return GC.GetCell(_opponentBId); }
            set { _opponentBId = value != null ? value.ID : null; }
        }

        /// <summary>
        /// Looked up by ModelID in the army resource on every read; Update writes its consumption
        /// and End removes it.
        /// </summary>
        [JsonIgnore]
        private SourceContext _armyConsumption
        {
            get { return GC.ResourcesContext["army"].GetSourceById(ModelID); }
        }

        private List<string> _cells;

        /// <summary>
        /// Percentages: _populationLoss and _armyLoss apply on each Step and are based on the
        /// smaller side, _warReward and _warDebuff apply to the winner and loser at End, and
        /// _helpReward and _helpDebuff change the winner's relationship depending on whether the
        /// player helped it.
        /// </summary>
        private int _populationLoss = 10;
        private int _armyLoss = 20;

        /// <summary>
        /// _relationsBonus is added on each Step to every helped side, _helpChancesBonus is added
        /// once to that side's win chance, and _helpCost is the army percentage that Update drains
        /// for each helped side.
        /// </summary>
        private int _relationsBonus = 4;
        private int _helpChancesBonus = 5;
        private int _helpCost = 2;

        private int _warReward = 10;
        private int _warDebuff = 30;

        private int _helpReward = 40;
        private int _helpDebuff = 10;

        private string _opponentAId;
        private string _opponentBId;

        private int _winChancesA;
        private int _winChancesB;

        private bool _winnedA;
        private bool _winnedB;

        private bool _helpedA;
        private bool _helpedB;

        private string _frescoId;

        /// <summary>
        /// Set in Begin and compared with Duration by CanEndWar; because of JsonIgnore it is not
        /// part of the serialized state.
        /// </summary>
        [JsonIgnore]
        private int _startDuration;
        
        private bool CanEndWar()
        {
            // Becomes true once three Steps have passed: with a start of 8, Duration reaches 5 on
            // the third Step, and the win roll can happen on that Step.
            return Duration <= _startDuration - 3;
        }

        public override bool CanWeStart()
        {
            // Grouping by SocietyId keeps one cell per society, so the count of 2 required below
            // means two distinct societies.
            _cells = GC.Egypt.Cells.Values
                .Where(x =>
                    x.IsExplored
                    && x.HasSociety
                    && x.SocietyContext.ControlType == SocietyControlType.Independent
                    && !x.SocietyContext.NonColonized
                    && !SocietyController.IsUniqueCult(x.SocietyContext.CultId)
                )
                .GroupBy(g => g.SocietyId)
                .Select(c => c.First().ID)
                .ToList();

            return _cells.Count >= 2;
        }

        public override void Begin()
        {
            Duration = Global.Random(4, 11);
            _startDuration = Duration;

            _opponentAId = _cells.RandomElement();
            // Removing A before the second draw ensures that B belongs to a different society.
            _cells.Remove(_opponentAId);
            _opponentBId = _cells.RandomElement();

            _winChancesA = Global.Random(1, 6);
            _winChancesB = Global.Random(1, 6);

            _winnedA = false;
            _winnedB = false;

            _frescoId = GC.CurrentDynasty < 2 ? "courier_primitive_egypt" : "courier_egypt";

            SourceContext armyConsumption = SourceContext.Create(this, "events");
            GC.ResourcesContext["army"].AddSource(armyConsumption);

            UI.AddEffect(this, "icon_weapons", "menu_orange", "ShowDialog", LM.Get("event_society_nation_war_title"));
            PlaySoundInQueue(EventSoundType.Neutral, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this,
                LM.Get("event_society_nation_war_title"),
                LM.Get("event_society_nation_war_text", _opponentA.SocietyContext.CultOnlyName, _opponentB.SocietyContext.CultOnlyName, GetPopulationLoss(), GetArmyLoss(), _winChancesA, _winChancesB, Duration),
                _frescoId);

            UI.AddButton(LM.Get("event_society_nation_war_button_find", _opponentA.SocietyContext.CultOnlyName), LM.Get("event_society_strengthening_button_tooltip", _opponentA.SocietyContext.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_opponentA);
            }, true);

            UI.AddButton(LM.Get("event_society_nation_war_button_find", _opponentB.SocietyContext.CultOnlyName), LM.Get("event_society_strengthening_button_tooltip", _opponentB.SocietyContext.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_opponentB);
            }, true);

            // Both help buttons get the same predicate, which becomes true as soon as either
            // _helpedA or _helpedB is set.
            UI.AddButton2(LM.Get("event_society_nation_war_button_help", _opponentA.SocietyContext.CultOnlyName),
                LM.Get("event_society_nation_war_button_help_tooltip", _opponentA.SocietyContext.CultOnlyName, _helpCost, _helpChancesBonus, _relationsBonus), "HelpA", true, () => _helpedA || _helpedB);

            UI.AddButton2(LM.Get("event_society_nation_war_button_help", _opponentB.SocietyContext.CultOnlyName),
                LM.Get("event_society_nation_war_button_help_tooltip", _opponentB.SocietyContext.CultOnlyName, _helpCost, _helpChancesBonus, _relationsBonus), "HelpB", true, () => _helpedB || _helpedA);

            UI.AddCloseButton();

            UI.ShowDialog();
        }

        /// <summary>
        /// Marks A as helped and adds _helpChancesBonus to its win chance once; the flag also
        /// starts the per-step relationship bonus and the army drain computed in Update.
        /// </summary>
        public void HelpA()
        {
            _helpedA = true;
            _winChancesA += _helpChancesBonus;
        }

        public void HelpB()
        {
            _helpedB = true;
            _winChancesB += _helpChancesBonus;
        }

        public override void Update()
        {
            // The drain is a percentage of the current army count: with 500 army and one side
            // helped it is 500 * 0.01 * 2 = 10, and 20 when both sides are helped.
            var helpCost = 0;
            if (_helpedA || _helpedB)
                helpCost = _helpCost;

            if (_helpedA && _helpedB)
                helpCost = 2 * _helpCost;

            _armyConsumption.Consumption = GC.ResourcesContext["army"].Count * 0.01f * helpCost;
        }

        public override void End()
        {
            GC.ResourcesContext["army"].RemoveSource(_armyConsumption);

            // If Duration ran out without a decided winner, a draw greater than 0 gives the win to
            // B; otherwise A wins.
            if (!_winnedA && !_winnedB)
            {
                if (Global.Random(0, 2) > 0)
                    _winnedB = true;
                else
                    _winnedA = true;
            }

            EventSoundType soundType = EventSoundType.Neutral;
            var icon = "menu_orange";

            // Green and positive when the winner was helped; red and negative when the winner was
            // not helped, which covers helping only the loser or helping nobody.
            if ((_winnedA && _helpedA) || (_winnedB && _helpedB))
            {
                soundType = EventSoundType.Positive;
                icon = "menu_green";
            }

            if ((_winnedA && !_helpedA) || (_winnedB && !_helpedB))
            {
                soundType = EventSoundType.Negative;
                icon = "menu_red";
            }

            string winnerName = _winnedA ? _opponentA.SocietyContext.CultOnlyName : _opponentB.SocietyContext.CultOnlyName;

            if (_winnedA)
            {
                // The winner grows by _warReward percent and the loser shrinks by _warDebuff
                // percent, both floored: a winner of 200 gains 20 and a loser of 150 loses 45.
                _opponentA.SocietyContext.Population += Mathf.FloorToInt(0.01f * _warReward * _opponentA.SocietyContext.Population);
                _opponentB.SocietyContext.Population -= Mathf.FloorToInt(0.01f * _warDebuff * _opponentB.SocietyContext.Population);

                // The winner's relationship rises by _helpReward if the player helped it and falls
                // by _helpDebuff otherwise; the loser's relationship is not changed here.
                if (_helpedA)
                    _opponentA.SocietyContext.PlayerRelationship().Level += _helpReward;
                else
                    _opponentA.SocietyContext.PlayerRelationship().Level -= _helpDebuff;
            }
            else
            {
                _opponentB.SocietyContext.Population += Mathf.FloorToInt(0.01f * _warReward * _opponentB.SocietyContext.Population);
                _opponentA.SocietyContext.Population -= Mathf.FloorToInt(0.01f * _warDebuff * _opponentA.SocietyContext.Population);

                if (_helpedB)
                    _opponentB.SocietyContext.PlayerRelationship().Level += _helpReward;
                else
                    _opponentB.SocietyContext.PlayerRelationship().Level -= _helpDebuff;
            }

            UI.AddNotification(this, "icon_weapons", icon, "ShowResult", LM.Get("event_society_nation_war_result_title", winnerName), true);
            PlaySoundInQueue(soundType, true);

            ShowResult();
        }

        public void ShowResult()
        {
            string winnerName = _winnedA ? _opponentA.SocietyContext.CultOnlyName : _opponentB.SocietyContext.CultOnlyName;
            string looserName = _winnedA ? _opponentB.SocietyContext.CultOnlyName : _opponentA.SocietyContext.CultOnlyName;

            // The extra helped paragraph is included only when the winner was a side the player
            // helped; otherwise an empty string goes into the result text.
            var helpedText = string.Empty;
            if ((_winnedA && _helpedA) || (_winnedB && _helpedB))
                helpedText = LM.Get("event_society_nation_war_result_helped", winnerName, looserName, _helpReward, _helpDebuff);


            _frescoId = GC.CurrentDynasty < 2 ? "courier_primitive_egypt" : "courier_egypt";

            UI.CreateDialog(this,
                LM.Get("event_society_nation_war_result_title", winnerName),
                LM.Get("event_society_nation_war_result_text", winnerName, looserName, _warReward, _warDebuff, helpedText),
                _frescoId);

            UI.AddButton(LM.Get("event_society_nation_war_button_find", _opponentA.SocietyContext.CultOnlyName), LM.Get("event_society_strengthening_button_tooltip", _opponentA.SocietyContext.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_opponentA);
            }, true);

            UI.AddButton(LM.Get("event_society_nation_war_button_find", _opponentB.SocietyContext.CultOnlyName), LM.Get("event_society_strengthening_button_tooltip", _opponentB.SocietyContext.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_opponentB);
            }, true);

            UI.AddCloseButton();

            UI.ShowDialog();
        }

        public override void Step()
        {
            Duration--;

            // Both sides lose the same absolute amount, computed from the smaller side, so the
            // weaker side loses the full percentage and the stronger side loses less.
            var populationLoss = GetPopulationLoss();
            _opponentA.SocietyContext.Population -= populationLoss;
            _opponentB.SocietyContext.Population -= populationLoss;

            var armyLoss = GetArmyLoss();
            _opponentA.SocietyContext.Army -= armyLoss;
            _opponentB.SocietyContext.Army -= armyLoss;

            // Win chances grow by a random increment on each Step, so later rolls are more likely
            // to end the war.
            _winChancesA += Global.Random(1, 4);
            _winChancesB += Global.Random(1, 4);

            if (_helpedA)
                _opponentA.SocietyContext.PlayerRelationship().Level += _relationsBonus;

            if (_helpedB)
                _opponentB.SocietyContext.PlayerRelationship().Level += _relationsBonus;

            if (CanEndWar())
            {
                // A is rolled first, so if both rolls would succeed on the same Step, A wins; each
                // roll compares the chance with a fresh draw from Global.Random(1, 100).
                if (_winChancesA >= Global.Random(1, 100))
                {
                    _winnedA = true;
                    return;
                }

                if (_winChancesB >= Global.Random(1, 100))
                {
                    _winnedB = true;
                    return;
                }
            }

            // This check does not depend on CanEndWar: a side that has become Controlled loses at
            // once, and the other side is marked as the winner.
            if (_opponentA.SocietyContext.ControlType == SocietyControlType.Controlled)
            {
                _winnedB = true;
                return;
            }

            if (_opponentB.SocietyContext.ControlType == SocietyControlType.Controlled)
            {
                _winnedA = true;
                return;
            }
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || _winnedA || _winnedB;
        }

        private int GetPopulationLoss()
        {
            // With populations of 250 and 400, each side loses floor(0.01 * 10 * 250) = 25.
            var population = Mathf.Min(_opponentA.SocietyContext.Population, _opponentB.SocietyContext.Population);
            return Mathf.FloorToInt(0.01f * _populationLoss * population);
        }

        private int GetArmyLoss()
        {
            // With armies of 37 and 90, each side loses floor(0.01 * 20 * 37) = 7.
            var army = Mathf.Min(_opponentA.SocietyContext.Army, _opponentB.SocietyContext.Army);
            return Mathf.FloorToInt(0.01f * _armyLoss * army);
        }
    }
}
