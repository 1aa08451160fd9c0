/*
 * When the event ends, the player chooses one of two permanent bonuses, and the white wall is then
 * reported to MenesProjects. Each button calls Fortress or Tomb by name. Both set their bonus with
 * this event as owner, show a confirmation and queue NextWonder. NextWonder calls
 * CompeteWonder("white_wall") so MenesProjects can mark the wall as done.
 */
using UnityEngine;

namespace Events
{

public class WhiteWallCompleted : GameEvent
{
  /// <summary>
  /// Fortress adds 5 culture; Tomb adds _maatBonus (1) as "authority".
  /// </summary>
  private const float _cultureBonus = 5;
  private const float _maatBonus = 1;

  public override void End()
  {
    PlaySoundInQueue(EventSoundType.Popup);
    ShowDialog();
  }

  public void ShowDialog()
  {
    UI.CreateDialog(this, LM.Get("wonder_white_wall_completed_title"), 
      LM.Get("wonder_white_wall_completed_text"), "priests_procession");
    UI.AddButton(LM.Get("wonder_white_wall_completed_fortress_text"), 
      LM.Get("wonder_white_wall_completed_fortress_tooltip", _cultureBonus), "Fortress");
    UI.AddButton(LM.Get("wonder_white_wall_completed_tomb_text"), 
      LM.Get("wonder_white_wall_completed_tomb_tooltip", _maatBonus), "Tomb");
    // No close button is added, so the dialog can only be left through one of the two choices.
    UI.ShowDialog(true);
  }
  
  public void Fortress()
  {
    Global.AbsolutBonusSet(this, "culture", _cultureBonus);
    
    PlaySoundInQueue(EventSoundType.Positive, true);

    UI.CreateDialog(this, LM.Get("wonder_white_wall_completed_fortress_selected_title"), 
      LM.Get("wonder_white_wall_completed_fortress_selected_text", _cultureBonus), "priests_procession");
    UI.AddCloseButton();
    UI.ShowDialog();

    // Queued so CompeteWonder and its notification come after the confirmation dialog.
    UI.ExecuteInQueue("NextWonder");
  }
  
  public void Tomb()
  {
    Global.AbsolutBonusSet(this, "authority", _maatBonus);

    PlaySoundInQueue(EventSoundType.Positive, true);

    UI.CreateDialog(this, LM.Get("wonder_white_wall_completed_tomb_selected_title"), 
    LM.Get("wonder_white_wall_completed_tomb_selected_text", _maatBonus), "priests_procession");
    UI.AddCloseButton();
    UI.ShowDialog();

    UI.ExecuteInQueue("NextWonder");
  }

  public void NextWonder()
  {
    ((MenesProjects)GC.Events["MenesProjects"]).CompeteWonder("white_wall");
  }
}
}
