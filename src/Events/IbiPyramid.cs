/*
 * Runs the single-tomb Ibi wonder quest. Begin sets a one-entry _pyramids, a nine-turn Duration
 * and the reward, marks itself in progress, creates the build task and queues the briefing. Its
 * own CreatePyramidTask chooses the target cell, stores the wonder in CurrentWonder and creates a
 * hidden, inactive build task whose icon fades in. EndSuccess pays the reward for each tomb. Both
 * dialogs add a chaos-power line while FirstIntermediatePeriod is running.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
  public class IbiPyramid : WonderQuest
  { 
    private string _title;
    
    public override void Begin()
    {
      _pyramids = new Dictionary<string, string[]>
      {
        {"Tomb_Ibi", new [] {"MS09", "ED03"}}
      };

      _reward = new [] {"event_wonder_reward_1", "10", "maat"};

      sortingOrder = 200;

      Global.InProgressWonderQuestId = GetType().Name;
      
      Duration = 9;

      QuestName = LM.Get("event_wonder_ibi_title");
      _title = LM.Get("event_wonder_common_title", QuestName);
      
      UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title);
      
      CreatePyramidTask();

      PlaySoundInQueue(EventSoundType.Popup);

      // Unlike FirstDynastyPyramids, the briefing is queued rather than shown at once.
      UI.ExecuteInQueue(ShowDialog);
    }
    
    protected override void CreatePyramidTask()
    {
      // Takes the key at position _pyramidIndex in the key enumeration. With a single entry only
      // index 0 is valid; any other index throws.
      var pyramidId = _pyramids.Keys.ToArray()[_pyramidIndex];
      var pyramidInfo = _pyramids[pyramidId];
      // A non-empty city cell id wins over the Egypt one. Here MS09 is set, so ED03 is never used.
      if (!string.IsNullOrEmpty(pyramidInfo[0]))
      {
        _targetCell = GC.City.Cells[pyramidInfo[0]];
      }
      else
      {
        _targetCell = GC.Egypt.Cells[pyramidInfo[1]];
      }

      UI.MoveCameraTo(_targetCell, 1f);
      
      var wonderInfo = GC.GetUserWonder(pyramidId);
      CurrentWonder = wonderInfo;
      
      var template = new CreateWonderTaskTemplate(wonderInfo);
      // The callback hides and deactivates the new task before fading its icon in on the target
      // cell.
      TaskTemplate.CreateTaskFrom(template, _targetCell, task =>
      {
        task.Visible = false;
        task.Activated = false;
        PlaySoundInQueue(EventSoundType.TaskPositive, true);
        UI.FadeInTaskIcon(_targetCell, task);
      }, false);
    }

    public void ShowDialog()
    {
      var dynastyName = LM.Get("event_wonder_ibi");
      var reward = LM.Get(_reward[0], _reward[1], _reward[2]);
      // The chaos-power line only changes the displayed text; no resource is touched here.
      if (GC.Events["FirstIntermediatePeriod"].IsRun)
        reward += LM.Get("event_wonder_chaos_power", "green", -10);
      
      UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynastyName, _pyramids.Count - _pyramidIndex, reward, Duration, _pyramids.Count), "pharaoh_speak");
      UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
      {
        UI.MoveCameraTo(_targetCell, 1.5f);
      });
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    public override void EndSuccess()
    {
      // Reward is the tomb count times the amount, so 1 × 10 = 10. The "maat" icon key is mapped
      // to a resource through IconToResource.
      var rewardAmount = _pyramids.Count * int.Parse(_reward[1]);
      GC.ResourcesContext[Consts.Resource.IconToResource[_reward[2]]].Count += rewardAmount;
      
      var text = LM.Get("wonder_quest_success_text", _pyramids.Count, rewardAmount, _reward[2]);

      if (GC.Events["FirstIntermediatePeriod"].IsRun) 
        text += LM.Get("event_wonder_chaos_power", "green", -10);
      
      PlaySoundInQueue(EventSoundType.Positive, true);
      UI.CreateDialog(this, LM.Get("wonder_quest_success_title"), text, "happy-4");
      UI.AddCloseButton();
      UI.ShowDialog();
    }
  };
};
