/*
 * Prepares the fourth-dynasty pyramid quest without showing anything. Begin picks a two-tomb list
 * in the ufo game mode or a ten-entry list otherwise, then sets the reward and marks itself as the
 * quest in progress. It borrows its deadline from the matching dynasty event and creates the first
 * task. Begin adds no effect icon, sound or dialog, so ShowDialog only runs when called from
 * elsewhere. PyramidsCount and CurrentTaskCell expose a fixed count and the current target cell
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
  public class ForthDynastyPyramids : WonderQuest
  {
    private string _title;

    public override bool CanWeStart()
    {
      // The quest may start only while the ThirdDynastyPyramid event is not running.
      return !GC.Events["ThirdDynastyPyramid"].IsRun;
    }

    public override void Begin()
    {
      if (Global.GameParamSelected("mode_ufo"))
      {
        // Only the last entry names a city cell (MS09). The others leave it empty, so they fall
        // back to Egypt cell ED03.
        _pyramids = new Dictionary<string, string[]>
        {
          {"Tomb_Baka", new [] {string.Empty, "ED03"}},
          {"Tomb_Shepseskaf", new [] {"MS09", "ED03"}}
        };
      }
      else
      {
        _pyramids = new Dictionary<string, string[]>
        {
          {"Tomb_Sneferu_1", new [] {string.Empty, "ED03"}},
          {"Tomb_Sneferu_2", new [] {string.Empty, "ED03"}},
          {"Tomb_Sneferu_3", new [] {string.Empty, "ED03"}},
          {"Tomb_Cheops", new [] {string.Empty, "ED03"}},
          {"Tomb_Djedefre", new [] {string.Empty, "ED03"}},
          {"Tomb_Baka", new [] {string.Empty, "ED03"}},
          {"Tomb_Khafra", new [] {string.Empty, "ED03"}},
          {"Sphinx", new [] {string.Empty, "ED03"}},
          {"Tomb_Menkaure", new [] {string.Empty, "ED03"}},
          {"Tomb_Shepseskaf", new [] {"MS09", "ED03"}}
        };
      }
      
      _reward = new [] {"event_wonder_reward_1", "10", "maat"};
      
      Global.InProgressWonderQuestId = GetType().Name;
      
      // "ForthDynastyPyramids" minus "Pyramids" gives the key "ForthDynasty", so the quest lasts
      // as long as that event. Renaming the class changes the key.
      Duration = GC.Events[GetType().Name.Replace("Pyramids", string.Empty)].Duration;

      QuestName = LM.Get("event_wonder_forth_dynasty_pyramid_title");
      _title = LM.Get("event_wonder_common_title", QuestName);
      
      CreatePyramidTask();
    }

    public void ShowDialog()
    {
      var dynastyName = LM.Get("event_wonder_forth_dynasty");
      var reward = LM.Get(_reward[0], _reward[1], _reward[2]);
      UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynastyName, _pyramids.Count - _pyramidIndex, reward, Duration, _pyramids.Count), "pharaoh_speak");
      UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
      {
        UI.MoveCameraTo(_targetCell, 1.5f);
      });
      UI.AddCloseButton();
      UI.ShowDialog();
    }

    /// <summary>
    /// The count is fixed at 10, the size of the non-ufo list. In ufo mode _pyramids.Count is 2.
    /// </summary>
    public int PyramidsCount { get { return 10; } }

    public string CurrentTaskCell { get { return _targetCellId; } }
  };
};
