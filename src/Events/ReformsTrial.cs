/*
 * Runs a ten-turn trial in which the player spends resources to push a reform progress counter
 * from 0 to 100, while a rejection roll each turn pulls it back. Begin shows the intro and queues
 * Begin2, which pins an effect icon and opens the main panel through ShowDialog. Create and Change
 * raise progress and then call CheckReforms, which either opens one milestone reward dialog or
 * refreshes the panel through UpdateProgress. Ptah, Horus and Seth lower the rejection figures or
 * costs and only refresh the panel. Step ages the trial and rolls rejection, and End grades the
 * outcome by the turns left.
 */
using UnityEngine;

namespace Events
{
    public class ReformsTrial : GameEvent
    {
        /// <summary>
        /// Percent chance that Step removes _rejectReformValue progress in a turn. It starts at 20
        /// and is kept within 0 to 100 by RejectReformChance.
        /// </summary>
        private int _rejectReformChance = 20;
        /// <summary>
        /// Progress lost on each rejection that hits. Change raises it, while Horus and milestone 2
        /// lower it.
        /// </summary>
        private int _rejectReformValue = 5;
        private int _createBonus = 4;
        private int _createDebuff = 10;
        /// <summary>
        /// Luxury price of Create. It grows by _createCostModifier after each use and is cut by
        /// Ptah.
        /// </summary>
        private int _createCost = 30;
        private int _changeBonus = 5;
        private int _changeDebuff = 1;
        private int _changeCost = 20;
        private int _createCostModifier = 2;
        private int _costFoodModifier = 2;
        private int _costLuxuryModifier = 1;
        private int _changeCostModifier = 5;
        private int _ptahBonus = 10;
        private int _ptahReform = 5;
        private int _ptahCost = 20;
        private int _horusBonus = 2; 
        private int _horusReform = 5; 
        private int _horusCost = 50;
        private int _sethBonus = 10;
        private int _sethCost = 20;
        /// <summary>
        /// Starts at 0, and reaching 100 or more ends the trial as a success.
        /// </summary>
        private int _reformProgress;
        /// <summary>
        /// Number of milestones already reached, 0 to 5. CheckReforms tests it so that each
        /// threshold pays out only once.
        /// </summary>
        private int _reformState;
        /// <summary>
        /// Set by any patron-god action, and it keeps End from granting the TRIAL_7_2 achievement.
        /// </summary>
        private bool _patronGodWasUsed;
        /// <summary>
        /// Turn on which the ten-turn window closes. Begin fixes it, and End uses it for the turn
        /// counts in the success text.
        /// </summary>
        private int _lastTurn;
        private string _successTitle;
        private string _successText;
        private int _failDebuff;
        private int _stateRewardOne = 30;
        private int _stateRewardTwo = 2;
        private int _stateRewardThree = 1;
        private int _stateRewardFour = 10;
        /// <summary>
        /// Rows for bronze, silver and gold as End reads them. Entry 0 of rows 1 and 2 is compared
        /// with Duration and subtracted from _lastTurn. Entry 1 is the decentralization bonus,
        /// entry 2 the prefix of the title key, and entry 3 the value shown as goldBonus; End reads
        /// entry 3 only from rows 0 and 1.
        /// </summary>
        private readonly string[][] _wins = { new string[] {"1", "1", "event_culture_union_win_bronze", "1"}, 
            new string[] {"2", "2", "event_culture_union_win_silver", "2"}, 
            new string[] {"4", "3", "event_culture_union_win_gold"} };
        private const int DefaultDuration = 10;
        private int _successBonus = 20;
        private int _rotFailBuff = 10;

        /// <summary>
        /// Every write is clamped to 0..100, so the lock tests against 100 for Create and Change
        /// and against 0 for Seth can be met exactly.
        /// </summary>
        private int RejectReformChance
        {
            get
            {
                return _rejectReformChance;
            }
            set
            {
                _rejectReformChance = Mathf.Clamp(value, 0, 100);
            }
        }

        public override void Begin()
        {
            Duration = DefaultDuration;
            // Example: starting on turn 12 gives _lastTurn 22.
            _lastTurn = GC.Turn + Duration;

            PlaySoundInQueue(EventSoundType.Positive, true);
            
            UI.CreateDialog(this, LM.Get("trial_reforms_djedkare_title"), LM.Get("trial_reforms_djedkare_text"), "pharaoh_speak_2", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog();
            // Begin2 is queued so the main panel opens only after the intro dialog.
            UI.ExecuteInQueue("Begin2");
        }

        public void Begin2()
        {
            // The effect icon calls ShowDialog, so the player can reopen the panel on any turn.
            UI.AddEffect(this, "icon_regalia", "menu_violet", "ShowDialog", LM.Get("trial_reforms_title"), null);
            PlaySoundInQueue(EventSoundType.Popup, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_reforms_title"), LM.Get("trial_reforms_text", _reformProgress, RejectReformChance, _rejectReformValue, Duration), "pharaoh_speak_2", "top", string.Empty);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp", true, false);
            // The lambda is the lock condition for the button. It matches the one UpdateProgress
            // applies to button 1, so both places must change together.
            UI.AddButton2(LM.Get("trial_reforms_create_text"), LM.Get("trial_reforms_create_tooltip", _createBonus, _createDebuff, _createCost), "Create", false, () => GC.ResourcesContext["luxury"].Count < _createCost || RejectReformChance == 100);
            UI.AddButton2(LM.Get("trial_reforms_change_text"), LM.Get("trial_reforms_change_tooltip", _changeBonus, _changeDebuff, _changeCost), "Change", false, () => GC.ResourcesContext["food"].Count < _changeCost || GC.ResourcesContext["production"].Count < _changeCost || RejectReformChance == 100);

            // A patron-god button is added only for a selected start bonus, and UpdateProgress
            // addresses it as button 3.
            if (GC.Bonuses["start_spirits_frendly"].Selected)
                UI.AddButton2(LM.Get("trial_reforms_horus_text"), LM.Get("trial_reforms_horus_tooltip", _horusBonus, _horusReform, _horusCost), "Horus", false, () => GC.ResourcesContext["army"].Count < _horusCost || _rejectReformValue == 0);

            if (GC.Bonuses["start_spirits_evil"].Selected)
                UI.AddButton2(LM.Get("trial_reforms_seth_text"), LM.Get("trial_reforms_seth_tooltip", _sethBonus, _sethCost), "Seth", false, () => GC.ResourcesContext["production"].Count < _sethCost || RejectReformChance == 0);

            if (GC.Bonuses["start_spirits_neutral"].Selected)
                UI.AddButton2(LM.Get("trial_reforms_ptah_text"), LM.Get("trial_reforms_ptah_tooltip", _ptahBonus, _ptahReform, _ptahCost), "Ptah", false, () => GC.ResourcesContext["production"].Count < _ptahCost);
            
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void Create()
        {
            // Example from the start: progress goes from 0 to 4, the rejection chance from 20 to
            // 30, luxury drops by 30, and the next price is 32.
            _reformProgress += _createBonus;
            RejectReformChance += _createDebuff;
            GC.ResourcesContext["luxury"].Count -= _createCost;
            _createCost += _createCostModifier;
            // CheckReforms either opens a milestone dialog or refreshes the open panel.
            CheckReforms();
        }

        public void Change()
        {
            _reformProgress += _changeBonus;
            // Change raises the loss per rejection by 1 per use, where Create raises the rejection
            // chance instead.
            _rejectReformValue += _changeDebuff;
            GC.ResourcesContext["food"].Count -= _changeCost;
            GC.ResourcesContext["production"].Count -= _changeCost;
            // The food and production price grows by 5 per use: 20, 25, 30.
            _changeCost += _changeCostModifier;
            CheckReforms();
        }

        public void Ptah()
        {
            // Each use takes 10 percent off both prices, rounded down, so 30 becomes 27 and 20
            // becomes 18.
            _createCost = Mathf.FloorToInt(_createCost * (1 - 0.01f * _ptahBonus));
            _changeCost = Mathf.FloorToInt(_changeCost * (1 - 0.01f * _ptahBonus));
            RejectReformChance = Mathf.Max(0, RejectReformChance - _ptahReform);
            GC.ResourcesContext["production"].Count -= _ptahCost;
            _ptahCost += _costFoodModifier;
            _patronGodWasUsed = true;
            // Progress is unchanged here, so only the panel is refreshed and no milestone check
            // runs.
            UpdateProgress();
        }

        public void Horus()
        {
            // The loss per rejection drops by 2, not below 0, and at 0 the Horus button locks.
            _rejectReformValue = Mathf.Max(0, _rejectReformValue - _horusBonus );
            RejectReformChance = Mathf.Max(0, RejectReformChance - _horusReform);
            GC.ResourcesContext["army"].Count -= _horusCost;
            _horusCost += _costFoodModifier;
            _patronGodWasUsed = true;
            UpdateProgress();
        }

        public void Seth()
        {
            // The rejection chance drops by 10, not below 0, and at 0 the Seth button locks.
            RejectReformChance = Mathf.Max(0, RejectReformChance - _sethBonus);
            GC.ResourcesContext["production"].Count -= _sethCost;
            _sethCost += _costFoodModifier;
            _patronGodWasUsed = true;
            UpdateProgress();
        }

        /// <summary>
        /// Rewrites the open panel's text, locks and tooltips in place without rebuilding it. The
        /// button indexes follow ShowDialog's order of help, create, change and then the patron-god
        /// button, so adding or reordering buttons there needs the same change here.
        /// </summary>
        private void UpdateProgress()
        {
            UI.SetTextForShownDialog(LM.Get("trial_reforms_text", _reformProgress, RejectReformChance, _rejectReformValue, Duration));
            UI.SetButtonLocked(1, GC.ResourcesContext["luxury"].Count < _createCost || RejectReformChance == 100);
            UI.SetButtonTooltip(1, LM.Get("trial_reforms_create_tooltip", _createBonus, _createDebuff, _createCost), false);
            UI.SetButtonLocked(2, GC.ResourcesContext["food"].Count < _changeCost || GC.ResourcesContext["production"].Count < _changeCost || RejectReformChance == 100);
            UI.SetButtonTooltip(2, LM.Get("trial_reforms_change_tooltip", _changeBonus, _changeDebuff, _changeCost), false);

            if (GC.Bonuses["start_spirits_frendly"].Selected)
            {
                UI.SetButtonLocked(3, GC.ResourcesContext["army"].Count < _horusCost || _rejectReformValue == 0);
                UI.SetButtonTooltip(3, LM.Get("trial_reforms_horus_tooltip", _horusBonus, _horusReform, _horusCost), false);
            }
            if (GC.Bonuses["start_spirits_evil"].Selected)
            {
                UI.SetButtonLocked(3, GC.ResourcesContext["production"].Count < _sethCost || RejectReformChance == 0);
                UI.SetButtonTooltip(3, LM.Get("trial_reforms_seth_tooltip", _sethBonus, _sethCost), false);
            }
            if (GC.Bonuses["start_spirits_neutral"].Selected)
            {
                UI.SetButtonLocked(3, GC.ResourcesContext["production"].Count < _ptahCost);
                UI.SetButtonTooltip(3, LM.Get("trial_reforms_ptah_tooltip", _ptahBonus,  _ptahReform, _ptahCost), false);
            }
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("trial_reforms_title"), LM.Get("trial_reforms_help_text"), "pharaoh_speak_2", "top", string.Empty);
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo", true, false);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_reforms_title"), LM.Get("trial_reforms_info_text"), "pharaoh_speak_2", "top", string.Empty);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp", true, false);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override void Step()
        {
            Duration--;
            // Random.Range with ints excludes the upper bound, so the roll runs from 1 to 99. At a
            // chance of 20, rolls 1 to 20 hit, and progress never drops below 0.
            if (RejectReformChance >= Random.Range(1, 100))
                _reformProgress = Mathf.Max(0, _reformProgress - _rejectReformValue);
        }

        public void CheckReforms()
        {
            // Each branch returns, so one call reaches at most one milestone even if progress
            // jumped past two. A milestone passed over this way is paid on the next Create or
            // Change.
            if (_reformProgress >= 25 && _reformState == 0)
            {
                _reformState = 1;
                UI.HideDialog();
                ShowReformState1();
                return;
            }
            if (_reformProgress >= 40 && _reformState == 1)
            {
                _reformState = 2;
                UI.HideDialog();
                ShowReformState2();
                return;
            }
            if (_reformProgress >= 55 && _reformState == 2)
            {
                _reformState = 3;
                UI.HideDialog();
                ShowReformState3();
                return;
            }
            if (_reformProgress >= 70 && _reformState == 3)
            {
                _reformState = 4;
                UI.HideDialog();
                // The fourth milestone reuses the reward and dialog of state 2.
                ShowReformState2();
                return;
            }
            if (_reformProgress >= 85 && _reformState == 4)
            {
                _reformState = 5;
                UI.HideDialog();
                ShowReformState4();
                return;
            }
            // At 100 or more the panel is only hidden; IsEnded then reports true, and End shows
            // the result.
            if (_reformProgress < 100)
                UpdateProgress();
            else
                UI.HideDialog();
        }

        public void ShowReformState1()
        {
            // Each milestone dialog leads back to the main panel through its ShowDialog button.
            GC.ResourcesContext["food"].Count += _stateRewardOne;
            GC.ResourcesContext["production"].Count += _stateRewardOne;
            PlaySoundInQueue(EventSoundType.Positive, true);
            UI.CreateDialog(this, LM.Get("trial_reform_state_1_title"), LM.Get("trial_reform_state_1_text", _stateRewardOne), "nobility", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowReformState2()
        {
            GC.ResourcesContext["food"].Count += _stateRewardOne;
            GC.ResourcesContext["production"].Count += _stateRewardOne;
            // On top of the food and production reward, the loss per rejection drops by 2, not
            // below 0.
            _rejectReformValue = Mathf.Max(0, _rejectReformValue - _stateRewardTwo);
            PlaySoundInQueue(EventSoundType.Positive, true);
            UI.CreateDialog(this, LM.Get("trial_reform_state_2_title"), LM.Get("trial_reform_state_2_text", _stateRewardTwo, _stateRewardOne), "king_praise", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowReformState3()
        {

            GC.AddToDecentralization(_stateRewardThree);
            PlaySoundInQueue(EventSoundType.Positive, true);
            UI.CreateDialog(this, LM.Get("trial_reform_state_3_title"), LM.Get("trial_reform_state_3_text", _stateRewardThree), "nobles_men", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowReformState4()
        {
            GC.ResourcesContext["food"].Count += _stateRewardOne;
            GC.ResourcesContext["production"].Count += _stateRewardOne;
            // Milestone 5 also cuts the rejection chance by 10.
            RejectReformChance = Mathf.Max(0, RejectReformChance - _stateRewardFour);
            PlaySoundInQueue(EventSoundType.Positive, true);
            UI.CreateDialog(this, LM.Get("trial_reform_state_4_title"), LM.Get("trial_reform_state_4_text", _stateRewardFour, _stateRewardOne), "priests_procession", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override bool IsEnded()
        {
            // True after ten Steps or once progress reaches 100, whichever comes first.
            return Duration <= 0 || _reformProgress >= 100;
        }

        public override void End()
        {
            Rot rot = (Rot)GC.Events["Rot"];
            if (_reformProgress < 100)
            {
                GC.Events["globals"].Set("trial_finish_7", "fail");
                // The failure penalty equals the culture produced per turn at this moment, applied
                // as a negative absolute culture bonus.
                _failDebuff = Global.GetCultureProductionByTurn();
                Global.AbsolutBonusSet(this, "culture", -_failDebuff);
                // Each Rot consumption buff rises by 0.1 on failure.
                rot.FoodConsumption.ConsBuff += 0.01f * _rotFailBuff;
                rot.LuxuryConsumption.ConsBuff += 0.01f * _rotFailBuff;
                rot.ProductionConsumption.ConsBuff += 0.01f * _rotFailBuff;
                PlaySoundInQueue(EventSoundType.Negative, true);
                UI.CreateDialog(this, LM.Get("trial_reforms_fail_title"), LM.Get("trial_reforms_fail_text", _rotFailBuff, _failDebuff), "rebellion", "top", string.Empty);
                UI.AddCloseButton();
                UI.ShowDialog();
            }
            else
            {
                // Bronze values are set first and are then replaced if Duration qualifies for gold
                // or silver.
                string successBonus = LM.Get("trial_reforms_success_text_bonus_rot", _successBonus);
                string successTitleKey = _wins[0][2] + "_title";
                float decBonus = MathUtility.Parse(_wins[0][1]);
                float goldBonus = MathUtility.Parse(_wins[0][3]);
                // The bronze text uses _lastTurn minus 2 and the silver text _lastTurn minus 4,
                // while the gold text shows no turn count.
                int turns = _lastTurn - int.Parse(_wins[1][0]);
                string successTextBonus = LM.Get("trial_reforms_success_text_bonus_1", turns, goldBonus, decBonus, successBonus);
                GC.Events["globals"].Set("trial_finish_7", "bronze");
                // Example: finishing with Duration 5 gives gold (5 > 4) and decentralization 3.
                // Duration 3 gives silver with 2, and Duration 2 or less stays bronze with 1.
                if (Duration > int.Parse(_wins[2][0]))
                {
                    successTitleKey = _wins[2][2] + "_title";
                    decBonus = MathUtility.Parse(_wins[2][1]);
                    successTextBonus = LM.Get("trial_reforms_success_text_bonus_3", decBonus, successBonus);
                    GC.Events["globals"].Set("trial_finish_7", "gold");
                }
                else if (Duration > int.Parse(_wins[1][0]))
                {
                    successTitleKey = _wins[1][2] + "_title";
                    decBonus = MathUtility.Parse(_wins[1][1]);
                    goldBonus = MathUtility.Parse(_wins[1][3]);
                    turns = _lastTurn - int.Parse(_wins[2][0]);
                    successTextBonus = LM.Get("trial_reforms_success_text_bonus_2", turns, goldBonus, decBonus, successBonus);
                    GC.Events["globals"].Set("trial_finish_7", "silver");
                }
                _successTitle = LM.Get(successTitleKey);
                _successText = LM.Get("trial_reform_success_text", successTextBonus);
                // Each Rot consumption buff drops by 0.2 on success.
                rot.FoodConsumption.ConsBuff -= 0.01f * _successBonus;
                rot.LuxuryConsumption.ConsBuff -= 0.01f * _successBonus;
                rot.ProductionConsumption.ConsBuff -= 0.01f * _successBonus;
                GC.AddToDecentralization(decBonus);
                PlaySoundInQueue(EventSoundType.BattleWin, true);
                ShowSuccess();
                SteamWrapper.SetAchievement("TRIAL_7_1");
                if (!_patronGodWasUsed)
                    SteamWrapper.SetAchievement("TRIAL_7_2");
                // Duration still equals 10 only if progress reached 100 before any Step ran.
                if (Duration == DefaultDuration)
                    SteamWrapper.SetAchievement("TRIAL_7_3");
            }
        }

        public void ShowSuccess()
        {
            // End caches the success title and text, so this dialog and ShowInfoSuccess can switch
            // back and forth.
            UI.CreateDialog(this, _successTitle, _successText, "king_praise", "top", string.Empty);
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfoSuccess", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfoSuccess()
        {
            UI.CreateDialog(this, _successTitle, LM.Get("trial_reform_success_info_text"), "king_praise", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowSuccess", true, false);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
