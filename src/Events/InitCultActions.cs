/*
 * Fills in the name, tooltip, optional extra tooltip and params of six cult actions. The
 * CultActionId and Bonus params match the fields that the cult action events read.
 */
using System.Linq;


namespace Events
{
	public class InitCultActions : GameEvent
	{
		public override void Begin()
		{
			InitializeAction("cult_action_get_materials", 10f);
			InitializeAction("cult_action_speed_up_improvements", 15f);
			InitializeAction("cult_action_create_militia", 7f);
			InitializeAction("cult_action_buff_pharaoh", 4f);
			InitializeAction("cult_action_demand_gold", 5f);
			InitializeAction("cult_action_call_sandstorm", 15f, "cult_action_call_sandstorm_locked");
		}

		private void InitializeAction(string id, float bonus, string extraTooltip = "")
		{
			// Each cost entry becomes "-amount" followed by the icon tag of its resource. Entries
			// are joined with spaces and passed into the tooltip text.
			string cost = string.Join(" ", GC.CultActions[id].Cost.Select(x => string.Format("-{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());
			GC.CultActions[id].Name = LM.Get(id + "_name");
			GC.CultActions[id].Tooltip = LM.Get(id + "_tooltip", GC.CultActions[id].Name, bonus, cost);

			if (!string.IsNullOrEmpty(extraTooltip))
				GC.CultActions[id].ExtraTooltip = LM.Get(extraTooltip);

			GC.CultActions[id].AddParam("CultActionId", id);
			GC.CultActions[id].AddParam("Bonus", bonus);
		}
	}
}
