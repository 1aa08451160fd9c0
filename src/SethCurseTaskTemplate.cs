/*
 * Builds an endless Seth curse task on a society cell that cuts the society's population by a
 * fixed 110. While the cell has a society, the task takes one army unit from it each turn,
 * provided the society is on the city map. It removes itself when the cell loses its society. The
 * constructor decides once whether the cell lies off the main city map, and that flag is saved
 * with the state and passed to ModifySocietyPopulation.
 */
using System;
using UnityEngine;

public class SethCurseTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_seth_curse_society_name";
	public static readonly float CurseValue = 110f;

	private SocietyContext _society;
	private CellContext _cell;
	private bool _modifyCellPopulation;

	public SethCurseTaskTemplate(SocietyContext societyContext, CellContext cell)
	{
		_society = societyContext;
		_cell = cell;
		// True when the cell is not in the main city's cell table. GetDescription uses the same
		// test to choose the icon.
		_modifyCellPopulation = !GameContext.Current.City.Cells.ContainsKey(_cell.ID);
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) => GetDescription(true, cell))
			.WithParameters(p =>
			{
				p.Endless = true;
				p.TaskEffect = true;
				p.CancelableWhenEmpty = true;
				p.TaskBackgroundId = "work_gold";
				p.TaskIconId = "icon_set_animal";
				p.WorkerAnimationId = "work_man_worshiping";
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.ModifySocietyPopulation(-GetCurseValue(_cell), _modifyCellPopulation)
			.TriggeredAbility(p =>
			{
				// Checked every turn while a society occupies the cell.
				p.Condition = ctx => ctx.HasSociety;
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(RemoveWarrion);
				};
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			})
			.TriggeredAbility(p =>
			{
				// Checked when the source changes rather than every turn, so the task drops as
				// soon as the society disappears.
				p.Condition = ctx => !ctx.HasSociety;
				p.Effect = () =>
				{
					return new RemoveTaskEffect(TaskName);
				};
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			});
	}

	private void RemoveWarrion()
	{
		// Societies off the city map keep their army untouched.
		if (!_society.IsOnCityMap)
		{
			return;
		}

		// The army never falls below 1: an army of 3 becomes 2, and an army of 1 stays at 1.
		if (_society.Army > 1)
		{
			_society.Army -= 1;
		}
	}

	public static string GetDescription(bool active, CellContext cellContext)
	{
		bool onMainMap = GameContext.Current.City.Cells.ContainsKey(cellContext.ID);
		float curseValue = GetCurseValue(cellContext);
		// Adds an "_active" suffix to the key for the active variant, so one template serves both
		// the ability and the running task.
		string key = $"ability_seth_curse_society{(active ? "_active" : string.Empty)}_name";
		return LocalizationManager.Get(key, cellContext.SocietyContext.GetCultName(true, CultNameContext.Map), curseValue.ToString("F0"), onMainMap ? "<icon=egyptian/>" : "<icon=population/>");
	}

	/// <summary>
	/// Ignores the cell and always returns CurseValue.
	/// </summary>
	public static float GetCurseValue(CellContext cellContext)
	{
		return CurseValue;
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_societyId"] = _society.SocietyId,
				["_cellId"] = _cell.ID,
				["_modifyCellPopulation"] = _modifyCellPopulation
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
		_modifyCellPopulation = Convert.ToBoolean(state.Variables["_modifyCellPopulation"]);
	}
}
