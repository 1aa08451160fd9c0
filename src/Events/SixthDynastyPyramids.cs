/*
 * Sixth Dynasty wonder quest with four tombs and a 21-turn duration. Begin fills the base quest's
 * tomb table and reward, marks itself as the in-progress wonder quest, creates the first tomb task
 * and opens the dialog. The gold quest icon reopens that dialog later.
 */
using Events;
using System.Collections.Generic;

namespace Events
{
	public class SixthDynastyPyramids : WonderQuest
	{
		private string _title;

		public SixthDynastyPyramids()
			: base() {}
		
		public override void Begin()
		{
			// Each tomb maps to two cell ids. Teti, Pepi_1, Merenre and Pepi_2 each pair a
			// different first id with ED03.
			_pyramids = new Dictionary<string, string[]> { { "Tomb_Teti", new string[] { "MS04", "ED03" } },
				{ "Tomb_Pepi_1", new string[] { "MS07", "ED03" } }, { "Tomb_Merenre", new string[] { "MS07", "ED03" } },
				{ "Tomb_Pepi_2", new string[] { "MS09", "ED03" } }
			};
			// Reward key plus amount 20 and resource maat, formatted in ShowDialog.
			_reward = new string[] { "event_wonder_reward_1", "20", "maat" };
			Global.InProgressWonderQuestId = "SixthDynastyPyramids";
			Duration = 21;
			QuestName = LM.Get("event_wonder_sixth_dynasty_pyramid_title");
			_title = LM.Get("event_wonder_common_title", QuestName);
			UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title, null);
			
			CreatePyramidTask();
			PlaySoundInQueue(EventSoundType.Popup, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			string dynasty = LM.Get("event_wonder_sixth_dynasty");
			string rerward = LM.Get(_reward[0], new object[] { _reward[1], _reward[2] });
			// Remaining count example: 4 tombs with index 1 shows 3.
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
