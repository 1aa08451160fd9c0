/*
 * Represents a strategic resource on a cell as an endless, workerless, non-cancellable task that
 * is flagged IsStrategicResource and named after the resource id. Its dynamic text shows the
 * development level and a passive bonus of PassiveBonusModifier times that level, with the
 * region's strategic-resource bonus passed to ToBonusText as a separate value. The triggered
 * ability has an empty compound effect and a timing rule that expires it on assignment. State
 * stores the resource id, task name, localized name and source cell id, and SetState restores them
 * through GameContext.
 */
using UnityEngine;

public class StrategicResourceTaskTemplate : TaskTemplateSource
{
	public StrategicResourceTaskTemplate(StrategicResource resource, CellContext source)
	{
		this._resource = resource;
		// The task name is set to the resource id.
		this._taskName = this._resource.Id;
		this._source = source;
		// The localized name is resolved once, at construction, and then carried through saved
		// state.
		this._resourceName = LocalizationManager.Get("strategic_resource_" + this._resource.Id + "_name", new object[0]);
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(this._taskName).IsStrategicResource().DynamicText(delegate(CellTaskContext task, CellContext cell)
		{
			string text = LocalizationManager.Get("strategic_resource_development_level", new object[]
			{
				task.DevelopmentLevel
			});
			string text2 = LocalizationManager.Get("strategic_resource_passive_bonus", new object[]
			{
				this._resource.ToBonusText("+", task.PassiveBonusModifier * (float)task.DevelopmentLevel, cell.GetStrategicResourceBonusFromRegion())
			});
			return LocalizationManager.Get("strategic_resource_task_description", new object[]
			{
				this._resourceName,
				text,
				text2
			});
		}).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = false;
		}).WithParameters(delegate(TaskParameters p)
		{
			p.CancelableWhenEmpty = false;
			p.Endless = true;
			p.TaskIconId = this._resource.IconId;
			p.TaskBackgroundId = "work_green";
		}).TriggeredAbility(delegate(TriggeredAbilityParameters p)
		{
			// The ability resolves with no effect; its only configured behaviour is the
			// expire-on-assign timing rule.
			p.Text = "fake empty ability";
			p.Effect = (() => new CompoundEffect(new Effect[0]));
			p.AddTimingRule(new DefaultExpiredOnAssign());
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_resourceId"] = this._resource.Id,
				["_taskName"] = this._taskName,
				["_resourceName"] = this._resourceName,
				["_sourceId"] = this._source.ID
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		this._resource = GameContext.Current.StrategicResources[(string)state.Variables["_resourceId"]];
		this._taskName = (string)state.Variables["_taskName"];
		this._resourceName = (string)state.Variables["_resourceName"];
		// The source cell is found again by id, so the saved cell must exist in the current game.
		this._source = GameContext.Current.GetCell((string)state.Variables["_sourceId"]);
	}

	private StrategicResource _resource;

	private string _taskName;

	private string _resourceName;

	private CellContext _source;
}
