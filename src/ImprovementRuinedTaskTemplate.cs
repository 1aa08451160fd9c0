/// <summary>
/// Builds the endless, worker-free marker task for a cell whose improvement is ruined. It is named
/// with the improvement id plus "_ruined" so the repair and demolish templates can remove it by
/// name. On assignment it locks the cell's resources, moves the improvement's cost away from its
/// original values and sends a red notification, and if the cell has workers but no active task it
/// starts a repair at once. Removing the task unlocks the resources, and a repair ability with
/// duration 2 is offered whose text shows half the cost.
/// </summary>
public class ImprovementRuinedTaskTemplate : TaskTemplateSource
{
    private Improvement _improvement;
    private string _improvementName;
    private string _taskName;

    public ImprovementRuinedTaskTemplate(Improvement improvement)
    {
        _improvement = improvement;
        // The name is localized once here and stored in state, so a restored task keeps the text
        // from the language active at construction.
        _improvementName = LocalizationManager.Get(Improvement.ToAbilityName(_improvement.Id));
        _taskName = _improvement.Id + "_ruined";
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
            .Text(LocalizationManager.Get("task_improvement_ruined_text", _improvementName, 100))
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .WithParameters(p =>
            {
                p.TaskIconId = "icon_house_destructed";
                p.TaskBackgroundId = "work_red";
                p.CancelableWhenEmpty = false;
                p.Endless = true;
            })
            .RemovedRule(p =>
            {
                p.Effect = () => new UnlockCellResourcesEffect();
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Block resources";
                p.Effect = () => new CompoundEffect(
                    new LockCellResourcesEffect(),
                    new ChangeImprovementCostEffect(_improvement, toOriginalValues: false),
                    new SendNotificationEffect(LocalizationManager.Get("task_demolished_name"),
                        "icon_hammer", "menu_red"),
                    new ActionOnResolveEffect((cell) =>
                    {
                        // Only a cell that has workers but no active task gets an automatic
                        // repair, so a cell already busy with a task is left alone.
                        if (cell.WorkersCount > 0 && cell.ActiveTask == null)
                        {
                            var effect = new FixRuinedImprovementEffect(_improvement, 2);
                            // The effect is built and run directly here, so it is given the cell
                            // as its source before Resolve is called.
                            effect.Initialize(new EffectParameters()
                            {
                                Source = new Events.CellSource() {Cell = cell}
                            });
                            effect.Resolve();
                        }
                    })
                );
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_fix_name";
                p.Effect = () => new FixRuinedImprovementEffect(_improvement, 2);
                p.DynamicText = source =>
                {
                    var name = LocalizationManager.Get("ability_fix_name");
                    // This is the same half-cost text as the repair task, so a cost of 3 shows
                    // "1.5". The 2 passed below matches the repair duration given to the effect.
                    var cost = _improvement.Cost.Length == 1
                        ? LocalizationManager.Get("improvement_cost_one", (_improvement.Cost[0].Amount * 0.5f).ToString("0.#"),
                            Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId])
                        : LocalizationManager.Get("improvement_cost_two", (_improvement.Cost[0].Amount * 0.5f).ToString("0.#"),
                            Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId],
                            (_improvement.Cost[1].Amount * 0.5f).ToString("0.#"),
                            Consts.Resource.ResourceToIcon[_improvement.Cost[1].ResourceId]);

                    return LocalizationManager.Get("ability_fix_text", name, _improvementName, cost, 2);
                };
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables = { ["_improvement"] = _improvement.Id, ["_improvementName"] = _improvementName, ["_taskName"] = _taskName }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _improvement = GameContext.Current.Improvements[(string)state.Variables["_improvement"]];
        _improvementName = (string)state.Variables["_improvementName"];
        _taskName = (string)state.Variables["_taskName"];
    }
}
