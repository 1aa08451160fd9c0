/*
 * Builds the repair task for a ruined improvement: one worker, capacity one, and a length equal to
 * the duration passed in. Its text names the improvement, shows half of each cost entry as the
 * repair price, and gives the work left. On completion the improvement's cost is reset to its
 * original values, its "_ruined" marker task is removed, and a green notification is sent with the
 * improvement ability's icon. Animation and background are picked in the constructor and saved
 * along with the id and duration, so SetState restores them without repeating the check.
 */
using System;

public class FixRuinedImprovementTaskTemplate : TaskTemplateSource
{
    private Improvement _improvement;
    private int _duration;
    private string _workerAnimation;
    private string _workerBackground;

    public FixRuinedImprovementTaskTemplate(Improvement improvement, int duration)
    {
        _improvement = improvement;
        _duration = duration;
        _workerAnimation = "work_man_building";
        _workerBackground = "district_builder";
        // Gardens, pastures and grain or flax fields switch from the builder animation to the
        // clearance animation on a grassland background.
        if(improvement.Id == "garden" || improvement.Id == "pasture" || improvement.Id == "field_grain" || improvement.Id == "field_flax") {
            _workerAnimation = "work_man_clearance";
            _workerBackground = "district_grassland";
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_fix_ruined_improvement_name")
            .Complexity(_duration)
            .Capacity(1)
            .DynamicText((context, cellContext) =>
            {
                var name = LocalizationManager.Get(Improvement.ToAbilityName(_improvement.Id));
                // A single cost entry uses the one-resource format, and any other length reads the
                // first two entries. Each amount is halved and printed with at most one decimal: 5
                // becomes "2.5" and 4 becomes "2".
                var cost = _improvement.Cost.Length == 1
                    ? LocalizationManager.Get("improvement_cost_one", (_improvement.Cost[0].Amount * 0.5f).ToString("0.#"),
                        Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId])
                    : LocalizationManager.Get("improvement_cost_two", (_improvement.Cost[0].Amount * 0.5f).ToString("0.#"),
                        Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId], (_improvement.Cost[1].Amount * 0.5f).ToString("0.#"),
                        Consts.Resource.ResourceToIcon[_improvement.Cost[1].ResourceId]);

                // The work left is Complexity minus Progress, and Complexity was set from
                // _duration.
                return LocalizationManager.Get("task_fix_ruined_improvement_text", name, cost, context.Complexity - context.Progress);
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
            })
            .WithParameters(p =>
            {
                p.WorkerAnimationId = _workerAnimation;
                p.WorkerBackgroundId = _workerBackground;
                p.CancelableWhenEmpty = true;
                p.TaskIconId = "icon_hammer";
                p.TaskBackgroundId = "work_gold";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new CompoundEffect(
                    new ChangeImprovementCostEffect(_improvement, toOriginalValues: true),
                    new RemoveTaskEffect(_improvement.Id + "_ruined", skipAbilities: true),
                    new SendNotificationEffect(
                        LocalizationManager.Get("fix_ruins_completed", LocalizationManager.Get(Improvement.ToAbilityName(_improvement.Id))),
                        GameContext.Current.AbilityAssets[Improvement.ToAbilityName(_improvement.Id)].IconId, "menu_green"
                    )
                );
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                ["_improvement"] = _improvement.Id, ["_duration"] = _duration, ["_workerAnimation"] = _workerAnimation,
                ["_workerBackground"] = _workerBackground
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _improvement = GameContext.Current.Improvements[(string)state.Variables["_improvement"]];
        _duration = Convert.ToInt32(state.Variables["_duration"]);
        _workerAnimation = (string)state.Variables["_workerAnimation"];
        _workerBackground = (string)state.Variables["_workerBackground"];
    }
}
