/*
 * Builds a worker-required task for one travel, with the complexity set to the travel's duration.
 * The constructor resolves the travel from the current game context and keeps only the first
 * reward entry: its amount, its icon and its resource id. On completion it notifies, then adds the
 * reward straight to the shared stock and marks the travel completed. If every travel is completed
 * and every Egypt cell is explored, it runs "AllWorldExplored". It then queues the first
 * activatable, visible ability of the cell's travels task. Saved state stores the travel id, and
 * SetState resolves it again.
 */
using System;
using System.Linq;

public class TravelProgressTaskTemplate : TaskTemplateSource
{
	public TravelProgressTaskTemplate(string travelId)
	{
       _travel = GameContext.Current.Travels[travelId];
       // First() throws if the travel's Reward is empty. Any reward entries after the first are
       // ignored.
       var pair = _travel.Reward.First();
       _bonusValue = pair.Value;
       _bonusIcon = Consts.Resource.ResourceToIcon[pair.Key];
       _bonusId = pair.Key;
	}

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_travel_progress_name")
            .DynamicText((task, cell) => LocalizationManager.Get("task_travel_progress_text", _travel.Name, _bonusValue.ToString("0.#"), _bonusIcon, task.Complexity - task.Progress))
            .Complexity(_travel.Duration)
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = true;
                p.TaskIconId = "icon_world";
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_exploring";
            })
            .AssignRule(p => p.WorkerRequired = true)
            .TriggeredAbility(p => p.Effect = () => new CompoundEffect(
                                                        new SendNotificationEffect(LocalizationManager.Get("task_travel_progress_completed", _travel.Name, _bonusValue.ToString("0.#"), _bonusIcon), "icon_world", "menu_gray"),
                                                        new ActionOnResolveEffect(cell => 
																				{
																					// The reward is added to the shared resource stock
																					// directly inside the resolve callback.
																					GameContext.Current.ResourcesContext[_bonusId].Count += _bonusValue;
																			      	_travel.Completed = true;
								                                                    if(_travel.Id == "gaul")
								                                                        SteamWrapper.SetAchievement("EXPLORE_GERMANY");
																				
                                                                                    // Both checks must pass, so the event fires only on
                                                                                    // the travel that completes the set while every cell
                                                                                    // is already explored.
                                                                                    if (GameContext.Current.Travels.Values.All(x => x.Completed))
                                                                                    {
                                                                                        if (GameContext.Current.Egypt.GetAllCells().TrueForAll(x => x.IsExplored))
                                                                                        {
                                                                                            GameContext.Current.RunEvent("AllWorldExplored");
                                                                                        }
                                                                                    }
                                                                                    var travelTaskContext = cell.FindTask("task_travels_name");
                                                                                    // FirstOrDefault yields null when no ability can
                                                                                    // both activate and show, and the null check then
                                                                                    // skips the follow-up.
                                                                                    var ability = travelTaskContext.ActivatedAbilities.FirstOrDefault(x => x.CanActivate() && x.CanShow());
                                                                                    if (ability != null)
                                                                                    {
                                                                                        // Activation is handed to EffectQueue.AddAction as a
                                                                                        // closure rather than called inside this effect.
                                                                                        EffectQueue.AddAction(() => ability.Activate());
                                                                                    }
																				})
    			                                    ));
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                {"_travelId", _travel.Id},
                {"_bonusValue", _bonusValue},
                {"_bonusIcon", _bonusIcon},
                {"_bonusId", _bonusId}
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _travel = GameContext.Current.Travels[(string)state.Variables["_travelId"]];
        // Convert.ToSingle accepts the saved reward amount whatever numeric type it is read back
        // as.
        _bonusValue = Convert.ToSingle(state.Variables["_bonusValue"]);
        _bonusIcon = (string)state.Variables["_bonusIcon"];
        _bonusId = (string)state.Variables["_bonusId"];
    }

    private TravelContext _travel;
    private float _bonusValue;
    private string _bonusIcon;
    private string _bonusId;
}
