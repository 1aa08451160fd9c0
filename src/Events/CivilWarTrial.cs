/*
 * Drives the thirteen-turn civil war trial against the Upper Egypt society, whose army stands for
 * the separatist count. The dialog offers three resource trades: luxury for food, food for army,
 * and production to argue separatists away. Step starts follow-up events on fixed turns: AI raids,
 * two king events that add separatists, and a final battle. If separatists reach zero or Upper
 * Egypt becomes controlled first, End picks a medal by elapsed turns, while
 * OnGeneralBattleCompleted applies a battle result it is given. Both paths annex the event cells'
 * societies and queue disbanding of recruited troops and the follow-up project. A skip flag set by
 * CivilWarSeparatismGrowth stops scheduling and rewards.
 */
#region

using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

#endregion

namespace Events
{
    public class CivilWarTrial : GameEvent
    {
        public const string Name = nameof(CivilWarTrial);
        private const float UpperEgyptRelationBonus = 50;
        /// <summary>
        /// Each medal row holds production, luxury, title key, power boost and population boost,
        /// all stored as strings that are parsed with MathUtility.Parse. The gold row has only
        /// three entries, so indices 3 and 4 are never read from it.
        /// </summary>
        [JsonIgnore] private static readonly string[][] _wins = new []
        {
            new [] {"40", "30", "event_culture_union_win_bronze", "40", "30"},
            new [] {"80", "60", "event_culture_union_win_silver", "40", "30"},
            new [] {"120", "90", "event_culture_union_win_gold"}
        };
        
        [JsonIgnore]
        public float SeparatistsAmount
        {
            // Proxies the Upper Egypt society's army, and the setter rounds, e.g. 149.6 becomes
            // 150. Argue and both king events change the separatist count through this property.
            get { return UpperEgypt.Army; }
            set { UpperEgypt.Army = Mathf.RoundToInt(value); }
        }
        
        #region Events Params

        /// <summary>
        /// Recruit and Argue both raise their cost by _costModifier per use, so each one costs 10,
        /// then 15, then 20 of its resource (food or production).
        /// </summary>
        private int _recruitBonus = 50;
        private float _recruitCost = 10;
        private float _costModifier = 5;
        private int _argueBonus = 50;
        private float _argueCost = 10;
        /// <summary>
        /// Buy trades 5 luxury for 10 food, the resource that Recruit spends.
        /// </summary>
        private int _buyBonus = 10;
        private int _buyCost = 5;
        /// <summary>
        /// Total army added by Recruit. AfterTrial removes this amount from the army resource once
        /// the trial is resolved.
        /// </summary>
        private int _recruitedArmy;
        /// <summary>
        /// Chooses the text key trial_civil_war_success_text_{_winIndex}. Argue sets it to 7 and
        /// OnRaidCompleted sets 1 or 2. In End, value 1 appends the relationship line and value 4
        /// applies the population loss.
        /// </summary>
        private int _winIndex = 7;
        private bool _wasArgueUsed;
        /// <summary>
        /// Turn the trial began. SilverWin and GoldWin are added to it to give the turn numbers
        /// shown in the bronze and silver texts.
        /// </summary>
        private int _turnEventStartedAt;
        /// <summary>
        /// These offsets match the elapsed-turn limits in End: silver up to 10 turns, gold up to 6.
        /// </summary>
        private const int SilverWin = 10;
        private const int GoldWin = 6;
        
        /// <summary>
        /// Cells whose societies RemoveUpperEgypt annexes and whose army growth it unlocks.
        /// </summary>
        [JsonIgnore] private static string[] _eventCells = {Constants.Cell_ED01, Constants.Cell_ED02, Constants.Cell_ED03, Constants.Cell_ED04, Constants.Cell_ED05,
            Constants.Cell_ED06, Constants.Cell_ED07, Constants.Cell_ED08, Constants.Cell_ED09, Constants.Cell_ED10};
        
        private string _successTitle;
        private string _successText;
        private bool _winInGeneralBattle;
        /// <summary>
        /// Culture production captured on defeat, used both in the failure text and as a negative
        /// culture bonus.
        /// </summary>
        private int _failedDebuff;
        
        public const int InitDuration = 13;
        /// <summary>
        /// Total population taken by OnSuccess4, split evenly over four cells.
        /// </summary>
        private const int PopulationDecrease = 48205;
        #endregion
        
        [JsonIgnore] private SocietyContext _upperEgypt;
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
            // Step decrements before it checks anything, so the first Step sees 12.
            Duration = InitDuration;
            _turnEventStartedAt = GC.Turn;
            UI.AddEffect(this, Constants.Icon_Fist, "menu_violet", Constants.Method_ShowDialog, LM.Get("trial_civil_war_title"));
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }
        
        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_title"),
                LM.Get("trial_civil_war_text",
                    GetPlayerArmy(),
                    SeparatistsAmount,
                    Duration), "civil_war");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"),
                Constants.Method_ShowHelp);
            // Each trade button is locked while its resource is below the cost. The lambdas read
            // the current costs, which grow with use.
            UI.AddButton2(LM.Get("trial_civil_war_recruit_text"),
                LM.Get("trial_civil_war_recruit_tooltip",
                    _recruitBonus, _recruitCost.ToString("0.#")),
                Constants.Method_Recruit, false, () => GC.ResourcesContext[Constants.Resource_Food].Count < _recruitCost);
            UI.AddButton2(LM.Get("trial_civil_war_argue_text"),
                LM.Get("trial_civil_war_argue_tooltip",
                    _argueBonus, _argueCost), Constants.Method_Argue, false,
                () => GC.ResourcesContext[Constants.Resource_Production].Count < _argueCost);
            UI.AddButton2(LM.Get("trial_civil_war_buy_text"),
                LM.Get("trial_civil_war_buy_tooltip"
                    , _buyBonus, _buyCost), Constants.Method_Buy, false, () => GC.ResourcesContext[Constants.Resource_Luxury].Count < _buyCost);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_title"),
                LM.Get("trial_civil_war_help_text"), "civil_war");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"),
                Constants.Method_ShowInfo);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                Constants.Method_ShowDialog);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_title"),
                LM.Get("trial_civil_war_info_text"), "civil_war");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"),
                Constants.Method_ShowHelp);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                Constants.Method_ShowDialog);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void Buy()
        {
            GC.ResourcesContext[Constants.Resource_Luxury].Count -= _buyCost;
            GC.ResourcesContext[Constants.Resource_Food].Count += _buyBonus;
            UpdateProgress();
        }

        
        public void Recruit()
        {
            // The button lock means food is at least the cost when this runs.
            GC.ResourcesContext[Constants.Resource_Food].Count -= _recruitCost;
            GC.ResourcesContext[Constants.Resource_Army].Count += _recruitBonus;
            _recruitCost += _costModifier;

            _recruitedArmy += _recruitBonus;
            
            UpdateProgress();
        }
        
        public void Argue()
        {
            GC.ResourcesContext[Constants.Resource_Production].Count -= _argueCost;
            SeparatistsAmount -= _argueBonus;
            _argueCost += _costModifier;
            // Every argue overwrites any raid result, so an early win after arguing uses text 7.
            _winIndex = 7;
            
            _wasArgueUsed = true;

            // At zero or below, IsEnded becomes true, so the dialog is hidden rather than
            // refreshed.
            if (SeparatistsAmount > 0f)
            {
                UpdateProgress();
            }
            else
            {
                UI.HideDialog();
            }
        }
        
        /// <summary>
        /// Buttons 1 to 3 are recruit, argue and buy, in the order ShowDialog adds them after the
        /// help button.
        /// </summary>
        private void UpdateProgress()
        {
            UI.SetTextForShownDialog(LM.Get("trial_civil_war_text",
                GetPlayerArmy(), SeparatistsAmount, Duration));
            UI.SetButtonTooltip(1, LM.Get("trial_civil_war_recruit_tooltip", _recruitBonus, _recruitCost.ToString("0.#")),
                true);
            UI.SetButtonTooltip(2, LM.Get("trial_civil_war_argue_tooltip", _argueBonus, _argueCost), true);
            UI.SetButtonTooltip(3, LM.Get("trial_civil_war_buy_tooltip", _buyBonus, _buyCost), true);
            UI.SetButtonLocked(1, GC.ResourcesContext[Constants.Resource_Food].Count < _recruitCost, true);
            UI.SetButtonLocked(2, GC.ResourcesContext[Constants.Resource_Production].Count < _argueCost, true);
            UI.SetButtonLocked(3, GC.ResourcesContext[Constants.Resource_Luxury].Count < _buyCost, true);
        }
        
        public int GetPlayerArmy()
        {
            // Floors the army resource for display, e.g. 149.9 shows as 149.
            int army = Mathf.FloorToInt(GC.ResourcesContext[Constants.Resource_Army].Count);
            return army;
        }
        
        /// <summary>
        /// Counts the army only of a society whose cult is not Upper Egypt. Empty cells and Upper
        /// Egypt cells give 0.
        /// </summary>
        private int GetCellArmy(string cellId)
        {
            var cell = GC.Egypt.Cells[cellId];
            if (cell.HasSociety && cell.SocietyContext.CultId != Constants.Culture_UpperEgypt)
            {
                return cell.SocietyContext.Army;
            }
            return 0;
        }
        
        public override void Step()
        {
            // The decrement comes first, so starting from 13 the raids fall on the 1st, 4th and
            // 7th Steps. Peribsen comes on the 3rd, Khasekhem on the 6th and the final battle on
            // the 11th.
            Duration--;

            // Once the separatism side event has set the skip flag, nothing more is scheduled,
            // though Duration still counts down.
            if (GC.Events[Constants.Event_Globals].Get<bool>(Constants.Event_Globals_CivilWarSkipped))
            {
                return;
            }
            
            if (Duration == 12 || Duration == 9 || Duration == 6)
            {
                // Raids are queued behind pending UI work, while the other events start at once.
                UI.ExecuteInQueue(() => { GC.RunEvent(Constants.Event_CivilWarAiRaid); });
            }
            else if (Duration == 10)
            {
                GC.RunEvent(Constants.Event_KingPeribsen);
            }
            else if (Duration == 7)
            {
                GC.RunEvent(Constants.Event_KingKhasekhem);
            }
            else if (Duration == 2)
            {
                GC.RunEvent(Constants.Event_CivilWarFinalBattle);
            }
        }
        
        public override bool IsEnded()
        {
            // Any one of four conditions ends the trial: turns run out, separatists are gone, the
            // skip flag is set, or Upper Egypt is already Controlled.
            return Duration < 1 || SeparatistsAmount <= 0f ||
                   GameContext.Current.Events[Constants.Event_Globals].Get<bool>(
                       Constants.Event_Globals_CivilWarSkipped) || UpperEgypt.ControlType == SocietyControlType.Controlled;
        }
        
        public override void End()
        {
            // A skipped war gets no annexation or medal here; CheckBelief already granted its own
            // bonuses.
            if (GameContext.Current.Events[Constants.Event_Globals].Get<bool>(
                Constants.Event_Globals_CivilWarSkipped))
            {
                return;
            }

            foreach (var cell in GC.Egypt.Cells.Values)
            {
                cell.CancelTask(cell.FindTask(Constants.Task_Separatism), true);
            }
            
            // Duration above zero means an early end, with separatists at zero or Upper Egypt
            // controlled. When Duration is zero, End only cancels the separatism tasks.
            if (Duration > 0)
            {
                string title = _wins[0][2] + Constants._title;
                float prod = MathUtility.Parse(_wins[0][0]);
                float lux = MathUtility.Parse(_wins[0][1]);
                float powerBoost = MathUtility.Parse(_wins[0][3]);
                float populationBoost = MathUtility.Parse(_wins[0][4]);
                string text = LM.Get("trial_civil_war_success_text_bonus_bronze",
                    prod, lux, powerBoost, populationBoost, _turnEventStartedAt + SilverWin);

                GC.Events["globals"].Set("trial_finish_5", "bronze");
                
                // Elapsed turns (13 - Duration) pick the medal: up to 6 is gold, up to 10 is
                // silver, and otherwise the bronze defaults above stay. Ending at Duration 8 is 5
                // turns (gold), Duration 4 is 9 turns (silver), Duration 1 is 12 turns (bronze).
                if (InitDuration - Duration <= 6)
                {
                    title = _wins[2][2] + Constants._title;
                    prod = MathUtility.Parse(_wins[2][0]);
                    lux = MathUtility.Parse(_wins[2][1]);
                    // The gold text takes only production and luxury, matching its three-entry
                    // row.
                    text = LM.Get("trial_civil_war_success_text_bonus_gold", prod, lux);
                    GC.Events["globals"].Set("trial_finish_5", "gold");
                }
                else if (InitDuration - Duration <= 10)
                {
                    title = _wins[1][2] + Constants._title;
                    prod = MathUtility.Parse(_wins[1][0]);
                    lux = MathUtility.Parse(_wins[1][1]);
                    powerBoost = MathUtility.Parse(_wins[1][3]);
                    populationBoost = MathUtility.Parse(_wins[1][4]);
                    text = LM.Get("trial_civil_war_success_text_bonus_silver",
                        prod, lux, powerBoost, populationBoost, _turnEventStartedAt + GoldWin);
                    GC.Events["globals"].Set("trial_finish_5", "silver");
                }

                _successTitle = LM.Get(title);
                // The medal text is inserted into the text chosen by the win index.
                _successText = LM.Get($"trial_civil_war_success_text_{_winIndex}", text);

                if (_winIndex == 1)
                {
                    _successText += LM.Get("trial_civil_war_success_text_relationship_bonus", UpperEgyptRelationBonus);
                }

                if (_winIndex == 4)
                {
                    OnSuccess4();
                    // Win index 4 replaces the whole text with the population-loss message,
                    // dropping the medal text built above.
                    _successText = LM.Get("trial_civil_war_success_text_4", PopulationDecrease, LM.Get("trial_civil_war_failed_debuff", _failedDebuff));
                }

                // Marks a win so that ShowCompletedInfo uses the king portrait and returns to
                // ShowSuccess.
                _winInGeneralBattle = true;
                GC.ResourcesContext[Constants.Resource_Production].Count += prod;
                GC.ResourcesContext[Constants.Resource_Luxury].Count += lux;

                RemoveUpperEgypt();
                CheckAchievements();
                PlaySoundInQueue(EventSoundType.BattleWin);
                ShowSuccess();
                // Disbanding and the follow-up project are queued after the success dialog.
                if (_recruitedArmy > 0)
                {
                    UI.ExecuteInQueue(Constants.Method_AfterTrial);
                }

                UI.ExecuteInQueue(Constants.Method_RunKhasekhemwyProject);
            }
        }
        
        public void RunKhasekhemwyProject()
        {
            GC.RunEvent(Constants.Event_KhasekhemwyProject);
        }
        
        public void OnGeneralBattleCompleted(bool playerWin)
        {
            _winInGeneralBattle = playerWin;
            if (_winInGeneralBattle)
            {
                string title = _wins[0][2] + Constants._title;
                float prod = MathUtility.Parse(_wins[0][0]);
                float lux = MathUtility.Parse(_wins[0][1]);
                float powerBoost = MathUtility.Parse(_wins[0][3]);
                float populationBoost = MathUtility.Parse(_wins[0][4]);
                string text = LM.Get("trial_civil_war_success_text_bonus_bronze",
                    prod, lux, powerBoost, populationBoost, _turnEventStartedAt + SilverWin);

                // A final-battle win always gives bronze, however many turns have passed.
                GC.Events["globals"].Set("trial_finish_5", "bronze");
                
                // playerWin is true in this branch, so _winIndex becomes 1 and the relationship
                // line below is appended.
                _winIndex = playerWin ? 1 : 2;
                _successTitle = LM.Get(title);
                _successText = LM.Get($"trial_civil_war_success_text_{_winIndex}", text);
                
                if (_winIndex == 1)
                {
                    _successText += LM.Get("trial_civil_war_success_text_relationship_bonus", UpperEgyptRelationBonus);
                }

                GC.ResourcesContext[Constants.Resource_Production].Count += prod;
                GC.ResourcesContext[Constants.Resource_Luxury].Count += lux;
                
                PlaySoundInQueue(EventSoundType.BattleWin);
                ShowSuccess();
                CheckAchievements();
            }
            else
            {
                GC.Events["globals"].Set("trial_finish_5", "fail");
                // Captured once, so the failure text and the culture penalty use the same number.
                _failedDebuff = Global.GetCultureProductionByTurn();
                OnSuccess4();
                _successTitle = LM.Get("event_culture_union_fail_title");
                _successText = LM.Get("trial_civil_war_success_text_4", PopulationDecrease, LM.Get("trial_civil_war_failed_debuff", _failedDebuff));
                // Applied as a negative absolute culture bonus owned by this event, under the
                // events filter.
                Global.AbsolutBonusSet(this, Constants.Resource_Culture, -_failedDebuff, Constants.Filter_Events);
                PlaySoundInQueue(EventSoundType.Negative);
                ShowFailed();
            }

            // Annexation happens after a win and after a loss alike.
            RemoveUpperEgypt();
            
            if (_recruitedArmy > 0)
            {
                UI.ExecuteInQueue(Constants.Method_AfterTrial);
            }
            
            UI.ExecuteInQueue(Constants.Method_RunKhasekhemwyProject);
        }

        public void ShowSuccess()
        {
            UI.CreateDialog(this, _successTitle,
                _successText, Constants.King_Khasekhemwy, "left");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"),
                Constants.Method_ShowCompletedInfo);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowFailed()
        {
            UI.CreateDialog(this, _successTitle,
                _successText, "unhappy-4");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"),
                Constants.Method_ShowCompletedInfo);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowCompletedInfo()
        {
            if (_winInGeneralBattle)
            {
                UI.CreateDialog(this, _successTitle,
                    LM.Get("trial_civil_war_success_info"), Constants.King_Khasekhemwy, "left");
            }
            else
            {
                UI.CreateDialog(this, _successTitle,
                    LM.Get("trial_civil_war_success_info"), "unhappy-4");
            }

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                _winInGeneralBattle ? Constants.Method_ShowSuccess : Constants.Method_ShowFailed);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void AfterTrial()
        {
            // Removes the total that Recruit added over the whole trial.
            GC.ResourcesContext[Constants.Resource_Army].Count -= _recruitedArmy;
            PlaySoundInQueue(EventSoundType.Popup);
            UI.CreateDialog(this, LM.Get("trial_civil_war_disbande_title"),
                LM.Get("trial_civil_war_disbande_text", _recruitedArmy), Constants.Memory_VillageEgyptian);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void OnRaidCompleted(CombatResult result)
        {
            // An attacker win maps to text 1 and any other result to 2. A later Argue replaces it
            // with 7.
            _winIndex = result == CombatResult.AttackerWon ? 1 : 2;
        }
        
        private void RemoveUpperEgypt()
        {
            var events = GameContext.Current.Events["Globals"] as Globals;
            // The relationship bonus is given only while the war-actions flag is set, and the flag
            // is cleared right after, so the bonus is granted once.
            if (events.CivilWar_DisableWarActions)
            {
                UpperEgypt.PlayerRelationship().Level += UpperEgyptRelationBonus;
            }
            events.CivilWar_DisableWarActions = false;

            events.EconomyArmyConsumption = 1f;
            
            // Distinct makes a society that spans several event cells appear once, so it is
            // converted once.
            var societies = GC.Egypt.Cells.Values.Where(c => _eventCells.Contains(c.ID) && c.HasSociety).Select(c => c.SocietyContext).Distinct().ToList();
            foreach (var society in societies)
            {
                society.ControlType = SocietyControlType.Controlled;
                society.CultId = Constants.Culture_Horus;
                society.ExploreAllCells();
            }
            // Army growth is unlocked again for every event cell's society.
            LockAllArmyIncrement(false);
        }
        
        private void CheckAchievements()
        {
            // TRIAL_5_3 needs no use of Argue and TRIAL_5_4 needs no combat during the war.
            // TRIAL_5_2 is granted on every call.
            if (!_wasArgueUsed)
            {
                SteamWrapper.SetAchievement(Constants.Achievement_TRIAL_5_3);
            }
            if (!GameContext.Current.GetEvent<Globals>().WasAnyCombatDuringCivilWar)
            {
                SteamWrapper.SetAchievement(Constants.Achievement_TRIAL_5_4);
            }
            SteamWrapper.SetAchievement(Constants.Achievement_TRIAL_5_2);
        }
        
        private void LockAllArmyIncrement(bool locked)
        {
            foreach (var cell in _eventCells)
            {
                LockSocietyArmyIncrement(cell, locked);
            }
        }
        
        private void LockSocietyArmyIncrement(string cellId, bool locked)
        {
            var cell = GC.Egypt.Cells[cellId];
            if (cell.HasSociety)
            {
                cell.SocietyContext.ArmyIncrementLocked = locked;
            }
        }
        
        private void OnSuccess4()
        {
            var cells = new string[]{Constants.Cell_ED01, Constants.Cell_ED02, Constants.Cell_ED03, Constants.Cell_ED04};
            // Integer division gives 48205 / 4 = 12051 per cell, so 48204 is removed in total.
            // RoundToInt leaves the already whole value unchanged.
            var populationDecreasePerCell = Mathf.RoundToInt(PopulationDecrease / cells.Length);
            foreach (var cellId in cells)
            {
                GC.Egypt.Cells[cellId].Population -= populationDecreasePerCell;
            }
        }
    }
}
