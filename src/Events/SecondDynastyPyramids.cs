/*
 * First wonder quest of the Second Dynasty. Begin fills the base quest's tomb table and reward,
 * registers itself as the in-progress wonder quest, creates the first tomb task and opens the
 * dialog. The dialog, reachable again through the gold quest icon, shows the remaining tombs and
 * lets the player jump to the target cell.
 */
using Events;
using System.Collections.Generic;

namespace Events
{
	public class SecondDynastyPyramids : WonderQuest
	{
		private string _title;

		public SecondDynastyPyramids()
			: base() {}

		public override void Begin()
		{
			// Each tomb maps to two cell ids. All five tombs use the same first id and an empty
			// second one.
			_pyramids = new Dictionary<string, string[]> { { "Tomb_Hotepsekhemwy", new string[] { "MS04", string.Empty } },
				{ "Tomb_Raneb", new string[] { "MS04", string.Empty } }, { "Tomb_Nynetjer", new string[] { "MS04", string.Empty } },
				{ "Tomb_Senedj", new string[] { "MS04", string.Empty } }, { "Tomb_Weneg", new string[] { "MS04", string.Empty } }
			};
			// Reward as a localization key, an amount and a resource, formatted in ShowDialog.
			_reward = new string[] { "event_wonder_reward_1", "10", "maat" };
			// The random wonder events read this id to find the running quest.
			Global.InProgressWonderQuestId = "SecondDynastyPyramids";
			Duration = 35;
			QuestName = LM.Get("event_wonder_second_dynasty_pyramid_title");
			_title = LM.Get("event_wonder_common_title", QuestName);
			UI.AddEffect(this, "icon_quest", "menu_gold", "ShowDialog", _title, null);
			
			CreatePyramidTask();
			PlaySoundInQueue(EventSoundType.Popup, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			string dynasty = LM.Get("event_wonder_second_dynasty");
			string rerward = LM.Get(_reward[0], new object[] { _reward[1], _reward[2] });
			// Remaining tombs are the table size minus the current index; for example, 5 - 2 = 3.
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
