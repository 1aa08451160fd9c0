/*
 * Runs a twelve-step trial in which a chaos meter, started from the chosen land bonus, rises each
 * Step while the player spends resources through dialog buttons to push it down. Begin sets up the
 * trial and chains queued intro dialogs. Step raises the meter, fires scripted setbacks on game
 * turns 290 to 297 and rolls random bad events whose chance grows with chaos. Each button handler
 * changes chaos or costs and then calls UpdateProgress to refresh the open dialog. The trial ends
 * when Duration runs out, a miracle is bought, or chaos stays at 100 through one more Step; End
 * then grades the final chaos and undoes the Ptah wonder bonus and the Maat production change.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Events
{
  public class FirstIntermediatePeriod : GameEventWithUtils
  {
    /// <summary>
    /// Added to chaos at every Step with a cap of 100, and passed into the dialog text.
    /// </summary>
    private int _chaosPowerPerTurn = 8;
    private int _reformBonus = 3;
    private int _reformCost = 10;
    private int _coaxBonus = 3;
    private int _coaxCost = 10;
    /// <summary>
    /// Reform and Coax each raise their own cost by this amount per use, so the costs run 10, 12,
    /// 14 and so on.
    /// </summary>
    private readonly int _costIncrement = 2;
    private readonly int _sethCostIncrement = 1;
    /// <summary>
    /// The player actions and Step keep this in 0..100, but the scripted setback methods add to it
    /// with no cap. Reaching 100 starts the last-turn countdown, and End uses the final value to
    /// pick fail, bronze, silver or gold.
    /// </summary>
    private int _chaosPower;
    private int _closeCultsDebuff = 3;
    private int _closeCultsBonus = 2;
    private int _closeBuildsDebuff = 3;
    private int _closeBuildsBonus = 1;
    /// <summary>
    /// Percent of building output taken away by CloseBuilds, capped at 100 and read through
    /// GetCloseBuildBuff.
    /// </summary>
    private int _closeBuildsTotal;
    private int _performMiracleCost = 2000;
    public const int WorkersLostInRaid = 5;
    private int _horusBonus = 1;
    private int _horusPower = 5;
    private int _horusCost = 150;
    private int _sethBonus = 2;
    private int _sethPower = 5;
    private int _sethCost = 20;
    private int _ptahPower = 5;
    private int _ptahBonus = 5;
    private int _ptahCost = 50;
    /// <summary>
    /// After each use, the Ptah cost is multiplied by this value and rounded: 50 becomes 68 (67.5
    /// rounded), then 92.
    /// </summary>
    private float _ptahCostIncrement = 1.35f;
    public const int IbiChaosPowerBonus = 10;
    /// <summary>
    /// Sum of the wonder bonus added by Ptah; End divides it by _ptahBonus to learn how many times
    /// to remove the modifier.
    /// </summary>
    private int _ptahBonusTotal;
    private int _warDebuff = 10;
    private int _agonyCost = 3;
    private int _agonyDebuff = 10;
    /// <summary>
    /// Percent chance per Step of adding a rob task. It starts at 0 and grows by _criminalsChances
    /// with each ShowCriminals call.
    /// </summary>
    private int _criminalsEventChance;
    private int _criminalsDebuff = 10;
    private int _criminalsChances = 30;
    private int _successorsCost = 10;
    private int _successorsDebuff = 10;
    private int _taxProblemsCost = 20;
    private int _taxProblemsDebuff = 10;
    private int _oldPharaohCost = 10;
    private int _oldPharaohDebuff = 10;
    /// <summary>
    /// Both flags feed the achievements in End: a miracle grants one, and never using a god button
    /// grants another.
    /// </summary>
    private bool _miraclePerformed;
    private bool _godBlessed;
    private string _successTitle;
    private string _successText;
    private int _sethBonusTotal;
    /// <summary>
    /// Not serialized; the MaatAncestry property looks it up again from the Consumption event on
    /// first use after a load.
    /// </summary>
    [JsonIgnore]
    private SourceContext _maatAncestry;
    /// <summary>
    /// Two-step ending state: _lastTurn marks that chaos reached 100 and the warning was queued,
    /// and _lastTurnEnded marks that chaos was still at 100 on the following Step, which makes
    /// IsEnded true.
    /// </summary>
    private bool _lastTurn;
    private bool _lastTurnEnded;
    /// <summary>
    /// Each row holds a chaos threshold, a multiplier and a localization key prefix, and the first
    /// two rows also hold a bonus value. End compares chaos against the thresholds in rows 2 and 1
    /// (50 and 75) to choose gold or silver.
    /// </summary>
    private readonly string[][] _wins = { new[] { "0", "60", "event_culture_union_win_bronze", "60" }, new[] { "75", "120", "event_culture_union_win_silver", "60" }, new[] { "50", "180", "event_culture_union_win_gold" } };
    /// <summary>
    /// Names of random events that Step may run; only those whose CanWeStart returns true become
    /// candidates.
    /// </summary>
    private readonly string[] _events = { "RandomFire", "RandomEarthquake", "RandomEpidemic", "RandomBadOmen", "RandomSandstorm", "RandomCriminals", "RandomUnrest", "RandomCorruption", "RandomLocust" };

    public FirstIntermediatePeriod()
    {
    }

    /// <summary>
    /// Sets the duration, picks the starting chaos and shows the intro dialog. It then queues
    /// Begin2, which queues Begin3, so the dialogs appear one after another before the locking
    /// events run.
    /// </summary>
    public override void Begin()
    {
      Duration = 12;
      // Each selected land bonus overwrites the one before it, so the last matching check wins;
      // with none selected, chaos stays 0.
      if (GC.Bonuses["start_land_paradise"].Selected)
      {
        _chaosPower = 10;
      }
      if (GC.Bonuses["start_land_order"].Selected)
      {
        _chaosPower = 20;
      }
      if (GC.Bonuses["start_land_hell"].Selected)
      {
        _chaosPower = 30;
      }
      // A completed Ibi tomb takes 10 off the starting chaos, unless IbiPyramid is the wonder
      // quest currently in progress.
      var ibiPyramidQuest = (WonderQuest)GC.Events["IbiPyramid"];
      var ibi = ibiPyramidQuest.FindCompletedWonder("Tomb_Ibi");
      if (ibi != null && Global.InProgressWonderQuestId != "IbiPyramid")
      {
        OnIbiPyramidCompleted();
      }
      UI.AddEffect(this, "icon_serpent", "menu_violet", "ShowDialog", "trial_first_intermediate_period_title".Get());
      PlaySoundInQueue(EventSoundType.BattleStart);
      UI.CreateDialog(this, "trial_first_intermediate_period_prepare_title".Get(), "trial_first_intermediate_period_prepare_text".Get(), "last_trial", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      // Method names passed as strings run later from the UI queue, after the dialog shown here.
      UI.ExecuteInQueue("Begin2");
    }

    public void Begin2()
    {
      PlaySoundInQueue(EventSoundType.BattleStart);
      ShowDialog();
      UI.ExecuteInQueue("Begin3");
    }

    public void Begin3()
    {
      GC.RunEvent("LockImprovementsRent");
      GC.RunEvent("LockTombsRent");
      GC.RunEvent("ReduceNegativeEventEffect");
    }

    /// <summary>
    /// Buttons are added in a fixed order because UpdateProgress refers to them by index: help 0,
    /// Reform 1, Coax 2, CloseCults 3, CloseBuilds 4, miracle 5 and the god button 6.
    /// </summary>
    public void ShowDialog()
    {
      UI.CreateDialog(this, "trial_first_intermediate_period_title".Get(), "trial_first_intermediate_period_text".Get(_chaosPower, 100, GetEvilEventChance(), Duration, _chaosPowerPerTurn), "last_trial", "top", string.Empty);
      UI.AddButton("quest_button_help_text".Get(), "quest_button_help_tooltip".Get(), "ShowHelp");
      // Each lock lambda matches the SetButtonLocked check in UpdateProgress. Lowering buttons
      // lock at chaos 0, and the close buttons lock when their added chaos would bring the meter
      // to 100 or more.
      UI.AddButton2("trial_first_intermediate_reform_text".Get(), "trial_first_intermediate_reform_tooltip".Get(_reformBonus, _reformCost), "Reform", false, () => GC.ResourcesContext["authority"].Count < _reformCost || _chaosPower == 0);
      UI.AddButton2("trial_first_intermediate_coax_text".Get(), "trial_first_intermediate_coax_tooltip".Get(_coaxBonus, _coaxCost), "Coax", false, () => GC.ResourcesContext["luxury"].Count < _coaxCost || _chaosPower == 0);
      UI.AddButton2("trial_first_intermediate_close_cults_text".Get(), "trial_first_intermediate_close_cults_tooltip".Get(_closeCultsDebuff, _closeCultsBonus), "CloseCults", false, () => _chaosPower + _closeCultsDebuff >= 100 || IsCloseCultsLocked());
      UI.AddButton2("trial_first_intermediate_close_builds_text".Get(), "trial_first_intermediate_close_builds_tooltip".Get(_closeBuildsDebuff, _closeBuildsBonus), "CloseBuilds", false, () => _chaosPower + _closeBuildsDebuff >= 100 || _closeBuildsTotal == 100);
      UI.AddButton2("trial_first_intermediate_perform_miracle_text".Get(), "trial_first_intermediate_perform_miracle_tooltip".Get(_performMiracleCost), "PerformMiracle", true, () => GC.ResourcesContext["authority"].Count < _performMiracleCost);
      // The spirits bonus chooses which god button appears; all three are refreshed at index 6 in
      // UpdateProgress.
      if (GC.Bonuses["start_spirits_frendly"].Selected)
      {
        UI.AddButton2("trial_first_intermediate_horus_text".Get(), "trial_first_intermediate_horus_tooltip".Get(_horusBonus, _horusPower, _horusCost), "Horus", false, () => GC.ResourcesContext["army"].Count < _horusCost || _chaosPower == 0);
      }
      if (GC.Bonuses["start_spirits_evil"].Selected)
      {
        UI.AddButton2("trial_first_intermediate_seth_text".Get(), "trial_first_intermediate_seth_tooltip".Get(_sethBonus, _sethPower, _sethCost), "Seth", false, () => GC.ResourcesContext["luxury"].Count < _sethCost || _chaosPower == 0);
      }
      if (GC.Bonuses["start_spirits_neutral"].Selected)
      {
        UI.AddButton2("trial_first_intermediate_ptah_text".Get(), "trial_first_intermediate_ptah_tooltip".Get(_ptahPower, _ptahCost, _ptahBonus), "Ptah", false, () => GC.ResourcesContext["production"].Count < _ptahCost || _chaosPower == 0);
      }
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    /// <summary>
    /// Updates the text, locks and tooltips of the dialog already shown, after an action has
    /// changed chaos or costs.
    /// </summary>
    private void UpdateProgress()
    {
      UI.SetTextForShownDialog("trial_first_intermediate_period_text".Get(_chaosPower, 100, GetEvilEventChance(), Duration, _chaosPowerPerTurn));
      UI.SetButtonLocked(1, GC.ResourcesContext["authority"].Count < _reformCost || _chaosPower == 0, true);
      UI.SetButtonTooltip(1, "trial_first_intermediate_reform_tooltip".Get(_reformBonus, _reformCost));
      UI.SetButtonLocked(2, GC.ResourcesContext["luxury"].Count < _coaxCost || _chaosPower == 0, true);
      UI.SetButtonTooltip(2, "trial_first_intermediate_coax_tooltip".Get(_coaxBonus, _coaxCost));
      UI.SetButtonLocked(3, _chaosPower + _closeCultsDebuff >= 100 || IsCloseCultsLocked(), true);
      UI.SetButtonTooltip(3, "trial_first_intermediate_close_cults_tooltip".Get(_closeCultsDebuff, _closeCultsBonus));
      UI.SetButtonLocked(4, _chaosPower + _closeBuildsDebuff >= 100 || _closeBuildsTotal == 100, true);
      UI.SetButtonTooltip(4, "trial_first_intermediate_close_builds_tooltip".Get(_closeBuildsDebuff, _closeBuildsBonus));
      if (GC.Bonuses["start_spirits_frendly"].Selected)
      {
        UI.SetButtonLocked(6, GC.ResourcesContext["army"].Count < _horusCost || _chaosPower == 0, true);
        UI.SetButtonTooltip(6, "trial_first_intermediate_horus_tooltip".Get(_horusBonus, _horusPower, _horusCost));
      }
      if (GC.Bonuses["start_spirits_evil"].Selected)
      {
        UI.SetButtonLocked(6, GC.ResourcesContext["luxury"].Count < _sethCost || _chaosPower == 0, true);
        UI.SetButtonTooltip(6, "trial_first_intermediate_seth_tooltip".Get(_sethBonus, _sethPower, _sethCost));
      }
      if (GC.Bonuses["start_spirits_neutral"].Selected)
      {
        UI.SetButtonLocked(6, GC.ResourcesContext["production"].Count < _ptahCost || _chaosPower == 0, true);
        UI.SetButtonTooltip(6, "trial_first_intermediate_ptah_tooltip".Get(_ptahPower, _ptahCost, _ptahBonus));
      }
    }

    /// <summary>
    /// Spends production, lowers chaos by 5 and adds a wonder bonus modifier that End later
    /// removes. The next use then costs 35 percent more.
    /// </summary>
    public void Ptah()
    {
      _godBlessed = true;
      GC.ResourcesContext["production"].Count -= _ptahCost;
      // Max followed by Min keeps chaos in 0..100 even after a setback has pushed it higher: 110
      // drops to 105, then is capped to 100.
      _chaosPower = Mathf.Max(0, _chaosPower - _ptahPower);
      _chaosPower = Mathf.Min(_chaosPower, 100);
      Global.AddWonderBonusModifier(_ptahBonus);
      _ptahBonusTotal += _ptahBonus;
      _ptahCost = Mathf.RoundToInt(_ptahCost * _ptahCostIncrement);
      UpdateProgress();
    }

    /// <summary>
    /// Returns the first city cell that has a fire task or any assigned task whose name ends in
    /// "_ruined", or null when there is none.
    /// </summary>
    public CellContext FindPtahTarget()
    {
      return GC.City.Cells.Values.FirstOrDefault(x => x.HasTask("task_fire_name") || x.AssignedTasks.Any(y => y.Name.EndsWith("_ruined")));
    }

    /// <summary>
    /// Costs luxury, lowers chaos by 5 and adds 2 percent to the Seth bonus, capped at 100; the
    /// cost grows by one per use.
    /// </summary>
    public void Seth()
    {
      _godBlessed = true;
      GC.ResourcesContext["luxury"].Count -= _sethCost;
      _chaosPower = Mathf.Max(0, _chaosPower - _sethPower);
      _chaosPower = Mathf.Min(_chaosPower, 100);
      _sethBonusTotal = Mathf.Min(100, _sethBonusTotal + _sethBonus);
      _sethCost += _sethCostIncrement;
      UpdateProgress();
    }

    /// <summary>
    /// Converts the percent total to a fraction: three uses give 6, which returns 0.06.
    /// </summary>
    public float GetSethBonus()
    {
      return 0.01f * _sethBonusTotal;
    }

    /// <summary>
    /// Costs army, lowers chaos by 5 and adds one person to the population; this cost never grows.
    /// </summary>
    public void Horus()
    {
      _godBlessed = true;
      GC.ResourcesContext["army"].Count -= _horusCost;
      _chaosPower = Mathf.Max(0, _chaosPower - _horusPower);
      _chaosPower = Mathf.Min(_chaosPower, 100);
      GC.Population++;
      UpdateProgress();
    }

    /// <summary>
    /// Raises chaos by 3 and closes another percent of building output. Subscribers are notified
    /// from the queue so that readers of GetCloseBuildBuff pick up the change.
    /// </summary>
    public void CloseBuilds()
    {
      _chaosPower += _closeBuildsDebuff;
      _closeBuildsTotal = Mathf.Min(100, _closeBuildsTotal + _closeBuildsBonus);
      UI.ExecuteInQueue(GC.NotifySubscribers);
      UpdateProgress();
    }

    /// <summary>
    /// A multiplier from 1 down to 0: with _closeBuildsTotal at 20 it returns 0.8.
    /// </summary>
    public float GetCloseBuildBuff()
    {
      return 1f - 0.01f * _closeBuildsTotal;
    }

    /// <summary>
    /// Setting Duration to 0 makes IsEnded true, so the trial ends and is graded by the current
    /// chaos. The guard repeats the button's lock check.
    /// </summary>
    public void PerformMiracle()
    {
      if (GC.ResourcesContext["authority"].Count < _performMiracleCost)
      {
        return;
      }
      _miraclePerformed = true;
      GC.ResourcesContext["authority"].Count -= _performMiracleCost;
      Duration = 0;
      UI.DeleteNotification(this);
      GC.NotifySubscribers();
    }

    /// <summary>
    /// Raises chaos by 3 and moves Maat production 2 closer to consumption without passing it; End
    /// resets production to 0.
    /// </summary>
    public void CloseCults()
    {
      _chaosPower += _closeCultsDebuff;
      MaatAncestry.Production = Mathf.Min(MaatAncestry.Production + _closeCultsBonus, MaatAncestry.Consumption);
      UpdateProgress();
    }

    /// <summary>
    /// Locks once production has reached consumption, because another close would change nothing.
    /// </summary>
    private bool IsCloseCultsLocked()
    {
      return MaatAncestry.Production >= MaatAncestry.Consumption;
    }

    /// <summary>
    /// Looks up the Maat source from the Consumption event on first use and caches it.
    /// </summary>
    [JsonIgnore]
    private SourceContext MaatAncestry => _maatAncestry ?? (_maatAncestry = ((Consumption)GC.Events["Consumption"]).MaatConsumption);

    /// <summary>
    /// Spends authority to lower chaos by 3; the cost then rises by 2.
    /// </summary>
    public void Reform()
    {
      GC.ResourcesContext["authority"].Count -= _reformCost;
      _chaosPower = Mathf.Max(0, _chaosPower - _reformBonus);
      _chaosPower = Mathf.Min(_chaosPower, 100);
      _reformCost += _costIncrement;
      UpdateProgress();
    }

    public void Coax()
    {
      GC.ResourcesContext["luxury"].Count -= _coaxCost;
      _chaosPower = Mathf.Max(0, _chaosPower - _coaxBonus);
      _chaosPower = Mathf.Min(_chaosPower, 100);
      _coaxCost += _costIncrement;
      UpdateProgress();
    }

    /// <summary>
    /// The help and info dialogs link to each other, and back to ShowDialog, by method name.
    /// </summary>
    public void ShowHelp()
    {
      UI.CreateDialog(this, "trial_first_intermediate_period_title".Get(), "trial_first_intermediate_period_help_text".Get(), "last_trial", "top", string.Empty);
      UI.AddButton("quest_meaning_text".Get(), "quest_meaning_tooltip".Get(), "ShowInfo");
      UI.AddButton("quest_new_society_button_back_text".Get(), "quest_new_society_button_back_tooltip".Get(), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowInfo()
    {
      UI.CreateDialog(this, "trial_first_intermediate_period_title".Get(), "trial_first_intermediate_period_info_text".Get(), "last_trial", "top", string.Empty);
      UI.AddButton("quest_button_help_text".Get(), "quest_button_help_tooltip".Get(), "ShowHelp");
      UI.AddButton("quest_new_society_button_back_text".Get(), "quest_new_society_button_back_tooltip".Get(), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    /// <summary>
    /// The last-turn flag is cleared before this turn's chaos is added. If the player lowered chaos
    /// below 100 during the turn, the countdown restarts and a new warning is shown.
    /// </summary>
    public override void Step()
    {
      Duration--;
      if (_lastTurn && _chaosPower < 100)
      {
        _lastTurn = false;
      }
      // Example: chaos 95 plus 8 per turn is capped at 100, which starts the countdown if turns
      // remain.
      _chaosPower = Mathf.Min(100, _chaosPower + _chaosPowerPerTurn);
      _lastTurnEnded = false;
      // The first Step at 100 queues the warning, and the next Step still at 100 sets
      // _lastTurnEnded, which ends the trial. The countdown does not start once Duration reaches
      // 0, because the trial ends anyway.
      if (Duration > 0 && _chaosPower >= 100)
      {
        if (_lastTurn)
        {
          _lastTurnEnded = true;
        }
        else
        {
          _lastTurn = true;
          UI.ExecuteInQueue("ShowLastTurn");
        }
      }
      // Once the trial has ended, the scripted and random events below are skipped and subscribers
      // are notified from the queue.
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
        return;
      }
      // Scripted setbacks tied to fixed game turns. Some are queued so they appear after dialogs
      // that were queued earlier.
      if (GC.Turn == 290)
      {
        ShowOldPharaoh();
      }
      if (GC.Turn == 291)
      {
        ShowTaxProblems();
      }
      if (GC.Turn == 291 && GC.Events["NubiaLost"].CanWeStart())
      {
        GC.RunEvent("NubiaLost");
      }
      if (GC.Turn == 291)
      {
        GC.RunEvent("LastTrialWarning");
      }
      if (GC.Turn == 292)
      {
        StartRaid("nubian");
      }
      if (GC.Turn == 292)
      {
        ShowDistantSuccessors();
      }
      if (GC.Turn == 293 && GC.Events["LibyaLost"].CanWeStart())
      {
        GC.RunEvent("LibyaLost");
      }
      if (GC.Turn == 294)
      {
        GC.RunEvent("UpperEgyptLost");
      }
      if (GC.Turn == 294)
      {
        ShowCriminals();
        // Queued so the raid starts after the criminals dialog.
        UI.ExecuteInQueue(() => StartRaid("libyan"));
      }
      if (GC.Turn == 295)
      {
        ShowPeopleAgony();
      }
      if (GC.Turn == 296)
      {
        GC.RunEvent("MiddleEgyptLost");
      }
      if (GC.Turn == 296)
      {
        UI.ExecuteInQueue(() => StartRaid("asian"));
      }
      if (GC.Turn == 297)
      {
        ShowNomWars();
      }
      // The chance is 30 plus half the chaos, compared with Random.Range(1, 99), which gives
      // 1..98. At chaos 40 the chance is 50, so rolls 1 to 49 fire an event.
      var events = _events.Where(x => GC.Events[x].CanWeStart()).ToArray();
      if (events.Length > 0 && GetEvilEventChance() > Random.Range(1, 99))
      {
        // A Seth protection charge absorbs the event and returns early, which also skips the
        // criminals roll for this turn.
        if (GC.SethProtectAmount > 0)
        {
          Debug.LogWarning("Seth protection activated");
          UI.ExecuteInQueue("ActivateSethProtection");
          return;
        }
        var evilEvent = events.RandomElement();
        GC.RunEvent(evilEvent);
      }
      // Uses the same kind of roll: after one criminals event the chance is 30, so rolls 1 to 29
      // add a rob task.
      if (_criminalsEventChance > Random.Range(1, 99))
      {
        // Candidate cells have no despoil task and are not on river landscape.
        var cells = GC.City.Cells.Values.Where(x => !x.HasTask("task_despoile_name") && x.CellLandscape.ID != "h_river").ToArray();
        if (cells.Length > 0)
        {
          ((RandomCriminals)GC.Events["RandomCriminals"]).AddRobTask(cells.RandomElement(), true, true, true, false);
        }
      }
    }

    /// <summary>
    /// Uses up one Seth protection charge and tells the player it was spent.
    /// </summary>
    public void ActivateSethProtection()
    {
      Global.AddSethProtects(-1);
      PlaySoundInQueue(EventSoundType.Positive);
      UI.ShowDialog("cult_seth_event_protect_activated_title".Get(), "cult_seth_event_protect_activated_text".Get(1), "cult_seth", "left");
    }

    /// <summary>
    /// Costs authority and adds chaos with no cap at 100; unless the trial has ended, it queues the
    /// LostFavor event to follow.
    /// </summary>
    public void ShowOldPharaoh()
    {
      GC.ResourcesContext["authority"].Count -= _oldPharaohCost;
      _chaosPower += _oldPharaohDebuff;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.CreateDialog(this, "event_old_pharaoh_title".Get(), "event_old_pharaoh_text".Get(_oldPharaohCost, _oldPharaohDebuff), "unhappy-4", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      // Adding chaos here cannot by itself make IsEnded true, because that result depends on
      // Duration and _lastTurnEnded.
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
      else
      {
        UI.ExecuteInQueue("RunLostFavor");
      }
    }

    public void RunLostFavor()
    {
      GC.RunEvent("LostFavor");
    }

    /// <summary>
    /// Costs both food and production and adds chaos with no cap.
    /// </summary>
    public void ShowTaxProblems()
    {
      GC.ResourcesContext["food"].Count -= _taxProblemsCost;
      GC.ResourcesContext["production"].Count -= _taxProblemsCost;
      _chaosPower += _taxProblemsDebuff;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.CreateDialog(this, "event_tax_problems_title".Get(), "event_tax_problems_text".Get(_taxProblemsCost, _taxProblemsDebuff), "tax_problems", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
    }

    /// <summary>
    /// Costs authority and adds chaos, then shows a dialog that links to its info page.
    /// </summary>
    public void ShowDistantSuccessors()
    {
      GC.ResourcesContext["authority"].Count -= _successorsCost;
      _chaosPower += _successorsDebuff;
      PlaySoundInQueue(EventSoundType.Negative);
      ShowDistantSuccessorsDialog();
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
    }

    /// <summary>
    /// Shown each time the countdown starts, to warn that chaos has reached 100.
    /// </summary>
    public void ShowLastTurn()
    {
      UI.CreateDialog(this, "last_trial_warning_title".Get(), "last_trial_warning_text".Get(100), "last_trial", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowDistantSuccessorsDialog()
    {
      UI.CreateDialog(this, "event_distant_successors_title".Get(), "event_distant_successors_text".Get(_oldPharaohCost, _oldPharaohDebuff), "dynasty_seventh_eight", "top", string.Empty);
      UI.AddButton("quest_meaning_text".Get(), "quest_meaning_tooltip".Get(), "ShowDistantSuccessorsInfo");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowDistantSuccessorsInfo()
    {
      UI.CreateDialog(this, "event_distant_successors_title".Get(), "event_distant_successors_info_text".Get(), "dynasty_seventh_eight", "top", string.Empty);
      UI.AddButton("quest_new_society_button_back_text".Get(), "quest_new_society_button_back_tooltip".Get(), "ShowDistantSuccessorsDialog");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    /// <summary>
    /// Adds chaos and raises the per-Step rob chance that Step checks.
    /// </summary>
    public void ShowCriminals()
    {
      _chaosPower += _criminalsDebuff;
      _criminalsEventChance += _criminalsChances;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.CreateDialog(this, "event_criminals_title".Get(), "event_criminals_text".Get(_criminalsChances, _criminalsDebuff), "criminal_bandits", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
    }

    /// <summary>
    /// Removes population, plays the worker death effect for the same count and adds chaos.
    /// </summary>
    public void ShowPeopleAgony()
    {
      GC.PlayKillWorkerEffectAtRandomCells(_agonyCost);
      GC.Population -= _agonyCost;
      _chaosPower += _agonyDebuff;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.CreateDialog(this, "event_agony_title".Get(), "event_agony_text".Get(_agonyCost, _agonyDebuff), "unhappy-4", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
    }

    /// <summary>
    /// Adds chaos, then queues the LowerEgyptLost event whether or not the trial has ended.
    /// </summary>
    public void ShowNomWars()
    {
      _chaosPower += _warDebuff;
      PlaySoundInQueue(EventSoundType.Negative);
      UI.CreateDialog(this, "event_war_title".Get(), "event_war_text".Get(_warDebuff), "dynasty_seventh_eight", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      if (IsEnded())
      {
        UI.ExecuteInQueue(GC.NotifySubscribers);
      }
      UI.ExecuteInQueue("RunLowerEgyptLost");
    }

    public void RunLowerEgyptLost()
    {
      GC.RunEvent("LowerEgyptLost");
    }

    /// <summary>
    /// Uses integer division: chaos 45 gives 30 + 22 = 52, and chaos 100 gives 80.
    /// </summary>
    private int GetEvilEventChance()
    {
      return 30 + _chaosPower / 2;
    }

    /// <summary>
    /// True when the turns run out, or when chaos has stayed at 100 for a full Step after the
    /// warning.
    /// </summary>
    public override bool IsEnded()
    {
      return Duration <= 0 || (_chaosPower >= 100 && _lastTurnEnded);
    }

    /// <summary>
    /// Chaos of 100 or more means failure. Otherwise the result is bronze, or gold when chaos is
    /// under 50, or silver when it is under 75. The cleanup after the branch runs in both cases.
    /// </summary>
    public override void End()
    {
      if (_chaosPower >= 100)
      {
        GC.Events["globals"].Set("trial_finish_8", "fail");
        PlaySoundInQueue(EventSoundType.Negative);
        ShowFailDialog();
        UI.ExecuteInQueue("ShowScoresFinalFail");
      }
      else
      {
        RewardAchieve("TRIAL_8_1");
        if (!_godBlessed)
        {
          RewardAchieve("TRIAL_8_2");
        }
        if (_miraclePerformed)
        {
          RewardAchieve("TRIAL_8_3");
        }
        // The bronze values are set first as defaults; their text also shows the silver threshold.
        var titleParameter = _wins[0][2] + "_title";
        var multiplier = _wins[0][1].Parse();
        var bronzeBonus = _wins[0][3].Parse();
        var bonusText = "trial_first_intermediate_period_success_text_bonus_1".Get(int.Parse(_wins[1][0]), bronzeBonus, multiplier);
        GC.Events["globals"].Set("trial_finish_8", "bronze");
        // Gold is checked first, so chaos 40 gives gold, 60 gives silver and 80 stays bronze.
        if (_chaosPower < int.Parse(_wins[2][0]))
        {
          titleParameter = _wins[2][2] + "_title";
          multiplier = _wins[2][1].Parse();
          bonusText = "trial_first_intermediate_period_success_text_bonus_3".Get(multiplier);
          GC.Events["globals"].Set("trial_finish_8", "gold");
        }
        else if (_chaosPower < int.Parse(_wins[1][0]))
        {
          titleParameter = _wins[1][2] + "_title";
          multiplier = _wins[1][1].Parse();
          var silverBonus = _wins[1][3].Parse();
          bonusText = "trial_first_intermediate_period_success_text_bonus_2".Get(int.Parse(_wins[2][0]), silverBonus, multiplier);
          GC.Events["globals"].Set("trial_finish_8", "silver");
        }
        _successTitle = titleParameter.Get();
        _successText = "trial_first_intermediate_period_success_text".Get(bonusText);
        PlaySoundInQueue(EventSoundType.BattleWin);
        ShowSuccess();
      }
      if (_ptahBonusTotal > 0)
      {
        // Removes the modifier once for each Ptah use: a total of 15 with a bonus of 5 means three
        // calls.
        for (var i = 0; i < _ptahBonusTotal / _ptahBonus; i++)
        {
          Global.AddWonderBonusModifier(-_ptahBonus);
        }
      }
      // Undoes every CloseCults raise, whatever the outcome of the trial.
      MaatAncestry.Production = 0;
    }

    /// <summary>
    /// The success dialogs chain through the queue: ShowSuccess, then ShowSuccess2, then
    /// ShowSuccess3, then ShowScoresWin.
    /// </summary>
    public void ShowSuccess()
    {
      UI.CreateDialog(this, _successTitle, _successText, "king_praise", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      UI.ExecuteInQueue("ShowSuccess2");
    }

    public void ShowSuccess2()
    {
      PlaySoundInQueue(EventSoundType.BattleWin);
      UI.CreateDialog(this, "trial_first_intermediate_period_success_2_title".Get(), "trial_first_intermediate_period_success_2_text".Get(), "game_victory", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      UI.ExecuteInQueue("ShowSuccess3");
    }

    public void ShowSuccess3()
    {
      PlaySoundInQueue(EventSoundType.Positive);
      UI.CreateDialog(this, "trial_first_intermediate_period_success_3_title".Get(), "trial_first_intermediate_period_success_3_text".Get(), "dynasty_eight", "top", string.Empty);
      UI.AddCloseButton();
      UI.ShowDialog();
      UI.ExecuteInQueue("ShowScoresWin");
    }

    /// <summary>
    /// The fail dialog and its info dialog link to each other by method name.
    /// </summary>
    public void ShowFailDialog()
    {
      UI.CreateDialog(this, "trial_first_intermediate_period_fail_title".Get(), "trial_first_intermediate_period_fail_text".Get(), "gameover_all_dead", "top", string.Empty);
      UI.AddButton("quest_meaning_text".Get(), "quest_meaning_tooltip".Get(), "ShowFailDialogInfo");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowFailDialogInfo()
    {
      UI.CreateDialog(this, "trial_first_intermediate_period_fail_title".Get(), "trial_first_intermediate_period_fail_info_text".Get(), "gameover_all_dead", "top", string.Empty);
      UI.AddButton("quest_new_society_button_back_text".Get(), "quest_new_society_button_back_tooltip".Get(), "ShowFailDialog");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    /// <summary>
    /// Starts a RuinousRaid from an independent, colonized society of the given race. It logs an
    /// error and returns when no such society or no target cell is found.
    /// </summary>
    private void StartRaid(string raceId)
    {
      var societies = GC.Societies.Values.Where(x => x.ControlType == SocietyControlType.Independent && !x.NonColonized && x.RaceId == raceId).ToArray();
      if (!societies.Any())
      {
        Debug.LogError($"Failed to find society of race {raceId}");
        return;
      }
      // When none of the societies is hostile, one random society's relationship level is set to 0
      // before the hostile ones are gathered.
      if (societies.All(s => s.PlayerRelationship().RelationshipId != "hostile"))
      {
        societies.RandomElement().PlayerRelationship().Level = 0f;
      }
      var hostiles = societies.Where(s => s.PlayerRelationship().RelationshipId == "hostile").ToList();
      var raider = hostiles.RandomElement();
      var cell = raider.FindCellForAttack(true);
      if (cell == null)
      {
        Debug.LogError("No cells to attack");
        return;
      }
      // The cloned raid event is given the raider's id as its attacking society.
      var raid = GC.RunClonedEvent("RuinousRaid", cell) as RuinousRaid;
      if (raid != null)
      {
        raid.AttackingSocietyId = raider.SocietyId;
      }
      else
      {
        Debug.LogError("Failed to create RuinousRaid event");
      }
    }

    /// <summary>
    /// Lowers chaos by the Ibi bonus, never below 0.
    /// </summary>
    public void OnIbiPyramidCompleted()
    {
      _chaosPower = Mathf.Max(0, _chaosPower - IbiChaosPowerBonus);
    }
  }
}
