/*
 * Runs a recurring tribute crisis against a generated alien society. Begin creates the society and
 * the first demand. Each Step then counts down either the pause after a payment or the deadline of
 * an open demand. Once the deadline has passed, Step lowers _relationship every turn until Rise
 * forces a fight. The dialog buttons call PayTribute, Research, ShowHint and Rise. The event ends
 * only when OnCombatComplete records a player win, and any loss queues the general game-over
 * event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace Events
{
    public class Aliens : GameEvent
    {
        /// <summary>
        /// One of these is drawn for each demand; GenerateNextTribute halves the amount for luxury
        /// and doubles it for army.
        /// </summary>
        private string[] _possibleTributeRes = new[] {"food", "production", "luxury", "army"};
        private string _tributeRes;
        private float _tributeAmount;
        private float _relationship;

        /// <summary>
        /// Starts at 1, not 0, so the first demand already carries the 5-per-payment base;
        /// PayTribute adds one each time.
        /// </summary>
        private float _tributesPaidCount = 1f;
        private float _relationshipPerStep;
        /// <summary>
        /// Percent added to tribute amounts from PyramidsBuildTurn on; 50 gives a factor of 1.5.
        /// </summary>
        private float _tributeBuff = 50f;
        /// <summary>
        /// Luxury paid per Research; multiplied by _researchAliensCostIncrement and rounded after
        /// each use: 10, 17, 29, 49.
        /// </summary>
        private int _researchAliensCost = 10;
        private float _researchAliensCostIncrement = 1.7f;
        /// <summary>
        /// Percent of the alien army removed by each Research, so 10000 becomes 9000.
        /// </summary>
        private float _aliensArmyLostOnResearch = 10f;
        private string _researchRes = "luxury";

        private string _aliensSocietyId;
        private const int InitAliensArmy = 10000;
        private const float TechCostModifierOnWin = 0.5f;

        /// <summary>
        /// True while a demand is open, false during the pause after a payment.
        /// </summary>
        private bool _needTribute;
        private bool _aliensLost;
        private bool _aliensAttacked;
        private int _pauseBetweenTribute;
        private const int PyramidsBuildTurn = 205;

        private const string _calsatro = "reptiloids_charge";
        private const string _calsatroLost = "reptiloids_lose";
        private const string _ufoIcon = "icon_ufo";

        public Aliens()
        {
        }

        /// <summary>
        /// JsonIgnore keeps Newtonsoft from serializing the society through this property. The
        /// getter looks the stored id up in GC.FakeSocieties on every read and returns null when no
        /// id is stored or the id is not found; the setter keeps only the id.
        /// </summary>
        [JsonIgnore]
        public SocietyContext AliensSociety
        {
            get
            {
                return string.IsNullOrEmpty(_aliensSocietyId)? null: 
                    (!GC.FakeSocieties.ContainsKey(_aliensSocietyId)? null: GC.FakeSocieties[_aliensSocietyId]);
            }
            set { _aliensSocietyId = value != null ? value.SocietyId : null; }
        }

        public override void Begin()
        {
            // The society must exist before ArmyIncrementLocked is set and before any dialog text
            // asks for AliensCombatArmy.
            AliensSociety = SocietyController.Instance.GenerateFakeSociety("aliens", "aliens", InitAliensArmy);
            AliensSociety.ArmyIncrementLocked = true;
            _relationship = GetStartRelationship();
            _relationshipPerStep = GetRelationshipPerStepMinus();
            // Runs before ShowDialog so the first dialog already has a resource, an amount and a
            // deadline to show.
            GenerateNextTribute();
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.AddEffect(this, _ufoIcon, "menu_red", "ShowDialog", LM.Get("event_aliens_title"), null);
            ShowDialog();

            UI.ExecuteInQueue("RunPaleocontact");
        }

        public void RunPaleocontact()
        {
            GC.RunEvent("Paleocontact");
        }

        public override void Step()
        {
            // Only on exactly turn PyramidsBuildTurn: the open tribute is raised and the wonders
            // are placed at ED03, and the camera moves there only if that cell is explored.
            if (GC.Turn == PyramidsBuildTurn)
            {
                ShowPyramid();
                var saveCell = GC.Egypt.Cells["ED03"];
                if (saveCell.IsExplored)
                {
                    UI.MoveCameraTo(saveCell, 1f, null);
                }
            }

            // Pause phase: counts _pauseBetweenTribute down and opens a new demand when it reaches
            // zero; Duration is not touched in this phase.
            if (!_needTribute)
            {
                _pauseBetweenTribute--;
                if (_pauseBetweenTribute <= 0)
                {
                    PlaySoundInQueue(EventSoundType.Negative, true);
                    GenerateNextTribute();
                    ShowDialog();
                }
                return;
            }
            // Demand phase: Duration counts down to the deadline, and from -1 on each turn costs
            // _relationshipPerStep. With 40 relationship and 6 per turn, the seventh overdue turn
            // takes it to -2 and starts the forced fight.
            Duration--;
            if (Duration <= -1)
            {
                _relationship -= _relationshipPerStep;
                if (_relationship <= 0f)
                {
                    _aliensAttacked = true;
                    Rise();
                }
            }
            // Reminder on the deadline turn itself, when Duration has just reached 0 and the
            // demand is still open.
            if (Duration == 0 && _needTribute && !_aliensAttacked)
            {
                PlaySoundInQueue(EventSoundType.Negative, true);
                ShowDialog();
            }
        }

        public override bool IsEnded()
        {
            return _aliensLost;
        }

        public bool IsTributePaid()
        {
            return Duration >= 0;
        }

        public bool IsAliensAttacked()
        {
            return _aliensAttacked;
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("event_aliens_title"), GetDialogText(),
                _calsatro, "top", string.Empty);
            // UpdateState addresses the pay, research and rise buttons as indices 1, 2 and 3,
            // matching the order they are added here, so reordering these calls breaks it.
            UI.AddButton2(LM.Get("event_aliens_button_hint"), LM.Get("event_aliens_button_hint_tooltip"),
                "ShowHint", true);
            UI.AddButton2(LM.Get("event_aliens_button_pay"),
                LM.Get("event_aliens_button_pay_tooltip", GetPayTributeRelationBonus(), GetLostsString(_tributeAmount, _tributeRes)),
                "PayTribute", false, TributeLocked);
            UI.AddButton2(LM.Get("event_aliens_button_research"),
                LM.Get("event_aliens_button_research_tooltip", _aliensArmyLostOnResearch, GetLostsString(_researchAliensCost, _researchRes)),
                "Research", false, ResearchLocked);
            UI.AddButton2(LM.Get("event_aliens_button_rise"),
                LM.Get("event_aliens_button_rise_tooltip", GC.Army, AliensCombatArmy()),
                "Rise", true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        /// <summary>
        /// Text phase 1 is an open demand before its deadline, 2 one at or past it, and 3 no open
        /// demand. Phases 1 and 2 add the amount, and then either the turns left or the per-turn
        /// relationship loss.
        /// </summary>
        private string GetDialogText()
        {
            string firstPartKey = "event_aliens_text_";
            int phase = 3;
            if (_needTribute && Duration > 0)
            {
                phase = 1;
            }
            if (_needTribute && Duration <= 0)
            {
                phase = 2;
            }
            firstPartKey += phase.ToString();
            string firstPart = LM.Get(firstPartKey);

            var secondPart = string.Empty;
            if (phase < 3)
            {
                secondPart = LM.Get("event_aliens_next_tribute_value", _tributeAmount,
                    Consts.Resource.ResourceToIcon[_tributeRes]);
            }

            var thirdPart = string.Empty;
            if (phase == 1)
            {
                thirdPart = LM.Get("event_aliens_next_tribute_time", Duration);
            }
            if (phase == 2)
            {
                thirdPart = LM.Get("event_aliens_relationship", _relationshipPerStep);
            }
    
            return LM.Get("event_aliens_text", firstPart,
                Global.GetColorByValue(_relationship, true), _relationship,
                AliensCombatArmy(), secondPart, thirdPart);
        }

        public void ShowHint()
        {
            UI.CreateDialog(this, LM.Get("event_aliens_hint_title"), LM.Get("event_aliens_hint_text"),
                _calsatro, "top", string.Empty);
            UI.AddButton(LM.Get("event_aliens_hint_button_back"), LM.Get("event_aliens_hint_button_back_tooltip"),
                "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void PayTribute()
        {
            // The bonus is half a point per turn still left, capped at 100 in total: paying with 6
            // turns left adds 3.
            _relationship = Mathf.Min(_relationship + GetPayTributeRelationBonus(), 100f);
            GC.ResourcesContext[_tributeRes].Count -= _tributeAmount;
            _tributesPaidCount++;
            _needTribute = false;
            // Unity's integer Random.Range excludes its upper bound, so the pause is 2 to 4 turns.
            // The turns left on the paid demand are added, so paying early does not bring the next
            // demand sooner.
            _pauseBetweenTribute = UnityEngine.Random.Range(2, 5);
            if (Duration > 0)
            {
                _pauseBetweenTribute += Duration;
            }
            // Duration 0 keeps IsTributePaid true and the pay bonus at 0 during the pause.
            Duration = 0;
            UI.UpdateTooltipForEffect(this);
            UpdateState();
        }

        public bool TributeLocked()
        {
            // Locked when no demand is open or the stock of the demanded resource is below the
            // amount.
            return !_needTribute || GC.ResourcesContext[_tributeRes].Count < _tributeAmount;
        }

        public void Research()
        {
            // Cuts the alien army by _aliensArmyLostOnResearch percent, rounded to a whole number,
            // then raises the next research cost.
            AliensSociety.Army = Mathf.RoundToInt(AliensSociety.Army * (1f - 0.01f * _aliensArmyLostOnResearch));
            GC.ResourcesContext[_researchRes].Count -= _researchAliensCost;
            _researchAliensCost = Mathf.RoundToInt(_researchAliensCost *_researchAliensCostIncrement);
            UpdateState();
        }

        public bool ResearchLocked()
        {
            return GC.ResourcesContext[_researchRes].Count < _researchAliensCost;
        }

        public void Rise()
        {
            // The event and the ED03 cell are captured for the queued action, which passes them to
            // CombatController.Instance.Initialize with OnCombatComplete as the callback.
            var locker = this;
            var cell = GC.Egypt.Cells["ED03"];
            EffectQueue.Add(locker, new Action(() =>
            {
                CombatController.Instance.Initialize(locker, AliensSociety, cell, "BattleWithAliens", OnCombatComplete, true);
            }));
        }

        private void OnCombatComplete(CombatResult result)
        {
            // A retreat before battle is ignored only for a fight the player chose; once the
            // aliens have attacked, it falls through to the lose branch.
            if(result == CombatResult.PlayerRetreatBeforeBattle && !_aliensAttacked)
            {
                return;
            }

            if (result == CombatResult.PlayerWon)
            {
                // On a win, every tech not yet explored gets
                // ModifyBaseCost(TechCostModifierOnWin); explored ones are skipped.
                foreach (var techContext in GC.Techs.Values)
                {
                    if (techContext.Explored) continue;
                    techContext.ModifyBaseCost(TechCostModifierOnWin);
                }
                PlaySoundInQueue(EventSoundType.Positive, true);
                ShowWinDialog();
                // This makes IsEnded return true, the only way this event ends.
                _aliensLost = true;
            }
            else
            {
                PlaySoundInQueue(EventSoundType.Negative, true);
                ShowLoseDialog();
            }
        }

        public override void End()
        {
            UI.DeleteEffect(this);
        }

        public void ShowLoseDialog()
        {
            UI.ShowDialog(LM.Get("event_aliens_lose_title"), LM.Get("event_aliens_lose_text"),
                _calsatroLost, "top", null);
            UI.ExecuteInQueue(() => { GC.RunEvent("GeneralGameoverEnd"); });
        }

        public void ShowWinDialog()
        {
            var addReward = 100;
            UI.ShowDialog(LM.Get("event_aliens_win_title"), LM.Get("event_aliens_win_text", addReward),
                "happy-4", "top", null);
        }

        /// <summary>
        /// Called after PayTribute and Research; it recomputes the text, the tooltips of buttons 1
        /// to 3 and the locks of buttons 1 and 2 from the changed fields.
        /// </summary>
        private void UpdateState()
        {
            UI.SetTextForShownDialog(GetDialogText());
            UI.SetButtonTooltip(1, LM.Get("event_aliens_button_pay_tooltip", GetPayTributeRelationBonus(), GetLostsString(_tributeAmount, _tributeRes)));
            UI.SetButtonLocked(1, TributeLocked());
            UI.SetButtonTooltip(2, LM.Get("event_aliens_button_research_tooltip", _aliensArmyLostOnResearch, GetLostsString(_researchAliensCost, _researchRes)));
            UI.SetButtonLocked(2, ResearchLocked());
            UI.SetButtonTooltip(3, LM.Get("event_aliens_button_rise_tooltip", GC.Army, AliensCombatArmy()));
        }

        private float GetPayTributeRelationBonus()
        {
            // Overdue demands give no bonus; otherwise the bonus is half a point per turn left,
            // which is 0 on the deadline turn.
            if (Duration < 0) return 0f;
            return Duration*0.5f;
        }

        private void GenerateNextTribute()
        {
            Duration = GetTributePeriod(); // 8-12
            _tributeRes = _possibleTributeRes.RandomElement();
            float resMod = _tributeRes == "luxury" ? 0.5f : 1f;
            float armyMod = _tributeRes == "army" ? 2f : 1f;
            float inflationMod = GC.Turn < PyramidsBuildTurn ? 1f : 1f + _tributeBuff*0.01f;
            // The amount is (payments so far * 5 + turn / 5) times the modifiers. At turn 50 with
            // the count at 1, food gives 15, army 30 and luxury 7.5; from turn 205 each is
            // multiplied by 1.5.
            _tributeAmount = (_tributesPaidCount*5f + GC.Turn/5)*resMod*inflationMod*armyMod;
            _needTribute = true;
        }

        private string GetLostsString(float value, string resource)
        {
            return LM.Get("event_aliens_losts_text",
                string.Format("-{0} <icon={1}/>", value, Consts.Resource.ResourceToIcon[resource]));
        }

        private int AliensCombatArmy()
        {
            // The army the alien society would attack with in the BattleWithAliens fight at ED03,
            // the figure shown in the texts and the rise tooltip.
            return AliensSociety.GetAttackArmyCount(true, "BattleWithAliens", GC.Egypt.Cells["ED03"]);
        }

        private void ShowPyramid()
        {
            // Raises the demand already open on this turn by _tributeBuff percent; later demands
            // get the same factor in GenerateNextTribute.
            _tributeAmount *= 1f + _tributeBuff*0.01f;
            UI.ShowDialog(LM.Get("event_aliens_pyramids_title"), LM.Get("event_aliens_pyramids_text", _tributeBuff),
                "alternative_pyramids", "left", null);
            // Switched on only around the wonder completions below and switched off afterwards.
            Global.SilentBuildingMode = true;
            //pharaoh pyramids Sphinx 
            List<Tuple<string, Wonder>> pyramids = new List<Tuple<string, Wonder>>
            {
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_1"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_2"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_3"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Cheops"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Djedefre"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Khafra"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Sphinx"]),
                new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Menkaure"]), 
            };

            foreach (var pyramid in pyramids)
            {
                // Each wonder gets a CompleteWonderEffect with 1f, sourced from its cell and
                // resolved immediately.
                var effect = new CompleteWonderEffect(pyramid.Second, 1f);
                effect.Initialize(new EffectParameters() {Source = new CellSource() {Cell = GC.FindCell(pyramid.First)}});
                effect.Resolve();
            }
            Global.SilentBuildingMode = false;
        }

        private int GetTributePeriod()
        {
            // Checked in the order paradise, order, hell: the first selected start wins, and no
            // selection falls back to the hell value. The same order holds for the two methods
            // below.
            if (GC.Bonuses["start_land_paradise"].Selected) return 12;
            if (GC.Bonuses["start_land_order"].Selected) return 10;
            if (GC.Bonuses["start_land_hell"].Selected) return 8;
            return 8;
        }

        private float GetStartRelationship()
        {
            // With the decay below, paradise 80, order 60 and hell 40 last 40, 15 and 7 overdue
            // turns.
            if (GC.Bonuses["start_land_paradise"].Selected) return 80f;
            if (GC.Bonuses["start_land_order"].Selected) return 60f;
            if (GC.Bonuses["start_land_hell"].Selected) return 40f;
            return 40f;
        }

        private float GetRelationshipPerStepMinus()
        {
            if (GC.Bonuses["start_land_paradise"].Selected) return 2f;
            if (GC.Bonuses["start_land_order"].Selected) return 4f;
            if (GC.Bonuses["start_land_hell"].Selected) return 6f;
            return 6f;
        }
    }
}
