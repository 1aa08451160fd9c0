/*
 * Defines the endless, workerless find task that the explore ability creates. Its triggered
 * ability, which uses an every-turn timing rule, rolls against a chance of 20 plus 5 per progress
 * point. On success it marks one random unexplored strategic-resource task on the cell as
 * explored, notifies the player and refreshes the resource_development improvement tooltip if that
 * improvement exists. If that was the last unexplored resource, the find task cancels itself;
 * otherwise its progress is set to -1.
 */
using System;
using System.Linq;
using UnityEngine;

public class FindStrategicResourceTaskTemplate : TaskTemplateSource
{
	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(FindStrategicResourceTaskTemplate.TaskName).DynamicText((CellTaskContext task, CellContext cell) => LocalizationManager.Get("find_strategic_resource_text", new object[]
		{
			Mathf.Min(100, 20 + 5 * task.Progress),
			5
		})).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = false;
		}).WithParameters(delegate(TaskParameters p)
		{
			p.TaskEffect = true;
			p.CancelableWhenEmpty = true;
			p.Endless = true;
			p.TaskIconId = "icon_wedjat_blue";
			p.TaskBackgroundId = "work_gold";
			p.WorkerAnimationId = "work_man_exploring";
		}).TriggeredAbility(delegate(TriggeredAbilityParameters p)
		{
			p.Condition = delegate(CellContext cell)
			{
				CellTaskContext cellTaskContext = cell.FindTask(FindStrategicResourceTaskTemplate.TaskName);
				// Random.Range with integers excludes the upper bound, so the roll is 0 to 100. At
				// progress 2 the threshold is 30, so 30 of the 101 values succeed. At progress 16
				// only a roll of 100 fails, and from progress 17 the roll always succeeds,
				// although the shown text stops at 100.
				return cellTaskContext != null && UnityEngine.Random.Range(0, 101) < 20 + 5 * cellTaskContext.Progress;
			};
			p.Effect = (() => new ActionOnResolveEffect(delegate(CellContext cell)
			{
				// The candidates are collected before marking, so the array length still counts
				// the resource that is about to be explored.
				CellTaskContext[] array = (from x in cell.AssignedTasks
				where x.IsStrategicResource && !x.StrategicResourceExplored
				select x).ToArray<CellTaskContext>();
				CellTaskContext cellTaskContext2 = array.RandomElement<CellTaskContext>();
				cellTaskContext2.StrategicResourceExplored = true;
				UserInterfaceProvider.AddNotification(cell, cellTaskContext2.TaskIconId, "menu_green", string.Empty, LocalizationManager.Get("find_strategic_resource_notification", new object[]
				{
					LocalizationManager.Get("strategic_resource_" + cellTaskContext2.Name + "_name_context", new object[0])
				}), 1, true);
				StrategicImprovementContext strategicImprovementContext = cell.StrategicImprovements.FirstOrDefault((StrategicImprovementContext x) => x.Id == "resource_development");
				if (strategicImprovementContext != null)
				{
					strategicImprovementContext.UpdateTooltip();
				}
				CellTaskContext cellTaskContext3 = cell.FindTask(FindStrategicResourceTaskTemplate.TaskName);
				// A length of 1 means the resource just marked was the last unexplored one, so the
				// find task is removed.
				if (array.Length == 1)
				{
					cell.CancelTask(cellTaskContext3, false, true);
					return;
				}
				// The find task stays for the remaining resources. Read directly, the chance
				// formula gives 20 + 5 * -1 = 15 at this progress.
				cellTaskContext3.Progress = -1;
			}));
			// The static ability text carries only the base chance of 20; the per-progress figure
			// appears in the task's dynamic text.
			p.Text = LocalizationManager.Get("explore_strategic_resource_ability", new object[]
			{
				20
			});
			p.AddTimingRule(new DefaultExpiredEveryTurn());
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}

	public const string TaskName = "find_strategic_resource_task";

	public const int FindChance = 20;

	public const int FindChanceModifier = 5;
}
