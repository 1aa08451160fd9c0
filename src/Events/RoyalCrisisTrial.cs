using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Trial 4, started by RoyalCrisisPrepare: raise authority by AuthorityGoal within DefaultDuration
    /// turns while RoyalCrisisDrought cuts food and unrest is bad_king. Turns left decide the medal.
    /// </summary>
    public class RoyalCrisisTrial : GameEvent
    {
        public const int DefaultDuration = 10;
        public const int AuthorityGoal = 100;
        /// <summary>
        /// Authority consumption charged on failure.
        /// </summary>
        private float _failedCost = .5f;
        private float _startAuthority;

        /// <summary>
        /// Rows are {turns-left threshold, food reward, title key}: gold needs more than 6 turns
        /// left, silver more than 3.
        /// </summary>
        private readonly string[][] _wins =
        {
            new[] {"1", "20", "event_culture_union_win_bronze"},
            new[] {"3", "40", "event_culture_union_win_silver"},
            new[] {"6", "60", "event_culture_union_win_gold"},
        };

        [JsonIgnore]
        private int Gained => Mathf.FloorToInt(GC.ResourcesContext["authority"].Count - _startAuthority);

        public override void Begin()
        {
            Duration = DefaultDuration;
            _startAuthority = GC.ResourcesContext["authority"].Count;
            UI.AddEffect(this, "icon_crown", "menu_violet", "ShowDialog", LM.Get("trial_royal_crisis_title"));
            PlaySoundInQueue(EventSoundType.Popup, true);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_royal_crisis_title"), LM.Get("trial_royal_crisis_text", Gained, AuthorityGoal, Duration), "pharaoh_speak_2", "top");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || Gained >= AuthorityGoal;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            // Set by RoyalCrisisPrepare; the trial's end lets random events run again.
            GC.Events["Globals"].Set("RandomEventsBlocked", false);

            if (Gained < AuthorityGoal)
            {
                GC.Events["globals"].Set("trial_finish_4", "fail");
                Global.AddAbsoluteResourceConsumption(this, "authority", _failedCost, "events");
                PlaySoundInQueue(EventSoundType.Negative, true);
                UI.CreateDialog(this, LM.Get("trial_royal_crisis_failed_title"), LM.Get("trial_royal_crisis_failed_text", _failedCost.ToString("0.#")), "unhappy-4", "top");
                UI.AddCloseButton();
                UI.ShowDialog();
                return;
            }

            var row = Duration > int.Parse(_wins[2][0]) ? 2 : Duration > int.Parse(_wins[1][0]) ? 1 : 0;
            var medal = new[] {"bronze", "silver", "gold"}[row];
            var food = MathUtility.Parse(_wins[row][1]);
            GC.Events["globals"].Set("trial_finish_4", medal);
            GC.ResourcesContext["food"].Count += food;

            // Great, divine and unquestionable authority follow the medal.
            RewardAchieve("TRIAL_4_1");
            if (row >= 1) RewardAchieve("TRIAL_4_2");
            if (row == 2) RewardAchieve("TRIAL_4_3");

            PlaySoundInQueue(EventSoundType.BattleWin, true);
            UI.CreateDialog(this, LM.Get(_wins[row][2] + "_title"), LM.Get("trial_royal_crisis_success_text", AuthorityGoal, food), "king_praise", "top");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
