/*
 * Defines an endless task on an origin cell that needs no worker and offers one activated ability
 * for each travel that starts from that cell. Each ability shows the travel's first reward, its
 * duration and, while it cannot be activated, the name of the travel it requires; the ability is
 * hidden once the travel is completed. Activating it creates a TravelProgressTaskTemplate task on
 * the origin cell in Egypt. Only the origin cell ID is saved.
 */
using System.Linq;

public class TravelsTaskTemplate : TaskTemplateSource
{
	private string _originCell;

	public TravelsTaskTemplate(string originCell)
	{
		_originCell = originCell;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_travels_name").Text(LocalizationManager.Get("task_travels_text")).WithParameters(delegate(TaskParameters p)
		{
			p.Endless = true;
			p.TaskIconId = "icon_wedjat_blue";
			p.TaskBackgroundId = "work_green";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.ActivatedAbilityForEach(() => (from x in GameContext.Current.Travels.Values
				where x.OriginCell == _originCell
				select x).ToArray()
				.Select(delegate(TravelContext travel)
				{
					return (System.Action<ActivatedAbilityParameters>)delegate(ActivatedAbilityParameters p)
					{
						p.Name = "ability_travel_name";
						p.DynamicText = delegate(IEffectSource source)
						{
							// First() throws when Reward is empty, so every travel here needs at
							// least one reward; only that first entry is shown.
							System.Collections.Generic.KeyValuePair<string, float> keyValuePair = travel.Reward.First();
							// The "0.#" format keeps at most one decimal: 2.5 shows as "2.5" and
							// 3.0 as "3".
							string text = keyValuePair.Value.ToString("0.#");
							string arg = Consts.Resource.ResourceToIcon[keyValuePair.Key];
							string arg2 = string.Empty;
							if (!travel.CanActivate)
							{
								// Requirement is a key into the same Travels dictionary, so the
								// required travel must exist there.
								arg2 = LocalizationManager.Get("ability_travel_requirement", GameContext.Current.Travels[travel.Requirement].Name);
							}
							return LocalizationManager.Get("ability_travel_text", travel.Name, text, arg, travel.Duration, arg2);
						};
						p.Condition = (CellContext context) => travel.CanActivate;
						p.VisibleCondition = (CellContext context) => !travel.Completed;
						p.Effect = delegate
						{
							return new ActionOnResolveEffect(delegate()
							{
								TravelProgressTaskTemplate travelProgressTaskTemplate = new TravelProgressTaskTemplate(travel.Id);
								// The progress task goes on the origin cell, looked up by ID among
								// Egypt's cells.
								TaskTemplate.CreateTaskFrom(travelProgressTaskTemplate, GameContext.Current.Egypt.Cells[_originCell]);
							});
						};
					};
				}).ToArray());
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_originCell"] = _originCell
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_originCell = (string)state.Variables["_originCell"];
	}
}
