/*
 * Runs a ten-turn military trial that is won by taking the independent society on cell ED09. Begin
 * cuts relations with Upper Egypt, freezes army growth on ED01–ED03 and Upper Egypt, and opens a
 * dialog whose Fortify and Bribe buttons spend production or luxury to shift the army balance,
 * each use raising its next cost. Step counts Duration down and starts DecisiveBattle with two
 * turns left, Update watches ED09, and IsEnded closes the event on timeout, on capture of ED09 or
 * on a resolved counter-attack. The win paths grant rewards, restore relations, unfreeze armies
 * and queue NewKingdom; a lost battle starts EgyptUnionTrialFailed.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class EgyptUnionTrial : GameEvent
    {
        public const string Name = nameof(EgyptUnionTrial);
        /// <summary>
        /// Doubles as the trial's length: Begin copies it into Duration, so the event lasts ten
        /// turns.
        /// </summary>
        public const int FailedDebuff = 10;
        /// <summary>
        /// Subtracted from Upper Egypt relations in Begin and added back by either win path.
        /// </summary>
        private int _relationsDebuff = 80;
        private int _fortifyBonus = 3;
        /// <summary>
        /// Production price of Fortify. Begin scales it once for the start land bonuses, then each
        /// use multiplies it by _costDelta and floors it, e.g. 11 → 13 → 15.
        /// </summary>
        private int _fortifyCost = 11;
        private int _bribeBonus = 3;
        /// <summary>
        /// Luxury price of Bribe, scaled the same way as _fortifyCost, e.g. 6 → 7 → 8 → 9 over
        /// successive uses.
        /// </summary>
        private int _bribeCost = 6;
        private float _costDelta = 1.2f;

        /// <summary>
        /// Set by any Fortify or Bribe; a counter-attack win without it also grants the TRIAL_3_3
        /// achievement.
        /// </summary>
        private bool _fortifyOrBriberUsed;
        private bool _win;
        private bool _winInCounterAttack;
        /// <summary>
        /// Set once the counter-attack combat reports back; it ends the event through IsEnded
        /// whatever the outcome.
        /// </summary>
        private bool _endEventCauseCounterAttack;
        /// <summary>
        /// Turn on which the ten-turn window closes; the win texts derive their skipped-turn counts
        /// from it.
        /// </summary>
        private int _lastTurn;
        private string _successTitle;
        private string _successText;
        private string _upperEgyptId;
        private bool _winInGeneralBattle;

        /// <summary>
        /// Reward tiers indexed bronze, silver, gold. Column 0 is the Duration threshold, column 1
        /// the devotions added to culture, column 2 the localization key prefix and column 3 the
        /// culture figure shown in the text; column 3 is read only for the bronze and silver rows.
        /// </summary>
        private readonly string[][] _wins = new[]
        {
            new[] {"1", "80", "event_culture_union_win_bronze", "80"},
            new[] {"3", "160", "event_culture_union_win_silver", "80"},
            new[] {"6", "240", "event_culture_union_win_gold"}
        };

        [JsonIgnore]
        public SocietyContext UpperEgypt
        {
            // Finds the society by origin cult on first use and caches its id, after which reads
            // go straight to GC.Societies; when nothing matches it returns null without caching,
            // so the search runs again next time.
            get
            {
                if (string.IsNullOrEmpty(_upperEgyptId))
                {
                    var upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
                    if (upperEgypt == null)
                        return null;

                    _upperEgyptId = upperEgypt.SocietyId;
                    return upperEgypt;
                }

                return GC.Societies[_upperEgyptId];
            }
        }

        public override bool CanWeStart()
        {
            // Starts only if the ultimatum flag is false; UltimatumOfNarmer clears that flag only
            // on rejection.
            return !GC.GetEvent<Globals>().UltimatumAccepted;
        }

        public override void Begin()
        {
            Duration = FailedDebuff;
            _lastTurn = GC.Turn + Duration;

            // The two start bonuses apply one after the other; with both selected, Fortify goes 11
            // → 7 → 9 and Bribe goes 6 → 4 → 5.
            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                _fortifyCost = Mathf.FloorToInt(0.7f*_fortifyCost);
                _bribeCost = Mathf.FloorToInt(0.7f*_bribeCost);
            }

            if (GC.Bonuses["start_land_hell"].Selected)
            {
                _fortifyCost = Mathf.FloorToInt(1.3f*_fortifyCost);
                _bribeCost = Mathf.FloorToInt(1.3f*_bribeCost);
            }

            // Freezes army growth on both sides for the trial, and UnlockAllArmies reverses each
            // of these locks. LockCellArmy skips a cell whose society has the upper_egypt cult.
            UpperEgypt.ArmyIncrementLocked = true;
            LockCellArmy("ED01", true);
            LockCellArmy("ED02", true);
            LockCellArmy("ED03", true);

            ChangeUpperEgyptRelations(-_relationsDebuff);

            // The effect icon reopens ShowDialog by name after the dialog has been closed.
            UI.AddEffect(this, "icon_weapons", "menu_violet", "ShowDialog",
                LM.Get("trial_egypt_union_title"));
            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.ShowDialog(LM.Get("trial_egypt_union_begin_title"),
                LM.Get("trial_egypt_union_begin_text", _relationsDebuff),
                "expedition_military_2", "top");
            PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();

            // Queued behind the dialogs, so the cell displays refresh after the locks change.
            UI.ExecuteInQueue(new Action(SocietyController.Instance.UpdateAllSocietiesCells));
        }

        [JsonIgnore]
        private bool _lockFortify
        {
            // True disables the Fortify button: it stays locked while stored production is below
            // the current cost.
            get { return GC.ResourcesContext["production"].Count < _fortifyCost; }
        }

        [JsonIgnore]
        private bool _lockBribe
        {
            get { return GC.ResourcesContext["luxury"].Count < _bribeCost; }
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_title"),
                LM.Get("trial_egypt_union_text", GetPlayerArmy(), GetEnemyArmy(), Duration),
                "expedition_military_2", "top");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            // Passing a lambda instead of a bool lets the button read the lock state at the moment
            // the UI evaluates it, not when the dialog is built.
            UI.AddButton2(LM.Get("trial_egypt_union_button_fortify_text"),
                LM.Get("trial_egypt_union_button_fortify_tooltip", _fortifyBonus, _fortifyCost), "Fortify", false,
                () => _lockFortify);
            UI.AddButton2(LM.Get("trial_egypt_union_button_bribe_text"),
                LM.Get("trial_egypt_union_button_bribe_tooltip", _bribeBonus, _bribeCost), "Bribe", false,
                () => _lockBribe);
            // The attack tooltip compares the raw army resource with Upper Egypt's counter-attack
            // force, not the weighted total from GetPlayerArmy.
            UI.AddButton(LM.Get("trial_egypt_union_button_attack_text"),
                LM.Get("trial_egypt_union_button_attack_tooltip", GC.ResourcesContext["army"].Count,
                    GetEnemyArmy("NarmerCounterAttack")), "CounterAttack", true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void CounterAttack()
        {
            // Does nothing once the event has ended.
            if (IsEnded())
                return;

            // The combat runs later from EffectQueue, with this event as the locker, against ED03
            // under the NarmerCounterAttack reason; its result goes to OnCounterAttackComplete.
            var locker = this;
            var cell = GC.Egypt.Cells["ED03"];
            EffectQueue.Add(locker,
                () =>
                    CombatController.Instance.Initialize(locker, UpperEgypt, cell, "NarmerCounterAttack",
                        res => OnCounterAttackComplete(res, cell), true));
        }

        private void OnCounterAttackComplete(CombatResult result, CellContext cell)
        {
            // _winInCounterAttack must be set before OnGeneralBattleCompleted is called, because
            // that flag sends a win down the counter-attack branch there.
            _endEventCauseCounterAttack = true;
            _winInCounterAttack = result == CombatResult.PlayerWin;
            // A resolved counter-attack cancels a running decisive battle and Upper Egypt's
            // attacks on each Narmer weakening cell of the city map.
            if (GC.Events["DecisiveBattle"].IsRun)
                (GC.Events["DecisiveBattle"] as DecisiveBattle).CancelAttack();

            var cells = (GC.Events["Globals"] as Globals).NarmerWeakeningCells;
            foreach (var weakeningCell in cells)
                UpperEgypt.CancelAttack(GC.City.Cells[weakeningCell], "icon_weapons", false);

            OnGeneralBattleCompleted(result == CombatResult.PlayerWin);
        }

        public void Fortify()
        {
            // Relies on the button lock for enough production; the cost is deducted without a
            // check here.
            GC.ResourcesContext["production"].Count -= _fortifyCost;
            // Each non-Upper-Egypt society on ED01–ED03 gains _fortifyBonus percent, floored, so
            // an army of 33 gains 0 and an army of 100 gains 3. The player's army resource gains
            // the same percent without flooring.
            SetCellArmy("ED01", _fortifyBonus);
            SetCellArmy("ED02", _fortifyBonus);
            SetCellArmy("ED03", _fortifyBonus);
            GC.ResourcesContext["army"].Count += 0.01f*_fortifyBonus*GC.ResourcesContext["army"].Count;

            _fortifyCost = Mathf.FloorToInt(_costDelta*_fortifyCost);
            _fortifyOrBriberUsed = true;

            // Refreshes the open dialog's text, tooltips and button locks to the new costs and
            // armies.
            UpdateProgress();
        }

        public void Bribe()
        {
            GC.ResourcesContext["luxury"].Count -= _bribeCost;
            // Percentage loss for Upper Egypt's army. Flooring a negative value rounds away from
            // zero, so an army of 50 loses 2 and an army of 100 loses 3.
            SetUpperEgyptArmy(-_bribeBonus);
            _bribeCost = Mathf.FloorToInt(_costDelta*_bribeCost);
            _fortifyOrBriberUsed = true;

            UpdateProgress();
        }

        private void UpdateProgress()
        {
            UI.SetTextForShownDialog(LM.Get("trial_egypt_union_text", GetPlayerArmy(), GetEnemyArmy(), Duration));

            // Indices 1–3 are the fortify, bribe and attack buttons, which ShowDialog adds in that
            // order after the help button.
            UI.SetButtonTooltip(1, LM.Get("trial_egypt_union_button_fortify_tooltip", _fortifyBonus, _fortifyCost));
            UI.SetButtonTooltip(2, LM.Get("trial_egypt_union_button_bribe_tooltip", _bribeBonus, _bribeCost));
            UI.SetButtonTooltip(3,
                LM.Get("trial_egypt_union_button_attack_tooltip", GC.ResourcesContext["army"].Count,
                    GetEnemyArmy("NarmerCounterAttack")));
            UI.SetButtonLocked(1, _lockFortify);
            UI.SetButtonLocked(2, _lockBribe);
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_title"), LM.Get("trial_egypt_union_info_text"),
                "expedition_military_2", "top");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_title"), LM.Get("trial_egypt_union_help_text"),
                "expedition_military_2", "top");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        private void ChangeRelations(CellContext cell, int bonus)
        {
            if (cell.HasSociety && cell.SocietyContext.CultId == "upper_egypt" &&
                cell.SocietyContext.ControlType == SocietyControlType.Independent)
                cell.SocietyContext.PlayerRelationship().SetLevelSilent(
                    cell.SocietyContext.PlayerRelationship().Level + bonus);
        }

        private void ChangeUpperEgyptRelations(int bonus)
        {
            var upperEgyptRel = UpperEgypt.PlayerRelationship();
            upperEgyptRel.SetLevelSilent(upperEgyptRel.Level + bonus);
        }

        public int GetPlayerArmy()
        {
            // Player strength is the floored army resource plus 60% of the garrisons on ED01–ED03,
            // e.g. 100.7 and 20+30+0 give 100 + 30 = 130.
            var arm = Mathf.FloorToInt(GC.ResourcesContext["army"].Count);
            var cell = GetCellArmy("ED01");
            cell += GetCellArmy("ED02");
            cell += GetCellArmy("ED03");
            return Mathf.FloorToInt(arm + cell*0.6f);
        }

        /// <summary>
        /// Upper Egypt's attack force against ED03 for the given reason; the dialog shows the
        /// final-battle figure and the attack tooltip shows the counter-attack one.
        /// </summary>
        public int GetEnemyArmy(string attackReason = "NarmerFinalBattle")
        {
            return UpperEgypt.GetAttackArmyCount(false, attackReason, GC.Egypt.Cells["ED03"]);
        }

        private int GetCellArmy(string cellId)
        {
            var cell = GC.Egypt.Cells[cellId];
            // A cell without a society counts as zero.
            return cell.HasSociety ? cell.SocietyContext.Army : 0;
        }

        private void SetCellArmy(string cellId, int bonus)
        {
            var cell = GC.Egypt.Cells[cellId];
            // Only societies other than Upper Egypt's own are strengthened or locked.
            if (cell.HasSociety && cell.SocietyContext.CultId != "upper_egypt")
                cell.SocietyContext.Army += Mathf.FloorToInt(0.01f*bonus*cell.SocietyContext.Army);
        }

        private void LockCellArmy(string cellId, bool locked)
        {
            var cell = GC.Egypt.Cells[cellId];
            if (cell.HasSociety && cell.SocietyContext.CultId != "upper_egypt")
                cell.SocietyContext.ArmyIncrementLocked = locked;
        }

        private void SetUpperEgyptArmy(int bonus)
        {
            UpperEgypt.Army += Mathf.FloorToInt(0.01f*bonus*UpperEgypt.Army);
        }

        public override void Step()
        {
            // Counts down from ten; when two turns remain, after the eighth step, the
            // DecisiveBattle event is started.
            Duration--;
            if (Duration - 2 == 0)
                GC.RunEvent("DecisiveBattle");
        }

        public override void Update()
        {
            var cell = GC.Egypt.Cells["ED09"];
            // Recomputed on every update: ED09 counts as taken once it has no society or its
            // society is no longer independent.
            _win = !cell.HasSociety || cell.SocietyContext.ControlType != SocietyControlType.Independent;
        }

        public override bool IsEnded()
        {
            // Timeout, capture of ED09 and a resolved counter-attack each end the event.
            return Duration <= 0 || _win || _endEventCauseCounterAttack;
        }

        public override void End()
        {
            // Only capture of ED09 is rewarded here. The counter-attack path handles its own
            // outcome in OnGeneralBattleCompleted, and a timeout does nothing in this method.
            if (_win)
            {
                NormalWin();
                UnlockAllArmies();
            }
        }

        private void NormalWin()
        {
            // Starts from the bronze tier and upgrades it by the remaining Duration: more than 6
            // turns gives gold and more than 3 gives silver, so 7 is gold, 5 is silver and 3 is
            // bronze. The gold text shows only devotions.
            var text = _wins[0][2] + "_title";
            var devotions = MathUtility.Parse(_wins[0][1]);
            var culture = MathUtility.Parse(_wins[0][3]);
            var skippedTurns = _lastTurn - int.Parse(_wins[1][0]);
            var bonusText = LM.Get("trial_egypt_union_success_text_bonus_1", skippedTurns, culture, devotions);
            GC.Events["globals"].Set("trial_finish_3", "bronze");
            if (Duration > int.Parse(_wins[2][0]))
            {
                text = _wins[2][2] + "_title";
                devotions = MathUtility.Parse(_wins[2][1]);
                bonusText = LM.Get("trial_egypt_union_success_text_bonus_3", devotions);
                GC.Events["globals"].Set("trial_finish_3", "gold");
            }
            else if (Duration > int.Parse(_wins[1][0]))
            {
                text = _wins[1][2] + "_title";
                devotions = MathUtility.Parse(_wins[1][1]);
                culture = MathUtility.Parse(_wins[1][3]);
                skippedTurns = _lastTurn - int.Parse(_wins[2][0]);
                bonusText = LM.Get("trial_egypt_union_success_text_bonus_2", skippedTurns, culture, devotions);
                GC.Events["globals"].Set("trial_finish_3", "silver");
            }

            _successTitle = LM.Get(text);
            _successText = LM.Get("trial_egypt_union_success_text", bonusText, _relationsDebuff);

            // Only the devotions figure is added to the culture resource; the culture value
            // appears only in the text.
            GC.ResourcesContext["culture"].Count += devotions;

            ChangeUpperEgyptRelations(_relationsDebuff);

            PlaySoundInQueue(EventSoundType.BattleWin, true);
            ShowSuccess();

            // Marks Egypt as conquered and the trial as over before NewKingdom is run from the
            // queue through ShowNewKingdom.
            var newKingdom = GC.Events["NewKingdom"] as NewKingdom;
            newKingdom.EgyptConquered = true;
            newKingdom.EgyptUnionTrialEnded = true;
            UI.ExecuteInQueue("ShowNewKingdom");
        }

        private void UnlockAllArmies()
        {
            LockCellArmy("ED01", false);
            LockCellArmy("ED02", false);
            LockCellArmy("ED03", false);
            UpperEgypt.ArmyIncrementLocked = false;
            UI.ExecuteInQueue(new Action(SocietyController.Instance.UpdateAllSocietiesCells));
        }

        public void ShowNewKingdom()
        {
            GC.RunEvent("NewKingdom");
        }

        public void OnGeneralBattleCompleted(bool playerWin)
        {
            // A counter-attack win goes through NormalWin with its tier rewards. Any other win
            // gets the bronze text and restored relations, but adds no culture and leaves
            // EgyptConquered unset.
            if (playerWin)
            {
                if (_winInCounterAttack)
                {
                    SteamWrapper.SetAchievement("TRIAL_3_2");
                    if (!_fortifyOrBriberUsed)
                        SteamWrapper.SetAchievement("TRIAL_3_3");
                    NormalWin();
                }
                else
                {
                    _winInGeneralBattle = true;
                    SteamWrapper.SetAchievement("TRIAL_3_1");

                    var text = _wins[0][2] + "_title";
                    var devotions = MathUtility.Parse(_wins[0][1]);
                    var culture = MathUtility.Parse(_wins[0][3]);
                    var skippedTurns = _lastTurn - int.Parse(_wins[1][0]);

                    var bonusText = LM.Get("trial_egypt_union_success_text_bonus_1", skippedTurns, culture, devotions);

                    _successTitle = LM.Get(text);
                    _successText = LM.Get("trial_egypt_union_success_text_battle", bonusText, _relationsDebuff);

                    ChangeUpperEgyptRelations(_relationsDebuff);

                    GC.Events["globals"].Set("trial_finish_3", "bronze");

                    PlaySoundInQueue(EventSoundType.BattleWin, true);
                    ShowBattleResult();

                    var newKingdom = GC.Events["NewKingdom"] as NewKingdom;
                    newKingdom.EgyptUnionTrialEnded = true;
                    UI.ExecuteInQueue("ShowNewKingdom");
                }
            }
            else
            {
                // A loss hands over to the failure event, whose relations bonus and text depend on
                // the ultimatum flag.
                GC.RunEvent("EgyptUnionTrialFailed");
            }

            // Runs for every outcome: armies unfreeze and the effect icon is removed.
            UnlockAllArmies();
            UI.DeleteEffect(this);
        }

        public void ShowSuccess()
        {
            UI.CreateDialog(this, _successTitle, _successText, "happy-4", "top");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowCompletedInfo");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowCompletedInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_title"), LM.Get("trial_egypt_union_completed_info_text"),
                "happy-4", "top");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                _winInGeneralBattle ? "ShowBattleResult" : "ShowSuccess");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowBattleResult()
        {
            UI.CreateDialog(this, _successTitle, _successText, "happy-4", "top");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowCompletedInfo");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
