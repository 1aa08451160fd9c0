/*
 * Starts the fifth dynasty wonder quest. Begin fills the inherited _pyramids table and _reward,
 * records this quest as the one in progress, sets a Duration of 19 and adds an effect that reopens
 * ShowDialog. It then calls CreatePyramidTask and shows the briefing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
	public class FifthDynastyPyramids : WonderQuest
	{
		private string _title;

		public FifthDynastyPyramids()
		{
		}

		public override void Begin()
		{
			// Each wonder id maps to a two-entry array: the first entry is empty for most ids, and
			// the second is ED03 for all nine.
			_pyramids = new Dictionary<string, string[]>()
			{
				{"Tomb_Userkaf", new []{"MS04", "ED03"}},
				{"Temple_Userkaf", new []{"", "ED03"}},
				{"Tomb_Sahure", new []{"", "ED03"}},
				{"Tomb_Neferirkare", new []{"", "ED03"}},
				{"Tomb_Neferefre", new []{"", "ED03"}},
				{"Temple_Nyuserre", new []{"", "ED03"}},
				{"Tomb_Nyuserre", new []{"", "ED03"}},
				{"Tomb_Djedkare", new []{"MS07", "ED03"}},
				{"Tomb_Unas", new []{"MS04", "ED03"}},
			};
			_reward = new [] { "event_wonder_reward_1", "10", "maat" };
			
			Global.InProgressWonderQuestId = "FifthDynastyPyramids";
			Duration = 19;

			QuestName = LM.Get("event_wonder_fifth_dynasty_pyramid_title");
			_title = LM.Get("event_wonder_common_title", QuestName);
			
			UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title);
			CreatePyramidTask();
			
			PlaySoundInQueue(EventSoundType.Popup, true);
			ShowDialog();
		}
		
		public void ShowDialog()
		{
			var pharaoh = LM.Get("event_wonder_fifth_dynasty");
			var buildReward = LM.Get(_reward[0], new object[] { _reward[1], _reward[2] });
			// The remaining count is _pyramids.Count minus _pyramidIndex; for example, nine
			// entries with _pyramidIndex 2 report 7 left out of 9.
			UI.CreateDialog(this, _title, LM.Get("event_wonder_text", pharaoh, _pyramids.Count - _pyramidIndex, buildReward, Duration, _pyramids.Count), "pharaoh_speak", "top");
			UI.AddButton(LM.Get("button_move_text"), string.Empty, () => { UI.MoveCameraTo(_targetCell); }, true);
			UI.AddCloseButton();

			UI.ShowDialog();
		}
	}
}
