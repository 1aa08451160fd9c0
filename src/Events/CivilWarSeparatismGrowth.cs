/*
 * Runs a four-turn side event in which the Upper Egypt society's army stands for the separatist
 * count. That army grows each turn while the player spends actions to bring a separatist-belief
 * score from 100 down to zero. Begin sets the duration, rolls the first growth, adds a map effect
 * and queues the main dialog, and Step applies the rolled growth and then rolls the next one.
 * Reform and Suppress are button handlers that pay their costs and lower beliefs and the army,
 * then call CheckBelief before UpdateProgress. When beliefs hit zero, CheckBelief sets the shared
 * Globals skip flag, grants bonuses and ends the event early. Otherwise the event ends when the
 * turns run out.
 */
#region

using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

#endregion

namespace Events
{
   
    public class CivilWarSeparatismGrowth : GameEvent
    {
        private const float TargetSeparatismPercent = 0.0f;
        /// <summary>
        /// Growth rolled for the next Step, shown in the dialog so the player sees what the coming
        /// turn will add.
        /// </summary>
        private float _separatistAmountPerTurn;
        private bool _civilWarSkipped;
        /// <summary>
        /// Belief score that the player must drive to 0 to win early. With the amounts below that
        /// takes 25 reforms (4 each) or 13 suppressions (8 each), or any mix of the two.
        /// </summary>
        private int _separatistsBeliefs = 100;
        /// <summary>
        /// Reads and writes the Upper Egypt society's army directly, so every change here changes
        /// that army. The setter floors the value, e.g. 412.7 is stored as 412. JsonIgnore keeps it
        /// out of this event's saved state.
        /// </summary>
        [JsonIgnore] private float _separatistsAmount
        {
            get { return UpperEgypt.Army; }
            set { UpperEgypt.Army = Mathf.FloorToInt(value); }
        }
        private int _separatistsBeliefsReform = 4;
        private float _separatistsAmountReform = 40;
        /// <summary>
        /// Reform is paid in production and the cost rises by _reformCostIncrement after each use,
        /// so successive reforms cost 15, 20, 25 and so on.
        /// </summary>
        private float _reformCost = 15;
        private float _reformCostIncrement = 5;
        private string _reformCostResource = Constants.Resource_Production;
        private int _separatistsBeliefsSuppress = 8;
        private float _separatistsAmountSuppress = 40;
        /// <summary>
        /// Suppression costs are fractions: 0.02 of each Upper Egypt cell's population and 0.05 of
        /// the player's army resource. The tooltips multiply them by 100 to show percentages.
        /// </summary>
        private float _suppressPopulationCost = 0.02f;
        private float _suppressArmyCost = 0.05f;
        private int _suppressWorkersCost = 1;
        /// <summary>
        /// Rewards added by CheckBelief once beliefs reach zero: production, luxury and
        /// relationship level with Upper Egypt.
        /// </summary>
        private float _skipProdBonus = 10;
        private float _skipLuxuryBonus = 5;
        private float _skipRelationBonus = 50;

        [JsonIgnore] private SocietyContext _upperEgypt;
        /// <summary>
        /// Finds and caches the first society whose origin cult is Upper Egypt. If there is none
        /// the field stays null, so the search runs again on every access.
        /// </summary>
        [JsonIgnore] public SocietyContext UpperEgypt
        {
            get
            {
                return _upperEgypt ??
                       (_upperEgypt =
                           GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == Constants.Culture_UpperEgypt));
            }
        }
        
        public override void Begin()
        {
            // Each Step removes one turn, so without an early win the event lasts four Steps.
            Duration = 4;
            // The first roll happens here so that the opening dialog already has a growth value to
            // show.
            GenerateSeparatistsGrowthPerTurn();
            UI.AddEffect(this, Constants.Icon_Fist, "menu_violet", Constants.Method_ShowDialog, LM.Get("trial_civil_war_separatism_growth_header"));
            PlaySoundInQueue(EventSoundType.Negative);
            UI.ExecuteInQueue(Constants.Method_ShowDialog);
        }
        
        private void GenerateSeparatistsGrowthPerTurn()
        {
                _separatistAmountPerTurn =
                    MathUtility.RoundInt(Mathf.FloorToInt(350f * (1f + UnityEngine.Random.Range(0.1f, 0.2f))), 10);
        }
        
        public void ShowDialog()
        {
            // Text arguments in order: a fixed 0, current separatists, next-turn growth, beliefs
            // and turns left. UpdateProgress rebuilds the same text and has to keep this order.
            UI.CreateDialog(this, LM.Get("trial_civil_war_separatism_growth_header"),
                LM.Get("trial_civil_war_separatism_growth_text",
                    0.0f,
                    _separatistsAmount,
                    _separatistAmountPerTurn,
                    _separatistsBeliefs,
                    Global.GetTurnsLeftString(Duration)), "pharaoh_speak_2");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"),
                Constants.Method_ShowInfo);
            // ReformLocked and SuppressLocked are passed as delegates, and UpdateProgress calls
            // them again after every action so the locks follow the resources spent.
            UI.AddButton2(LM.Get("trial_civil_war_separatism_growth_reform_button"),
                LM.Get("trial_civil_war_separatism_growth_reform_button_tooltip",
                    _separatistsBeliefsReform, _separatistsAmountReform, _reformCost),
                Constants.Method_Reform, false, ReformLocked);
            UI.AddButton2(LM.Get("trial_civil_war_separatism_growth_reform_suppress"),
                LM.Get("trial_civil_war_separatism_growth_reform_suppress_tooltip",
                    _separatistsBeliefsSuppress, _separatistsAmountSuppress, _suppressPopulationCost * 100,
                    _suppressArmyCost * 100, _suppressWorkersCost),
                Constants.Method_Suppress, false, SuppressLocked);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_egypt_division_title"),
                LM.Get("trial_civil_war_egypt_division_info_text"), "pharaoh_speak_2");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                Constants.Method_ShowDialog);
            UI.ShowDialog(true);
        }
        
        public override void Step()
        {
            // The growth added here is the value the dialog showed during the past turn, and the
            // new roll is what it will show next.
            Duration--;
            _separatistsAmount += _separatistAmountPerTurn;
            GenerateSeparatistsGrowthPerTurn();
        }
        
        public override bool IsEnded()
        {
            // True after the last turn, or as soon as CheckBelief has set _civilWarSkipped.
            return Duration <= 0 || _civilWarSkipped;
        }
        
        public void Reform()
        {
            // ReformLocked keeps the button disabled unless the resource count covers the cost, so
            // the count does not drop below zero here.
            GC.ResourcesContext[_reformCostResource].Count -= _reformCost;
            _reformCost += _reformCostIncrement;
            _separatistsBeliefs -= _separatistsBeliefsReform;
            // Clamped so the score never goes negative, e.g. 2 - 4 becomes 0.
            if (_separatistsBeliefs < 0) _separatistsBeliefs = 0;
            _separatistsAmount -= _separatistsAmountReform;
            // CheckBelief has to run before UpdateProgress, because it may set _civilWarSkipped
            // and UpdateProgress then hides the dialog instead of refreshing it.
            CheckBelief();
            UpdateProgress();
        }
        
        public bool ReformLocked()
        {
            // Locked once beliefs are at 0, when the event is already won, or when production is
            // below the current cost.
            if (_separatistsBeliefs <= 0f)
            {
                return true;
            }
            return GC.ResourcesContext[_reformCostResource].Count < _reformCost;
        }
        
        public void Suppress()
        {
            _separatistsBeliefs -= _separatistsBeliefsSuppress;
            if (_separatistsBeliefs < 0) _separatistsBeliefs = 0;
            _separatistsAmount -= _separatistsAmountSuppress;
            var cells = UpperEgypt.GetSocietyCells();
            foreach (var cell in cells)
            {
                // Each Upper Egypt cell loses 2% of its population, rounded: 1000 becomes 980 and
                // 30 becomes 29 (29.4 rounded).
                cell.Population = Mathf.RoundToInt(cell.Population * (1f - _suppressPopulationCost));
            }

            // The player's army resource loses 5% of its current count, e.g. 200 becomes 190.
            GC.ResourcesContext[Constants.Resource_Army].Count -=
                GC.ResourcesContext[Constants.Resource_Army].Count * _suppressArmyCost;
            GC.Population -= _suppressWorkersCost;
            CheckBelief();
            UpdateProgress();
        }
        
        public bool SuppressLocked()
        {
            if (_separatistsBeliefs <= 0f)
            {
                return true;
            }
            // Also locked when the player has exactly one worker left, since suppression costs one
            // worker.
            return GC.Population - _suppressWorkersCost == 0;
        }
        
        private void UpdateProgress()
        {
            // On the early win the dialog is hidden rather than refreshed, because CheckBelief has
            // already queued its own dialog.
            if (IsEnded())
            {
                UI.HideDialog();
                return;
            }
            UI.SetTextForShownDialog(LM.Get("trial_civil_war_separatism_growth_text",
                0.0f,
                _separatistsAmount,
                _separatistAmountPerTurn,
                _separatistsBeliefs,
                Global.GetTurnsLeftString(Duration)));
            // Indices 1 and 2 are the reform and suppress buttons, which ShowDialog adds after the
            // info button.
            UI.SetButtonTooltip(1, LM.Get("trial_civil_war_separatism_growth_reform_button_tooltip",
                _separatistsBeliefsReform, _separatistsAmountReform, _reformCost), true);
            UI.SetButtonTooltip(2, LM.Get("trial_civil_war_separatism_growth_reform_suppress_tooltip",
                _separatistsBeliefsSuppress, _separatistsAmountSuppress, _suppressPopulationCost * 100,
                _suppressArmyCost * 100, _suppressWorkersCost), true);
            UI.SetButtonLocked(1, ReformLocked(), true);
            UI.SetButtonLocked(2, SuppressLocked(), true);
        }
        
        private void CheckBelief()
        {
            // Beliefs are an int, so the <= 0 test decides on its own. The clamps in Reform and
            // Suppress leave it at exactly 0 when this fires.
            if (Mathf.Approximately(_separatistsBeliefs, 0f) || _separatistsBeliefs <= 0f)
            {
                UI.DeleteEffect(this);
                // CivilWarTrial reads the CivilWarSkipped flag to stop its Step schedule, end
                // itself and skip its End rewards.
                var events = GameContext.Current.Events["Globals"] as Globals;
                events.CivilWarSkipped = true;
                events.trial_finish_5 = "bronze";
                UI.ExecuteInQueue(ShowSeparatismSkipped);
                UpperEgypt.ArmyIncrementLocked = false;
                UpperEgypt.PlayerRelationship().Level += _skipRelationBonus;
                GC.ResourcesContext[Constants.Resource_Production]
                    .Count += _skipProdBonus;
                GC.ResourcesContext[Constants.Resource_Luxury]
                    .Count += _skipLuxuryBonus;
                // This makes IsEnded true, so the UpdateProgress call that follows hides the
                // dialog.
                _civilWarSkipped = true;
                // Separatism tasks are cancelled on every Egypt cell, not only on Upper Egypt's
                // cells.
                foreach (var cell in GC.Egypt.Cells.Values)
                {
                    cell.CancelTask(cell.FindTask(Constants.Task_Separatism), false);
                }

                SteamWrapper.SetAchievement(Constants.Achievement_TRIAL_5_1);
            }
        }
        
        public void ShowSeparatismSkipped()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            // The first bonus text uses fixed values of 20 and 10. The second shows the rewards
            // actually added in CheckBelief.
            UI.CreateDialog(this, LM.Get("trial_civil_war_skipped_header"),
                LM.Get("trial_civil_war_skipped_text",
                    GetBonusText(20f, 10f),
                    GetBonusText(_skipProdBonus, _skipLuxuryBonus),
                    _skipRelationBonus), "civil_war");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        private string GetBonusText(float production, float luxury)
        {
            // Builds rich text with inline icon tags, e.g. "+10 <icon=hammer/> +5 <icon=luxury/>".
            return $"+{production} <icon=hammer/> +{luxury} <icon=luxury/>";
        }
    }
}
