/*
 * Defines an endless, workerless task that, once assigned, raises cell productivity by 50 and
 * carries no state.
 */
using Facebook.Unity;

public class UltimateOrderTaskTemplate : TaskTemplateSource {

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_ultimate_order_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_ultimate_order_text", "50"))
			.AssignRule((TaskAssignRule.Parameters p) => p.WorkerRequired = false)
			.WithParameters((TaskParameters p) => {

				p.Endless = true;
				p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_noble";
				p.TaskBackgroundId = "work_green";

			})
			.TriggeredAbility((TriggeredAbilityParameters p) => {
				p.Text = "Increase all resources on 50%";
				p.Effect = () => new ChangeCellProductivityModifier(50);
				p.AddTimingRule(new DefaultExpiredOnAssign());
			});
	}

	public override TaskTemplateSourceState GetState(){
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state){
	}

}
