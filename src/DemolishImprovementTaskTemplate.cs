/// <summary>
/// Builds a one-unit, single-capacity task that demolishes a given improvement with one worker.
/// While a worker is assigned the cell's resources are locked, and removing the task unlocks them.
/// On completion the improvement is removed together with the task named by its id plus "_ruined",
/// the name ImprovementRuinedTaskTemplate gives its ruin marker. Only the improvement id is saved,
/// and SetState looks the improvement up again in GameContext.Current.Improvements.
/// </summary>
public class DemolishImprovementTaskTemplate : TaskTemplateSource
{
    private Improvement _improvement;

    public DemolishImprovementTaskTemplate(Improvement improvement)
    {
        _improvement = improvement;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_demolish_improvement_name")
            .Complexity(1)
            .Capacity(1)
            .DynamicText((context, cellContext) => LocalizationManager.Get(
                "improvement_demolish_description",
                LocalizationManager.Get(Improvement.ToAbilityName(_improvement.Id)),
                1))
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
            })
            .WithParameters(p =>
            {
                // Grain fields, flax fields and gardens use the clearance animation on a grassland
                // background. Every other improvement gets the demolisher animation on a pasture
                // background.
                var needClearance = _improvement.Id == "field_grain" || _improvement.Id == "field_flax" || _improvement.Id == "garden";

                p.WorkerAnimationId = needClearance ? "work_man_clearance" : "work_man_demolisher";
                p.WorkerBackgroundId = needClearance ? "district_grassland" : "district_pasture";
                p.CancelableWhenEmpty = true;
                p.TaskIconId = "icon_axe";
                p.TaskBackgroundId = "work_gold";
            })
            .RemovedRule(p =>
            {
                p.Effect = () => new UnlockCellResourcesEffect();
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () => new LockCellResourcesEffect();
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new CompoundEffect(
                    new RemoveImprovementEffect(_improvement),
                    new RemoveTaskEffect(_improvement.Id + "_ruined", skipAbilities: true)
                );
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
            { Variables = { ["_improvement"] = _improvement.Id } };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _improvement = GameContext.Current.Improvements[(string)state.Variables["_improvement"]];
    }
}
