/*
 * Defines an endless task that needs no worker and cannot be cancelled when empty. Each turn, a
 * triggered ability may kill one worker on the cell: it notifies the player, removes the worker,
 * raises the cell's killed event and reports the death to the game context. The class keeps no
 * instance state, so saving stores only the source.
 */
using UnityEngine;

public class CataractTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_egypt_cataract_name";

	public static readonly int ChanceToKillWorker = 1;

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName).Text(LocalizationManager.Get("task_egypt_cataract_text", ChanceToKillWorker)).WithParameters(delegate(TaskParameters p)
		{
			p.Endless = true;
			p.CancelableWhenEmpty = false;
			p.TaskIconId = "icon_cataracts";
			p.TaskBackgroundId = "work_red";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				// Random.Range with int arguments excludes its upper bound, so the roll is 1..100.
				// With ChanceToKillWorker at 1, only a roll of 1 passes, which is a 1% chance, and
				// only while the cell has at least one worker.
				p.Condition = (CellContext cell) => UnityEngine.Random.Range(1, 101) <= ChanceToKillWorker && cell.WorkersCount > 0;
				p.Effect = () => new ActionOnResolveEffect(delegate(CellContext cell)
				{
					UserInterfaceProvider.AddNotification(cell, "icon_cataracts", "menu_red", string.Empty, LocalizationManager.Get("task_egypt_cataract_killed"));
					cell.RemoveWorker();
					cell.InvokeKilled();
					GameContext.Current.KillWorker();
				});
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		TaskTemplateSourceState result = new TaskTemplateSourceState(this);
		return result;
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}
}
