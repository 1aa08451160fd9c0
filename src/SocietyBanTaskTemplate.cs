/*
 * Builds a passive task that blocks diplomacy with the society that held the cell when the ban
 * began. On assign it sets DiplomacyBlocked. A second ability clears the block and raises the
 * SocietyBanEnded event. A handler on the cell's OnChanged cancels the task and clears the block
 * once the cell has no society or that society becomes controlled. The removal rule detaches the
 * handler under the same condition.
 */
using UnityEngine;

public class SocietyBanTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_society_ban_name";

	private CellContext _cell;
	private SocietyContext _target;

	public SocietyBanTaskTemplate(CellContext cell)
	{
		_cell = cell;
		// Captured once, so later changes to the cell's society do not change which society stays
		// banned.
		_target = cell.SocietyContext;
		// This subscription is not saved, so SetState attaches it again after loading.
		_cell.OnChanged += OnChangedSociety;
	}

	private void OnChangedSociety()
	{
		Debug.LogWarning("Changed");
		// Mirrors the RemovedRule condition, so cancelling here also lets the removal effect
		// detach this handler.
		if (!_cell.HasSociety || _target.ControlType == SocietyControlType.Controlled)
		{
			Debug.LogWarning("Changed: true");
			_target.DiplomacyBlocked = false;
			_cell.CancelTask(_cell.FindTask(TaskName), true, true);
		}
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
			{
				// The text shows the turns left, for example complexity 5 with progress 3 gives 2.
				return LocalizationManager.Get("task_society_ban_text", ctx.Complexity - ctx.Progress);
			})
			.WithParameters(p =>
			{
				p.TaskIconId = "icon_offering";
				p.TaskBackgroundId = "work_red";
				p.PassiveEffect = true;
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p =>
			{
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(() =>
					{
						// Applied once, when the task is assigned.
						_target.DiplomacyBlocked = true;
					});
				};
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.TriggeredAbility(p =>
			{
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(cell =>
					{
						// Lifts the block and raises the SocietyBanEnded event with the cell as
						// its argument.
						_target.DiplomacyBlocked = false;
						GameContext.Current.RunEvent("SocietyBanEnded", cell);
					});
				};
			})
			.RemovedRule(p =>
			{
				p.Condition = cell => !cell.HasSociety || _target.ControlType == SocietyControlType.Controlled;
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(() =>
					{
						_cell.OnChanged -= OnChangedSociety;
					});
				};
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_targetId"] = _target.SocietyId,
				["_cellId"] = _cell.ID
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_target = GameContext.Current.Societies[(string)state.Variables["_targetId"]];
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
		_cell.OnChanged += OnChangedSociety;
	}
}
