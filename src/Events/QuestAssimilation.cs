/*
 * Runs a quest in which an assimilation amount rises by one per Step toward a random target that
 * Begin picks from the starting land. It pays staged rewards at 20, 40, 60 and 80 percent of that
 * target, and a culture reward in End. Begin, Step and Update keep Duration equal to the amount
 * still missing, and Update pushes that figure to the event icon. While the CultureUnion event
 * runs, growth stops and the trade and relation bonuses read zero. Step also watches an
 * achievement flag that End checks before granting QUEST_2, and the chain then moves on to
 * QuestNationRise.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class QuestAssimilation : GameEvent
    {
        public const string Name = nameof(QuestAssimilation);
        /// <summary>
        /// Used only by ShowTarget as the overall game target; IsEnded does not read it.
        /// </summary>
        private int _gameTarget = 100;
        /// <summary>
        /// Culture added once in End, and quoted in the intro and completion texts.
        /// </summary>
        private int _rewardBonus = 50;

        public const int FromRaidBonus = -10;
        public const int FromSubjugationCost = -10;
        public const int FromSubjugationBonus = 100;

        /// <summary>
        /// Per-cell progress bonus for an improve-relation task. JsonIgnore keeps it out of the
        /// JSON because it is worked out from CultureUnion on each read.
        /// </summary>
        [JsonIgnore]
        public int FromRelationImprovementBonus
        {
            get
            {
                if (GC.Events["CultureUnion"].IsRun)
                    return 0;
                return 20;
            }
        }

        /// <summary>
        /// Per-cell bonus for a trade task, also zero while CultureUnion runs.
        /// </summary>
        [JsonIgnore]
        public int FromTradeBonus
        {
            get
            {
                if (GC.Events["CultureUnion"].IsRun)
                    return 0;
                return 5;
            }
        }

        /// <summary>
        /// Inclusive bounds in tens. Begin passes max + 1 because the integer Random.Range excludes
        /// its upper bound, so paradise yields 25 to 35 times 10, which is 250 to 350 in steps of
        /// 10.
        /// </summary>
        private readonly int[] _targetsParadise = { 25, 35 };
        private readonly int[] _targetsOrder = { 28, 38 };
        private readonly int[] _targetsHell = { 32, 42 };

        /// <summary>
        /// Stays 0 if none of the three start-land bonuses is selected, and then IsEnded is true at
        /// once because 0 &gt;= 0.
        /// </summary>
        private int _targetAmount;
        public int AssimilatedAmount;

        public override void Begin()
        {
            // The checks are not exclusive, so if several bonuses are selected the last one (hell)
            // wins. Example: order rolling 31 gives a target of 310.
            if (GC.Bonuses["start_land_paradise"].Selected)
                _targetAmount = UnityEngine.Random.Range(_targetsParadise[0], _targetsParadise[1] + 1) * 10;
            if (GC.Bonuses["start_land_order"].Selected)
                _targetAmount = UnityEngine.Random.Range(_targetsOrder[0], _targetsOrder[1] + 1) * 10;
            if (GC.Bonuses["start_land_hell"].Selected)
                _targetAmount = UnityEngine.Random.Range(_targetsHell[0], _targetsHell[1] + 1) * 10;

            // Starts at zero, so Duration first equals the whole target.
            AssimilatedAmount = 0;
            Duration = _targetAmount - AssimilatedAmount;

            UI.AddEffect(this, "icon_ankh", "menu_gold", "ShowDialog",
                LM.Get("quest_assimilation_title"));
            UI.HideTooltipForEffect(this);
            PlaySoundInQueue(EventSoundType.Popup);

            ShowDialog();
            // If no explored cell holds a society yet, the first-contact event is queued through
            // the UI instead of being run directly.
            bool found = GC.City.Cells.Values.Any(x => x.IsExplored && x.HasSociety);
            if (!found)
            {
                UI.ExecuteInQueue(() =>
                {
                    GC.RunEvent("SocietyFirstContact", null);
                });
            }
        }


        /// <summary>
        /// Highest milestone already paid, from 0 to 4; Step compares against it so each reward
        /// fires only once.
        /// </summary>
        private int _progressIndex;
        /// <summary>
        /// Main quest dialog, opened by the effect icon and by every Back button. Its text gets the
        /// target, the reward, the remaining Duration and the GetAssimilationProgress figure.
        /// </summary>
        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("quest_assimilation_title"),
                LM.Get("quest_assimilation_text", _targetAmount, _rewardBonus, Duration, GetAssimilationProgress()),
                "egyptian_and_libyan_1", "top", string.Empty);
            // Button strings match method names on this class, so keep them in step when renaming;
            // the target button is added only when game param company_full is selected.
            if (Global.GameParamSelected("company_full"))
            {
                UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"),
                    "ShowTarget");
            }
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTarget()
        {
            var text = LM.Get("quest_new_society_target_text", _gameTarget);
            UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), text, "egyptian_and_libyan_1", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }


        public void ShowMeaning()
        {
            UI.CreateDialog(this, LM.Get("quest_assimilation_info_title"),
                LM.Get("quest_assimilation_info_text"),
                "egyptian_and_libyan_1", "top", string.Empty);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("quest_assimilation_info_title"), LM.Get("quest_assimilation_help_text"),
                "egyptian_and_libyan_1", "top", string.Empty);
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowMeaning");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// Ends when the target is reached, or when no city cell holds a society any more.
        /// </summary>
        public override bool IsEnded()
        {
            return AssimilatedAmount >= _targetAmount || GC.City.Cells.Values.All(x => !x.HasSociety);
        }

        /// <summary>
        /// Starts at 1 and, for each cell of a non-player society on the city map, adds the trade
        /// bonus and the relation bonus for each matching task. Example: one trading cell and one
        /// improving cell give 1 + 5 + 20 = 26. Returns 0 while CultureUnion runs. The result only
        /// feeds the dialog text.
        /// </summary>
        private int GetAssimilationProgress()
        {
            if (GC.Events["CultureUnion"].IsRun)
                return 0;
            int result = 1;
            var societies = GC.Societies.Values.Where(x => !x.PlayerSociety && x.IsOnCityMap).ToArray();
            for (int i = 0; i < societies.Length; i++)
            {
                var cells = GC.City.Cells.Values.Where(x => x.HasSociety && x.SocietyId == societies[i].SocietyId).ToArray();
                foreach (var cell in cells)
                {
                    if (cell.HasTask(TradeSocietyTaskTemplate.TaskName))
                        result += FromTradeBonus;
                    if (cell.HasTask(ImproveRelationWithSocietyTaskTemplate.TaskName))
                        result += FromRelationImprovementBonus;
                }
            }
            return result;
        }

        public override void Step()
        {
            // AssimilatedAmount is public, so a negative value is clamped before the increment.
            if (AssimilatedAmount < 0)
                AssimilatedAmount = 0;
            if (!GC.GetEvent<CultureUnion>().IsRun)
                AssimilatedAmount += 1;
            Duration = _targetAmount - AssimilatedAmount;
            // Fraction of the target reached. The milestone checks are not else-if, so a jump in
            // AssimilatedAmount can pay several in one step. Example: a target of 300 reaches 0.2
            // at 60 and 0.4 at 120.
            var value = AssimilatedAmount / (float)_targetAmount;
            if (value >= 0.2f && _progressIndex < 1)
            {
                _progressIndex = 1;
                // Sets a named absolute culture bonus equal to the per-turn culture production at
                // this moment. The literal 20 passed to the text is the percentage and must match
                // the threshold above.
                int amount = Global.GetCultureProductionByTurn();
                Global.AbsolutBonusSet(this, "culture", amount, "events");
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(LM.Get("quest_assimilation_progress_1_title"),
                LM.Get("quest_assimilation_progress_1_text", 20,
                        amount.ToString("0.#")),
                "egyptian_and_libyan_1", "top");
            }

            if (value >= 0.4f && _progressIndex < 2)
            {
                _progressIndex = 2;
                float amount = 0.5f;
                Global.AbsolutBonusSet(this, "authority", amount, "events");
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(LM.Get("quest_assimilation_progress_2_title"),
                LM.Get("quest_assimilation_progress_2_text", 40,
                        amount.ToString("0.#")),
                "egyptian_and_libyan_1", "top");
            }

            if (value >= 0.6f && _progressIndex < 3)
            {
                _progressIndex = 3;
                // A one-off lump added straight to the culture stock, unlike the first milestone's
                // bonus entry.
                int amount = Global.GetCultureBonusByTurn();
                GC.ResourcesContext["culture"].Count += amount;
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(LM.Get("quest_assimilation_progress_3_title"),
                LM.Get("quest_assimilation_progress_3_text", 60,
                        amount),
                "egyptian_and_libyan_1", "top");
            }

            if (value >= 0.8f && _progressIndex < 4)
            {
                _progressIndex = 4;
                float amount = 0.5f;
                // Raises the production of this event's own authority source by 0.5, whereas the
                // second milestone sets a bonus entry of the same size.
                var source = GC.ResourcesContext["authority"].GetSourceById(ModelID);
                source.Production += amount;
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(LM.Get("quest_assimilation_progress_4_title"),
                LM.Get("quest_assimilation_progress_4_text", 80,
                        amount.ToString("0.#")),
                "egyptian_and_libyan_1", "top");
            }

            // Using a patronize or subjugation task on any cell before turn 50 marks QUEST2 as
            // failed, and nothing in this class clears the flag.
            if (!GC.GetEvent<Globals>().QUEST2AchievementFailed)
            {
                if (GC.Turn < 50)
                {
                    var any = GC.City.Cells.Values.Any(c => c.HasTask(PatronizeSocietyTaskTemplate.TaskName) ||
                                                            c.HasTask(SubjugationSocietyTaskTemplate.TaskName));
                    if (any)
                    {
                        GC.GetEvent<Globals>().QUEST2AchievementFailed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps Duration correct between steps and notifies the subscribers of this event's icon
        /// so the shown count refreshes.
        /// </summary>
        public override void Update()
        {
            if (AssimilatedAmount < 0)
                AssimilatedAmount = 0;
            Duration = _targetAmount - AssimilatedAmount;

            var ctx = GC.EventIcons.Icons.FirstOrDefault(x => x.Event == GC.GetContextFor(this));
            ctx?.NotifySubscribers();
        }

        public override void End()
        {
            GC.ResourcesContext["culture"].Count += _rewardBonus;
            // Each cell with a society whose player relationship level is at least 100, that has
            // workers and runs an improve-relation task, loses one worker.
            var cells = GC.City.Cells.Values.Where(x =>
                x.HasSociety && x.SocietyContext.PlayerRelationship().Level >= 100f &&
                x.WorkersCount > 0 && x.HasTask(ImproveRelationWithSocietyTaskTemplate.TaskName)).ToArray();
            for (var i = 0; i < cells.Length; i++)
            {
                var cell = cells[i];
                cell.RemoveWorker();
            }
            PlaySoundInQueue(EventSoundType.Positive);
            UI.ShowDialog(LM.Get("quest_assimilation_completed_title"),
                LM.Get("quest_assimilation_completed_text", _targetAmount, _rewardBonus),
                "culture_gerzeh", "tech");
            if (!GC.GetEvent<Globals>().QUEST2AchievementFailed)
            {
                SteamWrapper.SetAchievement("QUEST_2");
            }
        }

        public override System.Collections.Generic.List<string> Next()
        {
            return new System.Collections.Generic.List<string> { "QuestNationRise" };
        }

        /// <summary>
        /// Gives other code the rolled target.
        /// </summary>
        public int GetTargetAmoun()
        {
            return _targetAmount;
        }
    }
}
