/*
 * Runs a timed trial of 29 turns. The player completes pyramids tracked by the
 * ForthDynastyPyramids and SnofruPlaces events, and can spend food on reforms and authority on
 * enforcement to gain buffs along the way. Begin registers production and luxury sources under
 * ModelID and opens the main dialog. Reform and Enforce change the trial's state and then refresh
 * the open dialog through UpdateProgress, which addresses the reform and enforce buttons by index
 * 0 and 1. Step counts Duration down, IsEnded stops the trial when time runs out or both pyramid
 * events end, and End undoes the buffs and sources, grades the result and pays rewards. In
 * mode_ufo a single combined target of TotalPyramidsAlternative replaces the two separate targets.
 */
using System;
using System.Linq;
using Object = UnityEngine.Object;

namespace Events
{
    public class PyramidsAgeTrial : GameEvent
    {
        /// <summary>
        /// Food price of the next reform. Begin sets it to 10, and it rises by _reformCostModifier
        /// after each reform.
        /// </summary>
        private int _reformCost;
        /// <summary>
        /// Number of reforms taken so far, up to 10. Reaching counts 2, 4 and 6 opens a follow-up
        /// reform event.
        /// </summary>
        private int _reformCount;
        private int _reformCostModifier = 6;
        /// <summary>
        /// Amount the next reform adds to globals.ExpeditionBuffFromTrial. It drops by
        /// _expeditionBuffModifier after each of the first nine reforms, so ten reforms add
        /// 10+9+...+1 = 55 in total.
        /// </summary>
        private int _expeditionBuff;
        private int _expeditionBuffModifier = 1;
        /// <summary>
        /// Amount the next reform adds to globals.RaidsBuffFromTrial. It falls by 2 after each of
        /// the first nine reforms, giving 20+18+...+2 = 110 over ten reforms.
        /// </summary>
        private int _raidsBuff;
        private int _raidsModifier = 2;
        /// <summary>
        /// Authority price of the next Enforce. It starts at 5 and rises by 3 with each use, giving
        /// 5, 8, 11 and so on.
        /// </summary>
        private int _enforceCost;
        private int _enforceCostModifier = 3;
        private int _enforceProductionBonus = 2;
        private int _enforceLuxuryBonus = 1;
        /// <summary>
        /// Set by any Enforce. A win with this still false and with no reforms taken grants the
        /// TRIAL_6_2 achievement.
        /// </summary>
        private bool _wasEnforceUsed;
        /// <summary>
        /// Authority amount applied as a negative absolute bonus through Global.AbsolutBonusSet
        /// when the trial fails.
        /// </summary>
        private int _failDebuff = 3;
        /// <summary>
        /// Turn on which the trial would run out. End subtracts tier thresholds from it to get the
        /// turn figure in the bonus text.
        /// </summary>
        private int _lastTurn;

        /// <summary>
        /// Reward tiers read by End, ordered bronze, silver, gold. Within a row, index 0 is the
        /// remaining-turns threshold, 1 is food, 2 is a localization key prefix and 3 is
        /// production. The gold row has only three entries, and End never reads a fourth one from
        /// it.
        /// </summary>
        private readonly string[][] _wins = new[]
            {
                new[] {"1", "60", "event_culture_union_win_bronze", "60"},
                new[] {"4", "120", "event_culture_union_win_silver", "60"},
                new[] {"9", "180", "event_culture_union_win_gold"}
            };

        /// <summary>
        /// Authority paid for each completed fourth-dynasty pyramid, whether the trial is won or
        /// lost.
        /// </summary>
        private int _pyramidReward = 10;
        /// <summary>
        /// Authority paid for each completed Sneferu pyramid, whether the trial is won or lost.
        /// </summary>
        private int _sneferuReward = 5;

        /// <summary>
        /// Completed pyramid counts. Outside mode_ufo each is compared with its own event's
        /// PyramidsCount; in mode_ufo they are summed. This class only reads them.
        /// </summary>
        public int SneferuCompletedCount;
        public int PyramidCompletedCount;

        public const int DefaultDuration = 29;

        /// <summary>
        /// Combined pyramid target in mode_ufo. End also uses this value as the complexity given to
        /// running expeditions and as the turn limit for TRIAL_6_3.
        /// </summary>
        private const int TotalPyramidsAlternative = 10;

        /// <summary>
        /// Built in End and kept so that ShowSuccess can rebuild the success dialog when
        /// ShowInfoSuccess navigates back to it.
        /// </summary>
        private string _successTitle;
        private string _successText;

        public override void Begin()
        {
            Duration = DefaultDuration;
            // Recorded before any Step runs, so _lastTurn is the start turn plus 29.
            _lastTurn = GC.Turn + Duration;

            // Costs and buffs are reset here rather than at declaration, so each Begin starts from
            // the first-reform values.
            _reformCost = 10;
            _expeditionBuff = 10;
            _raidsBuff = 20;
            _enforceCost = 5;

            // Both sources are keyed by ModelID, so Enforce can find them with GetSourceById and
            // End can remove them.
            GC.ResourcesContext[ResourceType.Production].AddSource(new Source(ModelID, "events"));
            GC.ResourcesContext[ResourceType.Luxury].AddSource(new Source(ModelID, "events"));

            // The effect icon calls ShowDialog by name, which lets the player reopen the trial
            // while it runs.
            UI.AddEffect(this, "icon_pyramids", "menu_violet", "ShowDialog", LM.Get("trial_pyramids_age_title"));

            PlaySoundInQueue(EventSoundType.Popup, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            // Both pyramid events are looked up by key and cast. Outside mode_ufo their
            // PyramidsCount values are the targets.
            ForthDynastyPyramids forthDynasty = (ForthDynastyPyramids) GC.Events["ForthDynastyPyramids"];
            SnofruPlaces sneferuEvent = (SnofruPlaces) GC.Events["SnofruPlaces"];

            var globals = (Globals) GC.Events["globals"];

            if (Global.GameParamSelected("mode_ufo"))
            {
                UI.CreateDialog(this, LM.Get("trial_pyramids_age_title"),
                                LM.Get("trial_pyramids_age_text_alt", PyramidCompletedCount + SneferuCompletedCount,
                                       TotalPyramidsAlternative, globals.ExpeditionBuffFromTrial,
                                       globals.RaidsBuffFromTrial, Duration), "pyramids_building", "top");
            }
            else
            {
                UI.CreateDialog(this, LM.Get("trial_pyramids_age_title"),
                                LM.Get("trial_pyramids_age_text", PyramidCompletedCount, forthDynasty.PyramidsCount,
                                       SneferuCompletedCount, sneferuEvent.PyramidsCount,
                                       globals.ExpeditionBuffFromTrial, globals.RaidsBuffFromTrial, Duration),
                                "pyramids_building", "top");
            }

            // The reform button is locked whenever reformLockedText ends up non-empty. After all
            // ten reforms the tooltip becomes the completed text. The food check runs afterwards
            // and overrides that with the effect text plus the locked note; for example, 12 food
            // against a cost of 16 locks the button.
            string reformLockedText = string.Empty;
            string tooltipText = LM.Get("trial_pyramids_age_button_reform_effect", _reformCost, _expeditionBuff,
                                        _raidsBuff, reformLockedText);

            if (_reformCount == 10)
            {
                reformLockedText = LM.Get("trial_pyramids_age_button_reform_completed");
                tooltipText = reformLockedText;
            }
            if (GC.ResourcesContext[ResourceType.Food].Count < _reformCost)
            {
                reformLockedText = LM.Get("random_pharaoh_button_text_locked");
                tooltipText = LM.Get("trial_pyramids_age_button_reform_effect", _reformCost, _expeditionBuff,
                                     _raidsBuff, reformLockedText);
            }

            // Reform must be added first and Enforce second, because UpdateProgress relocks them
            // and changes their tooltips by index 0 and 1.
            UI.AddButton(LM.Get("trial_pyramids_age_button_reform_text"),
                         LM.Get("trial_pyramids_age_button_reform_tooltip", tooltipText), "Reform", false,
                         !string.IsNullOrEmpty(reformLockedText));

            // The lock is given as a predicate, so it reads authority and _enforceCost at
            // evaluation time rather than when the button is created.
            UI.AddButton2(LM.Get("trial_pyramids_age_button_enforce_text"),
                          LM.Get("trial_pyramids_age_button_enforce_tooltip", _enforceCost,
                                 _enforceProductionBonus, _enforceLuxuryBonus), "Enforce", false,
                          () => GC.ResourcesContext[ResourceType.Authority].Count < _enforceCost);

            // Each find button locks once its target is reached. In mode_ufo a single button
            // covers the combined count of 10.
            if (Global.GameParamSelected("mode_ufo"))
            {
                UI.AddButton2(LM.Get("trial_pyramids_age_button_find_pyramid_text"),
                              LM.Get("trial_pyramids_age_button_find_pyramid_tooltip"), "FindPyramid", true,
                              () => PyramidCompletedCount + SneferuCompletedCount >= TotalPyramidsAlternative);
            }
            else
            {
                UI.AddButton2(LM.Get("trial_pyramids_age_button_find_pyramid_text"),
                              LM.Get("trial_pyramids_age_button_find_pyramid_tooltip"), "FindPyramid", true,
                              () => PyramidCompletedCount >= forthDynasty.PyramidsCount);
                UI.AddButton2(LM.Get("trial_pyramids_age_button_find_sneferu_text"),
                              LM.Get("trial_pyramids_age_button_find_sneferu_tooltip"), "FindSneferu", true,
                              () => SneferuCompletedCount >= sneferuEvent.PyramidsCount);
            }

            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void FindPyramid()
        {
            // In mode_ufo the single find button points at the fourth-dynasty task until two
            // pyramids are completed, then at the Sneferu task.
            if (Global.GameParamSelected("mode_ufo"))
            {
                string cell;

                if (PyramidCompletedCount < 2)
                {
                    var forthDynasty = (ForthDynastyPyramids) GC.Events["ForthDynastyPyramids"];
                    cell = forthDynasty.CurrentTaskCell;
                }
                else
                {
                    var sneferuEvent = (SnofruPlaces) GC.Events["SnofruPlaces"];
                    cell = sneferuEvent.CurrentTaskCell;
                }

                // GC.FindCell turns the task's cell id into the cell the camera moves to.
                UI.MoveCameraTo(GC.FindCell(cell));
            }
            else
            {
                var forthDynasty = (ForthDynastyPyramids) GC.Events["ForthDynastyPyramids"];
                string cell = forthDynasty.CurrentTaskCell;
                UI.MoveCameraTo(GC.FindCell(cell));
            }
        }

        public void FindSneferu()
        {
            var sneferuEvent = (SnofruPlaces) GC.Events["SnofruPlaces"];
            string cell = sneferuEvent.CurrentTaskCell;
            UI.MoveCameraTo(GC.FindCell(cell));
        }

        public void Enforce()
        {
            // Precondition: authority is at least _enforceCost, which the lock on button 1 keeps
            // true. The subtraction itself does not check it.
            GC.ResourcesContext[ResourceType.Authority].Count -= _enforceCost;
            _enforceCost += _enforceCostModifier;

            _wasEnforceUsed = true;

            // Each use adds 2 production and 1 luxury to the trial's sources, and the bonuses
            // stack. For example, three uses give +6 production and +3 luxury until End removes
            // the sources.
            SourceContext tempProductionSource = GC.ResourcesContext[ResourceType.Production].GetSourceById(ModelID);
            tempProductionSource.Production += _enforceProductionBonus;

            SourceContext tempLuxurySource = GC.ResourcesContext[ResourceType.Luxury].GetSourceById(ModelID);
            tempLuxurySource.Production += _enforceLuxuryBonus;

            // Refreshes the open dialog so the new cost and lock state show immediately.
            UpdateProgress();
        }

        /// <summary>
        /// Applies GC.GetExpeditionDuration() again to every running strategic-resources expedition
        /// after the globals buffs have changed.
        /// </summary>
        private void UpdateExpeditions()
        {
            int MinExpeditionCost = GC.GetExpeditionDuration();

            CellTaskContext[] expeditionsTasks = GC.Egypt.Cells.Values.Where(x => x.HasTask("StrategicResourcesExpedition")).Select(x => x.FindTask("StrategicResourcesExpedition")).ToArray();

            // Complexity is never set below Progress + 1, so a running expedition always keeps at
            // least one unit of work left. For example, progress 7 with a duration of 5 gives a
            // complexity of 8.
            foreach (var expedition in expeditionsTasks)
                expedition.Complexity = UnityEngine.Mathf.Max(MinExpeditionCost, 1 + expedition.Progress);
        }

        /// <summary>
        /// Cost trace: the first reform pays 10, then 16, 22 and so on, up to 58 for the ninth.
        /// After the ninth, the cost is forced to 50 for the tenth instead of 64.
        /// </summary>
        public void Reform()
        {
            // The count is raised first so that the milestone checks below see the new value.
            _reformCount++;
            GC.ResourcesContext[ResourceType.Food].Count -= _reformCost;
            _reformCost += _reformCostModifier;

            if (_reformCount == 9)
                _reformCost = 50;

            var globals = (Globals) GC.Events["globals"];

            // The current buffs are added before they are lowered, so the first reform gives 10 to
            // expeditions and 20 to raids.
            globals.ExpeditionBuffFromTrial += _expeditionBuff;
            globals.RaidsBuffFromTrial += _raidsBuff;
            UpdateExpeditions();

            // After the tenth reform the buffs are left unchanged, since no further reform is
            // offered.
            if (_reformCount < 10)
            {
                _expeditionBuff -= _expeditionBuffModifier;
                _raidsBuff -= _raidsModifier;
            }

            // At counts 2, 4 and 6 this dialog is hidden and a follow-up event is queued instead
            // of refreshing. Those events reopen the trial through their GoToTrial button.
            if (_reformCount == 2)
            {
                UI.ExecuteInQueue(delegate { GC.RunEvent("ReformIncreaseAdministration"); });
                UI.HideDialog();
                return;
            }
            if (_reformCount == 4)
            {
                UI.ExecuteInQueue(delegate { GC.RunEvent("ReformIncreaseCultRa"); });
                UI.HideDialog();
                return;
            }
            if (_reformCount == 6)
            {
                UI.ExecuteInQueue(delegate { GC.RunEvent("ReformPharaohNames"); });
                UI.HideDialog();
                return;
            }

            UpdateProgress();
        }

        /// <summary>
        /// Updates the dialog that is already shown instead of rebuilding it, repeating
        /// ShowDialog's text and reform-lock rules. Only buttons 0 and 1 are touched here; the find
        /// buttons lock through their own predicates.
        /// </summary>
        private void UpdateProgress()
        {
            var forthDynasty = (ForthDynastyPyramids) GC.Events["ForthDynastyPyramids"];
            var sneferuEvent = (SnofruPlaces) GC.Events["SnofruPlaces"];

            var globals = (Globals) GC.Events["globals"];

            if (Global.GameParamSelected("mode_ufo"))
            {
                UI.SetTextForShownDialog(LM.Get("trial_pyramids_age_text_alt", PyramidCompletedCount + SneferuCompletedCount,
                                                TotalPyramidsAlternative, globals.ExpeditionBuffFromTrial,
                                                globals.RaidsBuffFromTrial, Duration));
            }
            else
            {
                UI.SetTextForShownDialog(LM.Get("trial_pyramids_age_text", PyramidCompletedCount, forthDynasty.PyramidsCount,
                                                SneferuCompletedCount, sneferuEvent.PyramidsCount,
                                                globals.ExpeditionBuffFromTrial, globals.RaidsBuffFromTrial, Duration));
            }

            string reformLockedText = string.Empty;
            string tooltipText = LM.Get("trial_pyramids_age_button_reform_effect", _reformCost, _expeditionBuff,
                                        _raidsBuff, reformLockedText);

            if (_reformCount == 10)
            {
                reformLockedText = LM.Get("trial_pyramids_age_button_reform_completed");
                tooltipText = reformLockedText;
            }
            if (GC.ResourcesContext[ResourceType.Food].Count < _reformCost)
            {
                reformLockedText = LM.Get("random_pharaoh_button_text_locked");
                tooltipText = LM.Get("trial_pyramids_age_button_reform_effect", _reformCost, _expeditionBuff,
                                     _raidsBuff, reformLockedText);
            }

            UI.SetButtonLocked(0, !string.IsNullOrEmpty(reformLockedText), true);
            UI.SetButtonLocked(1, (GC.ResourcesContext[ResourceType.Authority].Count < _enforceCost), true);
            UI.SetButtonTooltip(0, LM.Get("trial_pyramids_age_button_reform_tooltip", tooltipText));
            UI.SetButtonTooltip(1, LM.Get("trial_pyramids_age_button_enforce_tooltip", _enforceCost,
                                          _enforceProductionBonus, _enforceLuxuryBonus));
        }

        /// <summary>
        /// The help and info screens link to each other and back to ShowDialog by method name.
        /// </summary>
        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("trial_pyramids_age_title"), LM.Get("trial_pyramids_age_help_text"),
                            "pyramids_building", "top");

            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                         "ShowDialog");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_pyramids_age_title"), LM.Get("trial_pyramids_age_info_text"),
                            "pyramids_building", "top");

            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                         "ShowDialog");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }


        public override void Step()
        {
            // One turn of the trial passes per Step.
            Duration--;

            // This fires only on the first Step, when Duration falls from 29 to 28.
            if (Duration == DefaultDuration - 1)
                GC.RunEvent("RandomArchitect");
        }

        public override bool IsEnded()
        {
            // Because && binds tighter than ||, the trial ends when time runs out or when both
            // pyramid events have ended.
            return Duration == 0
                   || GC.Events["ForthDynastyPyramids"].IsEnd && GC.Events["SnofruPlaces"].IsEnd;
        }

        public override void End()
        {
            UI.DeleteEffect(this);

            var globals = (Globals) GC.Events["globals"];

            // The trial's buffs are cleared here whatever the outcome.
            globals.ExpeditionBuffFromTrial = 0;
            globals.RaidsBuffFromTrial = 0;

            // Running expeditions get a complexity of 10, the value of TotalPyramidsAlternative,
            // regardless of their progress.
            CellTaskContext[] expeditionsTasks = GC.Egypt.Cells.Values.Where(x => x.HasTask("StrategicResourcesExpedition")).Select(x => x.FindTask("StrategicResourcesExpedition")).ToArray();

            foreach (var expedition in expeditionsTasks)
                expedition.Complexity = TotalPyramidsAlternative;
            
            GC.ResourcesContext[ResourceType.Production].RemoveSource(ModelID);
            GC.ResourcesContext[ResourceType.Luxury].RemoveSource(ModelID);

            var forthDynasty = (ForthDynastyPyramids) GC.Events["ForthDynastyPyramids"];
            var sneferuEvent = (SnofruPlaces) GC.Events["SnofruPlaces"];

            // Outside mode_ufo both counts must equal their targets. In mode_ufo only their sum
            // must equal 10.
            bool win = PyramidCompletedCount == forthDynasty.PyramidsCount &&
                       SneferuCompletedCount == sneferuEvent.PyramidsCount;

            if (Global.GameParamSelected("mode_ufo"))
                win = (PyramidCompletedCount + SneferuCompletedCount) == TotalPyramidsAlternative;

            if (win)
            {
                // Bronze defaults are 60 food, 60 production and turns = _lastTurn - 4. The
                // branches below upgrade these when enough turns remain.
                string title = _wins[0][2] + "_title";
                float food = MathUtility.Parse(_wins[0][1]);
                float production = MathUtility.Parse(_wins[0][3]);
                int turns = _lastTurn - int.Parse(_wins[1][0]);
                string bonusInfo = LM.Get("trial_pyramids_age_success_text_bonus_1", turns, production, food);

                GC.Events["globals"].Set("trial_finish_6", "bronze");

                // The tier depends on the remaining Duration: above 9 is gold, above 4 is silver,
                // anything else stays bronze. For example, finishing with 12 turns left gives
                // gold, 6 gives silver and 3 gives bronze.
                if (Duration > int.Parse(_wins[2][0]))
                {
                    // Production is not reassigned for gold, so the bronze 60 is still added
                    // below, even though the bonus_3 text receives only food.
                    title = _wins[2][2] + "_title";
                    food = MathUtility.Parse(_wins[2][1]);
                    bonusInfo = LM.Get("trial_pyramids_age_success_text_bonus_3", food);

                    GC.Events["globals"].Set("trial_finish_6", "gold");
                }
                else if (Duration > int.Parse(_wins[1][0]))
                {
                    // Silver gives 120 food and 60 production, with turns = _lastTurn - 9.
                    title = _wins[1][2] + "_title";
                    food = MathUtility.Parse(_wins[1][1]);
                    production = MathUtility.Parse(_wins[1][3]);
                    turns = _lastTurn - int.Parse(_wins[2][0]);
                    bonusInfo = LM.Get("trial_pyramids_age_success_text_bonus_2", turns, production, food);

                    GC.Events["globals"].Set("trial_finish_6", "silver");
                }

                // For example, 3 fourth-dynasty pyramids and 2 Sneferu pyramids give 3*10 + 2*5 =
                // 40 authority.
                int authority = _pyramidReward * PyramidCompletedCount + _sneferuReward * SneferuCompletedCount;
                _successTitle = LM.Get(title);

                if (Global.GameParamSelected("mode_ufo"))
                {
                    _successText = LM.Get("trial_pyramids_age_success_text_alt", PyramidCompletedCount + SneferuCompletedCount, TotalPyramidsAlternative, bonusInfo, authority);
                }
                else
                    _successText = LM.Get("trial_pyramids_age_success_text",
                                            PyramidCompletedCount, forthDynasty.PyramidsCount,
                                            SneferuCompletedCount, sneferuEvent.PyramidsCount, bonusInfo, authority);

                GC.ResourcesContext[ResourceType.Food].Count += food;
                GC.ResourcesContext[ResourceType.Production].Count += production;
                GC.ResourcesContext[ResourceType.Authority].Count += authority;

                PlaySoundInQueue(EventSoundType.BattleWin, true);
                ShowSuccess();

                SteamWrapper.SetAchievement("TRIAL_6_1");
                // Requires that no reform was taken and Enforce was never used.
                if (_reformCount == 0 && !_wasEnforceUsed)
                    SteamWrapper.SetAchievement("TRIAL_6_2");

                // Elapsed turns are 29 minus Duration. Finishing with 19 or more turns left, that
                // is within 10 turns, grants TRIAL_6_3.
                if (DefaultDuration - Duration <= TotalPyramidsAlternative)
                    SteamWrapper.SetAchievement("TRIAL_6_3");
            }
            else
            {
                GC.Events["globals"].Set("trial_finish_6", "fail");

                // Authority for completed pyramids is paid even on failure. Its line in the text
                // is left out when the amount is zero.
                int authority = _pyramidReward * PyramidCompletedCount + _sneferuReward * SneferuCompletedCount;
                string authorityInfo = authority > 0 ? LM.Get("trial_pyramids_age_failed_bonus", authority) : string.Empty;
                GC.ResourcesContext[ResourceType.Authority].Count += authority;

                // On failure, the fail debuff is then applied to authority as a negative absolute
                // bonus tied to this event.
                Global.AbsolutBonusSet(this, ResourceType.Authority, -_failDebuff, "events");
                PlaySoundInQueue(EventSoundType.Negative, true);

                if (Global.GameParamSelected("mode_ufo"))
                {
                    UI.CreateDialog(this, LM.Get("trial_pyramids_age_failed_title"),
                                    LM.Get("trial_pyramids_age_failed_text_alt", PyramidCompletedCount + SneferuCompletedCount, TotalPyramidsAlternative,
                                           authorityInfo, _failDebuff), "build_flee", "top");
                }
                else
                {
                    UI.CreateDialog(this, LM.Get("trial_pyramids_age_failed_title"),
                                    LM.Get("trial_pyramids_age_failed_text", PyramidCompletedCount, forthDynasty.PyramidsCount,
                                           SneferuCompletedCount,
                                           sneferuEvent.PyramidsCount, authorityInfo, _failDebuff), "build_flee", "top");
                }

                UI.AddCloseButton();
                UI.ShowDialog(false);
            }
        }

        /// <summary>
        /// Shows the title and text cached by End, so it only has content after End has run on a
        /// win.
        /// </summary>
        public void ShowSuccess()
        {
            UI.CreateDialog(this, _successTitle, _successText, "build_happy", "top");

            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfoSuccess");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowInfoSuccess()
        {
            UI.CreateDialog(this, _successTitle, LM.Get("trial_pyramids_age_success_info_text"), "build_happy", "top");

            // The back button returns to ShowSuccess by name, which rebuilds the dialog from the
            // cached fields.
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                         "ShowSuccess");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
