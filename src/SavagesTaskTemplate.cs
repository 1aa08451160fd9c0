/*
 * Defines an endless, workerless task that an improvement can cancel, sending a red notification
 * when it does, and whose activated ability exterminates it. Chance appears in the description and
 * ability texts. In this file the exterminate effect takes only the task name, so Chance shapes no
 * effect here. The state hooks carry nothing.
 */
using Facebook.Unity;
using System;

public class SavagesTaskTemplate : TaskTemplateSource {

	public const Single Chance = 50; // bonus_g_sav

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_savages_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_savages_text", Chance))
			.AssignRule((TaskAssignRule.Parameters p) => {
				p.WorkerRequired = false;
				p.Condition = (task, cell) => cell.CellLandscape.ID != "h_highlands" || cell.CellLandscape.ID == "h_hills";
			})
			.CancelRule((TaskCancelRule.Parameters p) => p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_savages_name")), "icon_savages", "menu_red"))
			.WithParameters((TaskParameters p) => {
				p.Endless = true;
				p.CancelableWhenEmpty = false;
				p.CancelableByImprovement = true;
				p.TaskIconId = "icon_savages";
				p.TaskBackgroundId = "work_green";
			})
			.ActivatedAbility((ActivatedAbilityParameters p) => {
				p.Name = "ability_invite_savages_name";
				// The literal 1 fills a further text slot and is tied to no constant.
				p.DynamicText = context => LocalizationManager.Get("task_invite_savages_text", Chance, 1) + LocalizationManager.Get("tooltip_stop_production_text");
				p.Effect = () => new ExterminateTaskEffect("task_savages_name");
			});
	}

	public override TaskTemplateSourceState GetState(){
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state){
	}

}
