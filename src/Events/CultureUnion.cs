/*
 * Runs a timed trial in which one independent society on the city map turns hostile and the player
 * must remove all of its doubt before the countdown ends. Begin picks the society, applies the
 * starting penalties and either ends at once on an automatic win or opens the dialog whose Argue
 * and Bribe buttons spend food or production to lower the doubt. Each Step lowers the duration,
 * eases the costs, drains relations with contacted societies and fires side events on fixed turns.
 * End grades the outcome into gold, silver or bronze by the turns left, or applies a culture
 * penalty on failure, and then clears the wander tasks, attacks and exile left running.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Events;
using UnityEngine;
using Newtonsoft.Json;

namespace Events
{
public class CultureUnion : GameEvent
{
    /// <summary>
    /// Subtracted from the target's relationship level in Begin and also used as the divisor that
    /// turns the assimilation quest's remaining duration into assimilated amount in End.
    /// </summary>
    private const int RelationshipCost = 50;
    private const int AssimilationDebuff = 20;
    private const int RelationshipDebuff = 3;
    private const int ArgueBonus = 1;
    private const int BribeBonus = 1;
    
    /// <summary>
    /// Defaults match the paradise start; Begin overwrites them per start land, so when several
    /// start-land bonuses are selected the later checks win and hell takes precedence.
    /// </summary>
    private int EnemyArmyBonus = 10;
    private int ArgueCost = 6;
    private int BribeCost = 6;
    /// <summary>
    /// Rows are bronze, silver and gold; column 1 is the culture reward and column 2 is the
    /// localisation key prefix. End compares the turns left against the column-0 values of the
    /// silver and gold rows, and also reuses them to compute the timer shown in the win text.
    /// </summary>
    [JsonIgnore] private static readonly string[][] _wins = new string[][]
    {
        new string[] { "10", "30", "event_culture_union_win_bronze"},
        new string[] { "1",  "60", "event_culture_union_win_silver"},
        new string[] { "4",  "90", "event_culture_union_win_gold"}
    };

    /// <summary>
    /// Counts down by one per Argue or Bribe; reaching 0 makes IsWin true. GenerateEvent can push
    /// it back up, so it may exceed its starting value.
    /// </summary>
    private int _currentDoubt = 10;
    private int _maxDoubt = 10;

    private int _relationsBonus = 50;
    
    private int _horusBuff = 5;
    private int _ptahBuff = 6;
    private int _sethBuff = 5;
    
    private string _societyContextId;
    /// <summary>
    /// Resolves the stored id against GC.Societies on every read, so it returns null when no id is
    /// set or the society no longer exists; assigning null clears the id.
    /// </summary>
    [JsonIgnore] public SocietyContext _targetSociety
    {
        get { return string.IsNullOrEmpty(_societyContextId) || !GC.Societies.ContainsKey(_societyContextId) ? null : GC.Societies[_societyContextId]; }
        set { _societyContextId = (value == null ? null : value.SocietyId); }
    }
    
    private string _godBonus;
    /// <summary>
    /// Cleared once the player argues or bribes, or after the reminder fires, so the hurry dialog
    /// at Duration 7 appears at most once and only to a player who has not acted yet.
    /// </summary>
    private bool _recallPlayer;

    public int ExileCount;

    private int _lastTurn;

    /// <summary>
    /// Set when the win conditions already hold in Begin; End then uses the auto-win text and skips
    /// the relationship reward and the dependency achievement.
    /// </summary>
    private bool _isAutoWin;
    
    /// <summary>
    /// Friendly or missing relationships rank 100 and all others 200, adding a fixed offset to the
    /// population used for sorting.
    /// </summary>
    private int GetSocietyOrder(SocietyContext society)
    {
        SocietyRelationshipContext relationship = society.PlayerRelationship();
        if (relationship == null || relationship.RelationshipId == "friendly")
        {
            return 100;
        }
        return 200;
    }

    /// <summary>
    /// Sorts ascending by population plus rank and takes the last entry, so the highest sum is
    /// chosen. Example: a friendly society of 150 scores 250 and a non-friendly one of 60 scores
    /// 260, so the smaller non-friendly one wins. Returns null when no independent society is on
    /// the map.
    /// </summary>
    public SocietyContext ChooseSociety()
    {
        SocietyContext[] societies = (from x in GC.Societies.Values
            where x.IsOnCityMap && x.ControlType == SocietyControlType.Independent
            orderby x.Population + GetSocietyOrder(x) ascending
            select x).ToArray();

        return societies.LastOrDefault();
    }

    /// <summary>
    /// Guards End so a second call, for example after Begin already ended an auto-win, gives no
    /// second reward or penalty.
    /// </summary>
    private bool _ended;

    public override void Begin()
    {
        // The chosen god bonus id is read here and decides which reward GenerateEvent can grant.
        _godBonus = GC.Events["globals"].Get<string>("start_bonus_id_4");
        Duration = 10;
        // Remembers the turn on which the countdown would expire; End derives the timer shown in
        // the win text from it.
        _lastTurn = GC.Turn + Duration;
        _recallPlayer = true;

        ExileCount = 0;

        _targetSociety = ChooseSociety();
        // The relationship penalty is skipped when assimilation is already over; the society null
        // check must come first because ChooseSociety may find none.
        if (_targetSociety != null && !GC.Events["QuestAssimilation"].IsEnd)
            _targetSociety.PlayerRelationship().Level -= RelationshipCost;

        // Checked before any use of the society below, so a null target always ends here through
        // IsWin.
        if (IsWin())
        {
            _isAutoWin = true;
            Debug.LogWarning("AutoWin [no doubts]: " + (_currentDoubt == 0));
            Debug.LogWarning("AutoWin [no society]: " + (_targetSociety == null));
            if (_targetSociety != null)
            {
                Debug.LogWarning("AutoWin [society is friend]: " + (_targetSociety.PlayerRelationship().RelationshipId == "friendly"));
                Debug.LogWarning("AutoWin [society has no origin]: " + !_targetSociety.GetSocietyOriginCell().HasSociety);
                Debug.LogWarning("AutoWin [society is dependent]: " + (_targetSociety.ControlType == SocietyControlType.Dependent));
                Debug.LogWarning("AutoWin [assimilation is ended]: " + GC.Events["QuestAssimilation"].IsEnd);
            }

            End();
            return;
        }

        if (GC.Bonuses["start_land_paradise"].Selected)
        {
            ArgueCost = 6;
            BribeCost = 6;
            EnemyArmyBonus = 10;
        }

        if (GC.Bonuses["start_land_order"].Selected)
        {
            ArgueCost = 8;
            BribeCost = 8;
            EnemyArmyBonus = 15;
        }

        if (GC.Bonuses["start_land_hell"].Selected)
        {
            ArgueCost = 10;
            BribeCost = 10;
            EnemyArmyBonus = AssimilationDebuff;
        }

        // Every cell of the target society gets a wander task; End cancels these by their task
        // name.
        CellContext[] cells = (from x in GC.City.GetAllCells() where x.SocietyId == _targetSociety.SocietyId select x).ToArray();
        foreach (CellContext cell in cells)
        {
            TaskTemplate.CreateTaskFrom<RuleWanderTask>(cell, null, false);
        }

        CellContext cell2 = _targetSociety.GetSocietyOriginCell();
        // Reveals the origin cell if it is still unexplored and cancels its pending exploration
        // task, so the camera move below shows a known cell.
        if (!cell2.IsExplored) {
            cell2.IsExplored = true;
            cell2.IsVisible = true;
            cell2.CancelTask(cell2.FindTask("task_explore"), true, true);
            cell2.UpdateProductivity();
            cell2.NotifySubscribers();
        }

        _targetSociety.Army += EnemyArmyBonus;
        UI.AddEffect(this, "icon_ankh_red", "menu_violet", "ShowDialog", LM.Get("event_culture_union_title"));

        UI.MoveCameraTo(cell2);
        PlaySoundInQueue(EventSoundType.Negative, true);
        // The intro dialog names the relationship cost and army bonus; ShowDialog then queues the
        // main dialog after it.
        UI.CreateDialog(this, LM.Get("event_culture_union_title"), LM.Get("event_culture_union_text",_targetSociety.CultOnlyName, RelationshipCost, EnemyArmyBonus), "egyptian_and_libyan_2");
        UI.AddCloseButton();
        UI.ShowDialog(false);

        PlaySoundInQueue(EventSoundType.Negative, true);
        ShowDialog();
    }

    public void ShowDialog()
    {
        UI.CreateDialog(this, LM.Get("event_culture_union_title"), LM.Get("event_culture_union_started_text", _targetSociety.CultOnlyName, _currentDoubt, _maxDoubt, AssimilationDebuff, RelationshipDebuff, Duration), "egyptian_and_libyan_2");
        UI.AddButton(LM.Get("event_culture_union_button_argue_text"), LM.Get("event_culture_union_button_argue_tooltip", ArgueBonus, ArgueCost, _targetSociety.CultOnlyName), "Argue");
        UI.AddButton(LM.Get("event_culture_union_button_bribe_text"), LM.Get("event_culture_union_button_bribe_tooltip", BribeBonus, BribeCost, _targetSociety.CultOnlyName), "Bribe");
        UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _targetSociety.CultOnlyName), () =>
        {
            UI.MoveCameraTo(_targetSociety.GetSocietyOriginCell());
        }, true);
        UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp", true);

        // Indexes 0 and 1 refer to Argue and Bribe because those buttons are added first, in that
        // order.
        UI.SetButtonLocked(0, IsButtonLocked(0));
        UI.SetButtonLocked(1, IsButtonLocked(1));

        UI.AddCloseButton();
        UI.ShowDialog(false);
    }

    public void ShowInfo()
    {
        UI.CreateDialog(this, LM.Get("event_culture_union_title"), LM.Get("event_culture_union_info_text"), "egyptian_and_libyan_2");
        UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp", true);
        UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true);
        UI.AddCloseButton();
        UI.ShowDialog(false);
    }

    public void ShowHelp()
    {
        UI.CreateDialog(this, LM.Get("event_culture_union_title"), LM.Get("event_culture_union_help_text"), "egyptian_and_libyan_2");
        UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo", true);
        UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog", true);
        UI.AddCloseButton();
        UI.ShowDialog(false);
    }

    /// <summary>
    /// Index 0 checks food against the argue cost; any other index checks production against the
    /// bribe cost.
    /// </summary>
    private bool IsButtonLocked(int index)
    {
        if (index == 0)
        {
            return GC.ResourcesContext["food"].Count < ArgueCost;
        }
        else
        {
            return GC.ResourcesContext["production"].Count < BribeCost;
        }
    }

    /// <summary>
    /// Each use makes the next one dearer by 1, while Step lowers the cost by 1 per turn down to a
    /// floor of 4.
    /// </summary>
    public void Argue()
    {
        GC.ResourcesContext["food"].Count -= ArgueCost;
        ArgueCost++;
        UpdateProgress();
    }

    public void Bribe()
    {
        GC.ResourcesContext["production"].Count -= BribeCost;
        BribeCost++;
        UpdateProgress();
    }

    /// <summary>
    /// Refreshes the open dialog's text, tooltips and locks while doubt remains and hides it once
    /// doubt reaches 0.
    /// </summary>
    private void UpdateProgress()
    {
        _currentDoubt -= 1;
        if (_currentDoubt > 0)
        {
            UI.SetTextForShownDialog(LM.Get("event_culture_union_started_text", _targetSociety.CultOnlyName, _currentDoubt, _maxDoubt, AssimilationDebuff, RelationshipDebuff, Duration));
            UI.SetButtonTooltip(0, LM.Get("event_culture_union_button_argue_tooltip", ArgueBonus, ArgueCost, _targetSociety.CultOnlyName));
            UI.SetButtonTooltip(1, LM.Get("event_culture_union_button_bribe_tooltip", BribeBonus, BribeCost, _targetSociety.CultOnlyName));
            UI.SetButtonLocked(0, IsButtonLocked(0), true);
            UI.SetButtonLocked(1, IsButtonLocked(1), true);
        }
        else
        {
            UI.HideDialog();
        }

        _recallPlayer = false;
    }

    /// <summary>
    /// Duration starts at 10 and drops before the checks, so the side events fire on the 2nd, 4th
    /// and 8th steps and the exile on the 3rd and 7th.
    /// </summary>
    public override void Step()
    {
        Duration--;

        // Costs relax by 1 per turn but never go below 4.
        ArgueCost--;
        ArgueCost = Mathf.Max(4, ArgueCost);
        BribeCost--;
        BribeCost = Mathf.Max(4, BribeCost);
        
        // Every society the player has contacted loses relationship each turn, not only the
        // target.
        foreach (string id in GC.SocietyFirstContacted)
        {
            if (GC.Societies.ContainsKey(id))
            {
                GC.Societies[id].PlayerRelationship().Level -= RelationshipDebuff;
            }
        }
        
        if (Duration == 2 || Duration == 6 || Duration == 8)
        {
            GenerateEvent();
        }
        
        if (Duration == 3 || Duration == 7)
        {
            StartExileEvent();
        }
        
        if (Duration == 7 && _recallPlayer)
        {
            PlaySoundInQueue(EventSoundType.Popup, true);
            RecallPlayer();
        }

        // Instead of reaching 0 now, Duration is held at 1 so IsEnded stays false until the
        // delayed coroutine lowers it after the dialogs close.
        if (Duration == 0)
        {
            Duration = 1;
            CoroutineHelper.Instance.StartCoroutine(DelayedTurnEnd());
        }
    }

    /// <summary>
    /// Waits three seconds, then every frame until no event dialog or effect queue is active,
    /// before finishing the countdown and notifying subscribers.
    /// </summary>
    private IEnumerator DelayedTurnEnd()
    {
        yield return new WaitForSeconds(3.0f);
        while (EventDialogController.isDialogShown || EffectQueue.IsRunning)
        {
            yield return null;
        }

        Duration--;
        GC.NotifySubscribers();
    }

    private void RecallPlayer()
    {
        _recallPlayer = false;
        
        UI.CreateDialog(this, LM.Get("event_culture_union_hurry_title"), LM.Get("event_culture_union_hurry_text", _targetSociety.CultOnlyName, Duration), "egyptian_and_libyan_2");
        UI.AddButton(LM.Get("event_culture_union_hurry_button_text"), LM.Get("event_culture_union_hurry_button_tooltip", _targetSociety.CultOnlyName), "ShowDialog", true);
        UI.AddCloseButton();
        UI.ShowDialog(false);
    }

    /// <summary>
    /// With doubt still at its maximum, rnd stays 0 and the god reward is always chosen; otherwise
    /// a random draw decides. Only the branch matching the current god bonus id grants anything.
    /// </summary>
    private void GenerateEvent()
    {
        int rnd = 0;
        
        if (_currentDoubt < _maxDoubt)
        {
            rnd = Global.Random(0, 2);
        }
        
        if (rnd == 0)
        {
            if (_godBonus == "start_spirits_frendly")
            {
                GC.ResourcesContext["authority"].Count += _horusBuff;
                PlaySoundInQueue(EventSoundType.Popup, true);
                UI.ShowDialog(LM.Get("event_culture_union_horus_title"), LM.Get("event_culture_union_horus_text", _targetSociety.CultOnlyName, _horusBuff), "cult_horus", "left");
            }

            if (_godBonus == "start_spirits_neutral")
            {
                GC.ResourcesContext["production"].Count += _ptahBuff;
                PlaySoundInQueue(EventSoundType.Popup, true);
                UI.ShowDialog(LM.Get("event_culture_union_ptah_title"), LM.Get("event_culture_union_ptah_text", _targetSociety.CultOnlyName, _ptahBuff), "cult_ptah", "left");
            }

            if (_godBonus == "start_spirits_evil")
            {
                GC.ResourcesContext["army"].Count += _sethBuff;
                PlaySoundInQueue(EventSoundType.Popup, true);
                UI.ShowDialog(LM.Get("event_culture_union_seth_title"), LM.Get("event_culture_union_seth_text", _targetSociety.CultOnlyName, _sethBuff), "cult_seth", "left");
            }
        }
        else
        {
            PlaySoundInQueue(EventSoundType.Popup, true);
            // On a paradise start the doubt-growth outcome is always chosen over the army
            // reinforcement.
            if (Global.Random(0, 2) > 0 || GC.Bonuses["start_land_paradise"].Selected)
            {
                _currentDoubt += 1;
                UI.ShowDialog(LM.Get("event_culture_union_doubt_growth_title"), LM.Get("event_culture_union_doubt_growth_text", _targetSociety.CultOnlyName, 1), "egyptian_and_libyan_2");
            }
            else
            {
                int bonus = 5;
                _targetSociety.Army += bonus;
                UI.ShowDialog(LM.Get("event_culture_union_enemy_raiders_title"), LM.Get("event_culture_union_enemy_raiders_text", _targetSociety.CultOnlyName, bonus), "egyptian_and_libyan_2");
            }
        }
    }

    public override bool IsEnded()
    {
        return Duration == 0 || IsWin();
    }

    /// <summary>
    /// Any one condition suffices: doubt gone, no target, target friendly, its origin cell without
    /// a society, target dependent or assimilation finished.
    /// </summary>
    private bool IsWin()
    {
        return _currentDoubt == 0 || 
            _targetSociety == null || 
            _targetSociety.PlayerRelationship().RelationshipId == "friendly" ||
            _targetSociety.GetSocietyOriginCell().HasSociety == false ||
            _targetSociety.ControlType == SocietyControlType.Dependent ||
            GC.Events["QuestAssimilation"].IsEnd;
    }

    public override void End()
    {
        if (_ended) return;
        _ended = true;
        if (IsWin())
        {
            // Achievements are checked one by one and can stack for a single win.
            if (_currentDoubt == 0)
                RewardAchieve("TRIAL_1_1");
            if (!_isAutoWin)
            {
                if (_targetSociety == null || _targetSociety.ControlType == SocietyControlType.Dependent)
                    RewardAchieve("TRIAL_1_2");
            }
            if (GC.Bonuses["start_land_hell"].Selected && !Global.GlobalsEvent.WorkerCreated)
                RewardAchieve("TRIAL_1_3");

            string title = _wins[0][2] + "_title";
            string body = _wins[0][2] + "_text";
            float result = MathUtility.Parse(_wins[0][1]);
            float expressiveness = 30;
            // Starts as the bronze result; the gold branch keeps this timer and changes only
            // title, text, reward and grade.
            int timer = _lastTurn - int.Parse(_wins[1][0]);
            GC.Events["globals"].Set("trial_finish_1", "bronze");
            
            // Gold needs more than 4 turns left and silver more than 1. Example: winning with
            // Duration 5 gives gold and 90 culture, with 3 gives silver and 60, with 1 gives
            // bronze and 30.
            if (Duration > int.Parse(_wins[2][0]))
            {
                title = _wins[2][2] + "_title";
                body = _wins[2][2] + "_text";
                result = MathUtility.Parse(_wins[2][1]);
                GC.Events["globals"].Set("trial_finish_1", "gold");
            }
            else if (Duration > int.Parse(_wins[1][0]))
            {
                title = _wins[1][2] + "_title";
                body = _wins[1][2] + "_text";
                result = MathUtility.Parse(_wins[1][1]);
                expressiveness = 30;
                timer = _lastTurn - int.Parse(_wins[2][0]);
                GC.Events["globals"].Set("trial_finish_1", "silver");
            }
            
            GC.ResourcesContext["culture"].Count += result;

            string relationsBonus = String.Empty;
            if (!_isAutoWin && _targetSociety != null && _targetSociety.GetSocietyOriginCell().HasSociety)
            {
                _targetSociety.PlayerRelationship().Level += _relationsBonus;
                relationsBonus = LM.Get("event_culture_union_win_relations_bonus", _targetSociety.CultOnlyName, _relationsBonus);
            }

            string _text = _isAutoWin 
                ? LM.Get("event_culture_union_win_text_auto", LM.Get(body, timer, expressiveness), result, relationsBonus)
                : LM.Get("event_culture_union_win_text", LM.Get(body, timer, expressiveness), result, relationsBonus);
            
            PlaySoundInQueue(EventSoundType.BattleWin, false);
            UI.ShowDialog(LM.Get(title), _text, "happy-4");

            QuestAssimilation quest = (QuestAssimilation) GC.Events["QuestAssimilation"];
            if (quest.IsRun)
            {
                // Integer division by 50, so a quest duration below 50 adds nothing.
                quest.AssimilatedAmount += quest.Duration / RelationshipCost;
                quest.Update();
            }
        }
        else
        {
            // Failure adds a culture source from events with consumption 1.0 instead of a one-time
            // loss.
            SourceContext context = SourceContext.Create(this, "events");
            context.Consumption = 1.0f;
            
            GameContext.Current.ResourcesContext["culture"].AddSource(context);
            context.NotifySubscribers();
            
            GC.Events["globals"].Set("trial_finish_1", "fail");
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.ShowDialog(LM.Get("event_culture_union_fail_title"), LM.Get("event_culture_union_fail_text", 1), Global.GetUnhappyFresco());
        }

        // Runs for both win and loss to remove the wander tasks added in Begin and stop the
        // target's attacks.
        if (_targetSociety != null)
        {
            CellContext[] cells = (from x in GC.City.GetAllCells() where x.SocietyId == _targetSociety.SocietyId select x).ToArray();
            foreach (CellContext cell in cells)
            {
                cell.CancelTask(cell.FindTask("task_rule_wander_name"), false, true);
            }

            _targetSociety.CancelAllAttacks();
        }

        CancelExile();
    }

    /// <summary>
    /// No exile is started once the trial has ended; otherwise the exile event is aimed at the
    /// current target before it runs.
    /// </summary>
    private void StartExileEvent()
    {
        if (IsEnded()) return;
        
        ExileCount++;

        SocietyExilePlayer exile = GC.Events["SocietyExilePlayer"] as SocietyExilePlayer;
        exile.TargetSocietyId = _targetSociety.SocietyId;

        GC.RunEvent("SocietyExilePlayer");
    }

    /// <summary>
    /// Acts only on an exile event that is running and not already ended.
    /// </summary>
    private void CancelExile()
    {
        SocietyExilePlayer exile = GC.Events["SocietyExilePlayer"] as SocietyExilePlayer;
        if (!exile.IsRun || exile.IsEnded()) return;
        
        exile.CancelAttack();
    }

    public SocietyContext GetTargetSociety()
    {
        return _targetSociety;
    }
}
}
