/*
 * Runs a ten-turn trial. The player spends resources through dialog buttons to raise two
 * percentages, and Step rolls against them each turn. _conquerChances is the per-turn chance to
 * take the next region. GetConquerTotalChances adds 5 per region already taken to the prayer
 * points, and that sum is the chance of an instant full win. The trial is won after three regions
 * or one successful total roll. End ranks a win by the turns still left into a bronze, silver or
 * gold row of _wins, pays the rewards, converts three cells' societies and starts two follow-up
 * events. A loss adds an authority consumption instead.
 */
using System;
using System.Linq;

namespace Events
{
    public class EgyptConquerTrial : GameEvent
    {
        /// <summary>
        /// _isWin becomes true when _conqueredRegionCount reaches this.
        /// </summary>
        private int _targetRegionCount = 3;
        private int _conqueredRegionCount;
        /// <summary>
        /// A percentage chance per turn. Supply and Army cap it at 100, and UpdateConquerChances
        /// resets it after each conquest.
        /// </summary>
        private int _conquerChances;
        /// <summary>
        /// Each conquered region adds this many points to the total chance.
        /// </summary>
        private int _conquerChancesDelta = 5;
        /// <summary>
        /// Begin may override the bonuses by start land. The costs are never changed here.
        /// </summary>
        private int _supplyBonus = 10;
        private int _supplyCost = 5;
        private int _armyBonus = 10;
        private int _armyCost = 7;
        private int _prayBonus = 5;
        private int _prayCost = 5;
        /// <summary>
        /// Prayer points, capped at 100 by Pray. They form one part of the total chance.
        /// </summary>
        private int _conquerTotalChances;
        /// <summary>
        /// Set on any win. _isWinTotal is set only when the win comes from the total-chance roll.
        /// </summary>
        private bool _isWin;
        private bool _isWinTotal;
        /// <summary>
        /// The authority consumption applied on failure. ShowFailed formats it as "0.5".
        /// </summary>
        private float _failedCost = .5f;
        /// <summary>
        /// Built in End and kept, so that ShowSuccess can be reopened later.
        /// </summary>
        private string _successTitle;
        private string _successText;
        private int _startTurn;

        /// <summary>
        /// Each row holds a Duration threshold, luxury, a title key prefix and authority. End
        /// compares the remaining Duration with the thresholds in rows 1 and 2 to pick the row.
        /// </summary>
        private readonly string[][] _wins =
        {
            new[] {"1", "20", "event_culture_union_win_bronze", "20"},
            new[] {"3", "40", "event_culture_union_win_silver", "20"},
            new[] {"6", "60", "event_culture_union_win_gold"},
        };

        public EgyptConquerTrial()
        {
        }

        public override void Begin()
        {
            Duration = 10;
            _startTurn = GC.Turn;

            // When several lands are selected, the last matching check wins (hell over order over
            // paradise). With none selected, the defaults stay.
            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                _supplyBonus = 10;
                _armyBonus = 10;
                _prayBonus = 5;
            }

            if (GC.Bonuses["start_land_order"].Selected)
            {
                _supplyBonus = 8;
                _armyBonus = 8;
                _prayBonus = 4;
            }

            if (GC.Bonuses["start_land_hell"].Selected)
            {
                _supplyBonus = 6;
                _armyBonus = 6;
                _prayBonus = 3;
            }

            UpdateConquerChances();
            // The effect reopens ShowDialog by name. The prepare dialog is built before the trial
            // dialog.
            UI.AddEffect(this, "icon_crown", "menu_violet", "ShowDialog", LM.Get("trial_egypt_conquer_title"), null);
            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_title_prepare"), LM.Get("trial_egypt_conquer_text_prepare"), "king_scorpion", "left");
            UI.AddCloseButton();
            UI.ShowDialog();
            PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();
        }

        /// <summary>
        /// Locks when food or production is below the cost, or when the chance is above 90. At
        /// exactly 90 a Supply is still allowed and lifts the chance to 100 through Math.Min.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private bool _lockSupply => GC.ResourcesContext["food"].Count < _supplyCost || GC.ResourcesContext["production"].Count < _supplyCost || _conquerChances > 90;

        [Newtonsoft.Json.JsonIgnore]
        private bool _lockArmy => GC.ResourcesContext["army"].Count < _armyCost || _conquerChances > 90;

        /// <summary>
        /// Compares the full total, region points included, against 95. Pray itself only caps the
        /// prayer points.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private bool _lockPray => GC.ResourcesContext["authority"].Count < _prayCost || GetConquerTotalChances() > 95;

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_title"), LM.Get("trial_egypt_conquer_text", _conqueredRegionCount, _targetRegionCount, _conquerChances, GetConquerTotalChances(), Duration), "expedition_prepare", "top");
            // The buttons are added in the order supply, army, pray. UpdateProgress addresses them
            // as indices 0, 1 and 2.
            UI.AddButton2(LM.Get("trial_egypt_conquer_button_supply_text"), LM.Get("trial_egypt_conquer_button_supply_tooltip", _supplyBonus, _supplyCost), "Supply", false, () => _lockSupply);
            UI.AddButton2(LM.Get("trial_egypt_conquer_button_army_text"), LM.Get("trial_egypt_conquer_button_army_tooltip", _armyBonus, _armyCost), "Army", false, () => _lockArmy);
            UI.AddButton2(LM.Get("trial_egypt_conquer_button_pray_text"), LM.Get("trial_egypt_conquer_button_pray_tooltip", _prayBonus, _prayCost), "Pray", false, () => _lockPray);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_title"), LM.Get("trial_egypt_conquer_info_text"), "expedition_prepare", "top");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_title"), LM.Get("trial_egypt_conquer_help_text"), "expedition_prepare", "top");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// For example, at 85 with a bonus of 10, food and production each drop by 5 and the chance
        /// becomes 95. The next refresh then locks the button.
        /// </summary>
        public void Supply()
        {
            if (_conquerChances < 100)
            {
                GC.ResourcesContext["food"].Count -= _supplyCost;
                GC.ResourcesContext["production"].Count -= _supplyCost;
                _conquerChances = (int) Math.Min(100, _conquerChances + _supplyBonus);
            }

            UpdateProgress();
        }

        public void Army()
        {
            if (_conquerChances < 100)
            {
                GC.ResourcesContext["army"].Count -= _armyCost;
                _conquerChances = (int) Math.Min(100, _conquerChances + _armyBonus);
                // Unlike Supply and Pray, this also refreshes the cells of every society.
                SocietyController.Instance.UpdateAllSocietiesCells();
            }

            UpdateProgress();
        }

        public void Pray()
        {
            if (_conquerTotalChances < 100)
            {
                GC.ResourcesContext["authority"].Count -= _prayCost;
                _conquerTotalChances = (int) Math.Min(100, _conquerTotalChances + _prayBonus);
            }

            UpdateProgress();
        }

        /// <summary>
        /// Updates the dialog already on screen instead of rebuilding it, so the button indices
        /// must match ShowDialog.
        /// </summary>
        private void UpdateProgress()
        {
            UI.SetTextForShownDialog(LM.Get("trial_egypt_conquer_text", _conqueredRegionCount, _targetRegionCount, _conquerChances, GetConquerTotalChances(), Duration));
            UI.SetButtonTooltip(0, LM.Get("trial_egypt_conquer_button_supply_tooltip", _supplyBonus, _supplyCost));
            UI.SetButtonTooltip(1, LM.Get("trial_egypt_conquer_button_army_tooltip", _armyBonus, _armyCost));
            UI.SetButtonTooltip(2, LM.Get("trial_egypt_conquer_button_pray_tooltip", _prayBonus, _prayCost));
            UI.SetButtonLocked(0, _lockSupply, true);
            UI.SetButtonLocked(1, _lockArmy, true);
            UI.SetButtonLocked(2, _lockPray, true);
        }

        /// <summary>
        /// For example, 2 regions and 15 prayer points give 2 * 5 + 15 = 25.
        /// </summary>
        private int GetConquerTotalChances()
        {
            return _conqueredRegionCount * _conquerChancesDelta + _conquerTotalChances;
        }

        /// <summary>
        /// Paradise gives 20 before any conquest and 10 after the first. Order gives 10 only before
        /// any conquest. Hell, or a later region, gives 0. Any points bought earlier are dropped,
        /// so after a conquest the player has to buy the chance up again.
        /// </summary>
        private void UpdateConquerChances()
        {
            _conquerChances = 0;

            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                if (_conqueredRegionCount == 0) _conquerChances = 20;
                if (_conqueredRegionCount == 1) _conquerChances = 10;
            }

            if (GC.Bonuses["start_land_order"].Selected)
            {
                if (_conqueredRegionCount == 0) _conquerChances = 10;
            }
        }

        /// <summary>
        /// The instant-win roll comes first, so one win rules out the region roll in the same turn.
        /// A roll below the percentage counts as success.
        /// </summary>
        public override void Step()
        {
            Duration--;

            if (Global.Random(1, 100) < GetConquerTotalChances())
            {
                RewardAchieve("TRIAL_2_2");
                _isWin = true;
                _isWinTotal = true;
                GC.NotifySubscribers();
                return;
            }

            if (Global.Random(1, 100) < _conquerChances)
            {
                _conqueredRegionCount++;
                // On the final region the chance is not reset, because the trial is ending.
                _isWin = _conqueredRegionCount == _targetRegionCount;

                if (!_isWin)
                {
                    UpdateConquerChances();
                }

                ShowConquer();
            }
        }

        public void ShowConquer()
        {
            // The prefix key ends with the new region count.
            var prefix = LM.Get("trial_egypt_conquered_text_" + _conqueredRegionCount);
            var bonus = string.Empty;
            if (!_isWin) bonus = LM.Get("trial_egypt_conquered_bonus", _conquerChancesDelta);

            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("trial_egypt_conquered_title"), LM.Get("trial_egypt_conquered_text", prefix, _conqueredRegionCount, _targetRegionCount, bonus), "expedition_prepare", "top");
            // Offers to keep going only if the trial is not won and turns remain.
            if (!_isWin && Duration > 0) UI.AddButton(LM.Get("trial_egypt_conquered_move_text"), LM.Get("trial_egypt_conquered_move_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || _isWin;
        }

        /// <summary>
        /// Does nothing on cells without a society. Otherwise it changes the cult and silently sets
        /// the player relationship to 70.
        /// </summary>
        private void ChangeSocietyCult(CellContext cell, string cultId)
        {
            if (cell.HasSociety)
            {
                cell.SocietyContext.CultId = cultId;
                cell.SocietyContext.PlayerRelationship().SetLevelSilent(70);
            }
        }

        public override void End()
        {
            if (_isWin)
            {
                if (!_isWinTotal) RewardAchieve("TRIAL_2_1");
                // Duration starts at 10 and drops at the start of each Step. A value of 8 or more
                // therefore means a win on the first or second Step.
                if (Duration >= 8) RewardAchieve("TRIAL_2_3");
                // Bronze is the default: 20 luxury, 20 authority, and a turn value of _startTurn +
                // 7.
                var title = _wins[0][2] + "_title";
                var luxury = MathUtility.Parse(_wins[0][1]);
                var authority = MathUtility.Parse(_wins[0][3]);
                var turns = (_startTurn + 10) - int.Parse(_wins[1][0]);
                var bonus = LM.Get("trial_egypt_conquer_success_text_bonus_1", turns, authority, luxury);
                // Bronze is written first and overwritten below when a higher row applies.
                GC.Events["globals"].Set("trial_finish_2", "bronze");

                // More than 6 turns left gives gold (60 luxury, no authority). More than 3 gives
                // silver (40 luxury, 20 authority, turn value _startTurn + 4). For example, a win
                // with Duration 5 gives silver.
                if (Duration > int.Parse(_wins[2][0]))
                {
                    title = _wins[2][2] + "_title";
                    luxury = MathUtility.Parse(_wins[2][1]);
                    authority = 0;
                    bonus = LM.Get("trial_egypt_conquer_success_text_bonus_3", luxury);
                    GC.Events["globals"].Set("trial_finish_2", "gold");
                }
                else if (Duration > int.Parse(_wins[1][0]))
                {
                    title = _wins[1][2] + "_title";
                    luxury = MathUtility.Parse(_wins[1][1]);
                    authority = MathUtility.Parse(_wins[1][3]);
                    turns = (_startTurn + 10) - int.Parse(_wins[2][0]);
                    bonus = LM.Get("trial_egypt_conquer_success_text_bonus_2", turns, authority, luxury);
                    GC.Events["globals"].Set("trial_finish_2", "silver");
                }

                // The societies on these three cells switch to the upper_egypt cult.
                ChangeSocietyCult(GC.Egypt.Cells["ED01"], "upper_egypt");
                ChangeSocietyCult(GC.Egypt.Cells["ED02"], "upper_egypt");
                ChangeSocietyCult(GC.Egypt.Cells["ED03"], "upper_egypt");
                _successTitle = LM.Get(title);
                _successText = LM.Get("trial_egypt_conquer_success_text", bonus);
                GC.ResourcesContext["luxury"].Count += luxury;
                GC.ResourcesContext["authority"].Count += authority;
                PlaySoundInQueue(EventSoundType.BattleWin, true);
                ShowSuccess();
                // The follow-up events start only after a win.
                GC.RunEvent("ScorpionNewKingdom");
                GC.RunEvent("ScorpionDeath");
            }
            else
            {
                Global.AddAbsoluteResourceConsumption(this, "authority", _failedCost, "events");
                GC.Events["globals"].Set("trial_finish_2", "fail");
                PlaySoundInQueue(EventSoundType.Negative, true);
                ShowFailed();
            }

            // Runs on both win and loss. Every society on the city map gets a 50% larger
            // PopulationLimitIncrement.
            var societies = GC.Societies.Values
                .Where(s => s.IsOnCityMap)
                .ToList();

            foreach (var society in societies)
            {
                society.PopulationLimitIncrement *= 1.5f;
            }
        }

        public void ShowFailed()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_failed_title"), LM.Get("trial_egypt_conquer_failed_text", _failedCost.ToString("0.#")), "unhappy-4", "top");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowCompletedInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_title"), LM.Get("trial_egypt_conquer_completed_info_text"), "culture_gerzeh", "tech");
            // The back button returns to whichever end dialog matches the outcome.
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), _isWin ? "ShowSuccess" : "ShowFailed");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowSuccess()
        {
            // Shows the texts stored by End.
            UI.CreateDialog(this, _successTitle, _successText, "happy-4", "top");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowCompletedInfo");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
