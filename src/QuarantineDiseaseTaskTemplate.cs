/*
 * Builds a no-worker quarantine task with no saved state. On assign it locks the cell's resources
 * and calls ChangeAllImprovementsCostEffect(0, 1), and its removal rule unlocks them and calls it
 * with (1, 1). Every turn it checks whether the cell still has a disease task and removes itself
 * if not.
 */
using System;

public class QuarantineDiseaseTaskTemplate : TaskTemplateSource
{
	  public static readonly float DecreaseSpreadChance = 80f;

	  public override TaskTemplate CreateTemplate ()
	  {
	    return Template
	          .Name ("task_quarantine_disease_name")
	          .DynamicText((ctx, cell) => {
	            // With DecreaseSpreadChance at 80, the text always shows 20 in green.
	            float chanceLeft = 100f - DecreaseSpreadChance;
	            string color = "green";

	            // The last argument is the remaining work; for example, complexity 5 with progress
	            // 2 shows 3.
	            return LocalizationManager.Get ("task_quarantine_disease_text", color, chanceLeft, ctx.Task.Complexity - ctx.Task.Progress);
	          })
	          .AssignRule (p => p.WorkerRequired = false)
	          .RemovedRule (p => p.Effect = () => new CompoundEffect (
	            new UnlockCellResourcesEffect (),
	            new ChangeAllImprovementsCostEffect (1f, 1f)
	          ))
	          .TriggeredAbility (p => {
							p.Condition = context => !context.HasTask("task_disease_name");
							p.Effect = () => new RemoveTaskEffect("task_quarantine_disease_name");
							p.AddTimingRule(new DefaultExpiredEveryTurn());
						})
						.WithParameters(p =>
						{
							p.TaskEffect = true;
							p.CancelableWhenEmpty = true;
							p.WorkerAnimationId = "work_man_attack";
							p.TaskIconId = "icon_warrior_stand_2";
							p.TaskBackgroundId = "work_gold";
						})
	          .TriggeredAbility (p => {
	            p.Text = "Отключаем работу ресурсов";
	            p.Effect = () => new CompoundEffect (
	              new LockCellResourcesEffect(),
	              new ChangeAllImprovementsCostEffect(0, 1)
	            );
	            p.AddTimingRule(new DefaultExpiredOnAssign());
	          });
	  }

	  public override TaskTemplateSourceState GetState() {
	    return new TaskTemplateSourceState(this);
	  }

	  public override void SetState(TaskTemplateSourceState state) {
	  }
}
