/*
 * Defines an endless task that needs no worker, cannot be cancelled when empty, and whose text
 * shows a chance of killing a worker. That chance is fixed when the object is built and is saved
 * with the task. The only ability is activated: it starts an extermination through
 * ExterminateTaskEffect keyed by TaskName, and that effect is expected to lift the curse.
 */
using UnityEngine;

public class CursedLandsTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_egypt_cursed_lands_name";

	public static readonly int MinChance = 5;

	public static readonly int MaxChance = 20;

	public static readonly int RemoveCurseDuration = 4;

	private int _chanceToKillWorker;

	public CursedLandsTaskTemplate(int chanceToKillWorker)
	{
		_chanceToKillWorker = chanceToKillWorker;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName).Text(LocalizationManager.Get("task_egypt_cursed_lands_text", _chanceToKillWorker)).WithParameters(delegate(TaskParameters p)
		{
			p.Endless = true;
			p.CancelableWhenEmpty = false;
			p.TaskIconId = "Icon_poor_land";
			p.TaskBackgroundId = "work_red";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.ActivatedAbility(delegate(ActivatedAbilityParameters p)
			{
				p.Name = "ability_clear_cursedplace_name";
				// The shown duration grows with the cell's threat: RemoveCurseDuration 4 plus a
				// threat level of 2 gives 6.
				p.DynamicText = (IEffectSource context) => LocalizationManager.Get("task_exterminate_cursedplace_text", RemoveCurseDuration + context.Cell.ThreatLevel);
				p.Effect = () => new ExterminateTaskEffect(TaskName);
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_chanceToKillWorker"] = _chanceToKillWorker
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// Convert.ToInt32 accepts any convertible numeric value that comes back from the state
		// store, whereas an unboxing cast would need exactly an int.
		_chanceToKillWorker = System.Convert.ToInt32(state.Variables["_chanceToKillWorker"]);
	}
}
