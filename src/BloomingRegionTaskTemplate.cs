/*
 * Defines an endless, passive task that needs no worker. Its triggered ability, bound to an
 * on-assign timing rule, adds a population modifier of 30 to the cell. The class keeps no instance
 * state, so GetState saves only the source and SetState has nothing to restore.
 */
using UnityEngine;

public class BloomingRegionTaskTemplate : TaskTemplateSource
{
	public const string TaskName = "task_blooming_region_name";

	public const int TaxesBuff = 20;

	public const int PopulationBuff = 30;

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_blooming_region_name").DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("task_blooming_region_text", 30)).WithParameters(delegate(TaskParameters p)
		{
			p.Endless = true;
			p.PassiveEffect = true;
			p.TaskIconId = "icon_fig";
			p.TaskBackgroundId = "work_green";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Effect = (() => new ActionOnResolveEffect(delegate(CellContext cell)
				{
					// The literal 30 equals PopulationBuff, which is the same number shown in the
					// task text.
					cell.AddPopulationModifier(30f);
				}));
				p.TimingRules.Add(new DefaultExpiredOnAssign());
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
