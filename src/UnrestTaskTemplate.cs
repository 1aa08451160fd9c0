/*
 * Builds an endless passive unrest task. On assign it lowers the cell's productivity modifier by
 * the debuff given as a percentage, and on removal it adds the same amount back. The description
 * is localized once, when the template is built, with the percentage as its argument. The text
 * key, debuff and background are saved and restored as given.
 */
using System;

public class UnrestTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_unrest_name";

	private float _debuff;
	private string _iconBackground;
	private string _text;

	public UnrestTaskTemplate(string text, float debuff, string iconBackground)
	{
		_debuff = debuff;
		_iconBackground = iconBackground;
		_text = text;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.Text(LocalizationManager.Get(_text, 100 * _debuff))
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.WithParameters(p =>
			{
				p.Endless = true;
				p.PassiveEffect = true;
				p.CancelableWhenEmpty = false;
				p.TaskIconId = "icon_fist";
				p.TaskBackgroundId = _iconBackground;
			})
			.RemovedRule(p =>
			{
				p.Effect = () =>
				{
					// Both directions cast to int the same way, so assign and removal cancel
					// exactly. For example, a debuff of 0.25 gives -25 and then +25.
					return new ChangeCellProductivityModifier((int)(100 * _debuff));
				};
			})
			.TriggeredAbility(p =>
			{
				p.Effect = () =>
				{
					return new ChangeCellProductivityModifier((int)(-100 * _debuff));
				};
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_debuff"] = _debuff,
				["_iconBackground"] = _iconBackground,
				["_text"] = _text
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_debuff = Convert.ToSingle(state.Variables["_debuff"]);
		_iconBackground = (string)state.Variables["_iconBackground"];
		_text = (string)state.Variables["_text"];
	}
}
