/*
 * Creates a passive drought task that, while it lasts, multiplies the food price modifier on cells
 * by 1 - |debuff|, e.g. 0.3 gives 0.7. Its text shows debuff × 100 and the remaining turns. The
 * debuff is its only saved state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DroughtTaskTemplate : TaskTemplateSource {
	private float _debuff;

	public DroughtTaskTemplate(float debuff) {
		_debuff = debuff;
	}

	public override TaskTemplate CreateTemplate() {
		return Template.Name("task_drought_name")
			.DynamicText((task, cell) =>
				LocalizationManager.Get("task_drought_text_tooltip", _debuff * 100f, task.Complexity - task.Progress))
			.WithParameters(p => {
				p.CancelableWhenEmpty = false;
				p.PassiveEffect = true;
				p.TaskIconId = "icon_spike";
				p.TaskBackgroundId = "work_red";
			})
			.AssignRule(p => {
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p => {
				p.Effect = () => {
					var name = "task_drought_name";
					var priceModifiers = new Dictionary<string, TaskPriceModifiers>();
					// Mathf.Abs makes the sign irrelevant: -0.3 and 0.3 both yield a 0.7
					// multiplier.
					priceModifiers.Add("food", new TaskPriceModifiers {MultiplyModifier = 1 - Mathf.Abs(_debuff)});
					return new ChangeModifierModifiersEffect(name, priceModifiers, new List<string> {"cells"});
				};
				p.AddTimingRule(new DefaultExpiredOnAssign());
			});
	}

	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this) {
			Variables = {
				["_debuff"] = _debuff
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state) {
		// Convert.ToSingle accepts any boxed numeric type, such as a double produced when the
		// state is reloaded.
		_debuff = Convert.ToSingle(state.Variables["_debuff"]);
	}
}
