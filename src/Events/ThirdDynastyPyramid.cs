/*
 * Third Dynasty wonder quest with four tombs. It starts only when the SecondDynastyPyramids event
 * is not running. Begin copies its duration from the ThirdDynasty event, fills the tomb table and
 * reward, registers as the in-progress quest, creates the first task and shows the dialog.
 */
using Events;
using System.Collections.Generic;

namespace Events
{
	public class ThirdDynastyPyramid : WonderQuest
	{
		private string _title;
		
		public ThirdDynastyPyramid()
			: base() {}

		public override bool CanWeStart()
		{
			// Blocks this quest while the Second Dynasty quest runs, so the two never share the
			// in-progress slot.
			return !GC.Events["SecondDynastyPyramids"].IsRun;
		}

		public override void Begin()
		{
			// Khaba and Huni have empty first ids, while joser and Sekhemkhet have both ids
			// filled.
			_pyramids = new Dictionary<string, string[]> { { "joser", new string[] { "MS04", "ED03" } },
				{ "Tomb_Sekhemkhet", new string[] { "MS04", "ED03" } }, { "Tomb_Khaba", new string[] { string.Empty, "ED03" } },
				{ "Tomb_Huni", new string[] { string.Empty, "ED03" } }
			};
			_reward = new string[] { "event_wonder_reward_1", "10", "maat" };
			Global.InProgressWonderQuestId = "ThirdDynastyPyramid";
			// The duration is taken from the ThirdDynasty event's value at the moment Begin runs.
			Duration = GC.Events["ThirdDynasty"].Duration;
			QuestName = LM.Get("event_wonder_third_dynasty_pyramid_title");
			_title = LM.Get("event_wonder_common_title", QuestName);
			UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title, null);
			
			CreatePyramidTask();
			PlaySoundInQueue(EventSoundType.Popup, true);
			ShowDialog();
		}
		
		public void ShowDialog()
		{
			string dynasty = LM.Get("event_wonder_third_dynasty");
			string rerward = LM.Get(_reward[0], new object[] { _reward[1], _reward[2] });
			// Shows tombs left (4 minus the index), the reward text, Duration and the total of 4.
			UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynasty, (_pyramids.Count - _pyramidIndex), rerward, Duration, _pyramids.Count), "pharaoh_speak", "top");
			UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			}, true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
	}
}
