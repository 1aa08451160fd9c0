/*
 * Resolves the New Kingdom milestone into one of five outcomes chosen in CanWeStart. Begin grants
 * the outcome's culture reward and a permanent culture bonus, and for the best outcome it also
 * gives control of ED01, ED02 and the Upper Egypt society. Begin then sets the
 * NewKingdom_DisableWarActions global and queues AfterEnd to notify subscribers.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Events {
  public class NewKingdom : GameEvent {
    public bool ChiefdomQuestCompleted;
    public bool EgyptUnionTrialEnded;
    public bool EgyptConquered;
    /// <summary>
    /// Lets CanWeStart skip every turn threshold.
    /// </summary>
    public bool ByCheat;

    /// <summary>
    /// Stays 0 until CanWeStart picks an outcome. 1 means all goals are met; 2 and 3 mean the union
    /// trial ended, with or without the chiefdom quest; 4 and 5 mean the union trial has not ended,
    /// with or without the chiefdom quest.
    /// </summary>
    private int _state;
    private float _cultureBonus = 2;
    private string _effectText;
    private string _bonusText;

    public override bool CanWeStart() {
      ChiefdomQuestCompleted = GC.Events["QuestNewChiefdom"].IsEnd;
      // Without ByCheat, outcome 1 can be chosen from turn 119, while the other outcomes need turn
      // 123.
      if (GC.Turn >= 119 || ByCheat) {
        if (ChiefdomQuestCompleted && EgyptConquered && EgyptUnionTrialEnded) {
          _state = 1;
          return true;
        }
      }
      if (GC.Turn >= 123 || ByCheat) {
        if (EgyptUnionTrialEnded) {
          // Example: at turn 125 with the union trial ended and the chiefdom quest not done, the
          // state is 3, which gives the second effect text and +30 culture.
          _state = ChiefdomQuestCompleted ? 2 : 3;
          return true;
        }
      }
      if (GC.Turn >= 123 || ByCheat) {
        _state = ChiefdomQuestCompleted ? 4 : 5;
      }
      return _state > 0;
    }

    public override void Begin() {
      // The text index is 1 for state 1, 2 for states 2 and 3, and 3 for states 4 and 5.
      int id = 1;
      if (_state == 2 || _state == 3) {
        id = 2;
      }
      if (_state == 4 || _state == 5) {
        id = 3;
      }

      _effectText = LM.Get("event_new_kingdom_effect_" + id);
      _bonusText = string.Empty;
      if (_state == 1) {
        _bonusText = LM.Get("event_new_kingdom_bonus", 100);
        GC.ResourcesContext["culture"].Count += 100;
        ControlSociety(GC.Egypt.Cells["ED01"]);
        ControlSociety(GC.Egypt.Cells["ED02"]);
        SocietyContext horus = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
        if (horus != null) {
          horus.ControlType = SocietyControlType.Controlled;
          horus.ExploreAllCells();
        } else {
          Debug.LogError("Failed to find upper egypt");
        }
      }

      if (_state == 2) {
        _bonusText = LM.Get("event_new_kingdom_bonus", 60);
        GC.ResourcesContext["culture"].Count += 60;
      }

      if (_state == 3) {
        _bonusText = LM.Get("event_new_kingdom_bonus", 30);
        GC.ResourcesContext["culture"].Count += 30;
      }

      // The +2 culture bonus is applied in every outcome, including states 4 and 5, which get no
      // one-off culture.
      Global.AbsolutBonusSet(this, "culture", _cultureBonus, "events");
      PlaySoundInQueue(EventSoundType.Popup);

      ShowDialog();

      GC.Events["globals"].Set("NewKingdom_DisableWarActions", true);
      UI.ExecuteInQueue("AfterEnd");
    }

    public void AfterEnd() {
      GC.NotifySubscribers();
    }

    public void ShowDialog() {
      UI.CreateDialog(this, LM.Get("event_new_kingdom_title"), LM.Get("event_new_kingdom_text", _effectText, _cultureBonus, _bonusText), "cult_horus", "left");
      UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public void ShowInfo() {
      UI.CreateDialog(this, LM.Get("event_new_kingdom_title"), LM.Get("event_new_kingdom_info"), "cult_horus", "left");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    private void ControlSociety(CellContext cell) {
      if (!cell.HasSociety) {
        return;
      }

      SocietyContext society = cell.SocietyContext;
      society.ControlType = SocietyControlType.Controlled;
      society.ExploreAllCells();    
    }
  }
}
