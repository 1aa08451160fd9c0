/*
 * Rebuilds the activated abilities of the source task on its cell. There is one build ability for
 * each improvement that could come next at the cell's current level. Candidates are filtered by
 * landscape, by tasks already on the cell and by the improvements the last built one opens. When
 * the micromanagement construction parameter is selected, it also adds a demolish ability for the
 * first built improvement, sets the task icon and adds inert entries for other built improvements.
 * The new list replaces whatever the task held before.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpdateImprovementAbilities : Effect
{
	/// <summary>
	/// Used only outside micromanagement mode; in that mode only "advanced_barraks" is excluded.
	/// </summary>
	private readonly string[] _ignoredImprovements = new string[4]
	{
		"garden",
		"advanced_planning",
		"jewellery_workshop",
		"advanced_barraks"
	};

	protected override void ResolveEffect()
	{
		int maxImprovementLevel = base.Source.Cell.GetMaxImprovementLevel();
		// Stays empty when nothing is built yet, so only improvements below level 2 can pass the
		// opened-improvements filter.
		string[] openedImprovements = new string[0];
		CellTaskContext lastImprovement = base.Source.Cell.GetLastImprovement();
		if (lastImprovement != null)
		{
			openedImprovements = GameContext.Current.Improvements[lastImprovement.Name].OpenImprovements;
		}
		bool flag = Global.GameParamSelected("micromanagement_construction");
		List<ActivatedAbility> list = new List<ActivatedAbility>();
		// An improvement with no landscapes fits any cell. Only the level one above the cell's
		// maximum is offered. For example, with a maximum of 1 only level-2 improvements qualify,
		// and each must appear in the last improvement's OpenImprovements. With a maximum of 0,
		// level-1 improvements pass without that check.
		Improvement[] array = (!flag) ? GameContext.Current.Improvements.Values.Where((Improvement x) => !_ignoredImprovements.Contains(x.Id)).Where((Improvement x) => x.Landscapes.Length == 0 || x.Landscapes.Any((string land) => land == base.Source.Cell.CellLandscape.ID)).Where((Improvement x) => x.Level == maxImprovementLevel + 1).Where((Improvement x) => !base.Source.Cell.HasTask(x.Id))
			.Where((Improvement x) => x.Level < 2 || openedImprovements.Contains(x.Id))
			.ToArray() : (from x in GameContext.Current.Improvements.Values
			where x.Id != "advanced_barraks"
			where x.Landscapes.Length == 0 || x.Landscapes.Any((string land) => land == base.Source.Cell.CellLandscape.ID)
			where x.Level == maxImprovementLevel + 1
			where !base.Source.Cell.HasTask(x.Id)
			where x.Level < 2 || openedImprovements.Contains(x.Id)
			select x).ToArray();
		Improvement[] array2 = array;
		foreach (Improvement improvement in array2)
		{
			// A tech-locked improvement still gets an ability, which its Condition keeps
			// unavailable. The task is also registered as a dependency on that tech.
			if (!string.IsNullOrEmpty(improvement.RequiredTechId) && !GameContext.Current.Techs[improvement.RequiredTechId].Explored)
			{
				TechContext techContext = GameContext.Current.Techs[improvement.RequiredTechId];
				CellTaskContext cellTaskContext = base.Source.Cell.FindTask(base.Source.Task.Name);
				techContext.AddDependecy(cellTaskContext);
			}
			string name = Improvement.ToAbilityName(improvement.Id);
			ActivatedAbility item = new ActivatedAbility(new ActivatedAbilityParameters
			{
				Name = name,
				DynamicText = delegate(IEffectSource source)
				{
					string improvementCostText = Global.GetImprovementCostText(improvement);
					string improvementRentText = Global.GetImprovementRentText(improvement);
					string improvementBonusText = Global.GetImprovementBonusText(improvement);
					if (Global.GameParamSelected("mode_mummy") && improvement.Id == "cemetery" && Global.MummyKillTombsBonusAvailable())
					{
						improvementBonusText += LocalizationManager.Get("tooltip_bonus_versus_mummies", 1);
					}
					string str = string.Empty;
					if (improvement.PopulationLimitModifier > 0)
					{
						str = LocalizationManager.Get("improvement_description_houses", GameContext.Current.GetTotalPopulationLimit(improvement));
					}
					if (improvement.OpenImprovements.Length > 0)
					{
						str += LocalizationManager.Get("improvement_open_text", string.Join(", ", improvement.OpenImprovements.Select((string x) => LocalizationManager.Get($"ability_{x}_name")).ToArray()));
					}
					// A pasture on floodplain or shore also lists what garden opens, even though
					// garden itself is excluded from the offer outside micromanagement mode.
					if (improvement.Id == "pasture" && (base.Source.Cell.CellLandscape.ID == "h_floodplain" || base.Source.Cell.CellLandscape.ID == "h_shore"))
					{
						str += LocalizationManager.Get("improvement_open_text", string.Join(", ", GameContext.Current.Improvements["garden"].OpenImprovements.Select((string x) => LocalizationManager.Get($"ability_{x}_name")).ToArray()));
					}
					if (!string.IsNullOrEmpty(improvement.RequiredTechId) && !GameContext.Current.Techs[improvement.RequiredTechId].Explored)
					{
						str += $"\n{LocalizationManager.Get("ui_tech_requirements", GameContext.Current.Techs[improvement.RequiredTechId].Name)}";
					}
					if (source.Cell.AssignedTasks.Any((CellTaskContext x) => x.Name.EndsWith("_ruined")))
					{
						str += $"\n{LocalizationManager.Get("improvement_fix_ruins")}";
					}
					string text = string.Empty;
					// In tutorial mode, every improvement other than the unlocked one gets a
					// locked note appended.
					if (GameContext.Current.Events["globals"].Get<bool>("tutorial_mode"))
					{
						string text2 = GameContext.Current.Events["globals"].Get<string>("UnlockedImprovement");
						if (!string.IsNullOrEmpty(text2) && improvement.Id != text2)
						{
							text = LocalizationManager.Get("tutorial_improvement_locked");
						}
					}
					// The key "improvement_desctiption" is used as spelled here and in
					// AddCompletedImprovementIcon.
					return LocalizationManager.Get("improvement_desctiption", LocalizationManager.Get(name), LocalizationManager.Get(improvement.Description), improvementCostText, improvementRentText, improvementBonusText, str, LocalizationManager.Get("improvement_description_order") + " ", text);
				},
				Effect = () => new CreateImprovementEffect(improvement),
				Condition = delegate(CellContext cell)
				{
					// When a tutorial unlock is set, it decides the result alone, bypassing the
					// tech and ruin checks.
					if (GameContext.Current.Events["globals"].Get<bool>("tutorial_mode"))
					{
						string text = GameContext.Current.Events["globals"].Get<string>("UnlockedImprovement");
						if (!string.IsNullOrEmpty(text))
						{
							return improvement.Id == text;
						}
					}
					// Otherwise the required tech, if any, must be explored and no assigned task
					// may have a name ending in "_ruined".
					return (string.IsNullOrEmpty(improvement.RequiredTechId) || GameContext.Current.Techs[improvement.RequiredTechId].Explored) && !cell.AssignedTasks.Any((CellTaskContext x) => x.Name.EndsWith("_ruined"));
				}
			});
			list.Add(item);
		}
		// Looked up by the source task's name; the icon and the final ability list are written to
		// this task.
		CellTaskContext task = base.Source.Cell.FindTask(base.Source.Task.Name);
		if (flag)
		{
			// Only the first improvement task found gets a demolish ability.
			CellTaskContext cellTaskContext2 = base.Source.Cell.AssignedTasks.FirstOrDefault((CellTaskContext t) => t.IsImprovement);
			if (cellTaskContext2 != null)
			{
				Improvement improvement2 = GameContext.Current.Improvements[cellTaskContext2.Name];
				ActivatedAbility item2 = new ActivatedAbility(new ActivatedAbilityParameters
				{
					Name = "ability_demolish_" + cellTaskContext2.Name + "_name",
					DynamicText = (IEffectSource source) => LocalizationManager.Get("task_improvement_demolish_2", LocalizationManager.Get("improvement_demolish_text", 1), LocalizationManager.Get("tooltip_stop_production_text")),
					Effect = () => new DemolishImprovementEffect(improvement2),
					Condition = delegate(CellContext context)
					{
						// Demolish is offered only while that improvement is the highest level on
						// the cell.
						return improvement2.Level == context.GetMaxImprovementLevel();
					}
				});
				list.Add(item2);
				// The task icon comes from the built improvement's ability asset. Without one, the
				// land type icon is used if it is non-empty; otherwise the icon is left unchanged.
				task.TaskIconId = GameContext.Current.AbilityAssets[Improvement.ToAbilityName(improvement2.Id)].IconId;
			}
			else
			{
				string iconId = base.Source.Cell.CellLandType.IconId;
				if (!string.IsNullOrEmpty(iconId))
				{
					task.TaskIconId = iconId;
				}
			}
			// Compares by ModelID to leave out the task being updated.
			CellTaskContext[] array3 = (from t in base.Source.Cell.AssignedTasks
			where t.IsImprovement && t.ModelID() != task.ModelID()
			select t).ToArray();
			foreach (CellTaskContext cellTaskContext3 in array3)
			{
				list.Add(AddCompletedImprovementIcon(GameContext.Current.Improvements[cellTaskContext3.Name]));
			}
		}
		task.ActivatedAbilities = list;
	}

	/// <summary>
	/// Builds a display-only entry for an already built improvement. It has no Effect and its
	/// Condition is always false. Its text passes empty strings for cost, order and tutorial text.
	/// </summary>
	private ActivatedAbility AddCompletedImprovementIcon(Improvement improvement)
	{
		string name = Improvement.ToAbilityName(improvement.Id);
		ActivatedAbility item = new ActivatedAbility(new ActivatedAbilityParameters
		{
			Name = name,
			DynamicText = delegate(IEffectSource source)
			{
				string improvementRentText = Global.GetImprovementRentText(improvement);
				string improvementBonusText = Global.GetImprovementBonusText(improvement);
				string str = string.Empty;
				if (improvement.PopulationLimitModifier > 0)
				{
					str = LocalizationManager.Get("improvement_description_houses", GameContext.Current.GetTotalPopulationLimit(improvement));
				}
				return LocalizationManager.Get("improvement_desctiption", LocalizationManager.Get(Improvement.ToAbilityName(improvement.Id)), LocalizationManager.Get(improvement.Description), string.Empty, improvementRentText, improvementBonusText, str, string.Empty, string.Empty);
			},
			Condition = (CellContext cell) => false
		});
		return item;
	}
}
