/*
 * Sets up the first-dynasty pyramid wonder quest. Begin fills the inherited WonderQuest fields
 * (_pyramids, _reward, Duration, QuestName) and registers this quest as the one in progress. It
 * then creates the first build task through the inherited CreatePyramidTask, plays a sound and
 * opens the briefing. ShowDialog rebuilds that briefing from the same fields and can be reopened
 * later from the effect icon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
  public class FirstDynastyPyramids : WonderQuest
  {
    private string _title;
    
    public override void Begin()
    {
      // Each value pairs a city cell id with an Egypt cell id, in the order IbiPyramid's
      // CreatePyramidTask reads them. Every tomb here is built on city cell MS02.
      _pyramids = new Dictionary<string, string[]>
      {
        {"Tomb_Aha", new [] {"MS02", string.Empty}},
        {"Tomb_Djer", new [] {"MS02", string.Empty}},
        {"Tomb_Djet", new [] {"MS02", string.Empty}},
        {"Tomb_Merneith", new [] {"MS02", string.Empty}},
        {"Tomb_Den", new [] {"MS02", string.Empty}},
        {"Tomb_Anedjib", new [] {"MS02", string.Empty}},
        {"Tomb_Semerkhet", new [] {"MS02", string.Empty}},
        {"Tomb_Qaa", new [] {"MS02", string.Empty}},
      };

      _reward = new [] {"event_wonder_reward_1", "10", "maat"};

      // KhasekhemwyProject.End reads this id to choose its achievement, so it holds the class name
      // of the last quest that set it.
      Global.InProgressWonderQuestId = GetType().Name;
      
      // The deadline is fixed at turn 169. A start on turn 150 gives 19 turns.
      Duration = 169 - GC.Turn;

      QuestName = LM.Get("event_wonder_first_dynasty_pyramid_title");
      _title = LM.Get("event_wonder_common_title", QuestName);
      
      // The effect reopens the briefing by calling the method named "ShowDialog", so renaming that
      // method breaks the icon.
      UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title);
      
      CreatePyramidTask();
      
      PlaySoundInQueue(EventSoundType.Popup);

      ShowDialog();
    }

    public void ShowDialog()
    {
      var dynastyName = LM.Get("event_wonder_first_dynasty");
      var reward = LM.Get(_reward[0], _reward[1], _reward[2]);
      // Remaining tombs are the total minus _pyramidIndex. With 8 tombs and index 3, the text
      // shows 5 left of 8.
      UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynastyName, _pyramids.Count - _pyramidIndex, reward, Duration, _pyramids.Count), "pharaoh_speak");
      UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
      {
        UI.MoveCameraTo(_targetCell, 1.5f);
      });
      UI.AddCloseButton();
      UI.ShowDialog();
    }
  };
};
