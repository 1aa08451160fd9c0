/*
 * Builds an endless firefighting task that needs a worker. On assign it locks the cell's resources
 * and applies ChangeImprovementCostEffect(false), and its removal rule undoes both with the
 * opposite calls. Each turn it rolls against the stored chance. On success it notifies and removes
 * both the fire task and itself. A separate ability removes it once the cell no longer has a fire
 * task. Only the chance value is saved and restored.
 */
using System;
using UnityEngine;

public class ExtinguishFireTaskTemplate : TaskTemplateSource
{
	public ExtinguishFireTaskTemplate(int chanceToFightFire)
	{
		_chanceToFightFire = chanceToFightFire;
	}

    public override TaskTemplate CreateTemplate()
    {
		return Template.Name("task_extinguish_fire_name")
					   .Text(LocalizationManager.Get("task_fire_fight_progress_text", _chanceToFightFire))
					   .AssignRule(p => p.WorkerRequired = true)
					   .WithParameters(p =>
					   		  {
							  	p.Endless = true;
								p.CancelableWhenEmpty = true;
						   	 	p.TaskIconId = "icon_ouring";
							   	p.TaskBackgroundId = "work_gold";
							   	p.WorkerAnimationId = "work_man_fireman";
					   		  })
					   .TriggeredAbility(p =>
					   		   {
							   		// This check, together with the source-changed timing rule,
							   		// ends the task if the fire is gone by some other route.
							   		p.Condition = context => !context.HasTask("task_fire_name");
									p.Effect = () => new RemoveTaskEffect("task_extinguish_fire_name");
   									p.AddTimingRule(new DefaultExpiredOnSourceChanged());
					   		   })
					   .TriggeredAbility( p =>
					   		   {
							   		// The integer Random.Range excludes its upper bound, so the
							   		// roll is 0 to 100. A chance of 30 wins on 31 of the 101
							   		// values, a chance of 100 always wins, and even a chance of 0
							   		// wins on a roll of 0.
							   		p.Condition = context => _chanceToFightFire >= UnityEngine.Random.Range(0, 101);
									p.Effect = () =>
												 new CompoundEffect(
									                new SendNotificationEffect(LocalizationManager.Get("task_fire_fight_success_text"), 
																			   "icon_ouring", "menu_green"),
													new RemoveTaskEffect("task_fire_name", (cell, taskContext) => {}),
													new RemoveTaskEffect("task_extinguish_fire_name" )
												);
   									p.AddTimingRule(new DefaultExpiredEveryTurn());
					   		   })
					   .RemovedRule(p =>
					   			   {
								   		p.Effect = () => new CompoundEffect (
																			new UnlockCellResourcesEffect(),
																			new ChangeImprovementCostEffect(true)
																			);
						   		   	   })
					   .TriggeredAbility( p => {
							p.Text = "Отключаем работу ресурсов";
   							p.Effect = () =>
										new CompoundEffect (
																new LockCellResourcesEffect(),
																new ChangeImprovementCostEffect(false)
															);
						   	p.AddTimingRule(new DefaultExpiredOnAssign());
					   });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
             Variables = {{"_chanceToFightFire", _chanceToFightFire}}
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToInt32 tolerates the saved value coming back as a different numeric type.
        _chanceToFightFire = Convert.ToInt32(state.Variables["_chanceToFightFire"]);
    }
	
	private int _chanceToFightFire;

}
