/*
 * Runs the one-wonder great-enclosure quest with a seven-turn deadline. Begin sets the shared
 * fields, creates the task and shows the briefing. It does not set Global.InProgressWonderQuestId,
 * although End reads it. CompleteCurrentWonder queues the wonder's final step or the next wonder,
 * then advances _pyramidIndex. End judges success from that index and the current task's progress,
 * and on failure it cancels leftover tasks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
  public class KhasekhemwyProject : WonderQuest
  {
    private string _title;
    
    public override void Begin()
    {
      _pyramids = new Dictionary<string, string[]>
      {
        {"great_enclosure", new [] {"MS05", "ED03"}}
      };
      
      _reward = new [] {"event_wonder_reward_1", "10", "maat"};

      Duration = 7;

      QuestName = LM.Get("event_wonder_khasekhemwy_project_title");
      _title = LM.Get("event_wonder_common_title", QuestName);
      
      UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title);
      
      CreatePyramidTask();

      PlaySoundInQueue(EventSoundType.Popup);

      ShowDialog();
    }

    public override void CompleteCurrentWonder()
    {
      // The index is clamped to Count - 1, so a repeat call after the last wonder still reads the
      // last key. With Count 1 and index 1, key 0 is read.
      var pyramidId = _pyramids.Keys.ToArray()[Mathf.Min(_pyramids.Count - 1, _pyramidIndex)];
      var wonderTemplate = GC.DefaultWonders[pyramidId];
      if (!string.IsNullOrEmpty(wonderTemplate.FinalEventId))
      {
        // This id is not run as an event. Instead, the method named ShowDialogCompleted is queued.
        if (wonderTemplate.FinalEventId == "AnyPyramidCompleted")
          UI.ExecuteInQueue("ShowDialogCompleted");
        else
          GC.RunEvent(wonderTemplate.FinalEventId);
      }
      else
      {
        UI.ExecuteInQueue("BeginNextWonder");
      }
      
      // Clearing the task here means End then relies on _pyramidIndex alone.
      CurrentWonderTask = null;

      // The index is clamped to Count, so repeated calls stop at Count, the value End treats as
      // finished.
      _pyramidIndex = Mathf.Min(_pyramids.Count, _pyramidIndex + 1);
    }

    public void ShowDialog()
    {
      var dynastyName = LM.Get("event_wonder_khasekhemwy_project");
      var reward = LM.Get(_reward[0], _reward[1], _reward[2]);
      UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynastyName, _pyramids.Count - _pyramidIndex, reward, Duration, _pyramids.Count), "pharaoh_speak");
      UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
      {
        UI.MoveCameraTo(_targetCell, 1.5f);
      });
      UI.AddCloseButton();
      UI.ShowDialog();
    }
    
    public override void End()
    {
      // The quest counts as ended when every wonder was completed. A task whose Progress equals
      // its Complexity also counts, even before CompleteCurrentWonder has run.
      var ended = _pyramidIndex == _pyramids.Count;
      if (CurrentWonderTask != null && CurrentWonderTask.Progress == CurrentWonderTask.Complexity)
      {
        if (_pyramidIndex < _pyramids.Count)
          ended = true;
      }

      if (!ended)
      {
        // Both possible tasks on the cell, the creation task and the in-progress build, are
        // cancelled silently.
        _targetCell.CancelTask(_targetCell.FindTask(CreateWonderTaskTemplate.TaskName), silentMode: true);
        _targetCell.CancelTask(_targetCell.FindTask(WonderInProgressTaskTemplate.TaskName), silentMode: true);
        PlaySoundInQueue(EventSoundType.Negative, true);
        UI.CreateDialog(this, LM.Get("wonder_quest_failed_title"), 
          LM.Get("wonder_quest_failed_text", _pyramids.Count - _pyramidIndex, _reward[1], _reward[2]), 
          Global.GetUnhappyFresco());
        UI.AddCloseButton();
        UI.ShowDialog();
      }
      else
      {
        // The achievement depends on whichever quest last set this id, since this class never sets
        // it.
        if (Global.InProgressWonderQuestId == "SecondDynastyPyramids")
          RewardAchieve("BUILD_KHASEKHEMWY");
        
        // Success pays _reward[1] once (10), not per wonder. With one wonder the two amounts are
        // the same.
        GC.ResourcesContext[Consts.Resource.IconToResource[_reward[2]]].Count += int.Parse(_reward[1]);
        
        PlaySoundInQueue(EventSoundType.Positive, true);
        UI.CreateDialog(this, LM.Get("wonder_quest_success_title"), 
          LM.Get("wonder_quest_success_text", _pyramids.Count, _reward[1], _reward[2], _pyramids.Count), 
          "happy-4");
        UI.AddCloseButton();
        UI.ShowDialog();
      }
    }
  };
};
