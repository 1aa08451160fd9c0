/*
 * Builds a worker-required task template that raises a strategic resource's development level.
 * Completing or cancelling the task both apply the stored productivity dictionary to the cell, but
 * only completing also raises the level. GetState saves the resource by its Id and stores the
 * dictionary object itself. SetState looks the resource up again in
 * GameContext.Current.StrategicResources.
 */
using System.Collections.Generic;

public class DevelopmentResourceTaskTemplate : TaskTemplateSource
{
	public DevelopmentResourceTaskTemplate(StrategicResource resource, Dictionary<string, float> resources)
	{
		this._resource = resource;
		this._resources = resources;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(DevelopmentResourceTaskTemplate.TaskName).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = true;
		}).CancelRule(delegate(TaskCancelRule.Parameters p)
		{
			// Cancelling applies the same productivity as completing and only leaves out the level
			// increase.
			p.Effect = (() => new AddProductivityToCell(this._resources));
		}).TriggeredAbility(delegate(TriggeredAbilityParameters p)
		{
			// On completion, productivity and a +1 development level change are applied together
			// as one compound effect.
			p.Effect = (() => new CompoundEffect(new Effect[]
			{
				new AddProductivityToCell(this._resources),
				new ChangeDevelopmentLevel(this._resource, 1)
			}));
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_resourceId"] = this._resource.Id,
				["_resources"] = this._resources
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// The resource is found again through the current game context, so that context must be
		// loaded before state is restored.
		this._resource = GameContext.Current.StrategicResources[(string)state.Variables["_resourceId"]];
		this._resources = (Dictionary<string, float>)state.Variables["_resources"];
	}

	public static readonly string TaskName = "task_development_resource_name";

	private StrategicResource _resource;

	private Dictionary<string, float> _resources;
}
