/*
 * Wonder quest for eight Sneferu houses. It overrides task creation so that a house cell comes
 * from the city map when the first id is set and from the Egypt map otherwise. Begin fills the
 * table, the two-resource reward and the duration, then creates the first task, but it opens no
 * dialog, adds no icon and does not set the in-progress quest id. End cancels both the pending
 * task and the in-progress task on the current cell.
 */
using System.Collections.Generic;
using System.Linq;

namespace Events
{
	public class SnofruPlaces : WonderQuest
	{
		private string _title;
		
		public SnofruPlaces()
		: base() {}

		public override void Begin()
		{
			// Every house has an empty first id, so all of them are placed on Egypt cells; houses
			// 6 and 7 share ED09.
			_pyramids = new Dictionary<string, string[]> { 
				{ "Sneferu_House_1", new string[] { string.Empty, "ED04" } },
				{ "Sneferu_House_2", new string[] { string.Empty, "ED02" } }, { "Sneferu_House_3", new string[] { string.Empty, "ED05" } },
				{ "Sneferu_House_4", new string[] { string.Empty, "ED07" } }, { "Sneferu_House_5", new string[] { string.Empty, "ED08" } },
				{ "Sneferu_House_6", new string[] { string.Empty, "ED09" } }, { "Sneferu_House_7", new string[] { string.Empty, "ED09" } },
				{ "Sneferu_House_8", new string[] { string.Empty, "ED10" } }
			};
			// Two amount-and-resource pairs, all four of which go into the reward text.
			_reward = new string[] { "event_wonder_reward_2", "20", "spike", "20", "hammer" };
			Duration = 30;
			QuestName = LM.Get("event_wonder_snofru_title");
			_title = LM.Get("event_wonder_common_title", QuestName);
			
			CreatePyramidTask();
		}
		
		protected override void CreatePyramidTask()
		{
			// The house is picked by _pyramidIndex in the dictionary's key enumeration order.
			string pyramidId = _pyramids.Keys.ToArray()[_pyramidIndex];
			string[] pyramidCell = _pyramids[pyramidId];
			if (!string.IsNullOrEmpty(pyramidCell[0]))
			{
				_targetCell = GC.City.Cells[pyramidCell[0]];
			}
			else
				_targetCell = GC.Egypt.Cells[pyramidCell[1]];
			// Move camera
			UI.MoveCameraTo(_targetCell, 1f, null);
			
			Wonder userWonder = GC.GetUserWonder(pyramidId);
			// CurrentWonder is what the random wonder events read to find the wonder being built.
			CurrentWonder = userWonder;
			// Create wonder task
			CreateWonderTaskTemplate template = new CreateWonderTaskTemplate(userWonder);
			TaskTemplate.CreateTaskFrom<CreateWonderTaskTemplate>(template, _targetCell, task =>
			{
				// Unlike the sandbox path, this always hides and deactivates the new task before
				// fading its icon in.
				task.Visible = false;
				task.Activated = false;
				PlaySoundInQueue(EventSoundType.TaskPositive, true);					
				UI.FadeInTaskIcon(_targetCell, task);
			}, false);
		}
		
		public void ShowDialog()
		{
			string dynasty = LM.Get("event_wonder_snofru");
			string rerward = LM.Get(_reward[0], new object[] { _reward[1], _reward[2], _reward[3], _reward[4] });
			UI.CreateDialog(this, _title, LM.Get("event_wonder_text", dynasty, (_pyramids.Count - _pyramidIndex), rerward, Duration, _pyramids.Count), "pharaoh_speak", "top");
			UI.AddButton(LM.Get("button_move_text"), string.Empty, () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			}, true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		
		/// <summary>
		/// Both tasks are looked up on the current target cell, so End depends on _targetCell still
		/// pointing at the house being built.
		/// </summary>
		public override void End()
		{
			// Close task
			_targetCell.CancelTask(_targetCell.FindTask(CreateWonderTaskTemplate.TaskName), false, true);
			// Close pyramid
			_targetCell.CancelTask(_targetCell.FindTask(WonderInProgressTaskTemplate.TaskName), false, true);
		}
		
		public int PyramidsCount
		{
			get
			{
				// Matches the eight entries in the table above.
				return 8;
			}
		}
		
		public string CurrentTaskCell
		{
			get
			{
				return _targetCellId;
			}
		}
	}
}
