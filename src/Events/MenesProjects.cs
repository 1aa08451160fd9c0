/*
 * Runs the new-capital quest, in which both the white wall and the main temple must be built.
 * Begin applies the flood and food effects and, unless started by cheat, queues Begin2. Begin2
 * creates both build tasks, may add a culture bonus and starts a random help timer that Step
 * counts down. Completion events such as WhiteWallCompleted call CompeteWonder, which marks each
 * wonder and records its turn; IsEnded turns true once both are done. End rewards the player,
 * re-enables war actions, takes control of societies in cells ED01–ED10 and queues End2 to start
 * the dynasty quests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
  public class MenesProjects : GameEvent
  {
    private bool _whiteWallCompleted;
    private bool _templeCompleted;
    private int _pyramidIndex;
    /// <summary>
    /// This value is only shown in the start text; the chance itself is set from the literal 0.7.
    /// </summary>
    private int _waterfloodDebuff = 30;
    private int _foodBonus = 1;
    /// <summary>
    /// The bonus stays 0 unless the Egypt union trial has ended by the time Begin2 runs.
    /// </summary>
    private int _cultureBonus;
    private int _toNextHelpTurns;

    private string _whiteWallId = "white_wall";
    private string _templeId = "main_temple";
    private string _cultureBonusText = string.Empty;
    /// <summary>
    /// When set, Begin skips Begin2, so no tasks or help timer are created, and IsEnded returns
    /// true at once.
    /// </summary>
    public bool StartedByCheat;

    /// <summary>
    /// CompeteWonder sets these turns and End compares them.
    /// </summary>
    private int _templeTurn;
    private int _palaceTurn;

    /// <summary>
    /// Holds society ids already taken over, so a society found on several ED cells is processed
    /// once.
    /// </summary>
    List<string> _controlledSocieties = new List<string>();
    
    public override void Begin()
    {
      // A draw of the damaging flood is redrawn 30% of the time (_waterfloodDebuff); like the food
      // bonus, this stays after the quest.
      GC.Events["Globals"].Set("WaterfloodChance", 0.7f);
      Global.AbsolutBonusSet(this, "food", _foodBonus);

      PlaySoundInQueue(EventSoundType.Popup);
      UI.ShowDialog(LM.Get("quest_new_capital_start_title"), 
        LM.Get("quest_new_capital_start_text", _waterfloodDebuff, _foodBonus), "pharaoh_speak");
      
      // Begin2 is queued so it runs after the start dialog.
      if (!StartedByCheat)
        UI.ExecuteInQueue("Begin2");
    }

    public void Begin2()
    {
      var whiteWall = GC.City.Cells["MH03"];
      var temple = GC.City.Cells["MH04"];
      CreatePyramidTask(_whiteWallId, whiteWall);
      CreatePyramidTask(_templeId, temple);

      var newKingdom = GC.Events["NewKingdom"] as NewKingdom;
      if (newKingdom.EgyptUnionTrialEnded)
      {
        // The bonus equals one turn's culture production at the moment Begin2 runs, and it stays
        // at that value afterwards.
        _cultureBonus = Global.GetCultureProductionByTurn();
        Global.AbsolutBonusSet(this, "culture", _cultureBonus);
        _cultureBonusText = LM.Get("quest_new_capital_culture_bonus", _cultureBonus);
      }

      // The integer Random.Range excludes its maximum, giving 4, 5 or 6 turns.
      _toNextHelpTurns = Random.Range(4, 7);

      UI.AddEffect(this, "icon_walls", "menu_gold", "ShowDialog", LM.Get("quest_new_capital_title"));
      UI.ExecuteInQueue("ShowEffect");
    }

    public void ShowEffect()
    {
      PlaySoundInQueue(EventSoundType.Popup);
      ShowDialog();
    }
    
    /// <summary>
    /// Unlike the WonderQuest version, this takes the wonder id and cell directly and stores
    /// nothing, so both wonders can be under construction at once.
    /// </summary>
    private void CreatePyramidTask(string pyramidId, CellContext targetCell)
    {
      UI.MoveCameraTo(targetCell, 1f);

      var wonderInfo = GC.GetUserWonder(pyramidId);

      var template = new CreateWonderTaskTemplate(wonderInfo);

      TaskTemplate.CreateTaskFrom(template, targetCell, task =>
      {
        task.Visible = false;
        task.Activated = false;
        PlaySoundInQueue(EventSoundType.TaskPositive);
        UI.FadeInTaskIcon(targetCell, task);
      }, false);
    }

    public void ShowDialog()
    {
      UI.CreateDialog(this, LM.Get("quest_new_capital_title"),
        LM.Get("quest_new_capital_text", _cultureBonusText, LM.Get(Global.GetWonderTitleId(_templeId))), "pharaoh_speak");
      UI.AddButton(LM.Get("quest_new_capital_temple_text"), LM.Get("quest_new_capital_button_tooltip"),
        () => UI.MoveCameraTo(GC.City.Cells["MH04"], 1.5f));
      UI.AddButton(LM.Get("quest_new_capital_palace_text"), LM.Get("quest_new_capital_button_tooltip"),
        () => UI.MoveCameraTo(GC.City.Cells["MH03"], 1.5f));
      UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowMeaning");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowMeaning()
    {
      UI.CreateDialog(this, LM.Get("quest_new_capital_title"),
        LM.Get("quest_new_capital_info_text"), "pharaoh_speak");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
        "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public override void Step()
    {
      // Help runs on the Step that brings the counter to 0. A timer of 4 fires on the fourth Step,
      // then restarts at 4–6.
      _toNextHelpTurns--;
      if (_toNextHelpTurns == 0)
      {
        _toNextHelpTurns = Random.Range(4, 7);
        Help();
      }
    }

    public void Help()
    {
      // Production is 7–18 and luxury is 5–10, because the integer maximum is excluded.
      var production = Random.Range(7, 19);
      var luxury = Random.Range(5, 11);
      
      GC.ResourcesContext["production"].Count += production;
      GC.ResourcesContext["luxury"].Count += luxury;
      
      PlaySoundInQueue(EventSoundType.Popup);
      UI.ShowDialog(LM.Get("quest_new_capital_help_title"), 
        LM.Get("quest_new_capital_help_text", production, luxury), "colonization_by_land");
    }

    public override bool IsEnded()
    {
      return (_whiteWallCompleted && _templeCompleted) || StartedByCheat;
    }
    
    /// <summary>
    /// Ids other than the two wonders change no flag but still post the notification.
    /// </summary>
    public void CompeteWonder(string wonderId)
    {
      if (wonderId == _whiteWallId)
      {
        _whiteWallCompleted = true;
        _palaceTurn = GC.Turn;
      }
      if (wonderId == _templeId)
      {
        _templeCompleted = true;
        _templeTurn = GC.Turn;
      }

      var wonderInfo = GC.DefaultWonders[wonderId];
      UI.AddNotification(this, GC.AbilityAssets[wonderInfo.AbilityId].IconId, "menu_gray", "ShowDialog", 
        LM.Get("wonder_completed_notification", LM.Get(Global.GetWonderTitleId(wonderId))));
      GC.NotifySubscribers();
    }

    public override void End()
    {
      // QUEST_5 is granted only when both recorded turns are equal, meaning palace and temple were
      // completed on the same turn.
      if (_palaceTurn == _templeTurn)
        RewardAchieve("QUEST_5");
      
      // The capital upgrade's percent becomes a population modifier on Egypt cell ED03.
      GC.Egypt.Cells["ED03"].AddPopulationModifier(GC.StrategicImprovementUpgrades["capital"].Percent);
      
      PlaySoundInQueue(EventSoundType.Positive, true);
      ShowResult();
      
      var events = GC.Events["Globals"] as Globals;
      events.NewKingdom_DisableWarActions = false;

      var trialFailed = GC.Events["EgyptUnionTrialFailed"] as EgyptUnionTrialFailed;
      // The flag is set only while the trial-failed event is running.
      if (trialFailed.IsRun)
        trialFailed.MenesProjectEnded = true;

      // Exactly these ten Egypt cells are checked; cells without a society are skipped.
      ControlSociety("ED01");
      ControlSociety("ED02");
      ControlSociety("ED03");
      ControlSociety("ED04");
      ControlSociety("ED05");
      ControlSociety("ED06");
      ControlSociety("ED07");
      ControlSociety("ED08");
      ControlSociety("ED09");
      ControlSociety("ED10");
      
      var inefficiency = GC.Events["Inefficiency"] as Inefficiency;
      inefficiency.OnMenesProjectsEnded();

      // End2 is queued so the dynasty quests start after the result dialog.
      UI.ExecuteInQueue("End2");
    }
    
    public void End2()
    {
      // start pyramid quests only if we did not start it from the tutorial
      if (GC.Events["FirstDynasty"].Duration > 1)
        GC.RunEvent("FirstDynastyPyramids");
      
      if (GC.Events["SecondDynasty"].Duration > 1)
        GC.RunEvent("SecondDynastyPyramids");

      if (GC.Events["ThirdDynasty"].Duration > 1)
        GC.RunEvent("ThirdDynastyPyramid");
      
      // The Memphis stone quest starts unconditionally, unlike the three dynasty quests above.
      GC.RunEvent("QuestMemphisStone");
    }

    private void ControlSociety(string cellId)
    {
      var cell = GC.Egypt.Cells[cellId];
      if (cell.HasSociety)
      {
        // A society already taken over returns early, so repeated ids are not changed twice.
        if (_controlledSocieties.Contains(cell.SocietyId))
          return;
        
        _controlledSocieties.Add(cell.SocietyId);
        var society = cell.SocietyContext;
        // The society becomes controlled, adopts the horus cult and has all its cells explored.
        society.ControlType = SocietyControlType.Controlled;
        society.CultId = "horus";
        society.ExploreAllCells();
      }
    }

    public void ShowResult()
    {
      UI.CreateDialog(this, LM.Get("quest_new_capital_result_title"),
        LM.Get("quest_new_capital_result_text", LM.Get(Global.GetWonderTitleId(_templeId))), "priests_procession");
      UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowResultMeaning");
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public void ShowResultMeaning()
    {
      UI.CreateDialog(this, LM.Get("quest_new_capital_result_info_title"),
        LM.Get("quest_new_capital_result_info_text"), "priests_procession");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
        "ShowResult");
      UI.AddCloseButton();
      UI.ShowDialog();
    }
  };
};
