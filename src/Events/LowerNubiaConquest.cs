/*
 * Runs the quest to bring the four Lower Nubia cells under control. Begin adds a clickable effect
 * and opens the main dialog, which links to help, info and an optional target page. The quest ends
 * once no target cell holds an independent society. Until then, each Step spends one of the reward
 * turns, and End hands out achievements and luxury before SethKingdomConquest follows.
 */
using System.Collections.Generic;
using System.Linq;

namespace Events {
  public class LowerNubiaConquest : GameEvent {
    /// <summary>
    /// Egypt map cell ids for the quest; IsEnded, End and the move button all test this same list.
    /// </summary>
    private readonly string[] _targets = {"ED11", "ED12", "ED13", "ED14"};
    private readonly int _reward = 50;

    private int _gameTarget = 100;
    /// <summary>
    /// Counts down in Step. End still grants QUEST_8_2 at zero, so ending within five steps earns
    /// it, while a sixth step drops it to -1.
    /// </summary>
    private int _rewardTurns = 5;

    public override void Begin() {
      UI.AddEffect(this, "icon_ore_gold", "menu_gold", "ShowDialog", LM.Get("quest_lower_nubia_conquest_title"));
      PlaySoundInQueue(EventSoundType.Popup);
      ShowDialog();
    }

    public void ShowDialog() {
      UI.CreateDialog(this, LM.Get("quest_lower_nubia_conquest_title"), LM.Get("quest_lower_nubia_conquest_text", _reward), "raid_nubian_2", "top");
      // The target page can only be reached in the company_full game mode.
      if (Global.GameParamSelected("company_full")) {
        UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"), "ShowTarget");
      }
      UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
      UI.AddButton(LM.Get("button_move_text"), LM.Get("quest_new_capital_button_tooltip"), () => {
        // Jumps to the first target that is still independent; once none is left, the button does
        // nothing.
        string id = _targets.FirstOrDefault(x => GC.Egypt.Cells[x].HasSociety && GC.Egypt.Cells[x].SocietyContext.ControlType == SocietyControlType.Independent);
        if (id != null) {
          UI.MoveCameraTo(GC.Egypt.Cells[id], 1.5f);
        }
      });
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public void ShowInfo() {
      UI.CreateDialog(this, LM.Get("quest_lower_nubia_conquest_title"), LM.Get("quest_lower_nubia_conquest_info_text"), "raid_nubian_2", "top");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public void ShowHelp() {
      UI.CreateDialog(this, LM.Get("quest_lower_nubia_conquest_title"), LM.Get("quest_lower_nubia_conquest_help_text"), "raid_nubian_2", "top");
      UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public void ShowTarget() {
      UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), LM.Get("quest_new_society_target_text", _gameTarget), "expedition_prepare", "top");
      UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public override bool IsEnded() {
      // A target counts as done if it has no society at all or its society is no longer
      // independent.
      return _targets.All(x => !GC.Egypt.Cells[x].HasSociety || GC.Egypt.Cells[x].SocietyContext.ControlType != SocietyControlType.Independent);
    }

    public override void Step() {
      _rewardTurns--;
    }

    public override void End() {
      // QUEST_8_1 needs every target to have a society whose relationship level with the player is
      // at least 100.
      if (_targets.All(x => GC.Egypt.Cells[x].HasSociety && GC.Egypt.Cells[x].SocietyContext.PlayerRelationship().Level > 99)) {
        RewardAchieve("QUEST_8_1");
      }
      if (_rewardTurns >= 0) {
        RewardAchieve("QUEST_8_2");
      }

      // The luxury reward is paid every time End runs, whether or not either achievement was
      // granted.
      GC.ResourcesContext["luxury"].Count += _reward;
      PlaySoundInQueue(EventSoundType.Positive);
      UI.CreateDialog(
        this,
        LM.Get("quest_lower_nubia_conquest_complete_title"),
        LM.Get("quest_lower_nubia_conquest_complete_text", _reward),
        "village_nubian",
        "top");
      UI.AddCloseButton();
      UI.ShowDialog(false);
    }

    public override List<string> Next() {
      return new List<string> {"SethKingdomConquest"};
    }
  }
}
