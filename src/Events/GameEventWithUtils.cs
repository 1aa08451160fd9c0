/*
 * Adds a score from the chosen starting options to a score from eight trial results, maps the
 * total to a rank, and builds the score dialog, whose buttons depend on the ExitType string stored
 * in the globals event. The ShowScores* entry points set ExitType and isRestart first and then
 * call ShowScores, which reads both. Button and queue strings such as "Observe" or "Restart" match
 * the names of methods declared here. ShowScoresWin also grants achievements from the same totals.
 * The quiz entries return to the score or game-over dialog when they finish.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;

namespace Events
{
  public class GameEventWithUtils : GameEvent
  {
    /// <summary>
    /// Rank thresholds in ascending order; ShowScores tests them from the highest down, and
    /// ShowScoresWin grants one achievement per threshold reached. POINTS_GOD, 31, equals the
    /// largest total without mode bonuses or debuff: 24 from eight gold trials plus 2 + 3 + 2 from
    /// the starting options.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_PEASANT = 7;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_WARRIOR = 10;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_CRAFTER = 13;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_TRADER  = 17;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_PRIEST  = 21;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_NOBLE   = 25;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_HORUS_HAND = 28;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_KING    = 30;
    [Newtonsoft.Json.JsonIgnore]
    const int POINTS_GOD     = 31;

    /// <summary>
    /// Set by each ShowScores* entry point; in the win and final-fail branch it picks a New Game
    /// button over Exit. Exam does not reset it, so after the quiz the same buttons come back.
    /// </summary>
    bool isRestart = false;

    public int GetStartScores()
    {
      int score = 0;

      // Each pair is an else-if, so when both options of a pair are selected only the first
      // counts. Example: surviving, hell and predetermination give 2 + 3 + 2 = 7 before the debuff
      // and mode bonuses.
      if (GC.Bonuses["start_resettlement_involuntary"].Selected) score += 1;
      else if (GC.Bonuses["start_resettlement_surviving"].Selected) score += 2;

      if (GC.Bonuses["start_land_order"].Selected) score += 1;
      else if (GC.Bonuses["start_land_hell"].Selected) score += 3;

      if (GC.Bonuses["start_random_lastjudgment"].Selected) score += 1;
      else if (GC.Bonuses["start_random_predetermination"].Selected) score += 2;

      // The debuff can push the total below zero; no lower bound is applied.
      score -= Global.AncestorsScoreDebuff;

      // These mode bonuses match the amounts added to max_points in ShowScores and shown in the
      // mode icon tooltips.
      if (Global.GameParamSelected("mode_ufo")) score += 2;
      if (Global.GameParamSelected("mode_mummy")) score += 4;

      return score;
    }

    public int GetFinalScores()
    {
      int score = 0;
      // Each of the eight trials adds 3 for gold, 2 for silver, 1 for bronze and nothing for any
      // other value, including a missing one, so the result runs from 0 to 24.
      if (GC.Events["globals"].Get<string>("trial_finish_1") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_1") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_1") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_2") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_2") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_2") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_3") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_3") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_3") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_4") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_4") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_4") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_5") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_5") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_5") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_6") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_6") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_6") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_7") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_7") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_7") == "bronze") score += 1;

      if (GC.Events["globals"].Get<string>("trial_finish_8") == "gold") score += 3;
      else if (GC.Events["globals"].Get<string>("trial_finish_8") == "silver") score += 2;
      else if (GC.Events["globals"].Get<string>("trial_finish_8") == "bronze") score += 1;

      return score;
    }

    public void ShowScores()
    {
      string currentMusic = (MusicController.instance.GetCurrentMusic());
      // Music switches only when neither event loop is already playing, and it picks one of the
      // two at random, so reopening the dialog keeps the current track.
      if (currentMusic != "event_music_loop" && currentMusic != "event_music_loop2")
        MusicController.instance.SwitchMusic(UnityEngine.Random.value > 0.5 ? "event_music_loop" : "event_music_loop2");
      // Demo, endless, no-trials and sandbox games skip the score dialog and queue EndGame
      // instead.
      if (GC.Events["globals"].Get<string>("ExitType") == "ShowScoresDemo" || Global.EndlessModeEnabled || Global.GameParamSelected("company_no_trials") || Global.GameParamSelected("company_sandbox"))
      {
        UI.ExecuteInQueue("EndGame");
        return;
      }
      // max_points gets the same mode bonuses as GetStartScores, so it stays the highest total
      // reachable without the debuff for the chosen modes.
      int max_points = POINTS_GOD;
      if (Global.GameParamSelected("mode_ufo")) max_points += 2;
      if (Global.GameParamSelected("mode_mummy")) max_points += 4;

      int final_points = GetFinalScores();
      int start_points = GetStartScores();
      final_points += start_points;
      var g = (Globals)GC.Events["globals"];
      // A stored bonus id is used when present; otherwise the first selected bonus of that column
      // is used, and First throws if that column has none selected.
      var bonus1 = string.IsNullOrEmpty(g.start_bonus_id_1) ? GC.Bonuses.First(x => (x.Value.Column == 1 && x.Value.Selected)).Value : GC.Bonuses[g.start_bonus_id_1];
      var bonus2 = string.IsNullOrEmpty(g.start_bonus_id_2) ? GC.Bonuses.First(x => (x.Value.Column == 2 && x.Value.Selected)).Value : GC.Bonuses[g.start_bonus_id_2];
      var bonus3 = string.IsNullOrEmpty(g.start_bonus_id_3) ? GC.Bonuses.First(x => (x.Value.Column == 3 && x.Value.Selected)).Value : GC.Bonuses[g.start_bonus_id_3];
      var bonus4 = string.IsNullOrEmpty(g.start_bonus_id_4) ? GC.Bonuses.First(x => (x.Value.Column == 4 && x.Value.Selected)).Value : GC.Bonuses[g.start_bonus_id_4];
      string rank_icon_id;
      string rank_text;
      // The tests run from the highest threshold down, so the first match is the highest rank
      // reached. Example: 26 points fails 31, 30 and 28 and stops at POINTS_NOBLE, 25.
      if (final_points >= POINTS_GOD)
      {
        rank_icon_id = "final_god";
        rank_text = LM.Get("general_scores_rank10");
      }
      else if (final_points >= POINTS_KING)
      {
        rank_icon_id = "final_king";
        rank_text = LM.Get("general_scores_rank9");
      }
      else if (final_points >= POINTS_HORUS_HAND)
      {
        rank_icon_id = "final_ra_hand";
        rank_text = LM.Get("general_scores_rank8");
      }
      else if (final_points >= POINTS_NOBLE)
      {
        rank_icon_id = "final_noble";
        rank_text = LM.Get("general_scores_rank7");
      }
      else if (final_points >= POINTS_PRIEST)
      {
        rank_icon_id = "final_priest";
        rank_text = LM.Get("general_scores_rank6");
      }
      else if (final_points >= POINTS_TRADER)
      {
        rank_icon_id = "final_trader";
        rank_text = LM.Get("general_scores_rank5");
      }
      else if (final_points >= POINTS_CRAFTER)
      {
        rank_icon_id = "final_crafter";
        rank_text = LM.Get("general_scores_rank4");
      }
      else if (final_points >= POINTS_WARRIOR)
      {
        rank_icon_id = "final_warrior";
        rank_text = LM.Get("general_scores_rank3");
      }
      else if (final_points >= POINTS_PEASANT)
      {
        rank_icon_id = "final_peasant";
        rank_text = LM.Get("general_scores_rank2");
      }
      else
      {
        rank_icon_id = "final_child";
        rank_text = LM.Get("general_scores_rank1");
      }
        
      // A population of 200 or more overrides whichever rank was chosen above.
      if (GC.Population >= 200)
      {
        rank_icon_id = "final_cheater";
        rank_text = LM.Get("general_scores_rank11");
      }

      string back_id;

      back_id = "final_back_1";

      // Each later check overwrites back_id, so the order of precedence is colossal pyramid, any
      // wonder, temple, houses, then the default.
      if (GC.City.Cells.Values.Any(x => x.HasTask("houses"))) back_id = "final_back_2";
      if (GC.City.Cells.Values.Any(x => x.HasTask("temple"))) back_id = "final_back_3";
      if (GC.City.Cells.Values.Any(x => x.AssignedTasks.Any(task => task.IsWonder))) back_id = "final_back_4";
      if (GC.Events["globals"].Get<bool>("HasColossalPyramid")) back_id = "final_back_5";

      // A total of zero or less gets the negative sound.
      if (final_points <= 0) PlaySoundInQueue(EventSoundType.Negative, false);
      else PlaySoundInQueue(EventSoundType.Positive, false);

      string ancestors_oblivion_tooltip = string.Empty;
      // Stays empty unless oblivion triggered at least once; the tooltip reports the same debuff
      // that GetStartScores subtracts.
      if (GC.AncestorsOblivionTriggeredCounter > 0)
        ancestors_oblivion_tooltip = LM.Get("event_ancestors_oblivion_final_score_tooltip", Global.AncestorsScoreDebuff);

      UI.CreateScoresDialog(
        bonus1,
        bonus2,
        bonus3,
        bonus4,
        back_id,
        rank_icon_id,
        start_points,
        final_points,
        max_points,
        rank_text,
        ancestors_oblivion_tooltip,
        "icon_forefather"
        );

      // These numbers only fill the tooltip texts of the extra icons; they do not change the
      // score.
      int additional_scarabs = 2;
      var popup_desc_scarab = string.Format("<color=blue>{0}</color>\n{1}", LM.Get("start_challenge_title"),
        LM.Get("start_challenge_descr", additional_scarabs));

      int enemy_min_points = POINTS_KING; int enemy_max_points = POINTS_KING; int enemy_final_points = POINTS_KING; int enemy_final_mult = 3;
      var descr2 = LM.Get("start_training_descr2", enemy_min_points, enemy_max_points, enemy_final_points, enemy_final_mult);
      var popup_desc_chicken = string.Format("<color=blue>{0}</color>\n{1}", LM.Get("start_training_title"),
        LM.Get("start_training_descr3", descr2));

      if (GC.Events["globals"].Get<bool>("challenge_mode")) UI.ShowExtraIcon("icon_scarab_2", popup_desc_scarab);
      if (GC.Events["globals"].Get<bool>("training_enemy")) UI.ShowExtraIcon("icon_chicken_green", popup_desc_chicken);
      if (Global.GameParamSelected("mode_ufo")) 
      {
        var bonus_param = GC.GameParams["mode_ufo"];
        // The 2 and 4 passed to the descriptions are the same bonuses this mode adds to the score.
        var ufo_desc_param = string.Format("<color=blue>{0}</color>\n{1}", LM.Get(bonus_param.Name),
          LM.Get(bonus_param.Description, 2));
        UI.ShowExtraIcon(bonus_param.IconID, ufo_desc_param);
      }
      if (Global.GameParamSelected("mode_mummy"))
      {
        var bonus_param = GC.GameParams["mode_mummy"];
        var mummy_desc_param = string.Format("<color=blue>{0}</color>\n{1}", LM.Get(bonus_param.Name),
          LM.Get(bonus_param.Description, 4));
        UI.ShowExtraIcon(bonus_param.IconID, mummy_desc_param);
      }

      // One row per trial, in the same order as trial_finish_1 to trial_finish_8 in
      // GetFinalScores.
      UI.AddQuesRow(LM.Get("score_culture_union"), GC.Events["globals"].Get<string>("trial_finish_1"));
      UI.AddQuesRow(LM.Get("score_egypt_subjugation"), GC.Events["globals"].Get<string>("trial_finish_2"));
      UI.AddQuesRow(LM.Get("score_egypt_union"), GC.Events["globals"].Get<string>("trial_finish_3"));
      UI.AddQuesRow(LM.Get("score_pharaoh_crisis"), GC.Events["globals"].Get<string>("trial_finish_4"));
      UI.AddQuesRow(LM.Get("score_civil_war"), GC.Events["globals"].Get<string>("trial_finish_5"));
      UI.AddQuesRow(LM.Get("score_pyramid_golden_age"), GC.Events["globals"].Get<string>("trial_finish_6"));
      UI.AddQuesRow(LM.Get("score_dramatic_reforms"), GC.Events["globals"].Get<string>("trial_finish_7"));
      UI.AddQuesRow(LM.Get("score_first_intermediate_period"), GC.Events["globals"].Get<string>("trial_finish_8"));

      // The quiz and share buttons appear for every ExitType that gets past the early return.
      UI.AddButton(LM.Get("ui_quiz"), string.Empty, "Exam");
      UI.AddButton(LM.Get("general_gameover_end_share"), string.Empty, () => {
        ScreenshotTaker.Share(ScreenshotTaker.ShareType.GameResult);
      }, false, false);

      // ExitType chooses the rest of the buttons; a value that matches none of these branches,
      // such as an unset one, adds no more buttons.
      if (GC.Events["globals"].Get<string>("ExitType") == "ShowScoresRestart")
        UI.AddButton(LM.Get("ui_new_game"), string.Empty, "Restart");
      else if (GC.Events["globals"].Get<string>("ExitType") == "ShowScoresExit")
        UI.AddButton(LM.Get("ui_exit"), string.Empty, "Exit");
      else if (GC.Events["globals"].Get<string>("ExitType") == "ShowScoresFail")
      {
        UI.AddButton(LM.Get("ui_continue"), string.Empty, "EndGame");
        UI.AddButton(LM.Get("general_gameover_end_choice_1"), string.Empty, "Observe");
      }
      else if (GC.Events["globals"].Get<string>("ExitType") == "ShowScoresWin"
        || GC.Events["globals"].Get<string>("ExitType") == "ScoresFinalFail")
      {
        // Playing on after the ending is offered only when both config flags are set; otherwise
        // Observe is offered.
        if (GlobalConfig.Instance.CanPlayAfterWin && GlobalConfig.Instance.StoryDlcEnabled)
          UI.AddButton(LM.Get("general_after_play_choice_1"), string.Empty, "AfterPlay");
        else
          UI.AddButton(LM.Get("general_gameover_end_choice_1"), string.Empty, "Observe");
        
        // isRestart keeps the entry point that was used, even after ExitType was rewritten to a
        // final type.
        if(isRestart)
          UI.AddButton(LM.Get("ui_new_game"), string.Empty, "Restart");
        else
          UI.AddButton(LM.Get("ui_exit"), string.Empty, "Exit");
      }
      // True for ShowScoresFail, ScoresFinalFail and ShowScoresWin; false for restart, exit and
      // any other value.
      bool hideCloseButton = GC.Events["globals"].Get<string>("ExitType") == "ShowScoresFail" ||
        GC.Events["globals"].Get<string>("ExitType") == "ScoresFinalFail" ||
        GC.Events["globals"].Get<string>("ExitType") == "ShowScoresWin";
      UI.ShowDialog(hideCloseButton);
    }

    public void Observe()
    {
      // Switches the music back to the map, then locks the turn button and the techs and cults
      // buttons.
      MusicController.instance.SwitchMusicToCurrentMap();
      UI.SetTurnButtonTextKey(LM.Get("general_gameover_end_turn"));
      UI.SetTurnButtonLocked(true);
      UI.LockButton("techs");
      UI.LockButton("cults");
    }

    public void Exam()
    {
      // The quiz calls ShowScores when it finishes; ExitType and isRestart are unchanged, so the
      // same dialog is built again.
      UI.StartQuiz(new UnityAction(ShowScores));
    }

    public void ShowScoresRestart()
    {
      isRestart = true;
      // After the game has ended, a win or final-fail type replaces the restart type so ShowScores
      // takes the ended-game branch, where isRestart true still gives a New Game button.
      if (GC.Events["globals"].Get<bool>("is_game_ended") && GC.Events["globals"].Get<bool>("is_game_won"))
        GC.Events["globals"].Set("ExitType", "ShowScoresWin");
      else if (GC.Events["globals"].Get<bool>("is_game_ended") && !GC.Events["globals"].Get<bool>("is_game_won"))
        GC.Events["globals"].Set("ExitType", "ScoresFinalFail");
      else
        GC.Events["globals"].Set("ExitType", "ShowScoresRestart");
      ShowScores();
    }

    public void ShowScoresExit()
    {
      isRestart = false;
      // Same mapping as ShowScoresRestart, but with isRestart false the ended-game branch shows an
      // Exit button.
      if (GC.Events["globals"].Get<bool>("is_game_ended") && GC.Events["globals"].Get<bool>("is_game_won"))
        GC.Events["globals"].Set("ExitType", "ShowScoresWin");
      else if (GC.Events["globals"].Get<bool>("is_game_ended") && !GC.Events["globals"].Get<bool>("is_game_won"))
        GC.Events["globals"].Set("ExitType", "ScoresFinalFail");
      else
        GC.Events["globals"].Set("ExitType", "ShowScoresExit");
      ShowScores();
    }

    public void ShowScoresFinalFail()
    {
      isRestart = false;
      GC.Events["globals"].Set("ExitType", "ScoresFinalFail");
      // Marking the game ended makes later restart or exit requests map to ScoresFinalFail, as
      // long as is_game_won stays false.
      GC.Events["globals"].Set("is_game_ended", true);
      ShowScores();
    }

    public void ShowScoresFail()
    {
      isRestart = false;
      GC.Events["globals"].Set("ExitType", "ShowScoresFail");
      ShowScores();
    }

    public void ShowScoresWin()
    {
      isRestart = false;
      var globals = GameContext.Current.GetEvent<Globals>();
      globals.ExitType = "ShowScoresWin";
      // Both flags are set, so later restart or exit requests map to ShowScoresWin.
      globals.is_game_ended = globals.is_game_won = true;
      ShowScores();

      // The totals are computed again after ShowScores, which does not return them; here they feed
      // only the achievements below.
      int final_points = GetFinalScores();
      int start_points = GetStartScores();
      final_points += start_points;

      RewardAchieve("WIN_ANY");
      if (!Global.GlobalsEvent.RewardPopulationLimitFailed) RewardAchieve("FINAL_WORKERS_LIMIT");
      if (GC.PopulationLimit >= 100) RewardAchieve("FINAL_WORKERS_MAX");
      if (!Global.GlobalsEvent.CultActionActivated) RewardAchieve("FINAL_GOD_NOUSE");
      if (!Global.GlobalsEvent.CultWorshipped) RewardAchieve("FINAL_GOD_ABJURER");
      bool has_cemetery = GC.City.Cells.Values.Any(x => x.HasTask("cemetery"));
      // In the City, white_wall and main_temple do not count as wonders; in Egypt every wonder
      // counts. FINAL_NULL needs neither a cemetery nor a counted wonder.
      bool has_wonders = GC.City.Cells.Values.Any(x => x.AssignedTasks.Any(t => t.IsWonder && t.Name != "white_wall" && t.Name != "main_temple")) ||
        GC.Egypt.Cells.Values.Any(x => x.AssignedTasks.Any(t => t.IsWonder));
      if (!has_cemetery && !has_wonders) RewardAchieve("FINAL_NULL");
      
      // The checks are independent, so every threshold reached grants its achievement: 26 points
      // grants WIN_1 to WIN_6.
      if (final_points >= POINTS_PEASANT) RewardAchieve("WIN_1");
      if (final_points >= POINTS_WARRIOR) RewardAchieve("WIN_2");
      if (final_points >= POINTS_CRAFTER) RewardAchieve("WIN_3");
      if (final_points >= POINTS_TRADER) RewardAchieve("WIN_4");
      if (final_points >= POINTS_PRIEST) RewardAchieve("WIN_5");
      if (final_points >= POINTS_NOBLE) RewardAchieve("WIN_6");
      if (final_points >= POINTS_HORUS_HAND) RewardAchieve("WIN_7");
      if (final_points >= POINTS_KING) RewardAchieve("WIN_8");
      if (final_points >= POINTS_GOD) RewardAchieve("WIN_9");
      if (Global.SelectedStartBonusCult == "Horus") RewardAchieve("WIN_HORUS");
      if (Global.SelectedStartBonusCult == "Ptah") RewardAchieve("WIN_PTAH");
      if (Global.SelectedStartBonusCult == "Seth") RewardAchieve("WIN_SETH");

      if (!globals.WasBattleLostOnce) RewardAchieve("FINAL_BATTLE_ROYAL");
      if (!globals.WasAnimalKilled) RewardAchieve("FINAL_ANIMAL_LOVER");
      if (AnimalsTaskTemplateHelper.AllAnimalsAreDomesticated()) RewardAchieve("FINAL_ANIMAL_ARK");
    }

    public void ShowScoresDemo()
    {
      isRestart = false;
      GC.Events["globals"].Set("ExitType", "ShowScoresDemo");
      ShowScores();
    }

    public void EndGame()
    {
      UI.ExecuteInQueue(()=>GC.RunEvent("GeneralGameoverEnd"));
    }

    public void Restart()
    {
      UI.NewGame();
    }

    public void Exit()
    {
      UI.BackToMainMenu();
    }

    public void BackToGame()
    {
      UI.HideDialog();
    }

    public void AfterPlay()
    {
      // Returns early once endless mode is on. Yes leads to AfterPlay2 and no leads to Exit.
      if (Global.EndlessModeEnabled)
        return;
      UI.CreateDialog(this, LM.Get("general_after_play_title"), LM.Get("general_after_play_descr"), "courier_egypt", "top");
      UI.AddButton(LM.Get("ui_yes"), LM.Get("general_after_play_yes_tooltip"), "AfterPlay2");
      UI.AddButton(LM.Get("ui_no"), LM.Get("general_after_play_no_tooltip"), "Exit");
      UI.ShowDialog(false);
    }

    public void UnlockFullGame2()
    {
      UI.CreateDialog(this, LM.Get("ui_unlock_full_version_title"), LM.Get("ui_unlock_full_version_text"),
        string.Empty, "no_calsatro");
      UI.AddButton(LM.Get("ui_unlock_full_version_button"), LM.Get("ui_unlock_full_version_button"), "UnlockFullGame3");
      UI.AddButton(LM.Get("ui_no"), LM.Get("general_after_play_no_tooltip"), "Exit");
      UI.ShowDialog(false);
    }

    public void UnlockFullGame3()
    {
      Application.OpenURL(InfoWrapper.AppUrl);
    }

    public void AfterPlay2()
    {
      // With endless mode on, ShowScores also skips the score dialog and AfterPlay returns early.
      Global.EndlessModeEnabled = true;
      Global.GlobalsEvent.CultCostIncrement = 10f;
      GC.Events["Globals"].Set("RandomEventsBlocked", false);
    }

    public void BeginGeneralGameOver()
    {
      string icon_id = string.Empty;

      // If no cult matches, icon_id stays empty.
      if (Global.SelectedStartBonusCult == "Horus") icon_id = "cult_horus";
      if (Global.SelectedStartBonusCult == "Ptah") icon_id = "cult_ptah";
      if (Global.SelectedStartBonusCult == "Seth") icon_id = "cult_seth";

      PlaySoundInQueue(EventSoundType.Neutral, false);
      UI.CreateDialog(this, LM.Get("general_gameover_end_title"), LM.Get("general_gameover_end_descr"), icon_id, "left");
      UI.AddButton(LM.Get("general_gameover_end_choice_1"), string.Empty, "Observe");
      // Restart and Exit are wrapped in EffectQueue.AddAction, while Observe and the quiz are
      // given by method name.
      UI.AddButton(LM.Get("general_gameover_end_choice_3"), string.Empty, () => {
        EffectQueue.AddAction(() => Restart());
      } );
      UI.AddButton(LM.Get("general_gameover_end_choice_2"), string.Empty, () => {
        EffectQueue.AddAction(() => Exit());
      });
      UI.AddButton(LM.Get("ui_quiz"), string.Empty, "GameOverExam");
      UI.ShowDialog(true);
    }

    public void GameOverExam()
    {
      // The quiz returns to this game-over dialog, not to the score dialog.
      UI.StartQuiz(new UnityAction(BeginGeneralGameOver));
    }

  }
}
