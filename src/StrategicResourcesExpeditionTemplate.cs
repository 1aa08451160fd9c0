/*
 * Supplies only the dynamic text for a running expedition. The text shows the expected resources
 * from GetResultForExpedition, the remaining steps as Complexity minus Progress, and the event's
 * food cost. The template keeps no variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StrategicResourcesExpeditionTemplate : TaskTemplateSource
{
	public override TaskTemplate CreateTemplate()
	{
		return Template.DynamicText(delegate(CellTaskContext taskContext, CellContext cellContext)
		{
			Dictionary<string, float> resultForExpedition = GameContext.Current.GetResultForExpedition(cellContext);
			// Uses the same formatting as the explore ability's tooltip, so 1.5 shows "+1.5" and 2
			// shows "+2", and every result key needs an entry in ResourceToIcon.
			string text = string.Join(" ", resultForExpedition.Select((KeyValuePair<string, float> x) => string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray<string>());
			return LocalizationManager.Get("strategic_resource_expedition_progress", new object[]
			{
				text,
				taskContext.Complexity - taskContext.Progress,
				Events.StrategicResourcesExpedition.FoodCost
			});
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}
}
