/*
 * Defines an endless, workerless, non-cancellable exploration task that gives its cell two
 * activated abilities. The first is visible while any assigned strategic-resource task is still
 * unexplored and creates a FindStrategicResourceTaskTemplate task. Its text shows the find chance
 * taken from that task's progress. The second is visible once any strategic-resource task is
 * explored, is usable only while the cell has no unrest task, and starts the
 * StrategicResourcesExpedition event. The template keeps no variables, so its state holds only the
 * source itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreStrategicResourceTaskTemplate : TaskTemplateSource
{
	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(ExploreStrategicResourceTaskTemplate.TaskName).Text(LocalizationManager.Get("explore_strategic_resource_text", new object[0])).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = false;
		}).WithParameters(delegate(TaskParameters p)
		{
			p.CancelableWhenEmpty = false;
			p.Endless = true;
			p.TaskIconId = "icon_djed";
			p.TaskBackgroundId = "work_green";
		}).ActivatedAbility(delegate(ActivatedAbilityParameters p)
		{
			p.Name = "ability_explore_resource_name";
			p.Effect = (() => new ActionOnResolveEffect(delegate(CellContext cell)
			{
				TaskTemplate.CreateTaskFrom<FindStrategicResourceTaskTemplate>(cell, delegate(CellTask task)
				{
					// The new find task takes its worker background from the cell's land type.
					task.WorkerBackgroundId = cell.CellLandType.WorkerBackground;
				}, false);
			}));
			p.DynamicText = delegate(IEffectSource source)
			{
				// With no find task yet, progress stays 0 and the shown chance is the base 20.
				// Each progress point adds 5, capped at 100, e.g. progress 4 shows 20 + 5 * 4 =
				// 40.
				int progress = 0;
				CellTaskContext findTask = source.Cell.FindTask(FindStrategicResourceTaskTemplate.TaskName);
				if (findTask != null)
				{
					progress = findTask.Progress;
				}
				return LocalizationManager.Get("explore_strategic_resource_ability", new object[]
				{
					Mathf.Min(100, 20 + 5 * progress),
					5
				});
			};
			p.VisibleCondition = ((CellContext cell) => cell.AssignedTasks.Any((CellTaskContext x) => x.IsStrategicResource && !x.StrategicResourceExplored));
		}).ActivatedAbility(delegate(ActivatedAbilityParameters p)
		{
			p.Name = "ability_expedition_name";
			p.Effect = (() => new ActionOnResolveEffect(delegate(CellContext context)
			{
				// The flag is set before RunEvent so that the run started here already sees
				// FirstRun as true.
				GameContext.Current.Events["StrategicResourcesExpedition"].Set("FirstRun", true);
				GameContext.Current.RunEvent("StrategicResourcesExpedition", context);
			}));
			p.Condition = ((CellContext cell) => !cell.HasTask(UnrestTaskTemplate.TaskName));
			p.VisibleCondition = ((CellContext context) => context.AssignedTasks.Any((CellTaskContext x) => x.IsStrategicResource && x.StrategicResourceExplored));
			p.DynamicText = delegate(IEffectSource source)
			{
				Dictionary<string, float> resultForExpedition = GameContext.Current.GetResultForExpedition(source.Cell);
				// Each expected resource is shown as "+amount <icon=…/>" with at most one decimal,
				// e.g. 1.5 shows "+1.5" and 2 shows "+2". Each key is looked up in ResourceToIcon,
				// so every result key needs an icon entry.
				string text = string.Join(" ", resultForExpedition.Select((KeyValuePair<string, float> x) => string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray<string>());
				return LocalizationManager.Get("strategic_resource_expedition_tooltip", new object[]
				{
					text,
					GameContext.Current.GetExpeditionDuration(),
					Events.StrategicResourcesExpedition.FoodCost
				});
			};
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}

	public const string TaskName = "explore_strategic_resource_task";
}
