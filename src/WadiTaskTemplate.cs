/*
 * Defines an endless passive wadi task whose text shows a bonus fixed at construction, and stores
 * that bonus in its saved state.
 */
using System;

public class WadiTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_egypt_wadi_name";
	public static readonly int MinBonus = 20;
	public static readonly int MaxBonus = 40;

	private float _bonus;

	public WadiTaskTemplate(float bonus)
	{
		_bonus = bonus;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.Text(LocalizationManager.Get("task_egypt_wadi_text", _bonus))
			.WithParameters(p =>
			{
				p.Endless = true;
				p.PassiveEffect = true;
				p.TaskIconId = "icon_wadi";
				p.TaskBackgroundId = "work_green";
			})
			.AssignRule(p => p.WorkerRequired = false)
			.TriggeredAbility(p =>
			{
				// The effect is an empty compound, and the ability expires on assign.
				p.Effect = () => new CompoundEffect();
				p.AddTimingRule(new DefaultExpiredOnAssign());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		var state = new TaskTemplateSourceState(this);
		state.Variables["_bonus"] = _bonus;
		return state;
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// Convert.ToSingle accepts whichever numeric type the stored object comes back as.
		_bonus = Convert.ToSingle(state.Variables["_bonus"]);
	}
}
