/*
 * Defines an endless, worker-required expedition task tied to one strategic resource and to the
 * cell task that holds its development level. The dynamic text combines four parts: the active
 * bonus (development level times that task's ExpeditionBonusBuff), a fixed cost of 1, the
 * expedition chance as a whole percent, and the cached localized name. Cancelling removes that
 * same scaled bonus from the cell's productivity. State saves the resource id, the name and the
 * linked task's ModelID so that SetState can find each of them again.
 */
using System;
using System.Linq;
using UnityEngine;

public class ExpeditionTaskTemplate : TaskTemplateSource
{
	public ExpeditionTaskTemplate(StrategicResource resource, CellTask task)
	{
		this._resource = resource;
		// The localized name is computed once here and is then carried through saved state rather
		// than recomputed on load.
		this._resourceName = resource.ToLocalizedNameContext();
		this._resourceTask = task;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(ExpeditionTaskTemplate.TaskName).DynamicText(delegate(CellTaskContext task, CellContext cell)
		{
			string text = LocalizationManager.Get("strategic_resource_active_bonus", new object[]
			{
				this._resource.ToBonusText("+", (float)this._resourceTask.DevelopmentLevel * this._resourceTask.ExpeditionBonusBuff, 0f)
			});
			string text2 = LocalizationManager.Get("strategic_resource_expedition_cost", new object[]
			{
				1
			});
			// The chance is a fraction turned into a whole percent and rounded down, e.g. 0.456
			// gives FloorToInt(45.6) = 45.
			string text3 = LocalizationManager.Get("strategic_resource_expedition_chance", new object[]
			{
				Mathf.FloorToInt(100f * Global.GetExpeditionChance(cell, this._resourceTask))
			});
			return LocalizationManager.Get("strategic_resource_expedition_progress", new object[]
			{
				this._resourceName,
				text,
				text2,
				text3
			});
		}).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = true;
		}).WithParameters(delegate(TaskParameters p)
		{
			p.TaskEffect = true;
			p.CancelableWhenEmpty = true;
			p.Endless = true;
			p.TaskIconId = "icon_legs";
			p.TaskBackgroundId = "work_gold";
			p.WorkerAnimationId = this._resource.WorkerAnimationId;
			p.WorkerBackgroundId = this._resource.WorkerBackgroundId;
		}).CancelRule(delegate(TaskCancelRule.Parameters p)
		{
			// Each bonus entry becomes a negative amount scaled like the active bonus: with an
			// amount of 2, development level 3 and buff 0.5, that resource gets -2 * 3 * 0.5 = -3.
			p.Effect = (() => new AddProductivityToCell(() => this._resource.Bonus.ToDictionary((ResourceAmount key) => key.ResourceId, (ResourceAmount value) => -value.Amount * this._resourceTask.DevelopmentLevel * this._resourceTask.ExpeditionBonusBuff)));
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_resourceId"] = this._resource.Id,
				["_resourceName"] = this._resourceName,
				["_resourceTask"] = this._resourceTask.ModelID
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		this._resource = GameContext.Current.StrategicResources[(string)state.Variables["_resourceId"]];
		this._resourceName = (string)state.Variables["_resourceName"];
		// The object returned by Model.GetByID is cast to CellTask, so the saved id must belong to
		// a CellTask model.
		this._resourceTask = (CellTask)Model.GetByID((Guid)state.Variables["_resourceTask"]);
	}

	public static readonly string TaskName = "task_expedition_name";

	private StrategicResource _resource;

	private string _resourceName;

	private CellTask _resourceTask;
}
