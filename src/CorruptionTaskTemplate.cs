/*
 * Builds an endless corruption task that cuts the cell's productivity by 50 while it stands. Its
 * execute ability spends authority, gives the 50 back, removes the task and then runs the
 * corruption result event. Both constructor integers are the template's saved state: GetState
 * writes them under their field names and SetState reads them back.
 */
using System;

public class CorruptionTaskTemplate: TaskTemplateSource {
	private int _transferCultureDebuff;
	private int _executeDebuff;

	public CorruptionTaskTemplate(int transferCultureDebuff, int executeDebuff) {
		_transferCultureDebuff = transferCultureDebuff;
		_executeDebuff = executeDebuff;
	}

	public override TaskTemplate CreateTemplate() {
		return Template.Name("task_corruption_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_corruption_text",
				50))
			.WithParameters(
				p => {
					p.Endless = true;
					p.TaskIconId = "icon_noble";
					p.TaskBackgroundId = "work_red";
				})
			.AssignRule(p => {
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p => {
				// This -50 is matched by the +50 in the execute effect, so removing the task that
				// way leaves productivity where it was before the task appeared.
				p.Effect = () => new ChangeCellProductivityModifier(-50);
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility(p => {
				p.Name = "ability_corruption_execute_name";
				p.Text = LocalizationManager.Get("ability_corruption_execute_text",
					_executeDebuff.ToString("0.#"));
				p.Effect = () => new CompoundEffect(new Effect[] {
					new AddAbsoluteResourceModifier("authority", -_executeDebuff),
					new ChangeCellProductivityModifier(50),
					new RemoveTaskEffect("task_corruption_name", (context, taskContext) => {
						// Mode and ExecuteDebuff must be set on the event before RunEvent, because
						// the handler reads them when it runs.
						GameContext.Current.Events["RandomCorruptionResult"].Set("Mode", (int)CorruptionMode.Execute);
						GameContext.Current.Events["RandomCorruptionResult"].Set("ExecuteDebuff", _executeDebuff);
						GameContext.Current.RunEvent("RandomCorruptionResult", null);
					}, true, string.Empty, string.Empty, "menu_gray", false)
				});
			});
	}

	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this) {
			Variables = {
				["_transferCultureDebuff"] = _transferCultureDebuff,
				["_executeDebuff"] = _executeDebuff
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state) {
		// Convert.ToInt32 accepts any boxed numeric type that comes back from the state
		// dictionary, where a direct (int) cast would throw.
		_transferCultureDebuff = Convert.ToInt32(state.Variables["_transferCultureDebuff"]);
		_executeDebuff = Convert.ToInt32(state.Variables["_executeDebuff"]);
	}
}
